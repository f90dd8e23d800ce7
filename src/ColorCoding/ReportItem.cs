using System.ComponentModel;
using RennoRio.Business;

namespace DorbeRex.Contents.ColorCoding
{
    /// <summary>
    /// One grid row: a player and the category it fell into.
    /// </summary>
    public class ReportItem
    {
        public string PlayerName { get; set; }

        public string Category { get; set; }

        /// <summary>
        /// The player the seek loaded, with his statistics.
        /// </summary>
        public Player Player { get; set; }
        public string SiteName { get; set; }
        public string DatabaseName { get; set; }
    }
}

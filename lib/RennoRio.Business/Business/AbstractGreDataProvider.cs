using System.Collections.Generic;
using System.Linq;
using RennoRio.Business.Database;

namespace RennoRio.Business
{
    /// <summary>
    /// Supplies the player names for the player name auto-complete: "name (site)" for every
    /// player of the databases whose name contains the typed text.
    /// </summary>
    public class AbstractGreDataProvider
    {
        private readonly List<AbstractPostgre> databases;

        public AbstractGreDataProvider(List<AbstractPostgre> databases)
        {
            this.databases = databases;
        }

        public IEnumerable<string> GetItems(string textPattern)
        {
            return databases.SelectMany(d => d.GetPlayerByPartialName(textPattern, new List<Sites>()))
                .Select(p => p.Name + " (" + p.Site + ")").Distinct().OrderBy(s => s).ToList();
        }
    }
}

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;


namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    /// <summary>
    /// Interaction logic for dWriteFile.xaml
    /// </summary>
    public partial class dWriteFile : UserControl
    {
        /// <summary>
        /// The currently selected players.
        /// </summary>
        public List<Player> SelectedPlayers { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public dWriteFile()
        {
            // SelectedPlayers is not set here; it stays null until the parent assigns it.
            InitializeComponent();
        }
    }
}

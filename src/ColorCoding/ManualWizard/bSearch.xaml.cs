/*
 * Wizard page that fills SelectedPlayers from a database search. The constructor ticks both sites
 * by default. btnSearch_Click runs the first entry of Parameters against every database except
 * Master, in name order, with the ticked sites and the top count from npTop, and shows the grown
 * list in the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DorbeRex.Business;
using DevExpress.Xpf.Grid;
using RennoRio.Business;
using RennoRio.Business.Database;
using RennoRio.Controls;

namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    /// <summary>
    /// Interaction logic for bSearch.xaml
    /// </summary>
    public partial class bSearch : UserControl
    {

        private CaddyModel model;
        public List<Player> SelectedPlayers { get; set; }
        public List<ArbitraryParameter> Parameters { get; set; }
               
        public CaddyModel Model
        {
            get { return model; }
            set { model = value; }
        }
        public bSearch()
        {
            InitializeComponent();
            this.cblSites.Items.Add("FullTilt");
            this.cblSites.Items.Add("Stars");
            this.cblSites.SelectedItems.Add("FullTilt");
            this.cblSites.SelectedItems.Add("Stars");
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The database named Master is never searched; with no other database the click
                // ends in a message.
                List<AbstractPostgre> localDBs = this.Model.Databases.Where(d => d.Name != "Master").OrderBy(db => db.Name).ToList();

                if (localDBs.Count == 0)
                {
                    throw new NonFatalException("There are no databases available.  Please go to Database>>Manager and create one");
                }

                foreach (AbstractPostgre ap in localDBs)
                {
                    // Ticked captions are parsed into Sites, so each one must match a member name
                    // exactly; Parameters must hold at least one entry.
                    foreach (SearchClass sc in ap.RunSearch(new List<ArbitraryParameter>() { Parameters[0] }, this.cblSites.SelectedItems.Cast<string>().Select(site => (Sites)Enum.Parse(typeof(Sites), site)).ToList(), Convert.ToInt32(this.npTop.Value)))
                    {                        
                        // A player already selected from this database is skipped; the same ID
                        // in another database is another player.
                        if (SelectedPlayers.Where(p => p.Id == sc.ID && p.Database == ap).Count() == 0)
                        {
                            SelectedPlayers.Add(new Player(ap) { Id = sc.ID, Name = sc.Name, Site = sc.Site });
                        }
                    }
                }

                // The same list object is bound again, so earlier selections stay and new results
                // are appended.
                this.grid.ItemsSource = SelectedPlayers;
                MessageBox.Show(SelectedPlayers.Count + " players have been selected.\r\n\r\nYou can remove some or click the bottom right arrow to continue");
            }
            catch (NonFatalException nfe)
            {
                MessageBox.Show(nfe.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler(false, ex);
                eh.ShowDialog();
            }            


        }

        

    }
}

/*
 * Wizard page that imports player names from a CSV file and lets the user move them between a
 * selected list and a removed list. Button_Click picks the file, and btnImport_Click looks up the
 * first column of each row in every database of the model. The lookup runs once per site whose
 * notes path is set, and matches are appended to SelectedPlayers, which the caller must supply.
 * The two arrow handlers move highlighted players between the lists and refill both list views
 * item by item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DorbeRex.Business;
using RennoRio.Business;
using RennoRio.Business.Database;
using RennoRio.Controls;
using System.Data;
using System.IO;

namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    /// <summary>
    /// Interaction logic for bCSV.xaml
    /// </summary>
    public partial class bCSV : UserControl
    {
        public List<Player> SelectedPlayers { get; set; }
        /// <summary>
        /// Created empty and bound to its list view each time Model is set.
        /// </summary>
        private List<Player> RemovedPlayers { get; set; }
        private CaddyModel model;
        public CaddyModel Model
        {
            get { return model; }
            set { model = value;
            RemovedPlayers = new List<Player>();
            lvRemovedPlayers.ItemsSource = RemovedPlayers;
            }
        }

        public bCSV()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension 
            dlg.Filter = "CSV Files (*.csv)|*.csv";


            // Display OpenFileDialog by calling ShowDialog method 
            bool? result = dlg.ShowDialog();


            // Get the selected file name and display in a TextBox 
            if (result == true)
            {
                txtFileName.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// Reading the file also makes the selection panels and controls visible, so they appear
        /// only once an import has been tried.
        /// </summary>
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataTable dt = Com.StellmanGreene.CSVReader.CSVReader.ReadCSVFile(txtFileName.Text.Trim(),true);
                spSelected.Visibility = Visibility.Visible;
                spRemoved.Visibility = Visibility.Visible;
                ControlGrid.Visibility = Visibility.Visible;

                // Each row's first column is taken as the player name and looked up in every
                // database, not just the first that knows it.
                foreach(DataRow dr in dt.Rows){

                    foreach(AbstractPostgre ap in model.Databases){

                        Sites currentSite = Sites.Stars;
                        int playerID = -1;
                        // Stars is searched only when a Stars notes path is set; otherwise
                        // playerID stays -1, which counts as no match.
                        if (!string.IsNullOrEmpty(model.Settings.StarsNotes))
                        {
                            playerID = ap.GetPlayerID(dr[0].ToString(), Sites.Stars);
                        }
                        
                        if (playerID != -1)
                        {
                            // Players are deduplicated by database and ID, so the same name found
                            // on both sites is added twice.
                            if (SelectedPlayers.Where(p => p.Id == playerID && p.Database == ap).Count() == 0)
                            {
                                SelectedPlayers.Add(new Player(ap) { Id = playerID, Name = dr[0].ToString(), Site = currentSite });
                            }
                        }


                        // playerID is reassigned on both paths, so a Stars ID found above is never
                        // reused for the FullTilt check.
                        if (!string.IsNullOrEmpty(model.Settings.FtpNotes))
                        {
                            playerID = ap.GetPlayerID(dr[0].ToString(), Sites.FullTilt);
                        }
                        else
                        {
                            playerID = -1;
                        }
                        currentSite = Sites.FullTilt;
                        if (playerID != -1)
                        {
                            if (SelectedPlayers.Where(p => p.Id == playerID && p.Database == ap).Count() == 0)
                            {
                                SelectedPlayers.Add(new Player(ap) { Id = playerID, Name = dr[0].ToString(), Site = currentSite });
                            }
                        }
                    }
                }

                // The move buttons fill the list item by item, so it is emptied before it is
                // bound again.
                lvSelectedPlayers.ItemsSource = null;
                lvSelectedPlayers.Items.Clear();
                lvSelectedPlayers.ItemsSource = SelectedPlayers;

                MessageBox.Show(SelectedPlayers.Count + " players have been selected.\r\n\r\nYou can remove some or click the bottom right arrow to continue");
            }
            catch (NonFatalException nfe)
            {
                MessageBox.Show(nfe.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                // The file's text is attached to the error report when it can be read; a read
                // failure is ignored so the report still shows.
                string data = "";
                try { data = File.ReadAllText(txtFileName.Text.Trim()); }
                catch { }
                ErrorHandler eh = new ErrorHandler(false, ex, "btnImport_click   CSV file " + data);
                eh.ShowDialog();
            }


        }

        private void imgUnselect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Moves each highlighted player object from the selected list to the removed list.
                foreach (Player p in lvSelectedPlayers.SelectedItems)
                {
                    SelectedPlayers.Remove(p);
                    RemovedPlayers.Add(p);
                }

                //refresh                
                lvSelectedPlayers.ItemsSource = null;
                lvRemovedPlayers.ItemsSource = null;

                lvSelectedPlayers.Items.Clear();
                lvRemovedPlayers.Items.Clear();

                foreach (Player p in SelectedPlayers)
                {
                    lvSelectedPlayers.Items.Add(p);
                }
                foreach (Player p in RemovedPlayers)
                {
                    lvRemovedPlayers.Items.Add(p);
                }

            }
            catch (NonFatalException nfe)
            {
                MessageBox.Show(nfe.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler(false, ex, "imgUnselect_MouseDown");
                eh.ShowDialog();
            }


        }

        /// <summary>
        /// Mirror of imgUnselect_MouseDown, moving highlighted players back to the selected list
        /// and refilling both views.
        /// </summary>
        private void imgSelect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                foreach (Player p in lvRemovedPlayers.SelectedItems)
                {
                    RemovedPlayers.Remove(p);
                    SelectedPlayers.Add(p);
                }

                lvSelectedPlayers.ItemsSource = null;
                lvRemovedPlayers.ItemsSource = null;

                lvSelectedPlayers.Items.Clear();
                lvRemovedPlayers.Items.Clear();

                foreach (Player p in SelectedPlayers)
                {
                    lvSelectedPlayers.Items.Add(p);
                }
                foreach (Player p in RemovedPlayers)
                {
                    lvRemovedPlayers.Items.Add(p);
                }
            }
            catch (NonFatalException nfe)
            {
                MessageBox.Show(nfe.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler(false, ex, "imgSelect_MouseDown");
                eh.ShowDialog();
            }

        }
    }
}

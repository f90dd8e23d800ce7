/*
 * Lets the user look up players by partial name across every database in the Model and move them
 * between a found list and a selected list. Setting Model fills the sites list from the notes
 * paths in its settings. Each keystroke in the name box queries each database with those sites and
 * merges the results by name and site. The two image handlers edit SelectedPlayers, which the
 * parent must assign first, then rebuild lvSelectedPlayers from it, so after a click the list view
 * mirrors that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoRio.Business;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    /// <summary>
    /// Interaction logic for bPlayerSearch.xaml
    /// </summary>
    public partial class bPlayerSearch : UserControl
    {
        /// <summary>
        /// Filled only by the Model setter and passed to every partial-name query; it starts empty,
        /// so a query before Model is set passes no sites.
        /// </summary>
        List<Sites> sites;

        /// <summary>
        /// Passes the list of selected players back to the parent form.
        /// </summary>
        public List<Player> SelectedPlayers { get; set; }

        DorbeRex.Business.CaddyModel model;
        public DorbeRex.Business.CaddyModel Model
        {
            get
            {
                return model;
            }
            set
            {
                // The value's Settings is read right away, so Model must not be set to null.
                model = value;
                // Only search sites that have a notes file configured.
                if (!string.IsNullOrEmpty(model.Settings.StarsNotes))
                {
                    sites.Add(Sites.PokerStars);
                }
                if (!string.IsNullOrEmpty(model.Settings.FtpNotes))
                {
                    sites.Add(Sites.FullTilt);
                }
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public bPlayerSearch()
        {
            InitializeComponent();
            sites = new List<Sites>();
        }

        /// <summary>
        /// Removes the players highlighted in lvSelectedPlayers from SelectedPlayers, then redraws
        /// the list view from that list.
        /// </summary>
        private void imgSelect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                foreach (Player p in lvSelectedPlayers.SelectedItems)
                {
                    SelectedPlayers.Remove(p);
                }
                // WPF does not allow Items to be changed directly while ItemsSource is set, so the
                // source is dropped before Clear and Add.
                lvSelectedPlayers.ItemsSource = null;
                lvSelectedPlayers.Items.Clear();
                foreach (Player p in SelectedPlayers)
                {
                    lvSelectedPlayers.Items.Add(p);
                }
            }
            catch (RennoRio.Business.NonFatalException nf)
            {
                MessageBox.Show(nf.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                RennoRio.Controls.ErrorHandler eh = new RennoRio.Controls.ErrorHandler(false, ex, "bPlayerSearch imgSelect_MouseDown");
                eh.ShowDialog();
            }
        }

        /// <summary>
        /// Adds the players highlighted in lvFoundPlayers to SelectedPlayers, skipping any whose
        /// name and site are already there; names are compared exactly, so case matters.
        /// </summary>
        private void imgUnselect_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                foreach (Player p in lvFoundPlayers.SelectedItems)
                {
                    // Don't add the same player more than once.
                    if (SelectedPlayers.Where(s => s.Name == p.Name && s.Site == p.Site).Count() == 0)
                    {
                        SelectedPlayers.Add(p);
                    }
                }
                lvSelectedPlayers.ItemsSource = null;
                lvSelectedPlayers.Items.Clear();
                foreach (Player p in SelectedPlayers)
                {
                    lvSelectedPlayers.Items.Add(p);
                }
            }
            catch (RennoRio.Business.NonFatalException nf)
            {
                MessageBox.Show(nf.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                RennoRio.Controls.ErrorHandler eh = new RennoRio.Controls.ErrorHandler(false, ex, "bPlayerSearch imgUnselect_MouseDown");
                eh.ShowDialog();
            }
        }

        private void txtPlayerName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // % is a wildcard in the partial name search, so it is removed.
                if (txtPlayerName.Text.Contains("%"))
                {
                    txtPlayerName.Text = txtPlayerName.Text.Replace("%", "");
                    // Replacing Text puts the caret at the start, so it is moved back to the end;
                    // setting Text also raises this handler again with the cleaned value.
                    txtPlayerName.SelectionStart = txtPlayerName.Text.Length;
                }

                // Blank or whitespace-only input clears the found list and skips the database
                // queries.
                if (txtPlayerName.Text.Trim() == "")
                {
                    lvFoundPlayers.Items.Clear();
                    return;
                }
                lblLoading.Content = "Loading...";
                this.Cursor = System.Windows.Input.Cursors.Wait;

                List<Player> players = new List<Player>();

                // Results are merged over all databases in database order, then query order. If
                // two databases both return Bob on PokerStars, only the first copy is kept.
                foreach (RennoRio.Business.Database.AbstractPostgre apg in model.Databases)
                {
                    List<RennoRio.Business.Player> found = apg.GetPlayerByPartialName(txtPlayerName.Text.Trim(), sites);
                    foreach (Player p in found)
                    {
                        // Don't add the same player more than once.
                        if (players.Where(l => l.Name == p.Name && l.Site == p.Site).Count() == 0)
                        {
                            players.Add(p);
                        }
                    }
                }

                lvFoundPlayers.Items.Clear();
                foreach (Player p in players)
                {
                    lvFoundPlayers.Items.Add(p);
                }

                lblLoading.Content = "";
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            catch (RennoRio.Business.NonFatalException nf)
            {
                MessageBox.Show(nf.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                RennoRio.Controls.ErrorHandler eh = new RennoRio.Controls.ErrorHandler(false, ex, "bPlayerSearch txtPlayerName_TextChanged");
                eh.ShowDialog();
            }
        }
    }
}

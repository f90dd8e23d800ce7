/*
 * Edits the PokerStars note and color label of the players chosen earlier in the wizard. Setting
 * Model queues LoadStarsColors on the thread pool; it reads the notes file named in
 * GlobalVariables.Model, not the model field, and fills cbStars on the UI thread through the
 * Dispatcher. PopulateSelected shows SelectedPlayers and, for a single player, loads that player's
 * note and label. PersistSelectedData then writes the chosen label, and the note when only one
 * player is listed, back to the same file. The starsNotes field carries the file loaded by
 * LoadPlayer over to PersistSelectedData, which loads the file itself only when starsNotes is
 * still null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DorbeRex.Business.Synchronization;
using RennoRio.Business;
using DorbeRex.Business;
using System.Threading;


namespace DorbeRex.Contents.ColorCoding.ManualWizard
{
    /// <summary>
    /// Interaction logic for cSetPlayerData.xaml
    /// </summary>
    public partial class cSetPlayerData : UserControl
    {
        /// <summary>
        /// Parsed notes file, replaced by LoadPlayer on each load and reused by PersistSelectedData
        /// when set. Edits are therefore saved onto the copy read when a player was last shown.
        /// </summary>
        private PokerStarsNotes starsNotes;
        private FullTiltNotes tiltNotes;

        public List<Player> SelectedPlayers { get; set; }

        CaddyModel model;
        public CaddyModel Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
                // The file read runs off the UI thread; every control change in LoadStarsColors
                // goes through the Dispatcher.
                ThreadPool.QueueUserWorkItem(LoadStarsColors);
            }
        }

        /// <summary>
        /// Brushes for cbStars in the order of the file's labels, so a combo index equals a label's
        /// position, and that index is what gets stored as a note's label.
        /// </summary>
        List<ColorHolder> holder = new List<ColorHolder>();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public cSetPlayerData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the selected players and loads the data of a single selected player.
        /// </summary>
        public void PopulateSelected()
        {
            try
            {
                lvSelectedPlayers.Items.Clear();
                foreach (Player p in SelectedPlayers)
                {
                    lvSelectedPlayers.Items.Add(p);
                }

                // Zero or several players fall to the else branch, where the notes box is locked
                // and only the color can be set.
                if (SelectedPlayers.Count == 1)
                {
                    LoadPlayer(SelectedPlayers[0]);
                }
                else
                {
                    txtNotes.IsEnabled = false;
                    txtNotes.FontStyle = FontStyles.Italic;
                    txtNotes.Text = "Only colors can be changed for multiple selected players";
                }
            }
            catch (RennoRio.Business.NonFatalException nf)
            {
                MessageBox.Show(nf.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                RennoRio.Controls.ErrorHandler eh = new RennoRio.Controls.ErrorHandler(false, ex, "cSetPlayerData PopulateSelected");
                eh.ShowDialog();
            }
        }

        private void btnRemoveSelected_Click(object sender, RoutedEventArgs e)
        {
            // Removing from SelectedPlayers and rebuilding through PopulateSelected loads the
            // remaining player when exactly one is left.
            foreach (Player p in lvSelectedPlayers.SelectedItems)
            {
                SelectedPlayers.Remove(p);
            }
            PopulateSelected();
        }

        /// <summary>
        /// Loads the note and color of a single player.
        /// </summary>
        /// <param name="player"></param>
        private void LoadPlayer(Player player)
        {
            try
            {
                txtNotes.IsEnabled = true;
                txtNotes.FontStyle = FontStyles.Normal;
                // Only the PokerStars case loads data; for any other site the notes box is just
                // re-enabled and keeps its current text.
                switch (player.Site)
                {
                    case Sites.PokerStars:
                        lblOnGame.Visibility = Visibility.Collapsed;
                        cbOnGame.Visibility = Visibility.Collapsed;
                        // The file is read again on every call, replacing the cached starsNotes.
                        starsNotes = PokerStarsNotes.LoadFile(model.Settings.StarsNotes);
                        // Names match ignoring case, so a note for bob is found for Bob.
                        if (starsNotes.znotes.Where(n => n.player.ToLower() == player.Name.ToLower()).Count() > 0)
                        {
                            PokerStarsNotes.note zn = starsNotes.znotes.Where(n => n.player.ToLower() == player.Name.ToLower()).First();
                            txtNotes.Text = zn.Note;
                            // A label of -1 means no color, as written when cbStars had no
                            // selection, and leaves the combo's selection as it is. Otherwise a
                            // label of 3 selects the fourth color.
                            if (zn.label != "-1")
                            {
                                cbStars.SelectedIndex = int.Parse(zn.label);
                            }
                        }
                        else
                        {
                            txtNotes.Text = "";
                            cbStars.SelectedIndex = 0;
                        }
                        break;
                }
            }
            catch (RennoRio.Business.NonFatalException nf)
            {
                MessageBox.Show(nf.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                RennoRio.Controls.ErrorHandler eh = new RennoRio.Controls.ErrorHandler(false, ex, "cSetPlayerData LoadPlayer.");
                eh.ShowDialog();
            }
        }

        /// <summary>
        /// Persists data.
        /// </summary>
        public void PersistSelectedData()
        {
            // Clear out list.
            SelectedPlayers.Clear();
            // SelectedPlayers is rebuilt from what lvSelectedPlayers shows before anything is
            // written.
            foreach (Player p in lvSelectedPlayers.Items)
            {
                SelectedPlayers.Add(p);
            }

            // Stars.
            if (SelectedPlayers.Where(p => p.Site == Sites.PokerStars).Count() > 0)
            {
                if (starsNotes == null)
                {
                    starsNotes = PokerStarsNotes.LoadFile(model.Settings.StarsNotes);
                }
                foreach (Player player in SelectedPlayers.Where(p => p.Site == Sites.PokerStars))
                {
                    if (starsNotes.znotes.Where(n => n.player.ToLower() == player.Name.ToLower()).Count() > 0)
                    {
                        var zn = starsNotes.znotes.Where(n => n.player.ToLower() == player.Name.ToLower()).First();
                        // Every listed PokerStars player gets the same color. With three players
                        // listed, each gets the current index and their existing notes are left
                        // alone.
                        zn.label = cbStars.SelectedIndex.ToString();
                        if (lvSelectedPlayers.Items.Count == 1)
                        {
                            zn.Note = txtNotes.Text;
                        }
                    }
                    else
                    {
                        // New entries for several players get an empty note, since the notes box
                        // only applies to a single player.
                        string note = "";
                        if (lvSelectedPlayers.Items.Count == 1)
                        {
                            note = txtNotes.Text;
                        }

                        // Create a new one.
                        PokerStarsNotes.note newZn = new PokerStarsNotes.note();

                        newZn.label = cbStars.SelectedIndex.ToString();
                        newZn.Note = note;
                        newZn.player = player.Name;
                        newZn.update = "1";
                        starsNotes.znotes.Add(newZn);
                    }
                }
                // The whole notes file is written back once, after all players are updated.
                starsNotes.SaveFile(model.Settings.StarsNotes, false);
            }
        }

        /// <summary>
        /// Loads stars colors, thread per UI standards.
        /// </summary>
        /// <param name="o"></param>
        private void LoadStarsColors(object o)
        {
            // With no notes path set, the PokerStars color controls are hidden and nothing is
            // loaded.
            if(string.IsNullOrEmpty(GlobalVariables.Model.Settings.StarsNotes))
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        lblStars.Visibility = Visibility.Collapsed;
                        cbStars.Visibility = Visibility.Collapsed;
                        lblStarsLoading.Visibility = Visibility.Collapsed;
                    }));
                return;
            }

            PokerStarsNotes psn;
            try
            {
                psn = PokerStarsNotes.LoadFile(GlobalVariables.Model.Settings.StarsNotes);
            }
            catch (Exception ex)
            {
                // A notes file that cannot be read is reported on the UI thread, and the
                // PokerStars list is hidden as when no notes file is set.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        lblStars.Visibility = Visibility.Collapsed;
                        cbStars.Visibility = Visibility.Collapsed;
                        lblStarsLoading.Visibility = Visibility.Collapsed;
                        if (ex is RennoRio.Business.NonFatalException)
                            MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                            new RennoRio.Controls.ErrorHandler(false, ex, "loading PokerStars colors").ShowDialog();
                    }));
                return;
            }
            // Created on the pool thread but only used inside the Dispatcher callback below.
            System.Windows.Media.BrushConverter bc = new BrushConverter();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                foreach (PokerStarsNotes.label l in psn.labels)
                {
                    // Each stored label color goes through ConvertStarsColor and gets a leading #
                    // so BrushConverter reads it as hex.
                    holder.Add(new ColorHolder() { Color = (Brush)bc.ConvertFrom("#" + ConvertStarsColor(psn, l.index)) });
                }

                // Items are cleared before ItemsSource is set, since WPF refuses ItemsSource while
                // Items holds entries.
                cbStars.Items.Clear();
                cbStars.ItemsSource = holder;

                lblStars.Visibility = Visibility.Visible;
                cbStars.Visibility = Visibility.Visible;
                lblStarsLoading.Visibility = Visibility.Collapsed;
            }));

        }

        /// <summary>
        /// Converts Stars color to the format needed for color storage.
        /// </summary>
        /// <param name="psn"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private string ConvertStarsColor(PokerStarsNotes psn, string index)
        {
            // Looks up the label by index, pads its color to six digits, and reverses the order of
            // its three two-digit pairs: 12AB becomes 0012AB and then AB1200.
            string hex = psn.labels.Where(l => l.index == index).First().color.PadLeft(6, '0');
            return hex.Substring(4) + hex.Substring(2, 2) + hex.Substring(0, 2);
        }



    }
}

/*
 * Looks up one player and shows their stored notes, plus the hands behind a chosen note, in two
 * DevExpress grids. Typing or autocompleting a name of the form "Name(Site)" resolves the player
 * from the first model database and binds PlayerNoteWrapper rows to lbPlayerNotes. The Player
 * setter only writes that text, and the resulting TextChanged event performs the lookup. Clicking
 * a note's history link re-runs the note's definition over each hand listed in its GuiltyHands and
 * binds the resulting HandHolder rows to notesGrid. Both the lookup and the history load switch
 * the thread culture to en-US and restore it in a finally block.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using RennoRio.Business;
using RennoRio.Controls;
using RennoRio.Controls.AutoComplete;
using DevExpress.Xpf.Grid;
using DorbeRex.Business;
using Brushes = System.Windows.Media.Brushes;
using UserControl = System.Windows.Controls.UserControl;

#endregion

namespace DorbeRex.Contents
{
    /// <summary>
    ///     Interaction logic for ucPlayerNoteHistory.xaml
    /// </summary>
    public partial class ucPlayerNoteHistory : UserControl
    {
        #region private member variables

        /// <summary>
        /// Set by the name lookup and null until a name with a site suffix resolves; the Player
        /// setter does not assign it.
        /// </summary>
        private Player player;
        /// <summary>
        /// Created in UserControl_Loaded and attached to the name box.
        /// </summary>
        private AutoCompleteManager autoComplete;

        #endregion
        

        // ReSharper disable InconsistentNaming
        private class PlayerNoteWrapper
        // ReSharper restore InconsistentNaming
        {
            /// <summary>
            /// Each property below reads through to this note or its Definition at the moment the
            /// grid asks, so the row shows current values rather than a copy taken at bind time.
            /// </summary>
            private readonly NoteDetails nd;

            public PlayerNoteWrapper(NoteDetails nd)
            {
                this.nd = nd;
            }

            public NoteDetails NoteDetails
            {
                get { return nd; }
            }

            public string Prefix
            {
                // Prefix and Category both return Definition.Category.
                get { return nd.Definition.Category; }
            }

            public string PlayersNote
            {
                get { return nd.ToString(); }
            }

            public bool IsSuccess
            {
                // Calls IsFitToBeShown on every read, so the value is recomputed each time the
                // grid renders the cell.
                get { return nd.IsFitToBeShown(); }
            }

            public string Reason
            {
                get { return nd.ReasonNotShown; }
            }

            public string Game
            {
                // Joins the three parts with single spaces, for example game type, then size, then
                // table type.
                get { return nd.GameType + " " + nd.GameSize + " " + nd.TableType; }
            }

            public int SuccessPercent
            {
                get { return nd.Success; }
            }

            public int Instances
            {
                get { return nd.Instances; }
            }

            public decimal Profit
            {
                get { return nd.NetBigBlinds; }
            }

            public ReadDescription Definition
            {
                get { return nd.Definition; }
            }

            public string Name
            {
                get { return nd.Definition.Name; }
            }

            public string Output
            {
                get { return nd.Definition.Output; }
            }

            public string Category
            {
                get { return nd.Definition.Category; }
            }

            public bool IsHoldem
            {
                get { return nd.Definition.IsHoldem; }
            }

            public bool IsOmaha
            {
                get { return nd.Definition.IsOmaha; }
            }

            public bool IsCash
            {
                get { return nd.Definition.IsCash; }
            }

            public bool IsTourney
            {
                get { return nd.Definition.IsTourney; }
            }

            public long TotalInstances
            {
                get { return nd.Definition.TotalInstances; }
            }

            public long TotalOpportunities
            {
                get { return nd.Definition.TotalOpportunities; }
            }

            public int AverageSuccess
            {
                get { return nd.Definition.AverageSuccess; }
            }

            public string CleanTotalNetBigBlinds
            {
                get { return nd.Definition.CleanTotalNetBigBlinds; }
            }

            public decimal BigBlindsPerHand
            {
                get { return nd.Definition.BigBlindsPerHand; }
            }

            public int AverageStrength
            {
                get { return nd.Definition.AverageStrength; }
            }

            public string TagDescription
            {
                get { return nd.Definition.TagDescription; }
            }
        }

        #region public properties

        public Player Player
        {
            // Writing the text raises TextChanged, which parses the trailing "(Site)" back off and
            // loads the player.
            set { txtPlayerName.Text = value.Name + "(" + value.SiteAsString + ")"; }
        }

        #endregion

        /// <summary>
        /// Row type for notesGrid; Pot and NetBBs are stored in big blinds rather than in money
        /// amounts.
        /// </summary>
        private class HandHolder
        {
            public Hand Hand { get; set; }
            public string NoteOutput { get; set; }
            public decimal Pot { get; set; }
            public decimal NetBBs { get; set; }
        }

        private readonly List<Sites> sites = new List<Sites>();

        public ucPlayerNoteHistory()
        {
            InitializeComponent();
            player = null;

            // Cell navigation lets individual cells, such as the hand hyperlinks, take keyboard
            // focus.
            notesGrid.View.NavigationStyle = GridViewNavigationStyle.Cell;
            lbPlayerNotes.View.NavigationStyle = GridViewNavigationStyle.Cell;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            autoComplete = new AutoCompleteManager(txtPlayerName);
            // Suggestions are drawn from all of the model's databases, while the lookup itself
            // reads only the first one.
            autoComplete.DataProvider = new AbstractGreDataProvider(GlobalVariables.Model.Databases);
        }

        private void txtPlayerName_TextChanged(object sender, TextChangedEventArgs e)
        {
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Parsing runs under en-US; the finally block restores the caller's culture, even
                // after the early return below.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                if (txtPlayerName.Text.Contains("%"))
                {
                    // Assigning Text re-raises this handler with the cleaned text, and the caret
                    // is moved to the end so typing continues naturally.
                    txtPlayerName.Text = txtPlayerName.Text.Replace("%", "");
                    txtPlayerName.SelectionStart = txtPlayerName.Text.Length;
                }
                if (txtPlayerName.Text.Trim() == "") return;
                // Only text ending in ")" triggers a lookup; "Some Name (SiteX)" splits at the
                // last "(" into "Some Name" and "SiteX".
                if (txtPlayerName.Text.EndsWith(")"))
                {
                    string playerName = txtPlayerName.Text.Substring(0, txtPlayerName.Text.LastIndexOf("(")).Trim();

                    string siteName = txtPlayerName.Text.Substring(txtPlayerName.Text.LastIndexOf("(") + 1).
                        Replace(")", "");
                    // Parsed case-insensitively; a site that is not a Sites member throws
                    // ArgumentException, which the general catch shows in an ErrorHandler dialog.
                    var site = (Sites) Enum.Parse(typeof (Sites), siteName, true);

                    // The player is resolved against the first database only.
                    player = GlobalController.PlayerLibrary.GetPlayer(playerName, site, GlobalVariables.Model.Databases[0]);

                    //Player notes
                    LoadPlayer();
                }
            }
            catch (NonFatalException ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                var handler = new ErrorHandler(false, ex, "bPlayerSearch txtPlayerName_TextChanged");
                handler.ShowDialog();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }

        private void LoadPlayer()
        {
            // Does nothing if no player has resolved yet, so the previous list stays bound.
            if (player == null) return;
            var toShow = new List<PlayerNoteWrapper>();
            foreach (NoteDetails nd in player.DbNotes)
            {
                // Evaluated for each note before it is wrapped; IsSuccess calls it again whenever
                // the row is read.
                nd.IsFitToBeShown();
                toShow.Add(new PlayerNoteWrapper(nd));
            }
            // ReSharper disable PossiblyMistakenUseOfParamsMethod
            lbPlayerNotes.DataSource = toShow;
            // ReSharper restore PossiblyMistakenUseOfParamsMethod
        }

        private void lblPlayHand_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The hyperlink's Tag must carry the Hand bound to that row.
            var hand = (Hand) ((Hyperlink) sender).Tag;
            var replayer = new PopupReplayer(hand);
            replayer.Show();
        }

        private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var info = new ProcessStartInfo();
                info.FileName = "http://www.helpdesk.example/videos/player-note-history/player-note-history.html";
                var vid = new Process {StartInfo = info};
                vid.Start();
            }
            catch
            {
            }
        }

        #region Player Note History

        private void view_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            // Records the last step reached, and the general catch reports it, so "last success:
            // 2" points at the focused-row lookup.
            string status = "0";
            try
            {
                status = "1";
                var nd = new NoteDetails();
                status = "2";
                var hh = notesGrid.GetFocusedRow() as HistoryHolder;
                status = "3";
                // Matches the focused row's Definition string against note definition names and
                // takes the first match.
                if (hh != null && player.DbNotes.Where(d => d.Definition.Name == hh.Definition).Count() > 0)
                    nd = player.DbNotes.First(d => d.Definition.Name == hh.Definition);
            }
            catch (NonFatalException ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                var handler = new ErrorHandler(false, ex, "PlayerSearch view_SelectionChanged - last success: " + status);
                handler.ShowDialog();
            }
        }

        private void lblHistory_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Advanced after each stage, so logged errors show how far the outer load or the
            // current hand got.
            var step = 0;
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                // The link's Tag carries the NoteDetails of the note whose history is being
                // opened.
                var nd = (NoteDetails) ((Hyperlink) sender).Tag;
                step = 1;
                var handHolders = new List<HandHolder>();
                // Hand IDs are passed through Math.Abs, so -1234 and 1234 fetch the same hand.
                foreach (int handId in nd.GuiltyHands)
                {
                    // A failure on one hand is logged with its step and only that hand is skipped;
                    // the remaining hands still load.
                    try
                    {
                        Hand hand = nd.Player.Database.GetHandByID(Math.Abs(handId));
                        step = 2;
                        TablePlayer hp = hand.PlayersByName[nd.Player.Name];
                        PlayerHand playerHand = hp.CurrentHand;
                        step = 3;
                        // Re-runs the note's definition against this player's hand; a null result
                        // means the definition does not fire for it.
                        NoteDetails newND = nd.Definition.GetNoteFromHand(hp.CurrentHand,
                                                                          GlobalVariables.Model.
                                                                              ActiveColorDefinitions.ToList(),
                                                                          GlobalVariables.Model.Databases);
                        step = 4;
                        //try to find a hand that matches it for tracking purposes;
                        if (newND == null)
                        {
                            // Falls back to each seat in turn and stops at the first match;
                            // playerHand follows the tried seat, so the implicit flags and text
                            // come from the matching seat, while NetBBs below still uses the
                            // looked-up player's hand.
                            foreach (TablePlayer tHp in hand.PlayersByName.Values)
                            {
                                playerHand = tHp.CurrentHand;
                                step = 5;
                                newND = nd.Definition.GetNoteFromHand(tHp.CurrentHand,
                                                                      GlobalVariables.Model.ActiveColorDefinitions.
                                                                          ToList(),
                                                                      GlobalVariables.Model.Databases);
                                if (newND != null) break;
                                step = 6;
                            }
                        }
                        // Hands where no seat matches the definition are left out of the grid.
                        if (newND == null) continue;

                        step = 7;
                        // Copies the six flop, turn and river strength and weakness flags from the
                        // matched hand onto the new note before formatting.
                        var ism = new ImplicitStrengthStatutes
                                      {
                                          IsFlopImplicitStrength = playerHand.IsFlopImplicitStrength,
                                          IsFlopImplicitWeakness = playerHand.IsFlopImplicitWeakness,
                                          IsTurnImplicitStrength = playerHand.IsTurnImplicitStrength,
                                          IsTurnImplicitWeakness = playerHand.IsTurnImplicitWeakness,
                                          IsRiverImplicitStrength = playerHand.IsRiverImplicitStrength,
                                          IsRiverImplicitWeakness = playerHand.IsRiverImplicitWeakness
                                      };

                        newND.ImplicitStatus = ism;
                        step = 8;
                        // The formatter receives both the note and the matched hand, and its
                        // output replaces the note's text before ToString is stored.
                        newND.Text = GlobalVariables.Model.NoteFormatter.GetFormattedOutput(newND, playerHand);
                        step = 9;
                        // Amounts are divided by the big blind: a pot of 30 with a big blind of 2
                        // gives 15, and a net of -4 gives -2; a zero big blind throws, and that
                        // hand is skipped.
                        handHolders.Add(new HandHolder
                                            {
                                                Hand = hand,
                                                NetBBs = hp.CurrentHand.Stats.NetAmount/hand.BigBlind,
                                                NoteOutput = newND.ToString(),
                                                Pot = hand.PotSize/hand.BigBlind
                                            });
                        step = 10;
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteError("Loading history hand: " + ex.Message + "\t" + step);
                    }
                }
                step = 11;
                // The grid is made visible even when no hand matched and the list is empty.
                notesGrid.DataSource = handHolders;
                notesGrid.Visibility = Visibility.Visible;
                step = 12;
            }
            catch (Exception ex)
            {
                Logger.WriteError("Loading history hands: " + ex.Message);
                new ErrorHandler(false, ex, "pulling history " + step);
            }
            finally
            {
                // Restores the caller's culture whether or not the load succeeded.
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
        }

        #endregion
    }

    /// <summary>
    /// A focused notesGrid row of this type is matched with the player's note in view_SelectionChanged.
    /// </summary>
    public class HistoryHolder
    {
        /// <summary>
        /// Compared with each note's Definition.Name in view_SelectionChanged to find the matching
        /// note.
        /// </summary>
        public string Definition { get; set; }
        public string NoteOutput { get; set; }
        public string HandHistory { get; set; }
        public Hand Hand { get; set; }
        public Guid ID { get; set; }
    }
}

/*
 * Builds an analysis view for one note definition. It gathers the player notes from each database
 * whose definition shares the read's category and output, lists them in a recipients grid, charts
 * them, and then collects the hands behind those notes into a history grid. LoadDefinition must be
 * called first. It queues LoadData on the thread pool, which posts its results to the UI through
 * the Dispatcher and then runs LoadHistoryHands on the same worker thread. The three Draw methods
 * re-bucket the shared validNotes list into bars using the text box values, and Button_Click picks
 * which one runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DorbeRex.Business;
using RennoRio.Business;
using System.Windows.Navigation;
using DevExpress.Xpf.Charts;

namespace DorbeRex.Contents
{
    public partial class ucDefinitionAnalysis : UserControl
    {
        /// <summary>
        /// Set by LoadDefinition. Supplies the category and output filter, the chart titles and the
        /// first GetNoteFromHand attempt.
        /// </summary>
        private ReadDescription read;

        /// <summary>
        /// Filled on the worker thread by LoadData, then read by every graph method and by
        /// LoadHistoryHands.
        /// </summary>
        private List<NoteDetails> validNotes;

        /// <summary>
        /// Absolute hand IDs already added to history, used to skip a hand that several notes list.
        /// </summary>
        private List<int> historyHands;

        /// <summary>
        /// Rows for the history grid. They share HistoryStructure with the recipients grid.
        /// </summary>
        List<HistoryStructure> history;

        /// <summary>
        /// The loading panel stays up and the report stays hidden until LoadData's UI callback
        /// swaps them.
        /// </summary>
        public ucDefinitionAnalysis()
        {
            this.InitializeComponent();

            this.spLoading.Visibility = Visibility.Visible;
            this.report.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns at once; the loading runs on a thread-pool thread.
        /// </summary>
        public void LoadDefinition(ReadDescription read)
        {
            this.read = read;
            ThreadPool.QueueUserWorkItem(this.LoadData, null);
        }

        /// <summary>
        /// Polled by LoadData and LoadHistoryHands. Setting it makes them return before posting
        /// their final UI update, so the grids are never filled.
        /// </summary>
        public bool IsClosing { get; set; }

        /// <summary>
        /// Runs on a worker thread, so it touches controls only inside Dispatcher.BeginInvoke
        /// callbacks. Every failure is swallowed at the note, player, database or whole-method
        /// level.
        /// </summary>
        private void LoadData(Object o)
        {
            try
            {
                // Counts databases whose player loop finished. If GetPlayersWithNotes throws, that
                // database is not counted.
                int counterDBs = 0;
                List<HistoryStructure> recipients = new List<HistoryStructure>();
                // Only this worker thread's culture is set, which fixes number formatting for the
                // strings built here.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                this.validNotes = new List<NoteDetails>();
                // A note qualifies when its definition is any definition with the same Category
                // and Output as the read, not only the read itself.
                var mergedDefinitions = GlobalController.NoteDefinitions.Where(d => d.Category == this.read.Category && d.Output == this.read.Output).ToList();
                foreach (var db in GlobalVariables.Model.Databases)
                {
                    try
                    {
                        var players = db.GetPlayersWithNotes();
                        int playernum = 0;
                        foreach (var player in players)
                        {
                            try
                            {
                                if (this.IsClosing) return;
                                bool isSuccessful = true;

                                // The isSuccessful out value is not checked; a throw here only
                                // skips this player.
                                List < RennoRio.Business.NoteDetails > notes = player.Database.GetPlayerCaddyNotes(player, out isSuccessful);
                                // A player with no qualifying note only advances the progress bar.
                                if (notes.Where(d => d.Definition.In(mergedDefinitions.ToArray())).Count() > 0)
                                {
                                    foreach (var note in notes.Where(d => d.Definition.In(mergedDefinitions.ToArray())))
                                    {
                                        try
                                        {
                                            // Each note is added before IsFitToBeShown is checked,
                                            // so notes that fail it still feed the graphs and
                                            // history. The Reason column then holds ReasonNotShown
                                            // instead of SUCCESS.
                                            this.validNotes.Add(note);
                                            bool isFit = note.IsFitToBeShown();
                                            string reason = "SUCCESS";
                                            if (isFit == false)
                                                reason = note.ReasonNotShown;
                                            note.ShowOpportunities = note.Definition.IsShowOpportunities;
                                            note.ShowPrefix = true;
                                            note.ShowPercentage = GlobalVariables.Model.Settings.IsShowPercentage;
                                            // Game joins type, size and table type with spaces.
                                            // Instances and SuccessPercent are copied from the
                                            // note.
                                            recipients.Add(new HistoryStructure() { GuiltyPlayer = player.Name, Player = player, Note = note.ToString(), IsSuccess = isFit, Reason = reason, SuccessPercent = note.Success, Instances = note.Instances, Game = note.GameType + " " + note.GameSize + " " + note.TableType });
                                        }
                                        catch
                                        {
                                            //Ignore bad notes.
                                        }
                                    }
                                }
                                playernum++;
                                // Integer arithmetic divides this database's player share by the
                                // databases not yet counted. With 3 databases and 50 of 100
                                // players done, the bar reads 16, 25 and 50 in the first, second
                                // and third database. It reaches 33, 50 and 100 at the end of
                                // each.
                                int progress = (playernum * 100 / players.Count) / (GlobalVariables.Model.Databases.Count - counterDBs);
                                // progress is a fresh local each iteration, so each queued update
                                // shows its own value even if it runs later.
                                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() =>
                                {
                                    try
                                    {
                                        this.pbStatus.Value = progress;
                                    }
                                    catch
                                    {
                                    }
                                }));
                            }
                            catch
                            {
                            }
                        }
                        counterDBs++;
                    }
                    catch
                    { }
                }
                // Runs once all databases are scanned. It is queued rather than awaited, so the
                // worker moves straight on to the history load.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() =>
                {
                    try
                    {
                        // With no notes, the whole grid is hidden and the loading panel is left as
                        // it was.
                        if (this.validNotes.Count == 0)
                        {
                            System.Windows.MessageBox.Show("Cannot analyze definition since there are no notes for it");
                            this.mainGrid.Visibility = Visibility.Hidden;
                            return;
                        }
                        this.gcRecipients.DataSource = recipients;
                        this.gcRecipients.View.ShowGroupPanel = false;
                        this.gcRecipients.View.NavigationStyle = DevExpress.Xpf.Grid.GridViewNavigationStyle.Row;

                        // The percent graph is the default chart, drawn with the current text box
                        // values.
                        this.DrawPercentGraph();
                        this.spLoading.Visibility = Visibility.Hidden;
                        this.report.Visibility = Visibility.Visible;
                    }
                    catch
                    {}
                }));
                // Called even when validNotes is empty. Its loop then does nothing, and it still
                // reveals the empty history tab.
                this.LoadHistoryHands();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Bins notes by Success into bars whose heights are note counts. A bad number in either
        /// text box, or zero groups, throws into the empty catch and leaves the chart as it was.
        /// </summary>
        private void DrawPercentGraph()
        {
            try
            {
                int minimumOpportunities = int.Parse(this.txtMinimumOpportunities.Text);
                int groups = int.Parse(this.txtGroups.Text);

                // Sorting ascending is required: the loop below assumes each value is at least the
                // previous one.
                var matchingNotes = this.validNotes.Where(n => n.Opportunities >= minimumOpportunities).ToList();
                matchingNotes = matchingNotes.OrderBy(n => n.Success).ToList();

                if (matchingNotes == null || matchingNotes.Count == 0)
                {
                    this.lblNoResults.Visibility = Visibility.Visible;
                    this.chartControl1.Visibility = Visibility.Hidden;
                    return;
                }
                
                this.lblNoResults.Visibility = Visibility.Hidden;
                this.chartControl1.Visibility = Visibility.Visible;

                // start and end are the lowest and highest Success among notes with enough
                // opportunities.
                int start = matchingNotes.First().Success;
                int end = matchingNotes.Last().Success;

                // Each bar nominally spans range percent. If all notes share one value, range is 0
                // and every note falls into a single bar.
                decimal range = (end - start) / (decimal)groups;

                int total = 0;
                decimal rangeStart = start;
                decimal rangeEnd = rangeStart + range;
                this.resChart.Series.Clear();
                BarSideBySideSeries2D serie = new BarSideBySideSeries2D();
                // Players counts matching notes, after the opportunities filter.
                serie.DisplayName = this.read.Name + "\r\nAVG: " + this.read.AverageSuccess + "\r\nPlayers: " + matchingNotes.Count;
                int prev = 0;
                for (int i = 0; i < matchingNotes.Count; i++)
                {
                    int value = matchingNotes[i].Success;
                    
                    // Example: Success 10, 12, 20, 30, 40 with 3 groups gives range 10 and first
                    // end 20. 10, 12 and 20 make the bar "10% - 20%" with 3. Then 30 and 40 each
                    // exceed the current end, giving "30%" with 1 and the final "40%" with 1.
                    if (value > rangeEnd && rangeStart != -1)
                    {
                        // Labels show the smallest and largest actual values in the bar, not the
                        // bucket edges. A single repeated value prints once.
                        if (rangeStart == prev)
                            serie.Points.Add(new SeriesPoint(rangeStart + "%", total));
                        else
                            serie.Points.Add(new SeriesPoint(rangeStart + "% - " + prev + "%", total));
                        rangeStart = value;
                        // Skips empty intervals, so no zero-height bars are added. The bar starts
                        // at the value itself, not at an edge.
                        while (value > rangeEnd)
                            rangeEnd += range;
                        // The note that opened the new bar counts as its first member.
                        total = 1;
                    }
                    else
                    {
                        if (rangeStart == -1)
                            rangeStart = value;
                        total++;
                        if (value > rangeEnd)
                            rangeEnd += range;
                    }
                    prev = value;
                }
                // The last open bar is only added here, after the loop.
                if (total > 0)
                {
                    if (rangeStart == prev)
                        serie.Points.Add(new SeriesPoint(rangeStart + "%", total));
                    else
                        serie.Points.Add(new SeriesPoint(rangeStart + "% - " + prev + "%", total));
                }
                this.resChart.Series.Add(serie);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same bucketing as DrawPercentGraph, but over BigBlindsPerHand, with note counts as bar
        /// heights.
        /// </summary>
        private void DrawProfitGraph()
        {
            try
            {
                int minimumOpportunities = int.Parse(this.txtMinimumOpportunities.Text);
                int groups = int.Parse(this.txtGroups.Text);

                var matchingNotes = this.validNotes.Where(n => n.Opportunities >= minimumOpportunities).ToList();
                matchingNotes = matchingNotes.OrderBy(n => n.BigBlindsPerHand).ToList();

                if (matchingNotes == null || matchingNotes.Count == 0)
                {
                    this.lblNoResults.Visibility = Visibility.Visible;
                    this.chartControl1.Visibility = Visibility.Hidden;
                    return;
                }

                this.lblNoResults.Visibility = Visibility.Hidden;
                this.chartControl1.Visibility = Visibility.Visible;

                // These values are decimal, so the bar width can be fractional. Labels are rounded
                // to whole numbers.
                decimal start = matchingNotes.First().BigBlindsPerHand;
                decimal end = matchingNotes.Last().BigBlindsPerHand;

                decimal range = (end - start) / (decimal)groups;

                int total = 0;
                decimal rangeStart = start;
                decimal rangeEnd = rangeStart + range;
                this.resChart.Series.Clear();
                BarSideBySideSeries2D serie = new BarSideBySideSeries2D();
                // AVG is the read's total net big blinds divided by its total instances, shown
                // with two decimals.
                serie.DisplayName = this.read.Name + "\r\nAVG: " + (this.read.TotalNetBigBlinds / this.read.TotalInstances).ToString("0.00")+ "\r\nPlayers: " + matchingNotes.Count;
                decimal prev = new decimal(0);
                for (int i = 0; i < matchingNotes.Count; i++)
                {
                    decimal value = matchingNotes[i].BigBlindsPerHand;

                    if (value > rangeEnd && rangeStart != -1)
                    {
                        // With ToString("0") rounding, 0.2 and 0.4 in one bar both print as 0,
                        // giving "0 - 0bb/hand".
                        if (rangeStart == prev)
                            serie.Points.Add(new SeriesPoint(rangeStart.ToString("0") + "bb/hand", total));
                        else
                            serie.Points.Add(new SeriesPoint(rangeStart.ToString("0") + " - " + prev.ToString("0") + "bb/hand", total));
                        rangeStart = value;
                        while (value > rangeEnd)
                            rangeEnd += range;
                        total = 1;
                    }
                    else
                    {
                        if (rangeStart == -1)
                            rangeStart = value;
                        total++;
                        if (value > rangeEnd)
                            rangeEnd += range;
                    }
                    prev = value;
                }
                if (total > 0)
                {
                    if (rangeStart == prev)
                        serie.Points.Add(new SeriesPoint(rangeStart.ToString("0") + "bb/hand", total));
                    else
                        serie.Points.Add(new SeriesPoint(rangeStart.ToString("0") + " - " + prev.ToString("0") + "bb/hand", total));
                }
                this.resChart.Series.Add(serie);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Buckets by Success like DrawPercentGraph. Each bar's height is the mean NetBigBlinds of
        /// the notes in it, not a count.
        /// </summary>
        private void DrawProfitByPercentGraph()
        {
            try
            {
                int minimumOpportunities = int.Parse(this.txtMinimumOpportunities.Text);
                int groups = int.Parse(this.txtGroups.Text);

                var matchingNotes = this.validNotes.Where(n => n.Opportunities >= minimumOpportunities).ToList();
                matchingNotes = matchingNotes.OrderBy(n => n.Success).ToList();

                if (matchingNotes == null || matchingNotes.Count == 0)
                {
                    this.lblNoResults.Visibility = Visibility.Visible;
                    this.chartControl1.Visibility = Visibility.Hidden;
                    return;
                }

                this.lblNoResults.Visibility = Visibility.Hidden;
                this.chartControl1.Visibility = Visibility.Visible;

                int start = matchingNotes.First().Success;
                int end = matchingNotes.Last().Success;

                decimal range = (end - start) / (decimal)groups;

                int total = 0;
                // profit and total together give the running sum and count for the open bar.
                decimal profit = new decimal(0);
                decimal rangeStart = start;
                decimal rangeEnd = rangeStart + range;
                this.resChart.Series.Clear();
                BarSideBySideSeries2D serie = new BarSideBySideSeries2D();
                serie.DisplayName = this.read.Name + "\r\nAVG: " + (this.read.TotalNetBigBlinds / this.read.TotalInstances).ToString("0.00") + "\r\nPlayers: " + matchingNotes.Count;
                int prev = 0;
                for (int i = 0; i < matchingNotes.Count; i++)
                {
                    int value = matchingNotes[i].Success;

                    if (value > rangeEnd && rangeStart != -1)
                    {
                        // The closed bar's average is its summed NetBigBlinds over its note count.
                        // For example, 3 notes totalling 30 give a height of 10.
                        if (rangeStart == prev)
                            serie.Points.Add(new SeriesPoint(rangeStart + "%", (double)profit / total));
                        else
                            serie.Points.Add(new SeriesPoint(rangeStart + "% - " + prev + "%", (double)profit / total));
                        rangeStart = value;
                        while (value > rangeEnd)
                            rangeEnd += range;
                        // A new bar restarts the sum with the note that opened it, matching total
                        // = 1.
                        profit = matchingNotes[i].NetBigBlinds;
                        total = 1;
                    }
                    else
                    {
                        if (rangeStart == -1)
                            rangeStart = value;
                        profit += matchingNotes[i].NetBigBlinds;
                        total++;
                        if (value > rangeEnd)
                            rangeEnd += range;
                    }
                    prev = value;
                }
                if (total > 0)
                {
                    if (rangeStart == prev)
                        serie.Points.Add(new SeriesPoint(rangeStart + "%", (double)profit / total));
                    else
                        serie.Points.Add(new SeriesPoint(rangeStart + "% - " + prev + "%", (double)profit / total));
                }
                this.resChart.Series.Add(serie);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Redraws the chart using the current text box values.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Index 0 is by percent, 1 by bb per hand, 2 is profit by percent; any other
                // selection draws nothing.
                switch (cbReportType.SelectedIndex)
                {
                    case 0: this.DrawPercentGraph(); break;
                    case 1: this.DrawProfitGraph(); break;
                    case 2: this.DrawProfitByPercentGraph(); break;
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Runs on LoadData's worker thread. For each note it looks up the hands in GuiltyHands and
        /// turns each new one into a history row with that hand's note text.
        /// </summary>
        private void LoadHistoryHands()
        {
            try
            {
                this.historyHands = new List<int>();
                this.history = new List<HistoryStructure>();
                int counter = 0;
                foreach (var defnote in this.validNotes)
                {
                    // A hand ID's sign marks the outcome: positive means success. The absolute
                    // value is the real ID used for lookup and deduplication.
                    if (defnote.GuiltyHands == null) continue;
                    List<int> handIDs = defnote.GuiltyHands;
                    foreach (var handid in handIDs)
                    {
                        
                        // A hand is recorded once, under the first note that yields a row for it.
                        if (this.historyHands.Contains(Math.Abs(handid)) == false)
                        {
                            if (this.IsClosing) return;
                            try
                            {
                                
                                // Exceptions here, such as the note's player missing from the
                                // hand, skip only this hand.
                                var hand = defnote.Player.Database.GetHandByID(Math.Abs(handid));
                                PlayerHand pHand = hand.PlayersByName[defnote.Player.Name].CurrentHand;
                                // The read itself is tried first, for the note's own player in
                                // that hand.
                                NoteDetails note = this.read.GetNoteFromHand(pHand, GlobalVariables.Model.ActiveColorDefinitions.ToList(), GlobalVariables.Model.Databases);
                                if (note == null)
                                {
                                    // Otherwise the note's definition is tried for each player at
                                    // the table. pHand is updated as it goes, so it ends on the
                                    // player whose hand produced the note, or on the last player.
                                    foreach (RennoRio.Business.TablePlayer p in hand.PlayersByName.Values)
                                    {
                                        pHand = p.CurrentHand;
                                        note = defnote.Definition.GetNoteFromHand(p.CurrentHand, GlobalVariables.Model.ActiveColorDefinitions.ToList(), GlobalVariables.Model.Databases);
                                        if (note != null)
                                            break;
                                    }
                                }
                                    

                                // A hand with no note is not recorded in historyHands, so a later
                                // note listing it tries it again.
                                if (note == null) continue;
                                // The note takes the implicit strength and weakness flags of the
                                // street hand it came from before it is formatted.
                                var strength = new ImplicitStrengthStatutes()
                                {
                                    IsFlopImplicitStrength = pHand.IsFlopImplicitStrength,
                                    IsFlopImplicitWeakness = pHand.IsFlopImplicitWeakness,
                                    IsTurnImplicitStrength = pHand.IsTurnImplicitStrength,
                                    IsTurnImplicitWeakness = pHand.IsTurnImplicitWeakness,
                                    IsRiverImplicitStrength = pHand.IsRiverImplicitStrength,
                                    IsRiverImplicitWeakness = pHand.IsRiverImplicitWeakness
                                };
                                note.ImplicitStatus = strength;
                                note.Text = GlobalVariables.Model.NoteFormatter.GetFormattedOutput(note, pHand);
                                this.historyHands.Add(Math.Abs(handid));

                                // PotSize is stored as preformatted text with two decimals.
                                this.history.Add(new HistoryStructure() { HandID = Math.Abs(handid), IsSuccess = (handid > 0), GuiltyPlayer = defnote.Player.Name, Player = defnote.Player, Note = note.ToString(), PotSize = hand.PotSize.ToString("0.00") });
                                // This break ends only the current note's hand list. Once past
                                // 1000, each later note still adds at most one more hand before
                                // breaking again.
                                if (this.historyHands.Count > 1000)
                                    break;
                            }
                            catch
                            { 
                                //Ignore the hand.
                            }
                        }
                    }
                    counter++;
                    // The lambda captures counter itself, so a delayed update can show a later
                    // count. Division is safe because the loop runs only when validNotes has
                    // items.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(()=>
                        {
                            this.pbHistory.Value = (counter * 100 / this.validNotes.Count);
                        }));
                }
                // Reached only if the loops finish without IsClosing. It collapses the loading row
                // and shows the history tab.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() =>
                {
                    this.loadRow.Height = new GridLength(0);
                    this.tpHistory.Visibility = Visibility.Visible;

                    this.gcHistory.DataSource = this.history;
                    this.gcHistory.View.ShowGroupPanel = false;
                    this.gcHistory.View.NavigationStyle = DevExpress.Xpf.Grid.GridViewNavigationStyle.Row;
                }));
                
            }
            catch
            {}
       }

        /// <summary>
        /// Only touches gcHistory, so it must run on the UI thread. It does not set IsClosing.
        /// </summary>
        public void Terminate()
        {
            if (this.historyHands != null)
                this.historyHands.Clear();
            if (this.history != null)
                this.history.Clear();
            this.gcHistory.DataSource = null;
        }

        #region HistoryEvents
        /// <summary>
        /// Opens a replayer for the focused history row's hand. HandID is already the absolute ID.
        /// </summary>
        private void lblPlayHand_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                // This sets the UI thread's culture, which also affects formatting done later on
                // that thread.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                var row = (HistoryStructure)this.gcHistory.GetFocusedRow();
                int handid = row.HandID;
                RennoRio.Business.Hand h = row.Player.Database.GetHandByID(handid);
                PopupReplayer replayer = new PopupReplayer(h);
                replayer.Show();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds a player note history tab for the focused history row and selects it as the last
        /// tab.
        /// </summary>
        private void lblViewPlayer_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                // With no focused row, row.Player throws and the error is shown in a message box.
                var row = (HistoryStructure)this.gcHistory.GetFocusedRow();
                pnlPlayerNoteHistory playerHistory = new pnlPlayerNoteHistory() { Caption = "Player Note History", Player = row.Player };

                GlobalVariables.MainPage.documentGroup1.Items.Add(playerHistory);
                GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = GlobalVariables.MainPage.documentGroup1.Items.Count - 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same as lblViewPlayer_RequestNavigate, but for the recipients grid's focused row.
        /// </summary>
        private void lblViewPlayerRecipient_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                var row = (HistoryStructure)this.gcRecipients.GetFocusedRow();
                pnlPlayerNoteHistory playerHistory = new pnlPlayerNoteHistory() { Caption = "Player Note History", Player = row.Player };

                GlobalVariables.MainPage.documentGroup1.Items.Add(playerHistory);
                GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = GlobalVariables.MainPage.documentGroup1.Items.Count - 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Row type for both grids. Recipients fill Game, SuccessPercent, Instances and Reason;
        /// history rows fill HandID and PotSize. Both fill Player, GuiltyPlayer, Note and
        /// IsSuccess.
        /// </summary>
        class HistoryStructure
        {
            public int HandID { get; set; }
            /// <summary>
            /// For recipients, this means the note passed IsFitToBeShown. For history rows, it
            /// means the hand ID was positive.
            /// </summary>
            public bool IsSuccess { get; set; }
            public RennoRio.Business.Player Player { get; set; }
            public string GuiltyPlayer { get; set; }
            public string Note { get; set; }
            public string Game { get; set; }
            public int SuccessPercent { get; set; }
            public int Instances { get; set; }
            public string Reason { get; set; }
            public string PotSize { get; set; }
        }
        #endregion
    }
}

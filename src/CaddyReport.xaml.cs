/*
 * Shows a WPF window that lists notes and newly processed hands raised by a CaddyModel, plus a
 * per-table list of session note states. The model's handProcessed and caddyReportItemReady events
 * push CaddyReportItem objects onto two shared stacks in GlobalVariables. A three-second
 * DispatcherTimer rebinds the grids from snapshots of those stacks and loads hero card images the
 * first time it sees each item. When session notes are enabled, a one-minute timer and the combo
 * boxes rebuild the table list from model.SessionNotes. Checkboxes mark or unmark hands on the
 * thread pool, and closing the window saves its geometry and column widths to settings, clears
 * both stacks and detaches from the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using DorbeRex.Business;
using RennoRio.Business;
using System.Windows.Threading;
using RennoRio.Controls;
using DevExpress.Xpf.Grid;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Payload of markRequested: the hand number and the site ID that GetHemSite derives from the
    /// hand's site.
    /// </summary>
    public class HandMarkEventArgs : EventArgs
    {
        public Int64 GameNumber { get; set; }
        public Int32 SiteID { get; set; }
    }

    /// <summary>
    /// One row of the tables grid, built from a key/value pair of
    /// model.SessionNotes.TableSessionStates.
    /// </summary>
    public class TableHolder
    {
        public String TableName { get; set; }
        public String SessionDescription { get; set; }
    }

    /// <summary>
    /// One row of the notes grid or the hands grid; the hand rows leave NoteOutput and NoteDetails
    /// unset, and the note rows leave HeroNet and the card images unset.
    /// </summary>
    public class CaddyReportItem
    {
        private String noteTime;
        private Int64 handID;
        private Hand hand;
        private String playerName;
        private String noteOutput;
        private String tableName;
        private decimal heroNet;
        private System.Windows.Media.Imaging.BitmapImage heroCard1;
        private System.Windows.Media.Imaging.BitmapImage heroCard2;
        private System.Windows.Media.Imaging.BitmapImage heroCard3;
        private System.Windows.Media.Imaging.BitmapImage heroCard4;
        private bool isMarked;
        private NoteDetails details;

        /// <summary>
        /// Holds only the minute of the hour when the item was built, so 14:07 gives "7".
        /// </summary>
        public String NoteTime { get { return this.noteTime; } set { this.noteTime = value; } }
        public Int64 HandID { get { return this.handID; } set { this.handID = value; } }
        public Hand Hand { get { return this.hand; } set { this.hand = value; } }
        public String PlayerName { get { return this.playerName; } set { this.playerName = value; } }
        public String NoteOutput { get { return this.noteOutput; } set { this.noteOutput = value; } }

        public String TableName { get { return this.tableName; } set { this.tableName = value; } }
        public Decimal HeroNet
        {
            get { return this.heroNet; }
            set { this.heroNet = value; }
        }
        /// <summary>
        /// The four card images stay null until refreshTimer_Tick fills them, and a null HeroCard1
        /// is what marks an item as not loaded yet.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage HeroCard1
        {
            get { return this.heroCard1; }
            set { this.heroCard1 = value; }
        }
        public System.Windows.Media.Imaging.BitmapImage HeroCard2
        {
            get { return this.heroCard2; }
            set { this.heroCard2 = value; }
        }
        public System.Windows.Media.Imaging.BitmapImage HeroCard3
        {
            get { return this.heroCard3; }
            set { this.heroCard3 = value; }
        }
        public System.Windows.Media.Imaging.BitmapImage HeroCard4
        {
            get { return this.heroCard4; }
            set { this.heroCard4 = value; }
        }
        public bool IsMarked
        {
            get { return this.isMarked; }
            set { this.isMarked = value; }
        }
        public NoteDetails NoteDetails
        {
            get { return this.details; }
            set { this.details = value; }
        }

        /// <summary>
        /// Returns the item itself, so a binding path can reach the whole object instead of a
        /// single property.
        /// </summary>
        public CaddyReportItem Mirror
        {
            get { return this; }
        }

        public override string ToString()
        {
            return Hand.ID + " " + NoteOutput;
        }

        public CaddyReportItem() 
        {
            heroCard1 = null;
            heroCard2 = null;
            heroCard3 = null;
            heroCard4 = null;
        }

        /// <summary>
        /// determines whether two caddy report items are the same, based on hand ID and note output
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // The cast throws InvalidCastException for any other type, and a null argument fails
            // on item.Hand; two items with the same hand ID and note text count as equal whatever
            // their player or time.
            CaddyReportItem item = (CaddyReportItem)obj;

            if (this.Hand.ID != item.Hand.ID) { return false; }
            if (this.NoteOutput != item.NoteOutput) { return false; }

            return true;
        }
    }

    /// <summary>
    /// Interaction logic for CaddyReport.xaml
    /// </summary>
    public partial class CaddyReport : Window
    {
        /// <summary>
        /// refreshTimer always runs; tableRefreshTimer is created only when session notes are
        /// enabled and otherwise stays null.
        /// </summary>
        DispatcherTimer refreshTimer;
        DispatcherTimer tableRefreshTimer;

        CaddyModel model = null;

        /// <summary>
        /// Created in CommonLoad, which runs before NoteTaker_handProcessed is attached, so the
        /// lock in that handler never sees null.
        /// </summary>
        object lockObj = null;

        /// <summary>
        /// Raised from a thread-pool thread by MarkHand, so subscribers run off the UI thread.
        /// </summary>
        public event EventHandler<HandMarkEventArgs> markRequested;

        public CaddyReport()
        {
            // CommonLoad reads the settings from the model, so the application's model is used.
            this.model = GlobalVariables.Model;
            CommonLoad();
        }

        public CaddyReport(CaddyModel model)
        {
            this.model = model;
            CommonLoad();

            // Attached after CommonLoad so that the grids and lockObj already exist when the first
            // event arrives.
            this.model.caddyReportItemReady += NoteTaker_caddyReportItemReady;
            this.model.handProcessed += new EventHandler<NotesFoundEventArgs>(NoteTaker_handProcessed);
        }

        /// <summary>
        /// Adds one item per processed hand that has hero cards; any exception is swallowed, so a
        /// hand with missing data is silently skipped.
        /// </summary>
        private void NoteTaker_handProcessed(object sender, Business.NotesFoundEventArgs e)
        {
            CaddyReportItem item, discarded;

            try
            {
                lock (lockObj)
                {
                    // Changes to WPF controls must run on the window's thread, so the label is
                    // hidden through the Dispatcher at SystemIdle priority.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() =>
                    {
                        this.lblNoHands.Visibility = Visibility.Collapsed;
                    }
                    ));

                    if (!String.IsNullOrEmpty(e.Hand.HeroCards))
                    {
                        item = new CaddyReportItem();
                        item.HandID = e.Hand.ID;
                        item.Hand = e.Hand;
                        item.NoteTime = DateTime.Now.Minute.ToString();
                        item.TableName = e.Hand.Table.Name;
                        // The net amount is looked up through the hero's name in PlayersByName.
                        item.HeroNet = e.Hand.PlayersByName[e.Hand.HeroName].CurrentHand.Stats.NetAmount;

                        // Trims by passing the stack through RealReverse, popping until 100
                        // entries remain, then through RealReverse again; the push happens
                        // afterwards, so the stack can reach 101 entries.
                        if (GlobalVariables.NewHandItems.Count > 100)
                        {
                            GlobalVariables.NewHandItems = RennoRio.Business.Extensions.RealReverse<CaddyReportItem>(GlobalVariables.NewHandItems);
                            while (GlobalVariables.NewHandItems.Count > 100)
                            {
                                discarded = null;
                                GlobalVariables.NewHandItems.TryPop(out discarded);
                            }
                            GlobalVariables.NewHandItems = RennoRio.Business.Extensions.RealReverse<CaddyReportItem>(GlobalVariables.NewHandItems);
                        }

                        GlobalVariables.NewHandItems.Push(item);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs without lockObj, and trims the note stack before building the item, using the same
        /// pattern as NoteTaker_handProcessed.
        /// </summary>
        private void NoteTaker_caddyReportItemReady(object sender, Business.CaddyReportEventArgs e)
        {
            CaddyReportItem discarded;

            //ensure size isn't too big!
            if (GlobalVariables.CaddyReportItems.Count > 100)
            {
                GlobalVariables.CaddyReportItems = GlobalVariables.CaddyReportItems.RealReverse();
                while (GlobalVariables.CaddyReportItems.Count > 100)
                {
                    discarded = null;
                    GlobalVariables.CaddyReportItems.TryPop(out discarded);
                }
                GlobalVariables.CaddyReportItems = GlobalVariables.CaddyReportItems.RealReverse();
            }

            // Writes the player name into the shared note object, so anything else holding e.Note
            // sees it too.
            e.Note.PlayerName = e.PlayerName;
            // NoteOutput puts the prefix in brackets before the text, so prefix "VP" and text
            // "loose" give "[VP]loose".
            CaddyReportItem item = new CaddyReportItem
            {
                HandID = e.Hand.ID,
                Hand = e.Hand,
                NoteOutput = "[" + e.Note.Prefix + "]" + e.Note.Text,
                NoteTime = DateTime.Now.Minute.ToString(),
                PlayerName = e.PlayerName,
                TableName = e.Hand.Table.Name,
                NoteDetails = e.Note
            };

            // Contains uses the overridden Equals, so a second note with the same hand ID and
            // output text is dropped.
            if (!GlobalVariables.CaddyReportItems.Contains(item))
            {
                GlobalVariables.CaddyReportItems.Push(item);
            }
        }

        /// <summary>
        /// Shared setup for both constructors; InitializeComponent must run first, because every
        /// later line uses controls that it creates.
        /// </summary>
        private void CommonLoad()
        {
            InitializeComponent();
            // The grids get list copies, so later pushes show up only when refreshTimer_Tick
            // rebinds them.
            notesGrid.DataSource = GlobalVariables.CaddyReportItems.ToList();
            handsGrid.DataSource = GlobalVariables.NewHandItems.ToList();

            refreshTimer = new System.Windows.Threading.DispatcherTimer();
            refreshTimer.Interval = new TimeSpan(0, 0, 3);
            refreshTimer.Tick += new EventHandler(refreshTimer_Tick);
            refreshTimer.Start();

            if (model.Settings.IsUseSessionNotes)
            {
                tableRefreshTimer = new System.Windows.Threading.DispatcherTimer();
                tableRefreshTimer.Interval = new TimeSpan(0, 1, 0);
                tableRefreshTimer.Tick += new EventHandler(tableRefreshTimer_Tick);
                tableRefreshTimer.Start();
            }
            else
            {
                // With session notes off, the tables tab is hidden and tableRefreshTimer is left
                // null.
                this.tpTables.Visibility = Visibility.Collapsed;
            }

            lockObj = new object();

            notesGrid.View.ShowGroupPanel = false;
            handsGrid.View.ShowGroupPanel = false;
            tablesGrid.View.ShowGroupPanel = false;
            notesGrid.View.NavigationStyle = GridViewNavigationStyle.None;
            handsGrid.View.NavigationStyle = GridViewNavigationStyle.None;
            tablesGrid.View.NavigationStyle = GridViewNavigationStyle.None;

            // Settings hold decimals, which are cast to double for the WPF size and position
            // properties.
            this.Height = (double) model.Settings.CaddyReportHeight;
            this.Width = (double) model.Settings.CaddyReportWidth;
            this.Left = (double) model.Settings.CaddyReportLeft;
            this.Top = (double) model.Settings.CaddyReportTop;

            // Any non-empty saved list is read at indexes 0 to 3, so it needs at least four
            // entries; Window_Closing always saves exactly four.
            if (model.Settings.CaddyColumnWidths != null && model.Settings.CaddyColumnWidths.Count > 0)
            {
                this.notesGrid.Columns[0].Width = (double) model.Settings.CaddyColumnWidths[0];
                this.notesGrid.Columns[1].Width = (double) model.Settings.CaddyColumnWidths[1];
                this.notesGrid.Columns[2].Width = (double) model.Settings.CaddyColumnWidths[2];
                this.notesGrid.Columns[3].Width = (double) model.Settings.CaddyColumnWidths[3];
            }
            else
            {
                this.notesGrid.Columns[0].Width = 30;
                this.notesGrid.Columns[1].Width = 60;
                this.notesGrid.Columns[2].Width = 80;
                this.notesGrid.Columns[3].Width = 80;
            }

            // If the note taker has reached 100 percent, the label is hidden and the method
            // returns early, before the first call to UpdateTableListing.
            if (model.NoteTaker != null && model.NoteTaker.PercentComplete == 100)
            {
                this.lblNoHands.Visibility = Visibility.Collapsed;
                return;
            }

            this.UpdateTableListing();
        }

        private void tableRefreshTimer_Tick(object sender, EventArgs e)
        {
            //proceed with refresh
            this.UpdateTableListing();
        }

        /// <summary>
        /// Replaces the tables grid's source with a new list on each call, one row per table in
        /// TableSessionStates.
        /// </summary>
        private void UpdateTableListing()
        {
            List<TableHolder> tables = new List<TableHolder>();

            foreach (KeyValuePair<String, String> pair in model.SessionNotes.TableSessionStates)
            {
                tables.Add(new TableHolder { TableName = pair.Key, SessionDescription = pair.Value });
            }

            tablesGrid.DataSource = tables;
        }

        /// <summary>
        /// Rebinds both grids from fresh snapshots, then loads card images for any hand item that
        /// lacks them; errors are logged rather than thrown.
        /// </summary>
        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                int focusedNoteRow = notesGrid.View.FocusedRowHandle;
                int focusedHandRow = handsGrid.View.FocusedRowHandle;

                if (focusedNoteRow >= 0)
                {
                    CaddyReportItem item = (CaddyReportItem)notesGrid.GetRow(focusedNoteRow);
                }

                if (focusedHandRow >= 0)
                {
                    CaddyReportItem item = (CaddyReportItem)handsGrid.GetRow(focusedHandRow);
                }

                notesGrid.DataSource = GlobalVariables.CaddyReportItems.ToList();
                List<CaddyReportItem> handItems = GlobalVariables.NewHandItems.ToList();
                handsGrid.DataSource = handItems;

                // The images are set on the same objects the stack holds, so each item is loaded
                // once and keeps its images on later ticks.
                foreach (CaddyReportItem item in handItems)
                {
                    if (item.HeroCard1 == null)
                    {
                        // Split() with no arguments splits on whitespace, so "Ah Kd" fills two
                        // images and "Ah Kd 7c 2s" fills four.
                        String[] cards = item.Hand.HeroCards.Split();
                        item.HeroCard1 = HoleCardImages.GetCardImage(cards[0]);
                        item.HeroCard2 = HoleCardImages.GetCardImage(cards[1]);

                        if (cards.Length > 2)
                        {
                            item.HeroCard3 = HoleCardImages.GetCardImage(cards[2]);
                            item.HeroCard4 = HoleCardImages.GetCardImage(cards[3]);
                        }
                    }
                }
            }
            catch (Exception error)
            {
                Logger.WriteError("error updating caddy report: " + error.Message);
            }
        }

        /// <summary>
        /// The Hyperlink's Tag holds the CaddyReportItem; when the model accepts the replay
        /// request, nothing else opens.
        /// </summary>
        private void lblPlayHand_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                CaddyReportItem item = (CaddyReportItem)((Hyperlink)sender).Tag;

                if (model != null)
                {
                    if (model.RequestReplayer(new List<String>() { item.Hand.Text }, item.NoteDetails))
                    {
                        return;
                    }
                }

                // Reached when model is null or RequestReplayer returns false, and opens a
                // PopupReplayer for the hand.
                PopupReplayer pr = new PopupReplayer(item.Hand);
                pr.Show();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves state in one try block and tears down in a second, so a failure while saving still
        /// stops the timers and detaches the window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Clearing the shared stacks means the next window opened starts with empty grids.
                GlobalVariables.NewHandItems.Clear();
                GlobalVariables.CaddyReportItems.Clear();

                this.model.caddyReportItemReady -= NoteTaker_caddyReportItemReady;
                this.model.handProcessed -= NoteTaker_handProcessed;

                this.model.Settings.CaddyReportHeight = (decimal) this.Height;
                this.model.Settings.CaddyReportWidth = (decimal) this.Width;
                this.model.Settings.CaddyReportLeft = (decimal) this.Left;
                this.model.Settings.CaddyReportTop = (decimal) this.Top;
                
                // The saved list is replaced by the current ActualWidth of the first four note
                // columns, which CommonLoad reads back on the next load.
                this.model.Settings.CaddyColumnWidths.Clear();
                this.model.Settings.CaddyColumnWidths.Add( (decimal) this.notesGrid.Columns[0].ActualWidth);
                this.model.Settings.CaddyColumnWidths.Add( (decimal) this.notesGrid.Columns[1].ActualWidth);
                this.model.Settings.CaddyColumnWidths.Add( (decimal) this.notesGrid.Columns[2].ActualWidth);
                this.model.Settings.CaddyColumnWidths.Add( (decimal) this.notesGrid.Columns[3].ActualWidth);

                model.Settings.Save();
            }
            catch
            {

            }

            // Kept in a separate try so a failure while saving settings still stops the timers and
            // detaches the window from the model.
            try
            {
                if (model != null)
                {
                    // The model's CaddyReport reference is cleared here, so the model no longer
                    // points at a closed window.
                    model.IsCaddyReportManuallyClosed = true;
                    refreshTimer.Stop();
                    // Null when session notes were off at load.
                    if (tableRefreshTimer != null)
                        tableRefreshTimer.Stop();

                    model.CaddyReport = null;
                    model.CyborgNotes.ClearAllCyborgNotes();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The Tag holds the row's Hand; the database work is queued on the thread pool so the UI
        /// thread does not wait on it.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Hand h = (Hand)((CheckBox)sender).Tag;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(MarkHand), h);
        }

        /// <summary>
        /// Exceptions are swallowed, so a failed mark leaves the checkbox checked with no message.
        /// </summary>
        private void MarkHand(object arg)
        {
            try
            {
                Hand h = (Hand)arg;
                
                // GetType equality matches Hm2Postgre exactly, not a subclass, and the event route
                // is used only if a handler is attached; otherwise the hand's own database marks
                // it directly.
                if (h.Database.GetType() == typeof(RennoRio.Business.Database.Hm2Postgre) && markRequested != null)
                {
                    markRequested(this, new HandMarkEventArgs() 
                    { 
                        GameNumber = h.HandNumber,
                        SiteID = RennoRio.Business.Database.AbstractPostgre.GetHemSite(h.Site)
                    });
                }
                else
                {
                    h.Database.SetHandMarked(h.HandNumber, h.Site, true);
                }
            }
            catch
            {
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Hand h = (Hand)((CheckBox)sender).Tag;
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(UnmarkHand), h);
        }

        /// <summary>
        /// Always writes the unmark straight to the hand's database, with no markRequested route,
        /// whatever the database type.
        /// </summary>
        private void UnmarkHand(object arg)
        {
            try
            {
                Hand h = (Hand)arg;
                h.Database.SetHandMarked(h.HandNumber, h.Site, false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// The ComboBox Tag holds the table name, and the selected item's text chooses the
        /// SessionNotes call; any other text changes nothing but the refresh.
        /// </summary>
        private void cbSessionDescription_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox) sender;

            if (cb.SelectedItem == null)
            {
                return;
            }

            String tableName = cb.Tag.ToString();

            switch (((ComboBoxItem)cb.SelectedItem).Content.ToString())
            {
                case "Since Now":
                    this.model.SessionNotes.ClearTableSessionNotes(tableName);
                    break;
                case "Since 5 Minutes":
                    this.model.SessionNotes.LastTableMinutes(tableName, 5);
                    break;
                case "Since 10 Minutes":
                    this.model.SessionNotes.LastTableMinutes(tableName, 10);
                    break;
                case "Since 30 Minutes":
                    this.model.SessionNotes.LastTableMinutes(tableName, 30);
                    break;
                case "All Notes":
                    this.model.SessionNotes.SetAllNotes(tableName);
                    break;
                case "Entire Session":
                    this.model.SessionNotes.EntireTableSession(tableName);
                    break;
            }

            // The table list is rebuilt at once instead of waiting up to a minute for
            // tableRefreshTimer.
            this.UpdateTableListing();
        }

        /// <summary>
        /// Same choices as cbSessionDescription_SelectionChanged, but it calls the SessionNotes
        /// overloads that take no table name.
        /// </summary>
        private void cbAllTables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;

            if (cb.SelectedItem == null)
            {
                return;
            }


            switch (((ComboBoxItem)cb.SelectedItem).Content.ToString())
            {
                case "Since Now":
                    this.model.SessionNotes.ClearTableSessionNotes();
                    break;
                case "Since 5 Minutes":
                    this.model.SessionNotes.LastTableMinutes(5);
                    break;
                case "Since 10 Minutes":
                    this.model.SessionNotes.LastTableMinutes(10);
                    break;
                case "Since 30 Minutes":
                    this.model.SessionNotes.LastTableMinutes(30);
                    break;
                case "All Notes":
                    this.model.SessionNotes.SetAllNotes();
                    break;
                case "Entire Session":
                    this.model.SessionNotes.EntireTableSession();
                    break;
            }

            this.UpdateTableListing();
        }
    }
}

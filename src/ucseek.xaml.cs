/*
 * Runs one note search over hands and lets the user page through what it finds. A processor from
 * the model reports three things: each hand it looks at, each batch of notes it finds, and the end
 * of the run. The handlers count these and post UI changes through the Dispatcher. Each found note
 * becomes an entry in two parallel lists, holding one hand and one description per index. A
 * half-second timer redraws the counts, the current entry and the navigation buttons from those
 * lists, and the search stops itself once enough results are in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using RennoRio.Business;
using System.Collections.ObjectModel;
using DorbeRex.Business;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DevExpress.Xpf.LayoutControl;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using RennoRio.Controls;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for ucSeek.xaml
    /// </summary>
    public partial class ucSeek : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Ticks every 500 ms on the UI thread to call RefreshOutput, so counts and results on
        /// screen change only on these ticks or on navigation.
        /// </summary>
        private DispatcherTimer tmrAlerts = new DispatcherTimer();

        /// <summary>
        /// Success and opportunity totals are incremented in Processor_notesFound before the
        /// matching entry is queued, and they drive both the stop rule and the success rate.
        /// </summary>
        private int foundCount = 0;
        private int opportunitiesCount = 0;
        /// <summary>
        /// Hands the processor has reported as looked at, shown in the status label and the top
        /// details line.
        /// </summary>
        private int searchedCount = 0;
        /// <summary>
        /// Position of the entry on show in resultHands and resultDescriptions, changed only by the
        /// navigation handlers.
        /// </summary>
        private int currentIndex = 0;

        private ReadDescription description;

        /// <summary>
        /// When false, notes with no instance are skipped, so only successes are listed and
        /// opportunitiesCount stays zero.
        /// </summary>
        private bool isOpportunities = false;

        private CaddyModel model;

        /// <summary>
        /// Parallel lists: the hand and the description at the same index describe one result, and
        /// each add puts one item in both inside the same dispatched delegate.
        /// </summary>
        private List<Hand> resultHands = new List<Hand>();
        private List<string> resultDescriptions = new List<string>();

        /// <summary>
        /// Stays null when the parameterless constructor is used, which
        /// lblStopProcess_RequestNavigate checks for.
        /// </summary>
        public NoteProcessor Processor;

        public ucSeek()
        {
            this.InitializeComponent();
        }

        public ucSeek(CaddyModel model, ReadDescription description, bool isOpportunities)
        {
            this.InitializeComponent();
            this.model = model;
            this.description = description;
            this.isOpportunities = isOpportunities;

            // The processor searches for just this one description, and handlers are attached
            // before Start so events raised as soon as the run begins are not missed.
            this.Processor = model.GetSeekProcessor(new ObservableCollection<ReadDescription> { description });
            this.Processor.handProcessed += new EventHandler<NotesFoundEventArgs>(Processor_handProcessed);
            this.Processor.notesFound += new EventHandler<NotesFoundEventArgs>(Processor_notesFound);
            this.Processor.allHandsProcessed += new EventHandler(Processor_allHandsProcessed);
            this.Processor.Start();
            tmrAlerts.Interval = new TimeSpan(0, 0, 0, 0, 500);
            tmrAlerts.Tick += new EventHandler(tmrAlerts_Tick);
            tmrAlerts.Start();

            if (GlobalVariables.Model.IsEmbedded)
                imgHm2.Visibility = System.Windows.Visibility.Visible;

        }

        void Processor_allHandsProcessed(object sender, EventArgs e)
        {
            // Changes are posted to the Dispatcher because the processor's events may be raised
            // off the UI thread; both stop links are hidden once nothing is left to stop.
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                txtStop.Visibility = System.Windows.Visibility.Collapsed;
                txtStopSeek.Visibility = System.Windows.Visibility.Collapsed;
            }));
            lblSearching.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(delegate
                {
                    lblSearching.Content = "Search complete";
                }));
        }

        void Processor_handProcessed(object sender, NotesFoundEventArgs e)
        {
            // Counted on the calling thread, while the label text is built inside the posted
            // delegate, so it shows whatever the count is when the delegate runs.
            searchedCount++;
            lblSearching.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(delegate
                {
                    lblSearching.Content = "Searching... (" + searchedCount.ToString() + " hands looked at)";
                }));

        }

        void tmrAlerts_Tick(object sender, EventArgs e)
        {
            RefreshOutput();
        }

        public void DestroyContents()
        {
            // Replaces both lists with new empty ones, while the counters and currentIndex keep
            // their values.
            resultHands = new List<Hand>();
            resultDescriptions = new List<string>();
        }

        void Processor_notesFound(object sender, NotesFoundEventArgs e)
        {
            try
            {

                lblSearching.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(delegate
                {

                }));

                foreach (NoteDetails nd in e.Notes)
                {
                    // Looks up the noted player in this hand by name; a missing name throws, and
                    // the catch below drops the rest of the batch.
                    TablePlayer p = e.Hand.PlayersByName[nd.PlayerName];
                    string output = e.Hand.Text.Trim();

                    string formattedOutput = model.NoteFormatter.GetFormattedOutput(nd, p.CurrentHand);

                    // A note with at least one instance counts as a success; otherwise, when
                    // opportunities were asked for, it is listed as an opportunity with the
                    // processor's error description.
                    if (nd.Instances >= 1)
                    {
                        foundCount++;
                        // lblNextSuccess_RequestNavigate finds successes by this "*SUCCESS*"
                        // marker, so keep the two texts in step. Both lists are filled on the UI
                        // thread, where the timer and the buttons read them.
                        Dispatcher.BeginInvoke(new Action(delegate
                        {
                            resultDescriptions.Add("READ: " + formattedOutput + " *SUCCESS*" + "  PLAYER: " + p.Name );
                            resultHands.Add(e.Hand);
                        }));
                    }

                    else if (isOpportunities)
                    {
                        opportunitiesCount++;
                        Dispatcher.BeginInvoke(new Action(delegate
                        {
                            resultDescriptions.Add("READ: " + formattedOutput + " *OPPORTUNITY*" + "  PLAYER: " + p.Name + " PROBLEM: " + nd.ErrorDescription);
                            resultHands.Add(e.Hand);
                        }));
                    }
                }
                // Stops after 25 successes, after 250 opportunities once at least one success
                // exists, or after 1000 opportunities regardless: 300 opportunities with 0
                // successes keep going, while 300 with 1 stop it.
                if (foundCount >= 25 || (opportunitiesCount >= 250 && foundCount >= 1 || (opportunitiesCount >= 1000)))
                {
                    this.Dispatcher.BeginInvoke(new Action(delegate
                    {
                        txtStop.Visibility = System.Windows.Visibility.Collapsed;
                        txtStopSeek.Visibility = System.Windows.Visibility.Collapsed;

                    }));
                    // Called directly with null arguments, which that method never reads.
                    lblStopProcess_RequestNavigate(null, null);
                }

            }
            catch (Exception ex)
            {

            }
        }

        private void RefreshOutput()
        {
            try
            {
                // Nothing is shown until the first result has reached the lists.
                if (resultHands.Count > 0)
                {
                    if (foundCount > 0)
                        txtNextSuccess.Visibility = System.Windows.Visibility.Visible;
                    replayer1.Visibility = System.Windows.Visibility.Visible;
                    if (currentIndex > 0)
                        btnPrevious.Visibility = System.Windows.Visibility.Visible;
                    else
                        btnPrevious.Visibility = System.Windows.Visibility.Hidden;
                    if (currentIndex < resultHands.Count - 1)
                        btnNext.Visibility = System.Windows.Visibility.Visible;
                    else
                        btnNext.Visibility = System.Windows.Visibility.Hidden;
                    // Integer percentage of listed results that are successes, rounded down: 3
                    // successes and 9 opportunities give 300 / 12 = 25. The divisor is at least
                    // one here because every entry in resultHands follows an increment of one of
                    // the two counters.
                    int percentage = (foundCount * 100) / (opportunitiesCount + foundCount);
                    lblDetailsTop.Content = "Hands Processed: " + searchedCount + "\tOpportunity success rate: " + percentage + "%";
                    lblDetailsBottom.Content = "Total Found: " + (foundCount + opportunitiesCount) + ".  Success: " + foundCount + "/Opportunities: " + opportunitiesCount;
                    // An empty lblCurrent means no entry has been shown yet, so the first result
                    // is loaded into the replayer and the result area is revealed.
                    if (lblCurrent.Text == null || lblCurrent.Text == "")
                    {
                        replayer1.LoadHand(resultHands[0]);
                        replayer1.Visibility = System.Windows.Visibility.Visible;
                        vbResult.Visibility = System.Windows.Visibility.Visible;
                        lblCurrent.Text = resultDescriptions[0];
                        replayer1.HandNumber = "Hand " + (currentIndex + 1).ToString() + " of " + resultHands.Count.ToString();
                    }
                    // Keeps the label and the "Hand n of m" caption current as more results
                    // arrive; the replayer's hand itself is only reloaded by the navigation
                    // handlers.
                    if (currentIndex < resultDescriptions.Count)
                    {
                        lblCurrent.Text = resultDescriptions[currentIndex];
                        replayer1.HandNumber = "Hand " + (currentIndex + 1).ToString() + " of " + resultHands.Count.ToString();
                    }
                    
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void btnPrevious_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Previous is hidden at index zero, so a click normally comes only when an earlier
                // entry exists; the hand, description and caption all follow the new index.
                currentIndex--;
                replayer1.LoadHand(resultHands[this.currentIndex]);
                lblCurrent.Text = resultDescriptions[this.currentIndex];
                replayer1.HandNumber = "Hand " + (currentIndex + 1).ToString() + " of " + resultHands.Count.ToString();
                if (currentIndex == 0)
                    btnPrevious.Visibility = System.Windows.Visibility.Hidden;
                RefreshOutput();

            }
            catch
            {
            }
        }

        private void btnNext_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Next is hidden on the last entry, so a click normally comes only when a later
                // entry exists; a thrown index error is swallowed by the catch.
                currentIndex++;
                replayer1.LoadHand(resultHands[this.currentIndex]);
                lblCurrent.Text = resultDescriptions[this.currentIndex];
                replayer1.HandNumber = "Hand " + (currentIndex + 1).ToString() + " of " + resultHands.Count.ToString();
                if (currentIndex == resultDescriptions.Count - 1)
                    btnNext.Visibility = System.Windows.Visibility.Hidden;
                RefreshOutput();
            }
            catch
            {
            }
        }

        private void lblStopProcess_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Processor is null when the parameterless constructor built this control.
            if (this.Processor != null)
            {
                this.Processor.Stop();
            }
            // Clearing the link text leaves nothing to click a second time.
            txtStopSeek.Text = "";
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // replayer1.Hand is null until some result has been loaded into it.
                if (replayer1 == null || replayer1.Hand == null)
                {
                    System.Windows.MessageBox.Show("seek must find a hand before you can replay it");
                    return;
                }
                // Sends the shown hand's raw text to the model's replayer as a one-item list.
                GlobalVariables.Model.RequestReplayer(new List<string> { replayer1.Hand.Text }, null);
            }
            catch
            {
            }
        }

        private void lblNextSuccess_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            try
            {
                bool found = false;
                int i = 0;
                // Scans forward from the entry after the current one for the marker that
                // Processor_notesFound adds to successes.
                for (i = currentIndex + 1; i < this.resultDescriptions.Count; i++)
                {
                    if (resultDescriptions[i].Contains("*SUCCESS*"))
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    // Sets the index one short so btnNext_MouseDown steps onto the match and loads
                    // it: from index 2 with a success at 5, currentIndex becomes 4 and the Next
                    // handler moves it to 5.
                    currentIndex = i - 1;
                    btnNext_MouseDown(null,null);
                }
                else
                    System.Windows.MessageBox.Show("No more successful notes were found");

            }
            catch (Exception ex)
            {
            }
        }
    }
}

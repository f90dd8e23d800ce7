/*
 * Searches the hands a processor produces for one requested preflop or postflop action and lets
 * the user page through the matches in a hand replayer. The constructor queues LoadControl on a
 * thread-pool thread, which takes a processor from the global model, subscribes np_handReady,
 * starts it and starts a 500 ms timer. For each hand, np_handReady finds the first player action
 * equal to the requested one and posts an append of that hand and a text description to the
 * dispatcher. The timer calls RefreshOutput, which reads the two result lists and currentIndex to
 * set the replayer, the buttons and the labels, while btnPrevious and btnNext move currentIndex
 * and load the hand at that position.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

using RennoRio.Business;
using RennoRio.Controls;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Charts;
using DorbeRex.Business;


namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlBolt.xaml
    /// </summary>
    public partial class pnlBolt : DocumentPanel
    {
        /// <summary>
        /// Null until LoadControl has run on the background thread, so code running right after
        /// construction cannot rely on it.
        /// </summary>
        public NoteProcessor Processor;
        /// <summary>
        /// Created during construction, so it is tied to the constructing thread's dispatcher, and
        /// Tick runs on that thread.
        /// </summary>
        System.Windows.Threading.DispatcherTimer tmrAlerts = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// A boxed PreflopActions or PostflopActions value; np_handReady picks the rounds to scan
        /// from its type name, and any other type is cast to PostflopActions.
        /// </summary>
        object actionType;
        string actionDescription;
        /// <summary>
        /// Zero-based position in resultHands; labels show currentIndex + 1, so index 0 reads "Hand
        /// 1 of N".
        /// </summary>
        int currentIndex = 0;
        /// <summary>
        /// Parallel to resultDescriptions: both are appended in the same dispatched action, so
        /// index i in one matches index i in the other.
        /// </summary>
        private List<Hand> resultHands = new List<Hand>();
        private List<string> resultDescriptions = new List<string>();
        private CaddyModel model;

        public pnlBolt(CaddyModel model, object actionToLocate, string actionDescription)
        {
            this.model = model;
            InitializeComponent();
            this.Caption = "Bolt! - " + actionDescription;
            actionType = actionToLocate;
            this.actionDescription = actionDescription;
            // The processor is set up off the UI thread, so the panel appears before searching
            // begins.
            ThreadPool.QueueUserWorkItem(new WaitCallback(LoadControl));            
        }

        private void LoadControl(object args)
        {
            // The processor is given an empty, freshly created collection of definitions.
            this.Processor = GlobalVariables.Model.GetSeekProcessor(new System.Collections.ObjectModel.ObservableCollection<ReadDescription>());
            // Subscribing before Start means hands raised once processing begins reach
            // np_handReady.
            Processor.handReady += new EventHandler<HandReadyEventArgs>(np_handReady);
            Processor.Start();
            tmrAlerts.Tick += new EventHandler(tmrAlerts_Tick);
            tmrAlerts.Interval = new TimeSpan(0, 0, 0, 0, 500);
            tmrAlerts.Start();
        }

        void tmrAlerts_Tick(object sender, EventArgs e)
        {
            this.RefreshOutput();
        }

        /// <summary>
        /// Does nothing until at least one match exists. Example: with 3 hands and currentIndex 1
        /// both buttons show; at index 2 Next is hidden; at index 0 Previous is hidden.
        /// </summary>
        private void RefreshOutput()
        {
            if (resultHands.Count > 0)
            {
                replayer1.Visibility = System.Windows.Visibility.Visible;
                if (currentIndex > 0)
                {
                    btnPrevious.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnPrevious.Visibility = System.Windows.Visibility.Hidden;
                }
                if (currentIndex < resultHands.Count - 1)
                {
                    btnNext.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnNext.Visibility = System.Windows.Visibility.Hidden;
                }
                lblTotals.Content = "Total found: " + resultHands.Count + ".";
                // An empty label means no hand has been shown yet, so the first match is loaded
                // once; later ticks leave the replayer alone.
                if (lblCurrent.Content == null || lblCurrent.Content.ToString() == "")
                {
                    replayer1.LoadHand(resultHands[0]);
                    replayer1.Visibility = System.Windows.Visibility.Visible;
                    vbResult.Visibility = System.Windows.Visibility.Visible;
                    lblCurrent.Content = "Hand " + (currentIndex + 1) + " of " + resultHands.Count + ".  " + resultDescriptions[0];
                }
                // Rewritten on every tick so the total updates as matches arrive, e.g. "Hand 1 of
                // 3." becomes "Hand 1 of 5.".
                if (currentIndex < resultDescriptions.Count)
                {
                    lblCurrent.Content = "Hand " + (currentIndex + 1) + " of " + resultHands.Count + ".  " + resultDescriptions[currentIndex];
                }
            }                
        }

        /// <summary>
        /// Raised for each hand the processor reads. The label change and the filling of the
        /// result lists are sent to the dispatcher, so the lists are only touched on the UI thread.
        /// </summary>
        private void np_handReady(object sender, HandReadyEventArgs e)
        {
            lblSearching.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                lblSearching.Visibility = System.Windows.Visibility.Hidden;
            }));
            // Stays "pre flop" for the preflop branch; the postflop branch replaces it before each
            // round it scans.
            string roundDescriptor = "pre flop";
            if (this.actionType.GetType().ToString().Contains("PreflopActions"))
            {
                foreach (TablePlayer tp in e.Hand.PlayersByName.Values)
                {
                    // One-based position within this player's actions for the round; a match on
                    // the player's third action is reported as "#3".
                    int actionNumber = 1;
                    foreach (PreflopAction pf in tp.CurrentHand.PreFlopActions)
                    {
                        if (pf.MyAction == (PreflopActions)this.actionType)
                        {
                            // The lists are only changed on the dispatcher thread; the lambda
                            // reads tp, actionNumber and roundDescriptor later, and the return
                            // that follows keeps them from changing first.
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.resultHands.Add(e.Hand);
                                this.resultDescriptions.Add("Action " + this.actionDescription + " was performed by player " + tp.Name 
                                    + " " + roundDescriptor + " as his action #" + actionNumber);
                            }));
                            // Only the first match per hand is recorded, so a hand is added at
                            // most once.
                            return;
                        }
                        else
                        {
                            actionNumber++;
                        }
                    }
                }
            }
            else //post flop
            {
                // Rounds are scanned flop, then turn, then river, so the earliest round with a
                // match is the one reported.
                roundDescriptor = "on the flop";
                foreach (TablePlayer tp in e.Hand.PlayersByName.Values)
                {
                    int actionNumber = 1;
                    foreach (PostflopAction pf in tp.CurrentHand.FlopActions)
                    {
                        if (pf.MyAction == (PostflopActions)this.actionType)
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.resultHands.Add(e.Hand);
                                this.resultDescriptions.Add("Action " + this.actionDescription + " was performed by player " + tp.Name
                                    + " " + roundDescriptor + " as his action #" + actionNumber);
                            }));
                            return;
                        }
                        else
                        {
                            actionNumber++;
                        }
                    }
                }
                roundDescriptor = "on the turn";
                foreach (TablePlayer tp in e.Hand.PlayersByName.Values)
                {
                    int actionNumber = 1;
                    foreach (PostflopAction pf in tp.CurrentHand.TurnActions)
                    {
                        if (pf.MyAction == (PostflopActions)this.actionType)
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.resultHands.Add(e.Hand);
                                this.resultDescriptions.Add("Action " + this.actionDescription + " was performed by player " + tp.Name
                                    + " " + roundDescriptor + " as his action #" + actionNumber);
                            }));
                            return;
                        }
                        else
                        {
                            actionNumber++;
                        }
                    }
                }
                //final round
                roundDescriptor = "on the river";
                foreach (TablePlayer tp in e.Hand.PlayersByName.Values)
                {
                    int actionNumber = 1;
                    foreach (PostflopAction pf in tp.CurrentHand.RiverActions)
                    {
                        if (pf.MyAction == (PostflopActions)this.actionType)
                        {
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                this.resultHands.Add(e.Hand);
                                this.resultDescriptions.Add("Action " + this.actionDescription + " was performed by player " + tp.Name
                                    + " " + roundDescriptor + " as his action #" + actionNumber);
                            }));
                            return;
                        }
                        else
                        {
                            actionNumber++;
                        }
                    }
                }
            }
            // Reached only when the hand had no match, since every match returns earlier; the
            // count covers only appends the dispatcher has already run.
            if (resultHands.Count >= 100)
            {
                this.Processor.Stop();
            }
        }


        /// <summary>
        /// Relies on the button being hidden at index 0; if currentIndex became -1, indexing the
        /// list would throw and reach the general handler.
        /// </summary>
        private void btnPrevious_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                currentIndex--;
                replayer1.LoadHand(resultHands[currentIndex]);
                lblCurrent.Content = "Hand " + (currentIndex + 1) + " of " + resultHands.Count + ".  " + resultDescriptions[currentIndex];
                if (currentIndex == 0)
                {
                    btnPrevious.Visibility = System.Windows.Visibility.Hidden;
                }
                // RefreshOutput sets both buttons again, so Next reappears after stepping back
                // from the last hand.
                this.RefreshOutput();       
            }
            catch (NonFatalException nfe)
            {
                // NonFatalException messages go to a plain message box, while any other exception
                // opens ErrorHandler with the method name.
                MessageBox.Show(nfe.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler(false, ex, "btnPrevious_MouseDown");
                eh.ShowDialog();
            }
        }


        private void btnNext_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                currentIndex++;
                replayer1.LoadHand(resultHands[currentIndex]);
                lblCurrent.Content = "Hand " + (currentIndex + 1) + " of " + resultHands.Count + ".  " + resultDescriptions[currentIndex];
                // More matches can arrive later, and RefreshOutput shows Next again when the list
                // grows past this index.
                if (currentIndex == resultDescriptions.Count - 1)
                {
                    btnNext.Visibility = System.Windows.Visibility.Hidden;
                }
                this.RefreshOutput();                
            }
            catch (NonFatalException nfe)
            {
                MessageBox.Show(nfe.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                // The method name passed here identifies where the failure happened in the error
                // dialog.
                ErrorHandler eh = new ErrorHandler(false, ex, "btnNext_MouseDown");
                eh.ShowDialog();
            }
        }
}
}

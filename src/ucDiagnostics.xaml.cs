/*
 * Runs a three-stage diagnostic pass and collects all error text in strErrors. Start queues
 * Worker, which first streams matching hands from the configured databases just to count them and
 * record streaming errors, then starts a HandProcessor. When handReady reports 100 percent, the
 * note stage starts a processor over the active note definitions. When that stage reports 100
 * percent, it writes the errors to a text file, opens the file, and stops both processors. Worker
 * and the callbacks write baseStatus, and a 100 ms timer copies it to the label on the UI thread;
 * the stop button sets isStopped, which each stage checks.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using RennoRio.Business.Database;
using RennoRio.Business;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using ErrorEventArgs = RennoRio.Business.ErrorEventArgs;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for ucDiagnostics.xaml
    /// </summary>
    public partial class ucDiagnostics : UserControl
    {
        private bool isStopped = false;
        private string baseStatus = "";
        /// <summary>
        /// Accumulates across all three stages and is written to disk once at the end.
        /// </summary>
        private string strErrors = "";
        /// <summary>
        /// Reused for each stage: hands streamed, then hands processed, then notes found.
        /// </summary>
        private int currentTotal = 0;
        /// <summary>
        /// Guards strErrors and the status update in the processor callbacks, which may arrive on
        /// other threads.
        /// </summary>
        private object locker = new object();
        private DispatcherTimer tmrStatus;
        private RennoRio.Business.HandProcessor hp;
        private DorbeRex.Business.NoteProcessor np;
        /// <summary>
        /// Ensures the report is written and opened once, even if handProcessed reports 100 percent
        /// again.
        /// </summary>
        private bool isReportShown = false;

        public ucDiagnostics()
        {
            InitializeComponent();

            tmrStatus = new DispatcherTimer();
            tmrStatus.Interval = new TimeSpan(0, 0, 0, 0, 100);
            tmrStatus.Tick += new EventHandler(tmrStatus_Tick);
            tmrStatus.Start();
        }

        private void tmrStatus_Tick(object sender, EventArgs e)
        {
            // Background threads only write the string; it reaches the label through this timer
            // tick.
            lblStatus.Content = baseStatus;
        }

        public void Start()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(Worker));
        }

        private void Worker(object o)
        {
            DorbeRex.Business.CaddyModel model = GlobalVariables.Model;

            //first we're just going to streaming
            baseStatus = "Opening Streamer";

            // The streaming stage only reads hands and discards them, counting each one and
            // logging any exception.
            DatabaseHandStreamer hs = new DatabaseHandStreamer(GlobalVariables.Model.Databases,
                    false,//no tribbles here
                    false,//no processed hands
                    model.Settings.UseFilters,
                    model.Settings.IncludeTournamentHands,
                    model.Settings.IncludeCashHands,
                    model.Settings.IsProcessHoldem,
                    model.Settings.IsProcessOmaha,
                    model.Settings.AllowedSites,
                    model.Settings.AllowedStakes,
                    model.Settings.MinimumDate,
                    model.Settings.MaximumDate, 
                    false);

            // The loop ends when the streamer returns null, the app closes, or stop is clicked; an
            // exception only logs and the loop continues.
            while (!GlobalController.IsApplicationClosing && !isStopped)
            {
                try
                {
                    DataHand hand = hs.GetNextHand();
                    if (hand == null)
                        break;

                    baseStatus = "streaming hand " + (++currentTotal);
                }
                catch (Exception exc)
                {
                    strErrors += "error streaming hands: " + exc.Message + "\r\n\r\n";
                }
            }

            //check to see if the app has closed
            if (GlobalController.IsApplicationClosing || isStopped)
                return;
            
            //let's reset our total
            baseStatus = "Opening hand processor";
            currentTotal = 0;

            hp = new HandProcessor(
                    GlobalVariables.Model.Settings.ThreadCount,
                    true,//since we are not looking at new hands
                    GlobalVariables.Model.Databases,
                    false,//not looking at tribbles
                    false,//unprocessed hands only
                    model.Settings.UseFilters,
                    model.Settings.IncludeTournamentHands,
                    model.Settings.IncludeCashHands,
                    model.Settings.IsProcessHoldem,
                    model.Settings.IsProcessOmaha,
                    model.Settings.AllowedSites,
                    model.Settings.AllowedStakes,
                    model.Settings.MinimumDate,
                    model.Settings.MaximumDate, 
                    false);

            hp.handReady += new EventHandler<HandReadyEventArgs>(hp_handReady);
            hp.errorFound += new EventHandler<ErrorEventArgs>(hp_errorFound);
            // Start returns and Worker ends here; the remaining stages are driven by the processor
            // events.
            hp.Start();
        }

        private void hp_errorFound(object sender, ErrorEventArgs e)
        {
            lock (locker)
            {
                strErrors += "error processing hand: " + e.Error.ToString() + "\r\n" + e.Hand + "\r\n\r\n";
            }
        }

        private void hp_handReady(object sender, HandReadyEventArgs e)
        {
            // A stop request is noticed only on the next hand, and that stops the processor.
            if (isStopped)
            {
                hp.Stop();
                return;
            }

            lock (locker)
            {
                baseStatus = "processing hand: " + (++currentTotal) + " hands per second: " + hp.HandsPerSecond.ToString("0");

                 Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        pbStatus.Value = hp.PercentComplete;
                    }
                ));

                // The handlers are detached before the note stage starts, so later handReady calls
                // cannot start it a second time.
                if (hp.PercentComplete == 100)
                {
                    try
                    {
                        hp.handReady -= hp_handReady;
                        hp.errorFound -= hp_errorFound;
                    }
                    catch { }

                    TestNoteCreator();
                }
            }
        }

        private void TestNoteCreator()
        {
            currentTotal = 0;
            DorbeRex.Business.CaddyModel model = GlobalVariables.Model;

            // The progress bar can only be changed on the UI thread, so the reset is dispatched
            // there.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                pbStatus.Value = 0;
            }
            ));

            np = model.GetSeekProcessor(model.ActiveNoteDefinitions);
            np.IsSeek = false;
            np.notesFound += new EventHandler<DorbeRex.Business.NotesFoundEventArgs>(np_notesFound);
            np.errorFound += new EventHandler<ErrorEventArgs>(np_errorFound);
            np.handProcessed += new EventHandler<DorbeRex.Business.NotesFoundEventArgs>(np_handProcessed);
            np.Start();
        }

        private void np_handProcessed(object sender, DorbeRex.Business.NotesFoundEventArgs e)
        {
            if (isStopped)
            {
                np.Stop();
                return;
            }

            Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                pbStatus.Value = np.PercentComplete;
            }
            ));

            baseStatus = "processing hand: " + np.TotalHandsProcessed + " notes found: " + currentTotal + " hands per second: " + np.HandsPerSecond.ToString("0");

            // Stopping the timer leaves the label showing the last status it copied.
            if (np.PercentComplete == 100)
            {
                tmrStatus.Stop();

                if (!isReportShown)
                {
                    isReportShown = true;
                    // The file is written relative to the current working directory and replaces
                    // any earlier report; starting a process with the file name opens it with the
                    // program associated with .txt files.
                    StreamWriter sw = new StreamWriter("DIAGNOSTIC_ERRORS.txt", false);
                    sw.Write(strErrors);
                    sw.Close();
                    Process p = new Process();
                    p.StartInfo.FileName = "DIAGNOSTIC_ERRORS.txt";
                    p.Start();
                }

                try
                {
                    np.Stop();
                }
                catch { }
                try
                {
                    hp.Stop();
                }
                catch { }
            }
        }

        private void np_errorFound(object sender, ErrorEventArgs e)
        {
            lock (locker)
            {
                strErrors += "error processing NOTES: " + e.Error.ToString() + "\r\n" + e.Hand + "\r\n\r\n";
            }
        }

        private void np_notesFound(object sender, DorbeRex.Business.NotesFoundEventArgs e)
        {
            // Counts notesFound events; the count appears in the next status line.
            currentTotal++;
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Stages stop on their next loop pass or callback, not at this point.
            isStopped = true;
            btnStop.Visibility = Visibility.Collapsed;
        }
    }
}

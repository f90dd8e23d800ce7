/*
 * Drives and monitors the model's main note-taking run from a WPF panel. Initialize binds the
 * panel to a CaddyModel: it fills the thread-count choices from the processor count, subscribes to
 * model and global events, optionally starts note taking, and starts a half-second timer. On each
 * tick the timer reads progress, status and advisory text from the running note taker. The
 * Start/Stop button toggles note taking and saves a manual-stop flag, and changing the thread
 * count pushes the new count to the live note taker and to the settings. Every handler reads the
 * model field, so Initialize must run before any of them fires.
 */
#region

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using RennoRio.Business;
using RennoRio.Controls;
using DorbeRex.Business;
using Brushes = System.Windows.Media.Brushes;
using UserControl = System.Windows.Controls.UserControl;
using Application = System.Windows.Application;

#endregion

namespace DorbeRex.Contents
{
    public partial class ucNoteProcess : UserControl
    {
        /// <summary>
        /// Assigned only in Initialize, and dereferenced by the timer, button and combo box
        /// handlers without a null check.
        /// </summary>
        private CaddyModel model;

        /// <summary>
        /// Ticks on the dispatcher thread, so the tick handler can write to controls directly; it
        /// is stopped and restarted by the Start/Stop button.
        /// </summary>
        private DispatcherTimer tmrAlerts = new DispatcherTimer();

        public ucNoteProcess()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With startImmediate set, note taking starts at once and the button caption is not
        /// touched here; otherwise the caption is derived from whether a note taker exists and is
        /// unfinished.
        /// </summary>
        public void Initialize(CaddyModel model, bool startImmediate)
        {
            try
            {
                this.model = model;
                model.handProcessingStopped += model_handProcessingStopped;

                cbThreadCount.Items.Clear();
                // Items hold 1 up to the processor count, so an item's index is its thread count
                // minus one; with 8 processors the items are 1 to 8, and a saved ThreadCount of 4
                // selects index 3.
                for (var i = 1; i <= Environment.ProcessorCount; i++)
                    cbThreadCount.Items.Add(new ComboBoxItem {Content = i, Style = null});
                cbThreadCount.SelectedIndex = model.Settings.ThreadCount - 1;

                // Without an immediate start the button shows whether a note taker already runs.
                if (startImmediate)
                    model.StartMainNoteTaking(false);
                else
                    btnStartStop.Content = model.NoteTaker != null && !model.NoteTaker.IsFinished ? "Stop" : "Start";

                tmrAlerts.Tick += tmrAlerts_Tick;
                tmrAlerts.Interval = new TimeSpan(0, 0, 0, 0, 500);
                // Each tick fires 500 ms apart and refreshes the progress bar, status,
                // active-definition grid and advisory label.
                tmrAlerts.Start();

                // Attached only after SelectedIndex has been set, so the initial selection does
                // not push a thread count or save settings.
                cbThreadCount.SelectionChanged += cbThreadCount_SelectionChanged;

                MainGrid.SetAllStylesNull();
                GlobalController.errorOccurred += model_errorOccurred;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void model_errorOccurred(object sender, GlobalLogEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() => { }));
        }

        private void model_handProcessingStopped(object sender, EventArgs e)
        {
            // The label reset is queued through the dispatcher, so the event can be raised from a
            // worker thread without touching the button off the UI thread.
            Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(() => btnStartStop.Content = "Start"));
        }

        public void btnStartStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GlobalController.IsVerboseLogging) Logger.WriteLog("Start/stop clicked on the note page");
                // The button's caption is the only record of state here: "Stop" means note taking
                // is running and a click stops it.
                if (btnStartStop.Content.ToString() == "Stop")
                {
                    btnStartStop.Content = "Start";
                    // Pausing also stops the timer, so progress and alerts freeze at their last
                    // values, and the manual stop is saved so it persists in the settings.
                    model.PauseMainNoteTaking2();
                    tmrAlerts.Stop();

                    model.Settings.IsNoteCreationManuallyStopped = true;
                    model.Settings.Save();
                }
                else
                {
                    if (GlobalController.IsVerboseLogging) Logger.WriteLog("Start clicked on the note page");
                    btnStartStop.Content = "Stop";
                    model.StartMainNoteTaking(false);
                    tmrAlerts.Start();
                    model.Settings.IsNoteCreationManuallyStopped = false;
                    model.Settings.Save();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void tmrAlerts_Tick(object sender, EventArgs e)
        {
            // Any exception during a tick is swallowed, and the timer simply tries again on the
            // next tick.
            try
            {
                // Until a note taker exists, the tick changes nothing on screen.
                if (model.NoteTaker != null)
                {
                    //update progress bar
                    if (model.NoteTaker.Streamer.State == StreamStates.Streaming)
                        pbProcess.Value = 100;
                    else
                        pbProcess.Value = model.NoteTaker.PercentComplete;

                    //update status message
                    lblStatus.Content = model.NoteTaker.LongStatus;

                    //update grid
                    GlobalVariables.MainPage.lbActiveNoteDefinitions.RefreshData();

                    // Advisories are appended in a fixed order; when none of the three settings
                    // applies, the label is cleared to an empty string.
                    string output = "";
                    if (model.IsSNGWizardRunning)
                        output +=
                            "WARNING: You are creating notes using SNGWizard.  This is a CPU intensive process.\r\n" +
                            "Default SNGW definitions are wiz_call and wiz_shove\r\n" +
                            "Set these as inactive and restart note processing for faster performance\r\n" +
                            "THIS IS NOT AN ERROR JUST AN ADVISORY\r\n\r\n";
                    if (model.Settings.UseFilters)
                        output +=
                            "WARNING: You have file->filters enabled.  This will cause some hands to be missed!\r\n" +
                            "THIS IS NOT AN ERROR JUST AN ADVISORY\r\n\r\n";
                    if (model.Settings.EnableLogging)
                        output += "WARNING: You have logging enabled.  Speed will dramatically be reduced!\r\n" +
                                  "THIS IS NOT AN ERROR JUST AN ADVISORY";
                    lblAlert.Content = output;
                }
            }
            catch
            {
            }
        }

        private void cbThreadCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A new choice is applied and saved only while a note taker exists; with none, the
                // selection changes but the settings keep the old count.
                if (model.NoteTaker != null)
                {
                    // The item's content is read back as text and parsed, so choosing the third
                    // item sets 3 threads.
                    model.NoteTaker.ThreadCount = int.Parse(((ComboBoxItem) cbThreadCount.SelectedValue).Content.ToString());
                    model.Settings.ThreadCount = model.NoteTaker.ThreadCount;
                    model.Settings.Save();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void hlErrors_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // ToList takes a snapshot of the global error collection, so errors logged later
                // do not appear in an open viewer; the image click below opens the same viewer.
                var errorViewer = new ErrorViewer(GlobalController.Errors.ToList());
                errorViewer.Show();
            }
            catch
            {
            }
        }

        private void imgErrors_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try 
            {
                var errorViewer = new ErrorViewer(GlobalController.Errors.ToList());
                errorViewer.Show();
            }
            catch
            {
            }


        }
    }
}

/*
 * Hosts the start page's clickable images and labels. Each one opens a document tab in the main
 * window's documentGroup1 or queues color tasks through GlobalVariables.ProcessTasksNow. Assigning
 * Model is what makes the page usable, because every handler reads the settings and state kept in
 * the private model field. Existing "Creating Notes" and "Settings" tabs are found by caption and
 * reused rather than duplicated. The pending-task count can be pushed in from any thread through
 * SetTaskAmount, which hands the work to the dispatcher. Shared application state is reached
 * through GlobalVariables: the main page, the pending-task manager and the current note processor.
 */
using RennoRio.Business;
using RennoRio.Controls;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using DorbeRex.Business;
using DorbeRex.Business.Synchronization;
using DorbeRex.Business.Tables;
using DorbeRex.Contents;
using DorbeRex.Contents.ProgramSettings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DorbeRex.Contents
{
   /// <summary>
   /// Interaction logic for StartPage.xaml
   /// </summary>
    public partial class StartPage : UserControl
    {
        /// <summary>
        /// Backing store for Model. Handlers read it directly, so any click that comes before Model
        /// is assigned runs against a null model.
        /// </summary>
        private CaddyModel model;

        public CaddyModel Model
        {
            get { return this.model; }
            // Assignment refreshes the color-coding links at once, so the value must be non-null
            // and have non-null Settings; otherwise SetColorCodingVisibility throws here.
            set
            {
                model = value;
                this.SetColorCodingVisibility();
            }
        }


        public StartPage()
        {
            // A failure while loading the XAML is logged and shown in a dialog instead of being
            // rethrown, so the control is still created even though its layout did not load.
            try
            {
                InitializeComponent();
            }
            catch (Exception x)
            {
                Logger.WriteError("exception in start page constructor: " + x.Message);
                ErrorHandler eh = new ErrorHandler(true, x, "start page constructor");
                eh.ShowDialog();
            }
        }

        /// <summary>
        /// Shows each image/label pair only when its notes path setting is non-empty: StarsNotes
        /// drives the Stars pair, OnGameNotes the OnGame pair and FtpNotes the Tilt pair. Hidden,
        /// unlike Collapsed, keeps the layout space, so the remaining links do not shift when one
        /// pair disappears.
        /// </summary>
        public void SetColorCodingVisibility()
        {
            if (String.IsNullOrEmpty(model.Settings.StarsNotes))
            {
                this.imgColorStars.Visibility = Visibility.Hidden;
                this.lblColorStars.Visibility = Visibility.Hidden;
            }
            else
            {
                this.imgColorStars.Visibility = Visibility.Visible;
                this.lblColorStars.Visibility = Visibility.Visible;
            }

            if (String.IsNullOrEmpty(model.Settings.OnGameNotes))
            {
                this.imgColorOnGame.Visibility = Visibility.Hidden;
                this.lblColorOnGame.Visibility = Visibility.Hidden;
            }
            else
            {
                this.imgColorOnGame.Visibility = Visibility.Visible;
                this.lblColorOnGame.Visibility = Visibility.Visible;

            }

            if (String.IsNullOrEmpty(model.Settings.FtpNotes))
            {
                this.imgColorTilt.Visibility = Visibility.Hidden;
                this.lblColorTilt.Visibility = Visibility.Hidden;
            }
            else
            {
                this.imgColorTilt.Visibility = Visibility.Visible;
                this.lblColorTilt.Visibility = Visibility.Visible;


            }
        }

        /// <summary>
        /// Safe to call from a worker thread, because the label update is queued with BeginInvoke.
        /// The method returns before the UI changes.
        /// </summary>
        public void SetTaskAmount(int amount)
        {
            this.lblTasksAmount.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
           new Action(
           delegate()
           {
               // The text is written even for zero, giving "(0)", but the three controls are then
               // collapsed. For example, amount 3 gives a visible "(3)". Any non-zero value,
               // including a negative one, takes the visible branch.
               this.lblTasksAmount.Text = "(" + amount.ToString() +")";
               if (amount == 0)
               {
                   // Collapsed removes the controls from layout entirely, unlike the Hidden used
                   // in SetColorCodingVisibility.
                   this.lblTasks.Visibility = Visibility.Collapsed;
                   this.lblTasksAmount.Visibility = Visibility.Collapsed;
                   this.imgSome2.Visibility = Visibility.Collapsed;
               }
               else
               {
                   this.lblTasksAmount.Visibility = Visibility.Visible;
                   this.lblTasks.Visibility = Visibility.Visible;
                   this.imgSome2.Visibility = Visibility.Visible;


               }
           }));
        }


        public void imgSome_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.ProcessNotes(true);
        }
        /// <summary>
        /// Ensures a single "Creating Notes" tab that is running. The tab that is found or created
        /// is stored in GlobalVariables.NoteProcessor. isFocus controls only whether an existing
        /// tab is selected; a newly created tab is always selected.
        /// </summary>
        public void ProcessNotes(bool isFocus)
        {
            // Captions are matched by prefix, so a tab whose caption has text added after
            // "Creating Notes" still counts as the note tab.
            if (GlobalVariables.MainPage.documentGroup1.Items.Where(d => d.Caption.StartsWith("Creating Notes")).Count() > 0)
            {
                // The scan starts at index 0, so a matching tab is found wherever it stands, also
                // after the start page tab was closed.
                for (int i = 0; i < GlobalVariables.MainPage.documentGroup1.Items.Count; i++)
                {
                    if (GlobalVariables.MainPage.documentGroup1.Items[i].Caption.StartsWith("Creating Notes"))
                    {
                        // The cast assumes every tab with this caption prefix is a pnlNoteProcess;
                        // any other panel with such a caption would throw InvalidCastException
                        // here.
                        pnlNoteProcess np = (pnlNoteProcess)GlobalVariables.MainPage.documentGroup1.Items[i];
                        // The button's text stands in for run state: "Start" means the processor
                        // is idle, so a simulated click starts it. A tab that is already running
                        // is left alone.
                        if (np.noteProcess.btnStartStop.Content.ToString() == "Start")
                        {
                            np.noteProcess.btnStartStop_Click(this, new RoutedEventArgs());
                        }
                        GlobalVariables.NoteProcessor = np;
                        if (isFocus)
                        {
                            GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = i;
                        }
                        // Returns after the first match, so only one existing note tab is ever
                        // restarted or recorded.
                        return;
                    }
                }

            }
            // Reached only when no tab caption starts with "Creating Notes". The new panel is
            // given the current model and true.
            pnlNoteProcess pnlNoteProcess = new pnlNoteProcess(this.model, true);
            pnlNoteProcess.Caption = "Creating Notes";
            GlobalVariables.MainPage.documentGroup1.Items.Add(pnlNoteProcess);
            // The new tab is the last item, so Count - 1 selects it.
            GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = GlobalVariables.MainPage.documentGroup1.Items.Count - 1;
            GlobalVariables.NoteProcessor = pnlNoteProcess;
        }
        /// <summary>
        /// Completion of the background worker reuses or creates the note tab with isFocus false,
        /// so an existing tab does not take the selection away from whatever tab the user is on.
        /// </summary>
        private void down_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.ProcessNotes(false);
        }

        private void imgSome_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }

        /// <summary>
        /// Builds a task list for Sites.Stars. When the user answers Yes, ClearColor is placed
        /// ahead of UpdateColor in the list. UpdateColor is always added, so answering No still
        /// updates colors.
        /// </summary>
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                List<ProcessTask> processtasks = new List<ProcessTask>();
                if (MessageBox.Show("Would you like to clear existing DorbeRex colors from your notes.xml before continuing?  \r\n\r\nThis will prevent old colors from existing in your notes if the player doesn't apply for any new color codes.\r\nIt is recommended that you answer yes", "Clear colors?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    processtasks.Add(new ProcessTask(null, ProcessTaskTypes.ClearColor, true, Sites.Stars));
                }
                processtasks.Add(new ProcessTask(null, ProcessTaskTypes.UpdateColor, true, Sites.Stars));
                GlobalVariables.ProcessTasksNow(model, processtasks);

            }
            catch (NonFatalException x)
            {
                MessageBox.Show(x.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception x)
            {
                ErrorHandler eh = new ErrorHandler(false, x, "Label_MouseDown");
                eh.ShowDialog();
            }
        }

        /// <summary>
        /// Same flow as Label_MouseDown, but for Sites.FullTilt. Its ErrorHandler context string
        /// also reads "Label_MouseDown".
        /// </summary>
        private void Image2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                List<ProcessTask> processtasks = new List<ProcessTask>();
                if (MessageBox.Show("Would you like to clear existing DorbeRex colors from your notes.xml before continuing?  \r\n\r\nThis will prevent old colors from existing in your notes if the player doesn't apply for any new color codes.\r\nIt is recommended that you answer yes", "Clear colors?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    processtasks.Add(new ProcessTask(null, ProcessTaskTypes.ClearColor, true, Sites.FullTilt));
                }
                processtasks.Add(new ProcessTask(null, ProcessTaskTypes.UpdateColor, true, Sites.FullTilt));
                GlobalVariables.ProcessTasksNow(model, processtasks);
            }
            catch (NonFatalException x)
            {
                MessageBox.Show(x.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception x)
            {
                ErrorHandler eh = new ErrorHandler(false, x, "Label_MouseDown");
                eh.ShowDialog();
            }
        }

        /// <summary>
        /// Same clear-then-update flow for Sites.PTRage. The prompt names playernames.properties
        /// instead of notes.xml.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                List<ProcessTask> processtasks = new List<ProcessTask>();
                if (MessageBox.Show("Would you like to clear existing DorbeRex colors from your playernames.properties before continuing?  \r\n\r\nThis will prevent old colors from existing in your notes if the player doesn't apply for any new color codes.\r\nIt is recommended that you answer yes", "Clear colors?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    processtasks.Add(new ProcessTask(null, ProcessTaskTypes.ClearColor, true, Sites.PTRage));
                }
                processtasks.Add(new ProcessTask(null, ProcessTaskTypes.UpdateColor, true, Sites.PTRage));
                GlobalVariables.ProcessTasksNow(model, processtasks);
            }
            catch (NonFatalException x)
            {
                MessageBox.Show(x.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception x)
            {
                ErrorHandler eh = new ErrorHandler(false, x, "Image_MouseDown");
                eh.ShowDialog();
            }

        }

        /// <summary>
        /// Opens a new, uncaptioned pending-tasks tab on every click with no reuse check, so
        /// repeated clicks add repeated tabs. The manager's PendingTasks are assigned before
        /// ShowData is called.
        /// </summary>
        private void imgSome2_MouseDown(object sender, MouseButtonEventArgs e)
        {

            try
            {
                pnlPendingTasks pnl = new pnlPendingTasks(this.model);
                pnl.PendingTasks = GlobalVariables.PendingTaskManager.PendingTasks;
                pnl.ShowData();
                GlobalVariables.MainPage.documentGroup1.Items.Add(pnl);

                GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = GlobalVariables.MainPage.documentGroup1.Items.Count - 1;
            }
            catch (NonFatalException x)
            {
                MessageBox.Show(x.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception x)
            {
                var eh = new ErrorHandler(false, x, "imgSome2_MouseDown");
                eh.ShowDialog();
            }

        }


        /// <summary>
        /// Before showing settings, tries to fill in any empty Stars or FullTilt notes path through
        /// the detection helpers, which receive model.Settings. Both the reused-tab and new-tab
        /// paths open tcSettings at index 2, the third tab.
        /// </summary>
        private void Image_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (String.IsNullOrEmpty(this.model.Settings.StarsNotes))
                {
                    PokerStarsNotes.DetectStarsNotesFile(model.Settings);
                }

                if (String.IsNullOrEmpty(this.model.Settings.FtpNotes))
                {
                    FullTiltNotes.DetectFullTiltNotesFile(model.Settings);
                }

                // An existing "Settings" tab is reused by exact caption match; as in ProcessNotes,
                // index 0 is searched too.
                if (GlobalVariables.MainPage.documentGroup1.Items.Where(d => d.Caption == "Settings").Count() > 0)
                {
                    for (int i = 0; i < GlobalVariables.MainPage.documentGroup1.Items.Count;
                     i++)
                    {
                        if (GlobalVariables.MainPage.documentGroup1.Items[i].Caption == "Settings")
                        {
                            GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = i;
                            ((pnlSettings)GlobalVariables.MainPage.documentGroup1.Items[i]).tcSettings.SelectedIndex = 2;
                            return;
                        }
                    }

                }
                // Reached only when no tab is captioned exactly "Settings". The caption set here
                // is what lets later clicks find and reuse this tab.
                pnlSettings pnlconfig = new pnlSettings(this.model);
                pnlconfig.Caption = "Settings";
                pnlconfig.tcSettings.SelectedIndex = 2;
             
                GlobalVariables.MainPage.documentGroup1.Items.Add(pnlconfig);
                GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = GlobalVariables.MainPage.documentGroup1.Items.Count - 1;
            }
            catch (NonFatalException x)
            {
                MessageBox.Show(x.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception x)
            {
                ErrorHandler eh = new ErrorHandler(false, x, "Image_MouseDown_1");
                eh.ShowDialog();
            }
        }

        /// <summary>
        /// Clear removes every decoration, so an underline added twice by repeated MouseEnter
        /// events is still fully removed.
        /// </summary>
        private void lblCreateNotes_MouseLeave(object sender, MouseEventArgs e)
        {
            lblCreateNotes.TextDecorations.Clear();
        }


        private void lblCreateNotes_MouseEnter(object sender, MouseEventArgs e)
        {
            lblCreateNotes.TextDecorations.Add(TextDecorations.Underline);


        }

        /// <summary>
        /// Duplicates Label_MouseDown for Sites.Stars, so the image and its label behave the same
        /// when clicked.
        /// </summary>
        private void imgColorStars_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                List<ProcessTask> processtasks = new List<ProcessTask>();
                if (MessageBox.Show("Would you like to clear existing DorbeRex colors from your notes.xml before continuing?  \r\n\r\nThis will prevent old colors from existing in your notes if the player doesn't apply for any new color codes.\r\nIt is recommended that you answer yes", "Clear colors?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    processtasks.Add(new ProcessTask(null, ProcessTaskTypes.ClearColor, true, Sites.Stars));
                }
                processtasks.Add(new ProcessTask(null, ProcessTaskTypes.UpdateColor, true, Sites.Stars));
                GlobalVariables.ProcessTasksNow(model, processtasks);

            }
            catch (NonFatalException x)
            {
                MessageBox.Show(x.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception x)
            {
                ErrorHandler eh = new ErrorHandler(false, x, "Label_MouseDown");
                eh.ShowDialog();
            }
        }

        private void lblConfigureColorOptions_MouseEnter(object sender, MouseEventArgs e)
        {
            this.lblConfigureColorOptions.TextDecorations.Add(TextDecorations.Underline);
        }

        private void lblConfigureColorOptions_MouseLeave(object sender, MouseEventArgs e)
        {
            this.lblConfigureColorOptions.TextDecorations.Clear();
        }

        private void lblColorStars_MouseEnter(object sender, MouseEventArgs e)
        {
            this.lblColorStars.TextDecorations.Add(TextDecorations.Underline);
        }

        private void lblColorStars_MouseLeave(object sender, MouseEventArgs e)
        {
            this.lblColorStars.TextDecorations.Clear();
        }

        /// <summary>
        /// Hovering the image underlines the label rather than the image, so the pair reads as one
        /// link.
        /// </summary>
        private void imgColorStars_MouseEnter(object sender, MouseEventArgs e)
        {
            this.lblColorStars.TextDecorations.Add(TextDecorations.Underline);
        }

        private void imgColorStars_MouseLeave(object sender, MouseEventArgs e)
        {
            this.lblColorStars.TextDecorations.Clear();
        }

        private void lblColorOnGame_MouseEnter(object sender, MouseEventArgs e)
        {
            this.lblColorOnGame.TextDecorations.Add(TextDecorations.Underline);
        }

        private void lblColorOnGame_MouseLeave(object sender, MouseEventArgs e)
        {
            this.lblColorOnGame.TextDecorations.Clear();
        }

        private void lblColorTilt_MouseEnter(object sender, MouseEventArgs e)
        {
            this.lblColorTilt.TextDecorations.Add(TextDecorations.Underline);
        }

        private void lblColorTilt_MouseLeave(object sender, MouseEventArgs e)
        {
            this.lblColorTilt.TextDecorations.Clear();
        }

        /// <summary>
        /// Opens a web page by passing the address as the process FileName, which relies on the
        /// shell opening it with the default handler. Any exception from Process.Start is caught
        /// and discarded, so a failed launch shows nothing to the user.
        /// </summary>
        private void image1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo() { FileName = "http://www.noteapp.example/videos/HomeScreen/Homescreen.html" };
                Process p = new Process();
                p.StartInfo = psi;
                p.Start();
            }
            catch
            {

            }
        }
    }
}

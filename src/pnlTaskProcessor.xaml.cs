/*
 * Runs a queue of processing tasks one at a time from a docked panel, and shows progress in a
 * label, a detail label and a progress bar. AddTasks fills the Tasks queue and starts work only
 * when currentTask is null. ProcessTasks takes the first task off the queue and hands it to
 * LaunchTask, which starts either a BackgroundWorker or a note taker depending on the task type.
 * Each way of finishing (colorRemover_RunWorkerCompleted, nr_ProgressChanged at 100 percent, or
 * tmrAlerts_Tick once the note taker is done) takes the next task off the queue. The Tasks,
 * currentTask, worker, noteTaker and actionText fields are shared by all of these handlers. The
 * Start/Stop button's Content text is the only record of whether processing is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Docking;
using System.Windows.Controls;
using DorbeRex.Business;
using System.Windows.Threading;
using System.ComponentModel;
using RennoRio.Business;
using RennoRio.Controls;
using System.Windows;
using System.Threading;

namespace DorbeRex.Contents
{
    public partial class pnlTaskProcessor : DocumentPanel
    {
        /// <summary>
        /// Holds the worker of the task launched most recently, and is overwritten on each launch;
        /// completion handlers therefore identify their worker through sender, while the Stop
        /// button cancels whatever this field holds.
        /// </summary>
        private BackgroundWorker worker;
        private DorbeRex.Business.CaddyModel model;
        /// <summary>
        /// Suffix added to every "Processing task 1 of N" status line; each launch path sets it
        /// before the status is written, and it starts empty.
        /// </summary>
        private string actionText = "";
        /// <summary>
        /// Note taker used by the CreateNotes and CreateHandNotes tasks; tmrAlerts_Tick polls it
        /// for status and completion, and the Stop and Start buttons stop it and restart it.
        /// </summary>
        private NoteTaker noteTaker;
        /// <summary>
        /// Polls noteTaker every 500 ms while a note-taking task runs; the launch methods start it
        /// and tmrAlerts_Tick stops it.
        /// </summary>
        private DispatcherTimer tmrAlerts = new DispatcherTimer();
        private object objLock2 = new object();
        private int readsAdded;
        /// <summary>
        /// The running task, which is not in Tasks. A null value means the panel is idle, and only
        /// then does AddTasks start a new batch.
        /// </summary>
        private ProcessTask currentTask;

        /// <summary>
        /// Tasks waiting to be launched, in order. LaunchDatabaseProcessor replaces this queue with
        /// a new instance, so any reference kept to the old queue goes stale.
        /// </summary>
        public Queue<ProcessTask> Tasks { get; set; }

        /// <summary>
        /// Plain access to the field; setting it launches nothing and leaves the queue unchanged.
        /// </summary>
        public ProcessTask CurrentTask
        {
            get { return currentTask; }
            set { currentTask = value; }
        }

        /// <summary>
        /// The given tasks are queued and the first one starts at once. The notesReset subscription
        /// is made only after that start.
        /// </summary>
        public pnlTaskProcessor(CaddyModel model, List<ProcessTask> tasks)
        {
            InitializeComponent();
            this.model = model;
            Tasks = new Queue<ProcessTask>();
            AddTasks(tasks);

            GlobalVariables.notesReset += new EventHandler<EventArgs>(GlobalVariables_notesReset);
        }

        /// <summary>
        /// While running, the button reads "Stop", so a notes reset acts like the user pressing
        /// Stop; the click handler uses neither argument, so passing nulls is enough.
        /// </summary>
        void GlobalVariables_notesReset(object sender, EventArgs e)
        {
            if (this.btnStartStop.Content.ToString() == "Stop")
                btnStartStop_Click(null, null);
        }

        /// <summary>
        /// Example: [CreateNotes A, Export, CreateNotes B] is queued as Export, A, B.
        /// </summary>
        public void AddTasks(List<ProcessTask> tasks)
        {
            try
            {
                // Other task types are queued first and CreateNotes tasks last.
                // LaunchDatabaseProcessor takes every queued CreateNotes task into one
                // note-taking run.
                foreach (ProcessTask task in tasks.Where(t => t.TaskType != ProcessTaskTypes.CreateNotes))
                    Tasks.Enqueue(task);

                foreach (ProcessTask task in tasks.Where(t => t.TaskType == ProcessTaskTypes.CreateNotes))
                    Tasks.Enqueue(task);

                // If a task is already running, the new tasks only wait in the queue; a completion
                // handler picks them up later.
                if (currentTask == null)
                    ProcessTasks();
            }
            catch (NonFatalException ex)
            { MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (Exception exc)
            {
                ErrorHandler eh = new ErrorHandler(false, exc, "add task to task processor");
                eh.ShowDialog();
            }
        }

        public void ProcessTasks()
        {
            try
            {
                // A null or empty queue leaves the panel idle, with the status unchanged.
                if (Tasks == null || Tasks.Count == 0)
                    return;

                // The old note cache is marked as not running before it is replaced, so the new
                // batch starts with a fresh cache and a fresh player library.
                if (model.PlayerNotes.NoteCache != null)
                    model.PlayerNotes.NoteCache.IsRunning = false;

                model.PlayerNotes.NoteCache = new NoteCache(model);

                GlobalController.PlayerLibrary = new PlayerLibrary();
                currentTask = Tasks.Dequeue();
                LaunchTask(currentTask);

                // N counts the task just launched plus those still queued; with two left after the
                // dequeue the label reads "Processing task 1 of 3". It is written after
                // LaunchTask, so it carries that task's actionText.
                lblStatus.Content = "Processing task 1 of " + (Tasks.Count + 1) + actionText;
            }
            catch (NonFatalException ex)
            { MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (Exception exc)
            {
                ErrorHandler eh = new ErrorHandler(false, exc, "process pending task");
                eh.ShowDialog();
            }
        }

        private void LaunchTask(ProcessTask task)
        {
            try
            {
                // Each launch resets the bar to the 0–100 range and enables the button so the task
                // can be stopped.
                btnStartStop.IsEnabled = true;
                pbProcess.Maximum = 100;
                pbProcess.Value = 0;
                switch (task.TaskType)
                {
                    case ProcessTaskTypes.CreateNotes:
                        // The task has already been dequeued, so it goes back in;
                        // LaunchDatabaseProcessor then takes it out again together with every
                        // other queued CreateNotes task.
                        Tasks.Enqueue(task);
                        LaunchDatabaseProcessor();
                        break;
                    case ProcessTaskTypes.RemoveNotesByDefinition:
                        actionText = ".  Removing notes created by " + task.Definition.Name;

                        // The definition is saved only when the model's definition path,
                        // lowercased, is not empty, "c:\" or "d:\". The file goes under
                        // GlobalVariables.NoteDefinitionPath and is named after the definition.
                        if (!GlobalVariables.Model.DefinitionPath.ToLower().In(new string[] { "", "c:\\", "d:\\" }))
                            task.Definition.SaveToFile(GlobalVariables.NoteDefinitionPath + "\\" + task.Definition.Name);

                        // This task type advances from nr_ProgressChanged when progress reaches
                        // 100. Its RunWorkerCompleted handler resets the definition's totals, or reports a failure.
                        worker = new NoteRemover(model, model.Databases, task.Definition, model.Settings.HighlightNotes, model.Settings.IsShowPercentage, model.Settings.AddSpaceBetweenGroups); 
                        worker.ProgressChanged += new ProgressChangedEventHandler(nr_ProgressChanged);
                        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                        worker.RunWorkerAsync();
                        break;
                    case ProcessTaskTypes.RemoveNoteColors:
                        actionText = ".  Removing colors for "  + task.Site ;
                        // Any site other than Stars or FullTiltPoker, PartyPoker included, gets
                        // the OnGame remover.
                        if (task.Site == Sites.Stars)
                            worker = new ColorCoding.RemoveStarsColors();
                        else if (task.Site == Sites.FullTiltPoker)
                            worker = new ColorCoding.RemoveFullTiltColors();
                        else
                            worker = new ColorCoding.RemoveOnGameColors();
                        worker.ProgressChanged += new ProgressChangedEventHandler(colorRemover_ProgressChanged);
                        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(colorRemover_RunWorkerCompleted);
                        worker.RunWorkerAsync();
                        break;
                    case ProcessTaskTypes.CreateNoteColors:
                        // The same site rule as for removal: anything other than Stars or
                        // FullTiltPoker uses the OnGame creator.
                        if (task.Site == Sites.Stars)
                            worker = new ColorCoding.CreateStarsColors(model);
                        else if (task.Site == Sites.FullTiltPoker)
                            worker = new ColorCoding.CreateTiltColors(model);
                        else
                            worker = new ColorCoding.CreateOnGameColors(model);

                        actionText = ".  Creating colors for " + task.Site;
                        worker.ProgressChanged += new ProgressChangedEventHandler(colorRemover_ProgressChanged);
                        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(colorRemover_RunWorkerCompleted);
                        worker.RunWorkerAsync();
                        break;
                    case ProcessTaskTypes.ExportToTextFile:
                        actionText = ".  Exporting notes to text file";
                        worker = new NoteExporter(model.Databases, task.IsSelected);
                        // Export, grouping and synchronization share the generic colorRemover
                        // handlers, so their completion advances the queue the same way the color
                        // tasks do.
                        worker.ProgressChanged += new ProgressChangedEventHandler(colorRemover_ProgressChanged);
                        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(colorRemover_RunWorkerCompleted);
                        worker.RunWorkerAsync();
                        break;
                    case ProcessTaskTypes.ApplyGroupings:
                        actionText = ".  Re-organizing notes based on modified note groupings";
                        worker = new GroupApplier(model.Databases, model.Settings.HighlightNotes, model.Settings.IsShowPercentage, GlobalController.IsLogging, model.Settings.AddSpaceBetweenGroups); 
                        worker.ProgressChanged += new ProgressChangedEventHandler(colorRemover_ProgressChanged);
                        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(colorRemover_RunWorkerCompleted);
                        worker.RunWorkerAsync();
                        break;
                    case ProcessTaskTypes.SynchronizeNotes:
                        actionText = ".  Synchronizing " + task.Site + " notes with database notes";
                        // The URL stays empty for any site not named in the switch below.
                        string url = "";
                        switch(task.Site)
                        {
                            case Sites.FullTiltPoker:
                                url = model.Settings.FtpNotes;
                                break;
                            case Sites.Stars:
                                url = model.Settings.StarsNotes;
                                break;
                            case Sites.PartyPoker:
                                url = model.Settings.PartyNotes;
                                break;
                            case Sites.OnGame:
                                url = model.Settings.OnGameNotes;
                                break;
                        }
                        worker = new NoteSynchronizer(task.Site, model.Databases, url, model.Settings.PT3Compression, model.Settings.IsShowPercentage, model.Settings.UseGroupings, GlobalController.IsLogging, model.Settings.AddSpaceBetweenGroups, task.IsCaddyToClient, task.IsClientToManul, task.IsManualToClient);
                        worker.ProgressChanged += new ProgressChangedEventHandler(colorRemover_ProgressChanged);
                        worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(colorRemover_RunWorkerCompleted);
                        worker.RunWorkerAsync();
                        break;
                    case ProcessTaskTypes.CreateHandNotes:
                        // LaunchFileProcessor reads currentTask.Directory, so currentTask must
                        // already be set to this task; every caller of LaunchTask sets it first.
                        actionText = ".  Creating notes from hand history files";
                        LaunchFileProcessor();
                        break;
                    default:
                        // No worker is started here, so nothing advances the queue and currentTask
                        // stays set; AddTasks will then only queue further tasks.
                        MessageBox.Show("unknown task type");
                        break;
                }
            }
            catch (NonFatalException ex)
            { MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (Exception exc)
            {
                ErrorHandler eh = new ErrorHandler(false, exc, "LaunchTask");
                eh.ShowDialog();
            }
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The finished remover is the sender: by now the worker field may hold the next task's
            // worker, launched from nr_ProgressChanged at 100 percent. A failed removal never
            // reaches 100, so it takes the error path of the other workers and keeps its totals.
            if (e.Result is Exception)
                colorRemover_RunWorkerCompleted(sender, e);
            else if (sender.GetType() == typeof(NoteRemover))
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    // Queued to the dispatcher, so the reset runs after the current handler
                    // returns. The definition is taken from the remover itself, not from
                    // currentTask.
                    var definition = (sender as NoteRemover).Definition;
                    definition.TotalInstances = 0;
                    definition.TotalOpportunities = 0;
                    definition.TotalNetBigBlinds = 0;
                    definition.TotalStrength = 0;
                    definition.StrengthInstances = 0;
                    definition.TotalRuntime = 0;

                    // The same path rule as in LaunchTask, except that here the file is saved
                    // under model.DefinitionPath.
                    if (!model.DefinitionPath.ToLower().In(new string[] { "", "c:\\", "d:\\" }))
                        definition.SaveToFile(model.DefinitionPath + "\\" + definition.Name);
                }));
        }

        void colorRemover_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The bar is filled whether the task succeeded or failed.
            pbProcess.Value = 100;

            // A failure is recognized when the result's type name contains "Exception", not by a
            // type check.
            if (e.Result != null && e.Result.GetType().ToString().Contains("Exception"))
            {
                // On failure, the failed task and then every queued task move, in order, to the
                // pending task manager. This empties the queue, and clearing currentTask lets a
                // later AddTasks start fresh.
                GlobalVariables.PendingTaskManager.PendingTasks .Add(currentTask);
                while (Tasks.Count > 0)
                    GlobalVariables.PendingTaskManager.PendingTasks.Add(Tasks.Dequeue());

                // Notifies the pending task manager that its list changed.
                GlobalVariables.PendingTaskManager.ForceTasksModified();

                Exception ex = (Exception)e.Result;
                lblStatus.Content = "Error encountered while processing";
                lblDetails.Content = ex.Message;
                currentTask = null;
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                // On success with nothing queued, the panel goes idle and the button is disabled.
                if (Tasks.Count == 0)
                {
                    lblStatus.Content = "Tasks complete";
                    currentTask = null;
                    btnStartStop.IsEnabled = false;
                }
                else
                {
                    // Otherwise the next task starts at once from this handler.
                    currentTask = Tasks.Dequeue();
                    LaunchTask(currentTask);
                    btnStartStop.IsEnabled = true;
                    lblStatus.Content = "Processing task 1 of " + (Tasks.Count + 1) + actionText; 
                }

                lblDetails.Content = "";
            }
        }

        private void LaunchFileProcessor()
        {
            try
            {
                // Uses currentTask's directory, which LaunchTask's CreateHandNotes branch relies
                // on being set.
                actionText = ".  Creating notes from directory " + currentTask.Directory; 
                Logger.WriteLog("Starting create file notes task processor: " + actionText, false);
                noteTaker = model.GetTaskNoteTaker(model.ActiveNoteDefinitions, currentTask.Directory);
                noteTaker.Start();

                // Removing the handler before adding it keeps exactly one subscription, even
                // though the same timer is reused across tasks.
                tmrAlerts.Tick -= new EventHandler(tmrAlerts_Tick);
                tmrAlerts.Tick += new EventHandler(tmrAlerts_Tick);
                // 500 ms between polls of the note taker.
                tmrAlerts.Interval = new TimeSpan(0, 0, 0, 0, 500);
                tmrAlerts.Start();
            }
            catch (NonFatalException ex)
            { MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (Exception exc)
            {
                ErrorHandler eh = new ErrorHandler(false, exc, "LaunchProcessor");
                eh.ShowDialog();
            }
        }

        private void LaunchDatabaseProcessor()
        {
            try
            {
                // Every queued CreateNotes task is taken out of the queue and handled in this
                // single note-taker run; tasks of other types stay queued for after it.
                var tasks = Tasks.Where(t => t.TaskType == ProcessTaskTypes.CreateNotes).ToList();   //move all note tasks into temporary list so we can process them all at once
                // Rebuilding the queue without CreateNotes tasks keeps the remaining tasks in
                // their original relative order.
                Tasks = new Queue<ProcessTask>(Tasks.Where(t => t.TaskType != ProcessTaskTypes.CreateNotes));

                // A separate note processor that is running is stopped by simulating its Stop
                // click. The five-second sleep runs on the UI thread, so the window does not
                // respond during it.
                if (GlobalVariables.NoteProcessor != null && GlobalVariables.NoteProcessor.noteProcess.btnStartStop.Content.ToString() == "Stop")
                {
                    GlobalVariables.NoteProcessor.noteProcess.btnStartStop_Click(this, null);

                    MessageBox.Show("Note processing has been stopped so that this task could be performed.  To resume note creation after task processor has completed, please click 'start' on the 'creating notes' tab", "Note Creation Stopped", MessageBoxButton.OK, MessageBoxImage.Information);
                    Thread.Sleep(5000);
                }

                ObservableCollection<ReadDescription> unseenDefinitions = new ObservableCollection<ReadDescription>();
                string defNames = "";

                foreach (ProcessTask pt in tasks)
                {
                    // Each definition is marked ToRead, duplicates included, before it is
                    // deduplicated below.
                    pt.Definition.State = ReadDescriptionStates.ToRead;

                    // Contains keeps one entry per distinct definition, so two tasks with the same
                    // definition produce one read and one name.
                    if (!unseenDefinitions.Contains(pt.Definition))
                    {
                        defNames += pt.Definition.Name + ",";
                        unseenDefinitions.Add(pt.Definition);
                    }
                }

                // Drops the trailing comma; "A,B," becomes "A,B".
                if (defNames.Length > 0)
                    defNames = defNames.Substring(0, defNames.Length - 1);

                actionText = ".  Creating notes for definition(s) {" + defNames + "}";
                Logger.WriteLog("Starting create notes task processor: " + actionText, false);

                // The note taker is built from the distinct definitions only; tmrAlerts_Tick later
                // follows its progress.
                noteTaker = model.GetTaskNoteTaker(unseenDefinitions);
                noteTaker.Start();

                tmrAlerts.Tick -= new EventHandler(tmrAlerts_Tick);
                tmrAlerts.Tick += new EventHandler(tmrAlerts_Tick);
                tmrAlerts.Interval = new TimeSpan(0, 0, 0, 0, 500);
                tmrAlerts.Start();
            }
            catch (NonFatalException ex)
            { MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (Exception exc)
            {
                ErrorHandler eh = new ErrorHandler(false, exc, "LaunchProcessor");
                eh.ShowDialog();
            }
        }


        void processor_noPermissions(object sender, EventArgs e)
        {
            MessageBox.Show("No notes can be created because your Holdem and Omaha licenses have expired");
        }

        /// <summary>
        /// Used by the color, export, grouping and synchronization workers. Each report must carry
        /// a UserState, because it is turned into text without a null check.
        /// </summary>
        void colorRemover_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbProcess.Value = e.ProgressPercentage;
            lblDetails.Content = e.UserState.ToString();
            lblStatus.Content = "Processing task 1 of " + (Tasks.Count + 1) + actionText; 
        }

        /// <summary>
        /// Drives the queue for note removal. Below 100 percent it only shows details; at 100 the
        /// task counts as finished and the next one starts from here, ahead of RunWorkerCompleted.
        /// </summary>
        void nr_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                pbProcess.Value = e.ProgressPercentage;
                if (e.ProgressPercentage < 100)
                    lblDetails.Content = e.UserState.ToString();
                else
                {
                    // The definition is marked current only when no queued task still uses it
                    // (compared with ==). Two queued removals for the same definition therefore
                    // defer this to the later one.
                    if (currentTask != null)
                        if (Tasks.Count(t => t.Definition == currentTask.Definition) == 0)
                            GlobalVariables.SetDefinitionCurrent(currentTask.Definition);

                    if (Tasks.Count == 0)
                    {
                        lblStatus.Content = "Tasks complete";
                        currentTask = null;
                        btnStartStop.IsEnabled = false;
                    }
                    else
                    {
                        // Starting the next task replaces the worker field; the finishing remover
                        // still raises RunWorkerCompleted, which identifies it through sender.
                        currentTask = Tasks.Dequeue();
                        LaunchTask(currentTask);
                    }

                    lblDetails.Content = "";
                }

                // Written after any launch, so the count and the actionText describe the task that
                // is now running.
                lblStatus.Content = "Processing task 1 of " + (Tasks.Count + 1) + actionText;
                GlobalVariables.MainPage.lbActiveNoteDefinitions.RefreshData();
            }
            catch (NonFatalException ex)
            { MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (Exception exc)
            {
                ErrorHandler eh = new ErrorHandler(false, exc, "nr_ProgressChanged");
                eh.ShowDialog();
            }
        }

        /// <summary>
        /// The button's Content text decides the direction, and the debug marker records the last
        /// step reached so the error dialog can report it.
        /// </summary>
        public void btnStartStop_Click(object sender, RoutedEventArgs e)
        {
            string debug = "";
            try
            {
                if (btnStartStop.Content.ToString() == "Stop")
                {
                    debug = "1";
                    // The text flips to "Start" before the idle check, so the button reads Start
                    // even when no task is running.
                    btnStartStop.Content = "Start";
                    if (currentTask == null)
                        return;

                    debug = "2";
                    // Note-taking tasks stop their note taker; worker tasks get a cancellation
                    // request through the worker field.
                    switch (currentTask.TaskType)
                    {
                        case ProcessTaskTypes.CreateNotes:
                            debug = "3";
                            if (noteTaker != null)
                                noteTaker.Stop();
                            debug = "4";
                            break;
                        case ProcessTaskTypes.SynchronizeNotes:
                            if (worker != null)
                            {
                                (worker as NoteSynchronizer).Cancel();
                                worker.CancelAsync();
                            }
                            break;
                        case ProcessTaskTypes.CreateHandNotes:
                            debug = "3";
                            if (noteTaker != null)
                                noteTaker.Stop();

                            debug = "4";
                            break;
                        default:
                            debug = "5";
                            if (worker != null)
                                worker.CancelAsync();
                            debug = "6";
                            break;
                    }
                }
                else
                {
                    debug = "7";
                    // With no current task there is nothing to resume, and the button keeps its
                    // previous text.
                    if (currentTask == null)
                    {
                        debug = "8";
                        MessageBox.Show("There are no pending tasks currently");
                        return;
                    }

                    debug = "9";
                    btnStartStop.Content = "Stop";

                    switch (currentTask.TaskType)
                    {
                        case ProcessTaskTypes.CreateNotes:
                            debug = "10";
                            if (noteTaker != null)
                            {
                                // A CreateNotes task resumes its existing note taker rather than
                                // being relaunched.
                                noteTaker.Start();
                                debug = "11";
                            }
                            break;
                        default:
                            if (currentTask != null)
                            {
                                // Every other type is launched again from the start through
                                // LaunchTask, which creates a new worker or note taker.
                                LaunchTask(currentTask);
                                debug = "12";
                            }
                            break;
                    }

                    debug = "13";
                }
            }
            catch (NonFatalException ex)
            { MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (Exception exc)
            {
                ErrorHandler eh = new ErrorHandler(false, exc, "task processor start/stop clicked.  Debug: " + debug);
                eh.ShowDialog();
            }
        }

        /// <summary>
        /// Polls the note taker and also decides when a note-taking task ends. Any exception is
        /// swallowed, so the timer keeps ticking and tries again on the next tick.
        /// </summary>
        void tmrAlerts_Tick(object sender, EventArgs e)
        {
            try
            {
                // N is the queued count plus one for the running task.
                lblStatus.Content = "Processing task 1 of " + (Tasks.Count + 1) + actionText;
                lblDetails.Content = noteTaker.LongStatus;
                pbProcess.Value = noteTaker.PercentComplete;
                GlobalVariables.MainPage.lbActiveNoteDefinitions.RefreshData();

                // A run ends at 100 percent or when its streamer reports Stopped, so a user Stop,
                // which stops the note taker, also ends the task here.
                if (noteTaker.PercentComplete == 100 || noteTaker.Streamer.State == StreamStates.Stopped)
                {
                    // When persistence is required, each database's pending inserts are processed
                    // before the note taker is stopped.
                    if (noteTaker.Streamer.IsPersistenceRequired)
                        foreach (RennoRio.Business.Database.AbstractPostgre db in noteTaker.Streamer.Databases)
                            db.ProcessPendingInserts(false);

                    noteTaker.Stop();
                    pbProcess.Value = 100;
                    // The button stays enabled while tasks remain, so the user can still start or
                    // stop them.
                    if (Tasks.Count == 0)
                        btnStartStop.IsEnabled = false;

                    // Every definition of the run that still exists in model.AllNoteDefinitions,
                    // matched by ID, is set back to ToRead, and so is the current task's own
                    // definition.
                    foreach (ReadDescription rd in noteTaker.Definitions)
                        if (model.AllNoteDefinitions.Where(d => d.ID == rd.ID).Count() > 0)
                        {
                            ReadDescription def = model.AllNoteDefinitions.Where(d => d.ID == rd.ID).First();
                            def.State = ReadDescriptionStates.ToRead;

                            if (this.currentTask != null && currentTask.Definition != null)
                            {
                                def = currentTask.Definition;
                                def.State = ReadDescriptionStates.ToRead;
                            }
                        }

                    // Stopping the timer and clearing currentTask ends this task; unless the user
                    // stopped it, the next queued task is launched. With none left, AddTasks will
                    // start a new batch.
                    tmrAlerts.Stop();
                    currentTask = null;
                    if (Tasks.Count > 0 && btnStartStop.Content.ToString() == "Stop")
                    {
                        currentTask = Tasks.Dequeue();
                        LaunchTask(currentTask);
                    }
                }
            }
            catch (NonFatalException ex)
            { MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error); }
            catch (Exception){
            }
            
        }
    }
}

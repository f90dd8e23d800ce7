/*
 * Builds a checklist of note tasks from the model's definitions and lets the user pick some of
 * them. The picked tasks are either handed to a task processor tab or cleared by resetting their
 * definitions' state. Initialize fills PendingTasks and ShowData copies it into lbTasks, so
 * Initialize runs before ShowData. Process and Clear split the list box items by IsSelected and
 * keep only the unselected ones, both in PendingTasks and in the global pending task manager. The
 * selection and checkbox handlers enable the Process and Clear buttons only while some item is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Docking;
using DorbeRex.Business;
using DorbeRex.Contents.ProgramSettings;
using RennoRio.Controls;
using RennoRio.Business;

namespace DorbeRex.Contents
{
    public partial class pnlPendingTasks : DocumentPanel
    {
        /// <summary>
        /// Filled by Initialize and used to rebuild the list on Select All and Unselect All;
        /// Process and Clear leave in it only the tasks they did not handle.
        /// </summary>
        public List<DorbeRex.Business.ProcessTask> PendingTasks;
        private bool isCanProceed;
        /// <summary>
        /// Model whose definitions, databases and definition path the panel reads; it is also
        /// passed on to the settings and task processor panels this panel opens.
        /// </summary>
        private CaddyModel model = null;

        /// <summary>
        /// Starts with an empty PendingTasks list; nothing is shown until Initialize and then
        /// ShowData run.
        /// </summary>
        public pnlPendingTasks(CaddyModel model)
        {
            InitializeComponent();

            this.model = model;

            PendingTasks = new List<DorbeRex.Business.ProcessTask>();
        }

        /// <summary>
        /// Appends tasks for each definition in a pending state without clearing PendingTasks
        /// first, so each call adds to what is already there. A definition pending both generation
        /// and removal gives two tasks, generate before remove. When the model has no definition
        /// list it returns at once and leaves the buttons as they are.
        /// </summary>
        public void Initialize()
        {
            try
            {
                if (model.AllNoteDefinitions == null)
                    return;

                foreach (ReadDescription d in model.AllNoteDefinitions)
                {
                    if (d.State == ReadDescriptionStates.NotePendingGenerate)
                        PendingTasks.Add(new ProcessTask(d, ProcessTaskTypes.GenerateNote, true, Sites.BoardGameGeek));

                    if (d.State == ReadDescriptionStates.NotePendingRemove)
                        PendingTasks.Add(new ProcessTask(d, ProcessTaskTypes.RemoveNote, true, Sites.BoardGameGeek));

                    if (d.State == ReadDescriptionStates.NotePendingBothGenerateAndRemove)
                    {
                        PendingTasks.Add(new ProcessTask(d, ProcessTaskTypes.GenerateNote, true, Sites.BoardGameGeek));
                        PendingTasks.Add(new ProcessTask(d, ProcessTaskTypes.RemoveNote, true, Sites.BoardGameGeek));
                    }
                }

                // Enables both buttons whenever any task was found, whether or not one is
                // selected; the selection handlers later narrow this to selected items.
                btnProcess.IsEnabled = btnClear.IsEnabled = PendingTasks.Count > 0;
            }
            catch (NonFatalException nonFatal)
            {
                MessageBox.Show(nonFatal.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                ErrorHandler error = new ErrorHandler(false, ex, "Initialize pending tasks");
                error.ShowDialog();
            }
        }

        /// <summary>
        /// Replaces the list box contents with the current PendingTasks, in list order; Process
        /// calls it after narrowing that list to the unselected tasks.
        /// </summary>
        public void ShowData()
        {
            lbTasks.Items.Clear();
            foreach (ProcessTask p in PendingTasks)
                lbTasks.Items.Add(p);
        }

        /// <summary>
        /// Without any database, opens a settings tab and stops before touching the tasks.
        /// Otherwise it splits the list box items by IsSelected, stores the unselected ones back
        /// and passes the selected ones to a task processor tab.
        /// </summary>
        private void btnProcess_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (model.Databases == null || model.Databases.Count == 0)
                {
                    // The settings panel is added as the last tab and selected, while every task
                    // stays in this list.
                    MessageBox.Show("You do not have any databases selected.  You will now be taken to the settings screen where you can pick the databases you would like to use.");
                    pnlSettings p = new pnlSettings(model);
                    p.Caption = "Settings";
                    GlobalVariables.MainPage.documentGroup1.Items.Add(p);
                    GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = GlobalVariables.MainPage.documentGroup1.Items.Count - 1;
                    return;
                }

                List<ProcessTask> processNow = new List<ProcessTask>();
                List<ProcessTask> remainingTasks = new List<ProcessTask>();

                // prepare the remaining pending tasks to be stored back in the pending task manager
                foreach (DorbeRex.Business.ProcessTask t in lbTasks.Items)
                {
                    if (t.IsSelected)
                        processNow.Add(t);
                    else
                        remainingTasks.Add(t);
                }

                // When nothing is selected, nothing is stored or sent, and the list keeps every
                // task.
                if (processNow.Count == 0)
                {
                    MessageBox.Show("You must select at least one task");
                    return;
                }

                // The unselected tasks replace the list here and in the global manager before a
                // processor tab is chosen; ShowData then leaves only them on screen.
                GlobalVariables.PendingTaskManager.PendingTasks = PendingTasks = remainingTasks;
                ShowData();

                // see if there are any task processors with the same tag.  If so, have it process these, otherwise create new one
                if (GlobalVariables.MainPage.documentGroup1.Items.Where(d => d.Caption.StartsWith("Task Processor")).Count() > 0)
                {
                    // Hands the selected tasks to the first tab whose caption starts with "Task
                    // Processor", switches to it and returns, so on this path the Pending Tasks
                    // tab stays open.
                    for (Int32 i = 0; i < GlobalVariables.MainPage.documentGroup1.Items.Count; i++)
                    {
                        if (GlobalVariables.MainPage.documentGroup1.Items[i].Caption.StartsWith("Task Processor"))
                        {
                            // The cast requires any tab with that caption prefix to be a
                            // pnlTaskProcessor; any other panel type throws and ends in the
                            // general error handler.
                            pnlTaskProcessor tp = (pnlTaskProcessor)GlobalVariables.MainPage.documentGroup1.Items[i];
                            tp.AddTasks(processNow);
                            GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = i;
                            return;
                        }
                    }
                }

                // With no processor tab, a new one is built with the selected tasks, added last
                // and selected. Then the tab captioned exactly "Pending Tasks" is removed, where
                // First throws if no tab has that caption, and the panel is closed.
                pnlTaskProcessor processor = new pnlTaskProcessor(model, processNow);
                processor.Caption = "Task Processor";
                GlobalVariables.MainPage.documentGroup1.Items.Add(processor);
                GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = GlobalVariables.MainPage.documentGroup1.Items.Count - 1;

                // remove pending tasks tab
                GlobalVariables.MainPage.documentGroup1.Items.Remove(GlobalVariables.MainPage.documentGroup1.Items.First(i => i.Caption == "Pending Tasks"));

                // close the window
                SetClosed(true);
            }
            catch (NonFatalException nonFatal)
            {
                MessageBox.Show(nonFatal.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                ErrorHandler error = new ErrorHandler(false, ex, "process pending tasks");
                error.ShowDialog();
            }
        }

        /// <summary>
        /// Rebuilds the list box from PendingTasks with every task unselected, and disables both
        /// buttons since nothing is selected.
        /// </summary>
        private void btnUnselectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                lbTasks.Items.Clear();

                foreach (DorbeRex.Business.ProcessTask t in PendingTasks)
                {
                    t.IsSelected = false;
                    lbTasks.Items.Add(t);
                }

                btnProcess.IsEnabled = false;
                btnClear.IsEnabled = false;
            }
            catch (NonFatalException nonFatal)
            {
                MessageBox.Show(nonFatal.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                ErrorHandler error = new ErrorHandler(false, ex, "unselect all pending tasks");
                error.ShowDialog();
            }
        }

        /// <summary>
        /// Rebuilds the list box from PendingTasks with every task selected and enables both
        /// buttons, even when the list is empty.
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                lbTasks.Items.Clear();

                foreach (DorbeRex.Business.ProcessTask t in PendingTasks)
                {
                    t.IsSelected = true;
                    lbTasks.Items.Add(t);
                }

                btnProcess.IsEnabled = true;
                btnClear.IsEnabled = true;
            }
            catch (NonFatalException nonFatal)
            {
                MessageBox.Show(nonFatal.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                ErrorHandler error = new ErrorHandler(false, ex, "select all pending tasks");
                error.ShowDialog();
            }
        }

        /// <summary>
        /// Answering No returns at once. Otherwise the state of each selected generate or remove
        /// task's definition is reset so that it is no longer pending. Only the unselected tasks
        /// are then kept in the list box, in PendingTasks and in the global manager.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show("This will remove these pending tasks from this list.  Tasks may be automatically regenerated if your notes are out of date.  Continue?", "Continue?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return;

                List<DorbeRex.Business.ProcessTask> selected = new List<DorbeRex.Business.ProcessTask>();
                List<DorbeRex.Business.ProcessTask> notSelected = new List<DorbeRex.Business.ProcessTask>();

                foreach (DorbeRex.Business.ProcessTask t in lbTasks.Items)
                {
                    if (t.IsSelected)
                        selected.Add(t);
                    else
                        notSelected.Add(t);
                }

                // Emptied before the resets so the list box can be refilled with only the
                // unselected tasks.
                lbTasks.Items.Clear();

                foreach (ProcessTask p in selected)
                {
                    // Other task types, and tasks without a definition, leave the list with no
                    // state change. The definition is saved under DefinitionPath joined with its
                    // name, so a path C:\Notes and a name Alpha give C:\Notes\Alpha. No file is
                    // written when the lowercased path is empty, c:\ or d:\, and the reset then
                    // exists only in memory.
                    if (p.TaskType.In(ProcessTaskTypes.RemoveNote, ProcessTaskTypes.GenerateNote) && p.Definition != null)
                    {
                        // remove state
                        p.Definition.State = ReadDescriptionStates.UpdateNotYetProcessed;

                        // save to file
                        if (!model.DefinitionPath.ToLower().In("", @"c:\", @"d:\"))
                            p.Definition.SaveToFile(model.DefinitionPath + @"\" + p.Definition.Name);
                    }
                }

                // add remaining tasks back to the list
                foreach (ProcessTask p in notSelected)
                {
                    lbTasks.Items.Add(p);
                }

                // The unselected list replaces PendingTasks here and in the global manager, so a
                // later Select All shows only these tasks.
                GlobalVariables.PendingTaskManager.PendingTasks = PendingTasks = notSelected;
                // Called directly to recompute the button states from the refilled list; its
                // arguments are not used.
                CheckBox_Checked(null, null);
            }
            catch (NonFatalException nonFatal)
            {
                MessageBox.Show(nonFatal.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                ErrorHandler error = new ErrorHandler(false, ex, "clear pending tasks");
                error.ShowDialog();
            }
        }

        /// <summary>
        /// Enables Process and Clear when at least one task has IsSelected set and disables both
        /// otherwise; it reads the tasks' own flag, not the list box selection.
        /// </summary>
        private void lbTasks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // enable or disable the process and clear buttons based on if anything is highlighted
                foreach (ProcessTask p in lbTasks.Items)
                {
                    if (p.IsSelected)
                    {
                        btnProcess.IsEnabled = true;
                        btnClear.IsEnabled = true;
                        return;
                    }
                }

                btnProcess.IsEnabled = false;
                btnClear.IsEnabled = false;
                return;
            }
            catch (NonFatalException nonFatal)
            {
                MessageBox.Show(nonFatal.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                ErrorHandler error = new ErrorHandler(false, ex, "lbTasks_SelectionChanged");
                error.ShowDialog();
            }
        }

        /// <summary>
        /// Same check as the selection handler but without its error handling; Clear also calls it
        /// with null arguments.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // enable or disable the process and clear buttons based on if anything is highlighted
            foreach (ProcessTask p in lbTasks.Items)
            {
                if (p.IsSelected)
                {
                    btnProcess.IsEnabled = true;
                    btnClear.IsEnabled = true;
                    return;
                }
            }

            btnProcess.IsEnabled = false;
            btnClear.IsEnabled = false;
        }
    }
}

/*
 * Keeps an ordered queue of ProcessTask entries: activations, deactivations and per-site note
 * updates for the user to run later. The queue is fed by model and global events. Every handler
 * adds a task only if no matching one is queued, and then raises pendingTasksUpdated. The
 * definition handlers also show an advisory unless the user turned it off. Initialize seeds the
 * queue from the definitions' current states, and ClearTasks empties it. Composite definitions are
 * ignored by every definition handler.
 */
using System.Collections.Generic;
using System.Linq;

using RennoRio.Business;
using DorbeRex.Business;
using System;

namespace DorbeRex.Contents
{
    public class PendingTaskManager
    {
        private CaddyModel model;
        /// <summary>
        /// The setter swaps in a whole new list and notifies. The event handlers below change the
        /// backing field in place and raise the event themselves.
        /// </summary>
        public List<ProcessTask> PendingTasks
        {
            get { return pendingTasks; }
            set
            {
                pendingTasks = value;
                if (pendingTasksUpdated != null)
                    pendingTasksUpdated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Carries empty EventArgs, so subscribers re-read PendingTasks to see what changed.
        /// </summary>
        public event EventHandler<EventArgs> pendingTasksUpdated;
        private List<ProcessTask> pendingTasks;

        /// <summary>
        /// From here on, model events add tasks; tasks for definitions already in a pending state
        /// appear only after Initialize runs.
        /// </summary>
        public PendingTaskManager(CaddyModel model)
        {
            pendingTasks = new List<ProcessTask>();
            this.model = model;
            model.definitionActivated += model_definitionActivated;
            model.definitionInactivated += model_definitionInactivated;
            model.definitionModified += model_definitionModified;
            model.definitionCreated += model_definitionCreated;
            model.requestClearTasks += model_requestClearTasks;
            GlobalVariables.colorCodingChanged +=GlobalVariables_colorCodingChanged;
        }

        void model_requestClearTasks(object sender, EventArgs e)
        {
            ClearTasks();
        }

        /// <summary>
        /// Maps each definition's state to tasks. NewInValidated queues Activate, Validated queues
        /// Deactivate, and ModifiedInvalidated queues Deactivate and then Activate, so the old
        /// version is removed before the new one is applied. The event fires only when at least one
        /// task was added.
        /// </summary>
        public void Initialize()
        {
            bool taskAdded = false;
            foreach(var def in model.AllNoteDefinitions)
            {
                if (def.State == ReadDescriptionStates.NewInValidated)
                {
                    pendingTasks.Add(new ProcessTask(def, ProcessTaskTypes.Activate));
                    taskAdded = true;
                }

                if (def.State == ReadDescriptionStates.Validated)
                {
                    pendingTasks.Add(new ProcessTask(def, ProcessTaskTypes.Deactivate));
                    taskAdded = true;
                }

                if (def.State == ReadDescriptionStates.ModifiedInvalidated)
                {
                    pendingTasks.Add(new ProcessTask(def, ProcessTaskTypes.Deactivate));
                    pendingTasks.Add(new ProcessTask(def, ProcessTaskTypes.Activate));
                    taskAdded = true;
                }
            }

            if (taskAdded && pendingTasksUpdated != null)
                pendingTasksUpdated(this, new EventArgs());
        }

        /// <summary>
        /// Raises the update event without touching the list, for subscribers to refresh after task
        /// items were changed elsewhere.
        /// </summary>
        public void ForceTasksModified()
        {
            if (pendingTasksUpdated != null)
                pendingTasksUpdated(this, new EventArgs());
        }

        public void ClearTasks()
        {
            this.pendingTasks.Clear();
            if (pendingTasksUpdated != null)
                pendingTasksUpdated(this, new EventArgs());
        }
        
        /// <summary>
        /// Rebuilds the Activate tasks for every definition currently in the NewInValidated state,
        /// not only the one just created. It first removes queued Activate tasks matched by
        /// Extensions.In against those definitions' names, then appends one Activate per new
        /// definition.
        /// </summary>
        void model_definitionCreated(object sender, DefinitionCreatedArgs e )
        {
            if (e.Definition.IsComposite)
                return;

            var newDefinitions = model.AllNoteDefinitions.Where(d => d.State == ReadDescriptionStates.NewInValidated).ToList();
            
            List<string> createNames = new List<string>();
            foreach (var newDefinition in newDefinitions)
                createNames.Add(newDefinition.Name);

            var activateTasks = pendingTasks.Where(d => (d.TaskType == ProcessTaskTypes.Activate && Extensions.In(d.Definition.Name, createNames.ToArray()))).ToList();
            foreach (var activateTask in activateTasks)
                pendingTasks.Remove(activateTask);


            foreach (var definition in newDefinitions)
            {
                // This check keeps a definition object listed more than once in AllNoteDefinitions
                // from getting two Activate tasks.
                if (pendingTasks.Where(p => p.Definition == definition && p.TaskType == ProcessTaskTypes.Activate).Count() == 0)
                    pendingTasks.Add(new ProcessTask(definition, ProcessTaskTypes.Activate));
            }

            if (pendingTasksUpdated != null)
                pendingTasksUpdated(this, new EventArgs());

            ShowTaskAdvisory();            
        }

        void model_definitionModified(object sender, DefinitionModifiedArgs e)
        {
            // Records the last step reached, so the logged error shows where the failure happened.
            // For example, "status: 4" means the advisory dialog threw.
            int status = 0;
            try
            {
                if (e.Definition.IsComposite)
                    return;

                status = 1;
                // Adds at most one Deactivate and one Activate per definition. If an Activate is
                // already queued, the new Deactivate is put before it.
                int activateIndex = pendingTasks.FindIndex(p => p.Definition != null && p.Definition.Equals(e.Definition) && p.TaskType == ProcessTaskTypes.Activate);
                // Worked example: with [Activate X] queued, modifying X inserts Deactivate at
                // index 0, giving [Deactivate X, Activate X], and no second Activate is added.
                // With an empty queue, both tasks are appended in that same order. The null checks
                // skip site tasks, which carry no definition.
                if (pendingTasks.Where(p => p.Definition != null && p.Definition.Equals(e.Definition) && p.TaskType == ProcessTaskTypes.Deactivate).Count() == 0)
                    pendingTasks.Insert(activateIndex < 0 ? pendingTasks.Count : activateIndex, new ProcessTask(e.Definition, ProcessTaskTypes.Deactivate));

                status = 2;
                if (pendingTasks.Where(p => p.Definition != null && p.Definition.Equals(e.Definition) && p.TaskType == ProcessTaskTypes.Activate).Count() == 0)
                    pendingTasks.Add(new ProcessTask(e.Definition, ProcessTaskTypes.Activate));

                status = 3;
                if (pendingTasksUpdated != null)
                    pendingTasksUpdated(this, new EventArgs());

                status = 4;
                ShowTaskAdvisory();
                status = 5;
            }
            catch (Exception ex)
            {
                try
                {
                    // The inner try stops a failure while logging from escaping the event handler.
                    Logger.WriteError("Error saving definition: " + e.Definition.Name + " status: " + status + " error: " + ex.Message);
                } catch {}
            }
        }

        /// <summary>
        /// Matches tasks by reference (==), unlike the Equals test in the modified handler. The
        /// Deactivate is appended at the end, so [Activate X] becomes [Activate X, Deactivate X].
        /// </summary>
        void model_definitionInactivated(object sender, DefinitionInactivatedArgs e)
        {
            if (e.Definition.IsComposite)
                return; 

            if (pendingTasks.Where(p => p.Definition == e.Definition && p.TaskType == ProcessTaskTypes.Deactivate).Count() == 0)
                pendingTasks.Add(new ProcessTask(e.Definition, ProcessTaskTypes.Deactivate));

            if (pendingTasksUpdated != null)
                pendingTasksUpdated(this, new EventArgs());   
 
            ShowTaskAdvisory();
        }

        /// <summary>
        /// Adds an Activate only if this definition has none queued. An existing Deactivate for it
        /// stays where it is, and the new task goes to the end.
        /// </summary>
        void model_definitionActivated(object sender, DefinitionActivatedArgs e)
        {
            if (e.Definition.IsComposite)
                return;

            if (pendingTasks.Where(p => p.Definition == e.Definition && p.TaskType == ProcessTaskTypes.Activate).Count() == 0)
                pendingTasks.Add(new ProcessTask(e.Definition, ProcessTaskTypes.Activate));

            if (pendingTasksUpdated != null)
                pendingTasksUpdated(this, new EventArgs());

            ShowTaskAdvisory();
        }

        void GlobalVariables_colorCodingChanged(object sender, EventArgs e)
        {
            // Each site's tasks are queued only when its notes file is set. At most one task of
            // each type is queued per site.
            if (!string.IsNullOrEmpty(model.Settings.StarsNotes))
            {
                if (pendingTasks.Where(p => p.TaskType == ProcessTaskTypes.UpdateNumberCodingNotes && p.Site == Sites.StarsOfPoker).Count() == 0)
                    pendingTasks.Add(new ProcessTask(null, ProcessTaskTypes.UpdateNumberCodingNotes, true, Sites.StarsOfPoker));

                if (pendingTasks.Where(p => p.TaskType == ProcessTaskTypes.UpdateLetterNotesNotes && p.Site == Sites.StarsOfPoker).Count() == 0)
                    pendingTasks.Add(new ProcessTask(null, ProcessTaskTypes.UpdateLetterNotesNotes, true, Sites.StarsOfPoker));
            }

            if (!string.IsNullOrEmpty(model.Settings.PartyNotes))
            {
                if (pendingTasks.Where(p => p.TaskType == ProcessTaskTypes.UpdateNumberCodingNotes && p.Site == Sites.PartyPoker).Count() == 0)
                    pendingTasks.Add(new ProcessTask(null, ProcessTaskTypes.UpdateNumberCodingNotes, true, Sites.PartyPoker));

                if (pendingTasks.Where(p => p.TaskType == ProcessTaskTypes.UpdateLetterNotesNotes && p.Site == Sites.PartyPoker).Count() == 0)
                    pendingTasks.Add(new ProcessTask(null, ProcessTaskTypes.UpdateLetterNotesNotes, true, Sites.PartyPoker));
            }

            if (pendingTasksUpdated != null)
                pendingTasksUpdated(this, new EventArgs());
        }

        /// <summary>
        /// The dialog is modal, so the handler that called this waits until it closes. Ticking the
        /// box saves the setting at once, so later tasks are added silently.
        /// </summary>
        private void ShowTaskAdvisory()
        {
            if (!model.Settings.DontShowPendingTaskAdded)
            {
                var box = new MessageBoxEx();
                box.Title = "Pending Task Added";
                box.txtInfo.Text = "A pending task has been added to your start page.  When you are finished making updates please go to the start page and perform the pending tasks so your data remains correct";
                box.ShowDialog();

                // IsChecked is a nullable bool, so only an explicit true counts; null and false
                // both keep the advisory on.
                if (box.cbDontShowAgain.IsChecked == true)
                {
                    model.Settings.DontShowPendingTaskAdded = true;
                    model.Settings.Save();
                }
            }
        }
    }
}

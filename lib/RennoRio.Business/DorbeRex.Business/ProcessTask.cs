using RennoRio.Business;

namespace DorbeRex.Business
{
    /// <summary>
    /// A piece of work waiting for the task processor: make or remove a definition's notes,
    /// colour-code, export, synchronise or regroup notes.
    /// </summary>
    public class ProcessTask
    {
        public ReadDescription Definition { get; private set; }
        public ProcessTaskTypes TaskType { get; private set; }
        public Sites Site { get; private set; }

        /// <summary>
        /// Ticked in the pending task list: run it.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// The folder of hand history files, for notes from files.
        /// </summary>
        public string Directory { get; set; }

        public bool IsCaddyToClient { get; set; }
        public bool IsClientToManul { get; set; }
        public bool IsManualToClient { get; set; }

        public ProcessTask(ReadDescription definition, ProcessTaskTypes taskType) : this(definition, taskType, true, Sites.Default) { }

        public ProcessTask(ReadDescription definition, ProcessTaskTypes taskType, bool isSelected, Sites site)
        {
            Definition = definition;
            TaskType = taskType;
            IsSelected = isSelected;
            Site = site;
        }

        public override string ToString()
        {
            return TaskType + (Definition != null ? ": " + Definition.Name : " (" + Site + ")");
        }
    }
}

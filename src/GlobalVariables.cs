/*
 * Keeps application-wide state in static members, so any window can reach the main page, the
 * model, the report lock and the report item stacks. Three static events are raised through helper
 * methods with a null sender. Word mappings are set up by writing the embedded default text to
 * defaultmappings.xml when that file is missing. Task lists go into a single Task Processor tab in
 * the main page's document group, either reusing an open tab or adding a new one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows;
using DevExpress.Xpf.Docking;
using System.Windows.Controls;
using RennoRio.Business;
using DorbeRex.Business;
using System.IO;
using System.Collections.Concurrent;

namespace DorbeRex.Contents
{
    public class GlobalVariables
    {
        #region Fields

        /// <summary>
        /// Must be assigned before ProcessTasksNow is called, because that method reads its
        /// documentGroup1 without a null check.
        /// </summary>
        public static CaddyInterface MainPage;
        public static PendingTaskManager PendingTaskManager;
        
        //The application model
        public static CaddyModel Model;

        //Use for locking anything having to do with reporting
        public static object caddyReportLock = new object();

        public static bool IsApplicationShuttingDown = false;

        public static CaddyReport CaddyReport;

        /// <summary>
        /// Static events keep each subscriber reachable until it unsubscribes, and each is raised
        /// only through its matching method below.
        /// </summary>
        public static event EventHandler<DefinitionModifiedArgs> definitionMadeCurrent;
        public static event EventHandler<EventArgs> colorCodingChanged;
        public static event EventHandler<EventArgs> notesReset;

        public static string NoteDefinitionPath;
        public static pnlNoteProcess NoteProcessor;

        public static pnlTaskProcessor TaskProcessor;

        //Contains the Notes
        public static HeroTableNotes HeroTableNotes { get { return Model?.HeroTableNotes; } }

        public static bool IsNoteCreationRunning;

        #endregion

        #region Properties

        //Keep track of caddy report items.
        public static ConcurrentStack<CaddyReportItem> CaddyReportItems { get; set; }

        //Keep track of the latest hand added.
        public static ConcurrentStack<CaddyReportItem> NewHandItems { get; set; }

        #endregion

        #region Init

        /// <summary>
        /// Runs before the first access to any static member, so both stacks exist before any
        /// caller pushes to them.
        /// </summary>
        static GlobalVariables()
        {
            CaddyReportItems = new ConcurrentStack<CaddyReportItem>();
            NewHandItems = new ConcurrentStack<CaddyReportItem>();
        }

        #endregion

        #region Event Handling

        public static void SetDefinitionCurrent(ReadDescription definition)
        {
            // With no subscribers the event is null and nothing is raised; the sender is null
            // because the event belongs to no instance.
            if (definitionMadeCurrent != null)
            {
                definitionMadeCurrent(null, new DefinitionModifiedArgs(definition));
            }
        }

        public static void ColorCodingChanged()
        {
            if (colorCodingChanged != null)
            {
                colorCodingChanged(null, new EventArgs());
            }
        }

        public static void NotesReset()
        {
            if (notesReset != null)
            {
                notesReset(null, new EventArgs());
            }
        }

        #endregion EventHandling

        #region Methods

        /// <summary>
        /// Only makes sure the file exists: an existing defaultmappings.xml is left as it is, and
        /// nothing is read from it here.
        /// </summary>
        public static void LoadWordMappings()
        {
            if (!File.Exists(GlobalController.OutputPath + @"\defaultmappings.xml"))
            {
                CreateNewMappings();
            }
        }

        #endregion Methods

        #region Process task methods

        /// <summary>
        /// The model is passed only to a newly created panel; an already open Task Processor tab
        /// just receives the tasks.
        /// </summary>
        public static void ProcessTasksNow(CaddyModel model, List<ProcessTask> tasks)
        {
            if (MainPage.documentGroup1.Items.Where(d => d.Caption.StartsWith("Task Processor")).ToList().Count() > 0)
            {
                for (int x = 0; MainPage.documentGroup1.Items.Count > x; x++)
                {
                    // The first item whose caption starts with Task Processor is used and cast to
                    // pnlTaskProcessor. For items [Notes, Task Processor] the loop stops at x = 1,
                    // queues the tasks there and selects that tab.
                    if (MainPage.documentGroup1.Items[x].Caption.StartsWith("Task Processor"))
                    {
                        //There's already a task processor tab open, so we can just add our tasks to the processing queue of that one.
                        pnlTaskProcessor processorTab = (pnlTaskProcessor)MainPage.documentGroup1.Items[x];
                        processorTab.AddTasks(tasks);
                        MainPage.documentGroup1.SelectedTabIndex = x;
                        return;
                    }
                }
            }

            //If we get here, then it's the first time we've tried to show this tab, so it needs to be shown.
            pnlTaskProcessor control = new pnlTaskProcessor(model, tasks) { Caption = "Task Processor" };
            // The new panel is appended, so its index is Count - 1, which the next step selects.
            MainPage.documentGroup1.Items.Add(control);

            //Switch to the last tab.
            MainPage.documentGroup1.SelectedTabIndex = MainPage.documentGroup1.Items.Count - 1;
        }

        #endregion Process task methods

        #region Private methods

        /// <summary>
        /// Adds ten position keys with their display text, then saves the whole mapping set to
        /// GlobalController.OutputPath.
        /// </summary>
        private static void AddPositionMappings(WordMappings wm)
        {
            wm.Words.Add("SmallBlind", "Small Blind");
            wm.Words.Add("BigBlind", "Big Blind");
            wm.Words.Add("UnderTheGun", "Under The Gun");
            wm.Words.Add("UnderTheGunPlusOne", "Under The Gun+1");
            wm.Words.Add("UnderTheGunPlusTwo", "Under The Gun+2");
            wm.Words.Add("MiddlePosition", "Middle Position");
            wm.Words.Add("MiddlePositionTwo", "Middle Position 2");
            wm.Words.Add("MiddlePositionThree", "Middle Position 3");
            wm.Words.Add("Cutoff", "Cutoff");
            wm.Words.Add("Button", "Button");

            wm.SaveToFile(GlobalController.OutputPath);
        }

        private static void CreateNewMappings()
        {
            // Writes the embedded default mapping text as the file's full contents;
            // LoadWordMappings calls this only when the file is absent.
            File.WriteAllText(GlobalController.OutputPath + @"\defaultmappings.xml", RennoRio.Business.DefaultColors.DefaultMappings);
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorbeRex.Business.NoteDefinitions;
using DorbeRex.Business.Tables;
using DorbeRex.Model;
using RennoRio.Business;

namespace DorbeRex.Business
{
    public partial class CaddyModel
    {
        #region Note taking events

        public event EventHandler<EventArgs> noteProcessStarted;
        public event EventHandler handProcessingStopped;
        public event EventHandler<NotesFoundEventArgs> handProcessed;
        public event EventHandler<CaddyReportEventArgs> caddyReportItemReady;
        public event EventHandler<EventArgs> notesReset;

        /// <summary>
        /// Raised when the host program closes.
        /// </summary>
        public event EventHandler<EventArgs> terminating;

        #endregion

        #region Note taking properties

        /// <summary>
        /// The main note taker; null when none has been started.
        /// </summary>
        public NoteTaker NoteTaker { get; private set; }

        public NoteFormatter NoteFormatter { get; private set; } = new NoteFormatter();
        public PlayerNotes PlayerNotes { get; private set; } = new PlayerNotes();
        public HeroTableNotes HeroTableNotes { get; private set; }
        public CyborgNotes CyborgNotes { get; private set; } = new CyborgNotes();
        public SessionNotes SessionNotes { get; private set; } = new SessionNotes();

        /// <summary>
        /// The caddy report window, when open.
        /// </summary>
        public object CaddyReport { get; set; }

        public bool IsCaddyReportManuallyClosed { get; set; }

        /// <summary>
        /// True while the sit and go wizard of the host program runs.
        /// </summary>
        public bool IsSNGWizardRunning { get; private set; }

        /// <summary>
        /// The definitions whose notes are shown without a licence.
        /// </summary>
        public List<Guid> FreeDefinitions { get; private set; } = new List<Guid>();

        #endregion

        #region Note taking methods

        public void StartMainNoteTaking(bool isResume)
        {
            throw new NotImplementedException("Note taking comes with step 5 of 7");
        }

        public void PauseMainNoteTaking2()
        {
            throw new NotImplementedException("Note taking comes with step 5 of 7");
        }

        public NoteTaker GetTaskNoteTaker(ObservableCollection<ReadDescription> definitions)
        {
            throw new NotImplementedException("Note taking comes with step 5 of 7");
        }

        public NoteTaker GetTaskNoteTaker(ObservableCollection<ReadDescription> definitions, string handHistoryFolder)
        {
            throw new NotImplementedException("Note taking comes with step 5 of 7");
        }

        public NoteProcessor GetSeekProcessor(ObservableCollection<ReadDescription> definitions)
        {
            throw new NotImplementedException("Note taking comes with step 5 of 7");
        }

        public List<ReadDescription> GetDefinitionsForPopup(string popupName)
        {
            throw new NotImplementedException("Note taking comes with step 5 of 7");
        }

        /// <summary>
        /// Deletes every note DorbeRex made from the databases (the user's own note text stays)
        /// and starts note taking over from the first hand; the pending tasks are dropped and
        /// notesReset is raised when done. Runs on a pool thread: a failure is logged as an error
        /// and notesReset is not raised.
        /// </summary>
        public void ResetNotes(object state)
        {
            try
            {
                foreach (RennoRio.Business.Database.AbstractPostgre database in Databases.ToArray())
                {
                    database.ResetNotes();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError("Resetting the notes failed: " + ex.Message);
                return;
            }
            requestClearTasks?.Invoke(this, EventArgs.Empty);
            notesReset?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks the host program to replay the hands; false when there is no host.
        /// </summary>
        public bool RequestReplayer(List<string> hands, NoteDetails note)
        {
            throw new NotImplementedException("The replayer comes with step 5 of 7");
        }

        /// <summary>
        /// Answers a colour definition's request for the value of a host statistic.
        /// </summary>
        public void cd_requestStatValue(object sender, HM2StatValueRequestEventArgs e)
        {
            throw new NotImplementedException("Host statistics come with step 7 of 7");
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
        /// Raised when the program closes (Terminate).
        /// </summary>
        public event EventHandler<EventArgs> terminating;

        /// <summary>
        /// Asks the host program (Holdem Manager 2) to replay hands in its replayer.
        /// </summary>
        public event EventHandler<ReplayerRequestEventArgs> replayerRequested;

        /// <summary>
        /// Asks the host program (Holdem Manager 2) for the value of one of its statistics.
        /// </summary>
        public event EventHandler<HM2StatValueRequestEventArgs> hostStatValueRequested;

        #endregion

        #region Note taking properties

        private readonly object noteTakingLock = new object();

        /// <summary>
        /// The main note taker; null when none has been started.
        /// </summary>
        public NoteTaker NoteTaker { get; private set; }

        public NoteFormatter NoteFormatter { get; private set; }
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

        /// <summary>
        /// Starts the main note taking with the active definitions, from where it stopped, unless
        /// it runs; isAutomatic: started by the program, not by the user (raises
        /// noteProcessStarted so that the screen shows it).
        /// </summary>
        public void StartMainNoteTaking(bool isAutomatic)
        {
            lock (noteTakingLock)
            {
                if (NoteTaker != null && !NoteTaker.IsFinished)
                {
                    return;
                }
                NoteTaker = new NoteTaker(this, ActiveNoteDefinitions.Where(d => !d.IsComposite), true);
                NoteTaker.handProcessed += (s, e) => handProcessed?.Invoke(this, e);
                NoteTaker.errorFound += NoteTaker_errorFound;
                NoteTaker.notesFound += (s, e) =>
                {
                    if (!((NoteTaker)s).IsCaughtUp)
                    {
                        return;
                    }
                    if (Settings.IsUseSessionNotes)
                    {
                        SessionNotes.SeenTable(e.Hand.Table.Name ?? "", DateTime.Now);
                    }
                    foreach (NoteDetails note in e.Notes)
                    {
                        CyborgNotes.Add(e.Hand.Table.Name ?? "", note, DateTime.Now);
                        caddyReportItemReady?.Invoke(this, new CaddyReportEventArgs(e.Hand, note, note.PlayerName));
                    }
                };
                NoteTaker.Start();
            }
            if (isAutomatic)
            {
                noteProcessStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Stops the main note taking after the page of hands it is on; the next start goes on
        /// from there.
        /// </summary>
        public void PauseMainNoteTaking2()
        {
            if (NoteTaker != null)
            {
                NoteTaker.Stop();
            }
            handProcessingStopped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A note taker that makes the definitions' notes from every hand of the databases.
        /// </summary>
        public NoteTaker GetTaskNoteTaker(ObservableCollection<ReadDescription> definitions)
        {
            NoteTaker taker = new NoteTaker(this, definitions, false);
            taker.errorFound += NoteTaker_errorFound;
            return taker;
        }

        /// <summary>
        /// A note taker that makes the definitions' notes from the hand history files of a folder.
        /// </summary>
        public NoteTaker GetTaskNoteTaker(ObservableCollection<ReadDescription> definitions, string handHistoryFolder)
        {
            NoteTaker taker = new NoteTaker(this, definitions, handHistoryFolder);
            taker.errorFound += NoteTaker_errorFound;
            return taker;
        }

        /// <summary>
        /// A hand a note taker could not process goes to the log and GlobalController.Errors.
        /// </summary>
        private void NoteTaker_errorFound(object sender, ErrorEventArgs e)
        {
            Logger.WriteError("Hand not processed: " + e.Error.Message + "\r\n" + e.Hand);
        }

        /// <summary>
        /// A processor that finds, in every hand of the databases, the notes of the definitions
        /// without writing them.
        /// </summary>
        public NoteProcessor GetSeekProcessor(ObservableCollection<ReadDescription> definitions)
        {
            return new NoteProcessor(this, definitions, true, false) { IsSeek = true };
        }

        /// <summary>
        /// The active definitions shown in the notes popup of that name: those whose grouping is
        /// the name, or all that are shown in the popup when the name is empty.
        /// </summary>
        public List<ReadDescription> GetDefinitionsForPopup(string popupName)
        {
            return ActiveNoteDefinitions.Where(d => d.IsShowInNotesPopup && (string.IsNullOrEmpty(popupName) || string.Equals(d.Category, popupName, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        /// <summary>
        /// Deletes every note DorbeRex made from the databases (the user's own note text stays)
        /// and starts note taking over from the first hand; the main note taking is stopped first
        /// and starts again from there when the user starts it; the pending tasks are dropped and
        /// notesReset is raised when done. Runs on a pool thread: a failure is logged as an error
        /// and notesReset is not raised.
        /// </summary>
        public void ResetNotes(object state)
        {
            PauseMainNoteTaking2();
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
        /// Tells the subscribers (terminating) that the program closes.
        /// </summary>
        public void Terminate()
        {
            terminating?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Asks the host program to replay the hands; false when there is no host.
        /// </summary>
        public bool RequestReplayer(List<string> hands, NoteDetails note)
        {
            ReplayerRequestEventArgs request = new ReplayerRequestEventArgs { Hands = hands, Note = note };
            replayerRequested?.Invoke(this, request);
            return request.IsShown;
        }

        /// <summary>
        /// Answers a colour definition's request for the value of a host statistic by asking the
        /// host program (hostStatValueRequested); without a host the value stays unknown (NaN).
        /// </summary>
        public void cd_requestStatValue(object sender, HM2StatValueRequestEventArgs e)
        {
            hostStatValueRequested?.Invoke(sender, e);
        }

        #endregion
    }

    /// <summary>
    /// Hands to replay in the host's replayer; the host sets IsShown when it shows them.
    /// </summary>
    public class ReplayerRequestEventArgs : EventArgs
    {
        public List<string> Hands { get; set; }
        public NoteDetails Note { get; set; }
        public bool IsShown { get; set; }
    }
}

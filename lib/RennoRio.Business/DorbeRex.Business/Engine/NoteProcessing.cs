using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using RennoRio.Business;
using DorbeRex.Business.NoteDefinitions;
using RennoRio.Business.Database;

namespace DorbeRex.Business
{
    /// <summary>
    /// The notes a hand gave.
    /// </summary>
    public class NotesFoundEventArgs : EventArgs
    {
        public Hand Hand { get; private set; }
        public List<NoteDetails> Notes { get; private set; }
        public NotesFoundEventArgs(Hand hand, List<NoteDetails> notes) { Hand = hand; Notes = notes; }
    }

    /// <summary>
    /// A note of the live session, for the caddy report.
    /// </summary>
    public class CaddyReportEventArgs : EventArgs
    {
        public Hand Hand { get; private set; }
        public NoteDetails Note { get; private set; }
        public string PlayerName { get; private set; }
        public CaddyReportEventArgs(Hand hand, NoteDetails note, string playerName) { Hand = hand; Note = note; PlayerName = playerName; }
    }

    /// <summary>
    /// Evaluates definitions on every player of the hands a hand processor reads and reports the
    /// notes found: handProcessed with every note of a hand (earned or only an opportunity),
    /// notesFound with the earned ones (with the opportunities too when IsSeek).
    /// </summary>
    public class NoteProcessor : HandProcessor
    {
        public event EventHandler<NotesFoundEventArgs> handProcessed;
        public event EventHandler<NotesFoundEventArgs> notesFound;

        protected readonly CaddyModel Model;

        public List<ReadDescription> Definitions { get; protected set; }

        /// <summary>
        /// True when the processor only seeks hands and writes no notes.
        /// </summary>
        public bool IsSeek { get; set; }

        public long TotalHandsProcessed { get; private set; }

        /// <summary>
        /// A processor over the model's databases and filters; isAllHands reads every hand, not
        /// only those after the point where note taking stopped.
        /// </summary>
        public NoteProcessor(CaddyModel model, IEnumerable<ReadDescription> definitions, bool isAllHands, bool isPersistenceRequired)
        {
            Model = model;
            Definitions = definitions.ToList();
            ThreadCount = model.Settings.ThreadCount;
            CaddySettings s = model.Settings;
            Streamer = new DatabaseHandStreamer(model.Databases, false, isAllHands, s.UseFilters, s.IncludeTournamentHands, s.IncludeCashHands, s.IsProcessHoldem, s.IsProcessOmaha,
                s.AllowedSites, s.AllowedStakes, s.MinimumDate, s.MaximumDate, isPersistenceRequired);
        }

        protected NoteProcessor(CaddyModel model, IEnumerable<ReadDescription> definitions)
        {
            Model = model;
            Definitions = definitions.ToList();
            ThreadCount = model.Settings.ThreadCount;
        }

        protected override void ProcessHand(Hand hand)
        {
            List<NoteDetails> notes = new List<NoteDetails>();
            foreach (TablePlayer player in hand.PlayersByName.Values.Where(p => p.CurrentHand != null))
            {
                foreach (ReadDescription definition in Definitions)
                {
                    NoteDetails note = definition.GetNoteFromHand(player.CurrentHand, Model.ColorManager.Definitions, Model.Databases);
                    if (note != null)
                    {
                        note.PlayerName = player.Name;
                        note.Player = note.Player ?? player.Player;
                        notes.Add(note);
                    }
                }
            }
            lock (this)
            {
                TotalHandsProcessed++;
            }
            NotesTaken(hand, notes);
            List<NoteDetails> earned = notes.Where(n => n.Instances > 0 || IsSeek).ToList();
            lock (EventLock)
            {
                handProcessed?.Invoke(this, new NotesFoundEventArgs(hand, notes));
                if (earned.Count > 0)
                {
                    notesFound?.Invoke(this, new NotesFoundEventArgs(hand, earned));
                }
            }
        }

        /// <summary>
        /// Called with the notes of each hand, on a worker thread.
        /// </summary>
        protected virtual void NotesTaken(Hand hand, List<NoteDetails> notes) { }
    }

    /// <summary>
    /// Makes notes from the hands of the databases (or of a folder of hand history files) and
    /// writes them: after each page of hands, the notes of the page go to the databases, the
    /// definitions' totals grow, and the point where note taking stands moves on, so that a
    /// stopped run starts again where it stopped.
    /// </summary>
    public class NoteTaker : NoteProcessor
    {
        private readonly Dictionary<string, NoteDetails> pending = new Dictionary<string, NoteDetails>();
        private readonly string handHistoryFolder;
        private readonly bool isMain;
        private List<DataHand> fileHands;
        private Dictionary<AbstractPostgre, long> resumePoints;

        public string LongStatus { get; protected set; } = "";

        /// <summary>
        /// True once the main note taking has read every hand stored before it started: the
        /// hands after are those of the session being played.
        /// </summary>
        public bool IsCaughtUp { get; private set; }

        /// <summary>
        /// A note taker over the model's databases. isMain: the continuous note taking, which
        /// reads only the hands after the point where it stopped and moves that point on; a task
        /// note taker reads every hand for its definitions, whose old notes it removes first.
        /// </summary>
        public NoteTaker(CaddyModel model, IEnumerable<ReadDescription> definitions, bool isMain)
            : base(model, definitions, !isMain, true)
        {
            this.isMain = isMain;
        }

        /// <summary>
        /// A note taker over the hand history files of a folder; notes go to the database that
        /// knows the player.
        /// </summary>
        public NoteTaker(CaddyModel model, IEnumerable<ReadDescription> definitions, string handHistoryFolder)
            : base(model, definitions)
        {
            this.handHistoryFolder = handHistoryFolder;
        }

        public override void Start()
        {
            if (handHistoryFolder != null)
            {
                fileHands = ReadFolder(handHistoryFolder);
                Streamer = new FileHandStreamer(Model.Databases, fileHands.Count);
                resumePoints = Streamer.Databases.ToDictionary(d => d, d => d.GetLastHandID());
            }
            else if (!isMain)
            {
                foreach (AbstractPostgre database in Model.Databases)
                {
                    foreach (ReadDescription definition in Definitions)
                    {
                        database.RemoveDefinitionNotes(definition.ID.ToString());
                    }
                }
                Definitions.ForEach(d => d.TotalInstances = d.TotalOpportunities = d.TotalNetBigBlinds = 0);
            }
            LongStatus = "Taking notes with " + Definitions.Count + " definition(s)";
            base.Start();
        }

        /// <summary>
        /// A hand of the files that a database holds past where the main note taking stands is
        /// left to the main note taking.
        /// </summary>
        protected override void ProcessHand(Hand hand)
        {
            if (fileHands == null || !resumePoints.Any(d => d.Key.GetHandID(hand.HandNumber, hand.Site) > d.Value))
            {
                base.ProcessHand(hand);
            }
        }

        protected override List<DataHand> NextPage()
        {
            if (fileHands == null)
            {
                List<DataHand> next = base.NextPage();
                // The main note taking keeps watching for the hands stored while it runs.
                while (isMain && next.Count == 0 && !IsStopRequested && !GlobalController.IsApplicationClosing)
                {
                    IsCaughtUp = true;
                    LongStatus = "Waiting for new hands; " + TotalHandsProcessed + " hands processed";
                    for (int i = 0; i < 50 && !IsStopRequested; i++)
                    {
                        Thread.Sleep(100);
                    }
                    if (IsStopRequested)
                    {
                        break;
                    }
                    Streamer.Rewind();
                    next = base.NextPage();
                }
                return next;
            }
            List<DataHand> page = fileHands.Take(DatabaseHandStreamer.PageSize).ToList();
            fileHands.RemoveRange(0, page.Count);
            return page;
        }

        protected override void NotesTaken(Hand hand, List<NoteDetails> notes)
        {
            lock (pending)
            {
                foreach (NoteDetails note in notes)
                {
                    string key = hand.Database?.Name + "|" + note.PlayerName + "|" + hand.Site + "|" + note.Definition.ID + note.Partition;
                    NoteDetails total;
                    if (!pending.TryGetValue(key, out total))
                    {
                        pending[key] = total = new NoteDetails { Definition = note.Definition, PlayerName = note.PlayerName, Partition = note.Partition, Player = new Player(hand.Database) { Name = note.PlayerName, Site = hand.Site } };
                    }
                    total.Add(note);
                }
            }
        }

        /// <summary>
        /// Writes the notes of the page: each player's note of a definition (and partition) gets
        /// the page's counts added to those stored, and is printed as the host shows it ("" when
        /// its definition's limits hide it, or when it holds only opportunities and its definition
        /// does not show them).
        /// </summary>
        protected override void PageDone(List<DataHand> page)
        {
            List<NoteDetails> notes;
            lock (pending)
            {
                notes = pending.Values.ToList();
                pending.Clear();
            }
            if (!IsPageComplete && handHistoryFolder == null)
            {
                return;
            }
            CaddySettings settings = Model.Settings;
            foreach (var group in notes.Select(n => new { Note = n, Database = n.Player.Database ?? Streamer.Databases.FirstOrDefault(d => d.GetPlayerID(n.PlayerName, n.Player.Site) != -1) })
                .Where(n => n.Database != null).GroupBy(n => new { n.Database, Key = n.Note.Definition.ID + n.Note.Partition }))
            {
                AbstractPostgre database = group.Key.Database;
                var players = group.Select(n => new { n.Note, ID = database.GetPlayerID(n.Note.PlayerName, n.Note.Player.Site) }).Where(p => p.ID != -1).ToList();
                Dictionary<int, NoteDetails> stored = database.GetNoteTotals(group.Key.Key, players.Select(p => p.ID));
                foreach (var player in players)
                {
                    NoteDetails total = stored.ContainsKey(player.ID) ? stored[player.ID] : new NoteDetails();
                    total.Definition = player.Note.Definition;
                    total.Text = NoteFormatter.Body(total, total.Text);
                    total.Add(player.Note);
                    string context;
                    string text = total.IsFitToBeShown() && (total.Instances > 0 || total.Definition.IsShowOpportunities) ? total.ToString(settings.IsShowPercentage, settings.MaximumEnumerationsToShow, out context) : "";
                    database.QueueNote(player.ID, group.Key.Key, total.Definition.ID.ToString(), text, total.Definition.NotePriority,
                        total.Instances, total.Opportunities, total.NetBigBlinds, total.GuiltyHands);
                }
            }
            foreach (ReadDescription definition in Definitions)
            {
                List<NoteDetails> mine = notes.Where(n => n.Definition == definition).ToList();
                definition.TotalInstances += mine.Sum(n => n.Instances);
                definition.TotalOpportunities += mine.Sum(n => n.Opportunities);
                definition.TotalNetBigBlinds += (int)Math.Round(mine.Sum(n => n.NetBigBlinds));
                definition.TotalStrength += mine.Sum(n => n.SparkRange.Sum());
                definition.StrengthInstances += mine.Sum(n => n.SparkRange.Count);
            }
            foreach (AbstractPostgre database in Streamer.Databases)
            {
                database.ProcessPendingInserts(false);
                if (isMain)
                {
                    long last = page.Where(h => h.Database == database).Select(h => h.ID).DefaultIfEmpty(-1).Max();
                    if (last >= 0)
                    {
                        database.SetLastHandID(last);
                    }
                }
            }
            LongStatus = "Processed " + TotalHandsProcessed + " hands, " + HandsPerSecond + " hands a second";
        }

        /// <summary>
        /// Keeps the definitions' totals in their files; a task's definitions, whose notes are
        /// now made, are saved as read (ToRead).
        /// </summary>
        protected override void Finished()
        {
            LongStatus = IsStopRequested ? "Stopped after " + TotalHandsProcessed + " hands" : "Finished: " + TotalHandsProcessed + " hands";
            foreach (ReadDescription definition in Definitions)
            {
                try
                {
                    if (!isMain && (!IsStopRequested || PercentComplete == 100))
                    {
                        definition.State = ReadDescriptionStates.ToRead;
                    }
                    definition.SaveToFile(Path.Combine(Model.DefinitionPath, definition.Name));
                }
                catch (Exception ex)
                {
                    Logger.WriteError("Saving the totals of " + definition.Name + " failed: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The hands of the hand history files of a folder and its subfolders: each file is cut
        /// where a new hand's first line starts.
        /// </summary>
        private static List<DataHand> ReadFolder(string folder)
        {
            List<DataHand> hands = new List<DataHand>();
            foreach (string file in Directory.GetFiles(folder, "*.*", SearchOption.AllDirectories).Where(f => f.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)))
            {
                foreach (string text in Regex.Split(File.ReadAllText(file), @"(?:\r?\n){2,}(?=\S)").Where(t => t.Trim() != ""))
                {
                    hands.Add(new DataHand { Text = text.Trim(), Date = File.GetLastWriteTime(file) });
                }
            }
            return hands;
        }

        /// <summary>
        /// The streamer of a note taker over files: it only counts.
        /// </summary>
        private class FileHandStreamer : DatabaseHandStreamer
        {
            public FileHandStreamer(List<AbstractPostgre> databases, int hands) : base(databases, hands) { }
        }
    }
}

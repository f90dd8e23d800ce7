using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using DorbeRex.Business.Synchronization;
using RennoRio.Business.Database;

namespace RennoRio.Business
{
    /// <summary>
    /// Writes the notes of the databases to the text file ExportedNotes.txt in
    /// GlobalController.OutputPath (the program's folder when none is set): one block a player
    /// with notes, "name (site)" then his notes - his own notes first when isIncludeManualNotes,
    /// then DorbeRex's (the host note's part after the marker) - and a blank line. The file's
    /// path is the Result and the last progress report; a failure's Result is the exception.
    /// </summary>
    public class NoteExporter : BackgroundWorker
    {
        private readonly List<AbstractPostgre> databases;
        private readonly bool isIncludeManualNotes;

        public NoteExporter(List<AbstractPostgre> databases, bool isIncludeManualNotes)
        {
            this.databases = databases ?? new List<AbstractPostgre>();
            this.isIncludeManualNotes = isIncludeManualNotes;
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            try
            {
                string file = Path.Combine(GlobalController.OutputPath ?? AppDomain.CurrentDomain.BaseDirectory, "ExportedNotes.txt");
                StringBuilder text = new StringBuilder();
                for (int i = 0; i < databases.Count; i++)
                {
                    if (CancellationPending)
                    {
                        return;
                    }
                    ReportProgress(i * 100 / databases.Count, "exporting the notes of " + databases[i].Name);
                    foreach (HostNote note in databases[i].GetHostNotes(null, false))
                    {
                        string body = string.Join("\r\n", new[] { isIncludeManualNotes ? note.Own : "", note.DorbeRex }.Where(t => t.Length > 0));
                        if (body.Length > 0)
                        {
                            text.Append(note.Name).Append(" (").Append(SiteName(note.Site)).Append(")\r\n").Append(body).Append("\r\n\r\n");
                        }
                    }
                }
                File.WriteAllText(file, text.ToString(), new UTF8Encoding(false));
                ReportProgress(100, "notes exported to " + file);
                e.Result = file;
            }
            catch (Exception ex)
            {
                Logger.WriteError("Exporting notes failed: " + ex.Message);
                e.Result = ex;
            }
        }

        /// <summary>
        /// The site's name as the databases' site numbers name it (PokerStars, FullTilt...).
        /// </summary>
        internal static string SiteName(Sites site)
        {
            int number = AbstractPostgre.GetHemSite(site);
            return number < 0 ? site.ToString() : ((HEMSites)number).ToString();
        }
    }

    /// <summary>
    /// Carries notes between the databases and a poker client's notes file (PokerStars,
    /// Full Tilt, OnGame or PartyPoker; a PartyPoker file that does not exist yet is made). A
    /// client note is laid out as the host notes are: the user's own text, then the line
    /// AbstractPostgre.NoteMarker and DorbeRex's notes. In this order, each when asked:
    /// client to manual puts the own part of the client note of each player of the site into
    /// the own part of his host note (an empty client part changes nothing); manual to client
    /// puts the own part of the host note (the first database's that has one) into the client
    /// note; caddy to client rewrites the DorbeRex part of every client note with the player's
    /// DorbeRex notes of all the databases (as the host notes hold them, so already formatted
    /// by the note settings; the formatting flags are not applied again). Players are matched
    /// by name in any case. A failure's Result is the exception.
    /// </summary>
    public class NoteSynchronizer : BackgroundWorker
    {
        private readonly Sites site;
        private readonly List<AbstractPostgre> databases;
        private readonly string notesFile;
        private readonly bool isLogging, isCaddyToClient, isClientToManual, isManualToClient;
        private volatile bool isCancelled;

        public NoteSynchronizer(Sites site, List<AbstractPostgre> databases, string notesFile, bool isPT3Compression, bool isShowPercentage, bool useGroupings,
            bool isLogging, bool addSpaceBetweenGroups, bool isCaddyToClient, bool isClientToManual, bool isManualToClient)
        {
            this.site = site;
            this.databases = databases ?? new List<AbstractPostgre>();
            this.notesFile = notesFile;
            this.isLogging = isLogging;
            this.isCaddyToClient = isCaddyToClient;
            this.isClientToManual = isClientToManual;
            this.isManualToClient = isManualToClient;
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        public void Cancel()
        {
            isCancelled = true;
            CancelAsync();
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            try
            {
                ClientBook book = ClientBook.Open(site, notesFile);
                Dictionary<string, string> dorbeRex = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                Dictionary<string, string> manual = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                int toManual = 0, toClient = 0;
                for (int i = 0; i < databases.Count; i++)
                {
                    if (isCancelled || CancellationPending)
                    {
                        return;
                    }
                    ReportProgress(i * 90 / databases.Count, "synchronising the " + NoteExporter.SiteName(site) + " notes of " + databases[i].Name);
                    foreach (HostNote note in databases[i].GetHostNotes(site, isClientToManual))
                    {
                        string client, own, ignored;
                        if (isClientToManual && book.Notes.TryGetValue(note.Name, out client))
                        {
                            AbstractPostgre.SplitNote(client, out own, out ignored);
                            if (own.Length > 0 && own != note.Own)
                            {
                                databases[i].SetOwnNote(note.PlayerID, own);
                                note.Own = own;
                                toManual++;
                            }
                        }
                        if (note.Own.Length > 0 && !manual.ContainsKey(note.Name))
                        {
                            manual[note.Name] = note.Own;
                        }
                        if (note.DorbeRex.Length > 0)
                        {
                            dorbeRex[note.Name] = dorbeRex.TryGetValue(note.Name, out ignored) ? string.Join("\r\n", Lines(ignored).Union(Lines(note.DorbeRex))) : note.DorbeRex;
                        }
                    }
                }
                IEnumerable<string> names = book.Notes.Keys.Concat(isManualToClient ? manual.Keys : new string[0]).Concat(isCaddyToClient ? dorbeRex.Keys : new string[0]);
                foreach (string name in names.Distinct(StringComparer.OrdinalIgnoreCase).ToList())
                {
                    string client, own, part, hostOwn, hostPart;
                    book.Notes.TryGetValue(name, out client);
                    AbstractPostgre.SplitNote(client, out own, out part);
                    string text = AbstractPostgre.JoinNote(isManualToClient && manual.TryGetValue(name, out hostOwn) ? hostOwn : own,
                        !isCaddyToClient ? part : dorbeRex.TryGetValue(name, out hostPart) ? hostPart : "");
                    if (text != AbstractPostgre.JoinNote(own, part))
                    {
                        book.Notes[name] = text;
                        toClient++;
                    }
                }
                if (toClient > 0)
                {
                    book.Save();
                }
                string done = "synchronised " + NoteExporter.SiteName(site) + " notes: " + toManual + " own notes written to the databases, " + toClient + " client notes changed";
                Logger.WriteLog(done, isLogging);
                ReportProgress(100, done);
            }
            catch (Exception ex)
            {
                Logger.WriteError("Synchronising " + NoteExporter.SiteName(site) + " notes failed: " + ex.Message);
                e.Result = ex;
            }
        }

        private static IEnumerable<string> Lines(string text)
        {
            return text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// A client notes file as player name (any case) to note text, written back by Save.
        /// </summary>
        private sealed class ClientBook
        {
            public readonly Dictionary<string, string> Notes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public Action Save;

            public static ClientBook Open(Sites site, string file)
            {
                ClientBook book = new ClientBook();
                switch (site)
                {
                    case Sites.Stars:
                        PokerStarsNotes stars = PokerStarsNotes.LoadFile(file);
                        book.Bind(stars.znotes, n => n.player, n => n.Note, (n, t) => n.Note = t, name => new PokerStarsNotes.note { player = name, label = "-1" }, () => stars.SaveFile(file, false));
                        break;
                    case Sites.FullTilt:
                        FullTiltNotes tilt = FullTiltNotes.LoadFile(file);
                        book.Bind(tilt.NOTES, n => n.PlayerId, n => n.Text, (n, t) => n.Text = t, name => new FullTiltNotes.NOTE { PlayerId = name }, () => tilt.SaveFile(file));
                        break;
                    case Sites.OnGame:
                        OnGameNotes onGame = OnGameNotes.LoadFile(file);
                        book.Bind(onGame.Players, n => n.Name, n => n.Notes, (n, t) => n.Notes = t, name => new OnGamePlayer { Name = name, Class = "", TimeStamp = "" }, () => onGame.SaveFile(file));
                        break;
                    case Sites.PartyPoker:
                        PartyNotes party = string.IsNullOrWhiteSpace(file) || File.Exists(file) ? PartyNotes.LoadFile(file) : new PartyNotes();
                        book.Bind(party.Notes, n => n.Player, n => n.Text, (n, t) => n.Text = t, name => new PartyNotes.Note { Player = name }, () => party.SaveFile(file));
                        break;
                    default:
                        throw new NonFatalException("Notes cannot be synchronised with " + NoteExporter.SiteName(site));
                }
                return book;
            }

            private void Bind<T>(List<T> notes, Func<T, string> name, Func<T, string> text, Action<T, string> setText, Func<string, T> create, Action save)
            {
                foreach (T note in notes.Where(n => !Notes.ContainsKey(name(n))))
                {
                    Notes[name(note)] = text(note) ?? "";
                }
                Save = () =>
                {
                    notes.ForEach(n => setText(n, Notes[name(n)]));
                    HashSet<string> known = new HashSet<string>(notes.Select(name), StringComparer.OrdinalIgnoreCase);
                    foreach (string added in Notes.Keys.Where(k => !known.Contains(k)))
                    {
                        T note = create(added);
                        setText(note, Notes[added]);
                        notes.Add(note);
                    }
                    save();
                };
            }
        }
    }

    /// <summary>
    /// Writes a safe point: every host note row of the databases, to
    /// &lt;program folder&gt;\safepoints\&lt;yyyyMMdd-HHmmss&gt;.xml (the folder the restore window
    /// reads). The file's path is the Result; the last progress report is 100; a failure's
    /// Result is the exception.
    /// </summary>
    public class NoteArchiver : BackgroundWorker
    {
        private readonly List<AbstractPostgre> databases;

        public NoteArchiver(List<AbstractPostgre> databases)
        {
            this.databases = databases ?? new List<AbstractPostgre>();
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// The folder of the safe points.
        /// </summary>
        internal static string Folder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "safepoints"); }
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            try
            {
                ExportedData data = new ExportedData { ExportDate = DateTime.Now };
                for (int i = 0; i < databases.Count; i++)
                {
                    if (CancellationPending)
                    {
                        return;
                    }
                    ReportProgress(i * 100 / databases.Count, "saving the notes of " + databases[i].Name);
                    data.Databases.Add(new ExportedDatabase { Name = databases[i].Name, IsSelected = true, ExportedNotes = databases[i].GetRawNotes() });
                }
                Directory.CreateDirectory(Folder);
                string stamp = data.ExportDate.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture), file = Path.Combine(Folder, stamp + ".xml");
                for (int n = 2; File.Exists(file); n++)
                {
                    file = Path.Combine(Folder, stamp + "-" + n + ".xml");
                }
                data.Save(file);
                e.Result = file;
                ReportProgress(100, "safe point written to " + file);
            }
            catch (Exception ex)
            {
                Logger.WriteError("Writing the safe point failed: " + ex.Message);
                e.Result = ex;
            }
        }
    }

    /// <summary>
    /// A safe point: the notes of each database on a date.
    /// </summary>
    public class ExportedData
    {
        public DateTime ExportDate { get; set; }
        public List<ExportedDatabase> Databases { get; set; } = new List<ExportedDatabase>();

        public static ExportedData Load(string fileName)
        {
            using (FileStream stream = File.OpenRead(fileName))
            {
                return (ExportedData)new XmlSerializer(typeof(ExportedData)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Writes the safe point as XML, line breaks in the notes kept as character references.
        /// </summary>
        internal void Save(string fileName)
        {
            using (XmlWriter writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize }))
            {
                new XmlSerializer(typeof(ExportedData)).Serialize(writer, this);
            }
        }
    }

    /// <summary>
    /// The notes of one database in a safe point.
    /// </summary>
    public class ExportedDatabase
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public List<ExportedNote> ExportedNotes { get; set; } = new List<ExportedNote>();
    }

    /// <summary>
    /// One note row of a safe point, as stored in the database.
    /// </summary>
    public class ExportedNote
    {
        public int PlayerID { get; set; }
        public string Text { get; set; }
        public DateTime NoteDate { get; set; }
        public string SpecialChar { get; set; }
    }
}

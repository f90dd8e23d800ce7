/*
 * Runs the note synchroniser, exporter and archiver as BackgroundWorkers against fresh fixture
 * databases, then checks each worker's Result and its last progress text. Run puts an inline
 * synchronization context in place only while a worker starts, so that worker's progress reports
 * and completion are handled in order, and then waits for completion. NotedDatabase seeds a
 * database with own and DorbeRex notes, and HostNote reads a player's stored note back. The tests
 * expect failures as exceptions in Result, not thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using DorbeRex.Business.Synchronization;
using RennoRio.Business;
using RennoRio.Business.Database;
using Xunit;

namespace DorbeRex.Tests
{
    /// <summary>
    /// Synchronising (job 7), exporting (job 6) and safe points (jobs 31, 32) through the workers
    /// the task processor and the wizard run, on fresh databases holding the fixture's players.
    /// </summary>
    public class WorkersTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// IClassFixture shares one fixture instance with every test in this class.
        /// </summary>
        private readonly DatabaseFixture fx;

        public WorkersTests(DatabaseFixture fixture)
        {
            fx = fixture;
        }

        /// <summary>
        /// Runs posted work at once, so a worker's reports arrive in order and before its end.
        /// </summary>
        private sealed class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                // Calling the delegate on the posting thread runs the worker's ProgressChanged and
                // RunWorkerCompleted handlers straight away instead of queueing them.
                d(state);
            }
        }

        /// <summary>
        /// Runs the worker as the task processor does, returning its Result and progress texts.
        /// </summary>
        internal static Tuple<object, List<string>> Run(BackgroundWorker worker)
        {
            List<string> reported = new List<string>();
            object result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The lock guards the list because the handlers run on the worker thread and the test
            // thread reads the list afterwards.
            worker.ProgressChanged += (s, e) => { lock (reported) reported.Add((string)e.UserState); };
            worker.RunWorkerCompleted += (s, e) => { result = e.Result; done.Set(); };
            SynchronizationContext context = SynchronizationContext.Current;
            // BackgroundWorker takes the current context when RunWorkerAsync is called, so
            // InlineContext only has to be in place around that call, and the test thread's own
            // context is put back right after it.
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            worker.RunWorkerAsync();
            SynchronizationContext.SetSynchronizationContext(context);
            Assert.True(done.WaitOne(60000));
            lock (reported) return Tuple.Create(result, reported.ToList());
        }

        /// <summary>
        /// A fresh HEM database: Alice (Stars) with the DorbeRex note "loose", Bob (Stars) with his
        /// own note "bob own" and the DorbeRex note "calls", Full Tilt Alice with "tilt".
        /// </summary>
        private AbstractPostgre NotedDatabase()
        {
            string name = fx.Create("hem", true);
            // The connection settings for the new database have to be registered under its name
            // before it can be opened.
            AbstractPostgre.ConfigureDatabase(name, DatabaseFixture.Server, DatabaseFixture.Port, DatabaseFixture.Login, DatabaseFixture.Password);
            AbstractPostgre db = fx.Open(name, true);
            // Bob's own note goes straight into the notes table, but the DorbeRex notes below are
            // only queued and are stored by the ProcessPendingInserts call.
            db.InsertRawRecord(2, "bob own", new DateTime(2012, 2, 1), null);
            db.QueueNote(1, "k", null, "loose", 0, 1, 1, 0, null);
            db.QueueNote(2, "k", null, "calls", 0, 1, 1, 0, null);
            db.QueueNote(3, "k", null, "tilt", 0, 1, 1, 0, null);
            db.ProcessPendingInserts(true);
            return db;
        }

        private static string HostNote(AbstractPostgre db, int playerID)
        {
            // Returns the first note stored for the player, or null when the player has none.
            return db.RunManualQuery("SELECT note FROM notes WHERE player_id = " + playerID).Rows.Cast<DataRow>().Select(r => r[0] as string).FirstOrDefault();
        }

        private static NoteSynchronizer Synchronizer(Sites site, AbstractPostgre db, string file, bool toClient, bool clientToManual, bool manualToClient)
        {
            // The five leading flags are always false here; only the last three, the sync
            // directions, change between tests.
            return new NoteSynchronizer(site, new List<AbstractPostgre> { db }, file, false, false, false, false, false, toClient, clientToManual, manualToClient);
        }

        #region One test a job

        [Fact]
        public void SynchronisingCarriesNotesBothWaysWithPokerStars()
        {
            AbstractPostgre db = NotedDatabase();
            string file = Path.Combine(CoreTests.NewFolder(), "notes.xml");
            // Alice's client note is keyed by the lower-case name and has label 3, Zed matches no
            // database player, and Zed's note ends in a bare newline.
            File.WriteAllText(file, "<notes version=\"1\"><note player=\"alice\" label=\"3\">alice own</note><note player=\"Zed\" label=\"1\">zed\n</note></notes>");
            Tuple<object, List<string>> run = Run(Synchronizer(Sites.Stars, db, file, true, true, true));

            Assert.Null(run.Item1);
            // Worked count: Alice's own client note is the one note written to the database, and
            // the two client notes changed are Alice's merged note and Bob's new note.
            Assert.Equal("synchronised PokerStars notes: 1 own notes written to the databases, 2 client notes changed", run.Item2.Last());
            Assert.Equal("alice own\r\n--- DorbeRex ---\r\nloose", HostNote(db, 1));
            // Zed's note comes back unchanged, bare newline included, and Bob is added with label
            // -1 and his own note ahead of the DorbeRex part.
            Assert.Equal(new[] { "alice|3|alice own\r\n--- DorbeRex ---\r\nloose", "Zed|1|zed\n", "Bob|-1|bob own\r\n--- DorbeRex ---\r\ncalls" },
                PokerStarsNotes.LoadFile(file).znotes.Select(n => n.player + "|" + n.label + "|" + n.Note));
            Assert.EndsWith(" 0 client notes changed", Run(Synchronizer(Sites.Stars, db, file, false, false, false)).Item2.Last());
            // Synchronising PokerStars leaves the Full Tilt player's note as it was.
            Assert.Equal("--- DorbeRex ---\r\ntilt", HostNote(db, 3));
        }

        [Fact]
        public void ExportWritesEachPlayersNotesToText()
        {
            AbstractPostgre db = NotedDatabase();
            Tuple<object, List<string>> run = Run(new NoteExporter(new List<AbstractPostgre> { db }, false));
            string file = Assert.IsType<string>(run.Item1);

            Assert.Equal("notes exported to " + file, run.Item2.Last());
            // Each player is listed by name and site, followed by the DorbeRex notes and a blank
            // line; Bob's own note is left out because the exporter was built with false.
            Assert.Equal("Alice (PokerStars)\r\nloose\r\n\r\nAlice (FullTilt)\r\ntilt\r\n\r\nBob (PokerStars)\r\ncalls\r\n\r\n", File.ReadAllText(file));
        }

        [Fact]
        public void SafePointWrittenAndRestoredGivesTheSameNotesBack()
        {
            AbstractPostgre db = NotedDatabase();
            // This note adds line breaks, leading spaces, XML-special characters, milliseconds and
            // a special character, so the round trip has to keep all of them.
            db.InsertRawRecord(4, "line\r\n  spaced <&>", new DateTime(2012, 3, 4, 5, 6, 7, 890), "R");
            Func<string> notes = () => string.Join("|", db.RunManualQuery("SELECT * FROM notes ORDER BY player_id").Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));
            string before = notes();
            Tuple<object, List<string>> run = Run(new NoteArchiver(new List<AbstractPostgre> { db }));
            string file = Assert.IsType<string>(run.Item1);
            try
            {
                // Safe points are written to a safepoints folder under the application base
                // directory rather than a temporary folder, so the finally block deletes the file.
                Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "safepoints"), Path.GetDirectoryName(file));
                Assert.Matches(@"^\d{8}-\d{6}(-\d+)?\.xml$", Path.GetFileName(file));
                Assert.Equal("safe point written to " + file, run.Item2.Last());
                ExportedDatabase saved = ExportedData.Load(file).Databases.Single();
                Assert.Equal(db.Name, saved.Name);

                // After the table is emptied, reinserting the saved notes has to reproduce every
                // column of the original rows.
                db.TruncateNotes();
                Assert.Equal("", notes());
                saved.ExportedNotes.ForEach(n => db.InsertRawRecord(n.PlayerID, n.Text, n.NoteDate, n.SpecialChar));
                Assert.Equal(before, notes());
            }
            finally
            {
                File.Delete(file);
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void EachDirectionAloneChangesOnlyItsSide()
        {
            AbstractPostgre db = NotedDatabase();
            string file = Path.Combine(CoreTests.NewFolder(), "tilt.xml");
            // The client file already holds Alice's own text followed by a stale DorbeRex part.
            File.WriteAllText(file, "<NOTES><NOTE PlayerId=\"Alice\" ColourIx=\"2\">tilt own\r\n--- DorbeRex ---\r\nstale</NOTE></NOTES>");
            // Database to client only: the stale part is replaced by the database's note, colour
            // index 2 is kept, and the database note stays unchanged.
            Assert.Null(Run(Synchronizer(Sites.FullTilt, db, file, true, false, false)).Item1);
            Assert.Equal("Alice|2|tilt own\r\n--- DorbeRex ---\r\ntilt", FullTiltNotes.LoadFile(file).NOTES.Select(n => n.PlayerId + "|" + n.ColourIx + "|" + n.Text).Single());
            Assert.Equal("--- DorbeRex ---\r\ntilt", HostNote(db, 3));

            // Client to database only: the client's own text is put ahead of the DorbeRex note in
            // the database.
            Assert.Null(Run(Synchronizer(Sites.FullTilt, db, file, false, true, false)).Item1);
            Assert.Equal("tilt own\r\n--- DorbeRex ---\r\ntilt", HostNote(db, 3));

            string party = Path.Combine(CoreTests.NewFolder(), "party.txt");
            // While no player has site_id 0, the PartyPoker run creates no file; after Bob is
            // moved there, the file gets only his own note, without the DorbeRex part.
            Assert.Null(Run(Synchronizer(Sites.PartyPoker, db, party, false, false, true)).Item1);
            Assert.False(File.Exists(party));
            db.RunManualQuery("UPDATE players SET site_id = 0 WHERE player_id = 2");
            Assert.Null(Run(Synchronizer(Sites.PartyPoker, db, party, false, false, true)).Item1);
            Assert.Equal("Bob|bob own", PartyNotes.LoadFile(party).Notes.Select(n => n.Player + "|" + n.Text).Single());
        }

        [Fact]
        public void MissingClientFileAndUnknownSiteFailWithTheirMessage()
        {
            // The fixture's plain HEM database is enough here, since neither run is expected to
            // succeed.
            AbstractPostgre db = fx.Open(fx.Hem);
            string missing = Path.Combine(CoreTests.NewFolder(), "gone.properties");
            // Both failures come back as a NonFatalException in the worker's Result rather than
            // being thrown to the test.
            Assert.Equal("The OnGame notes file " + missing + " does not exist",
                Assert.IsType<NonFatalException>(Run(Synchronizer(Sites.OnGame, db, missing, true, false, false)).Item1).Message);
            Assert.Equal("Notes cannot be synchronised with Microgaming",
                Assert.IsType<NonFatalException>(Run(Synchronizer(Sites.Microgaming, db, missing, true, false, false)).Item1).Message);
        }

        [Fact]
        public void ExportIncludesTheUsersOwnNotesWhenAsked()
        {
            AbstractPostgre db = NotedDatabase();
            string file = (string)Run(new NoteExporter(new List<AbstractPostgre> { db }, true)).Item1;
            // When own notes are requested, Bob's own note is written before his DorbeRex note
            // under the same heading.
            Assert.Contains("Bob (PokerStars)\r\nbob own\r\ncalls\r\n", File.ReadAllText(file));
        }

        #endregion
    }
}

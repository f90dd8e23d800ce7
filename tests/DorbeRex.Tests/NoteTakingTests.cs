/*
 * Runs the note-taking paths against a database made for each test, holding hands 1 and 2, with
 * hand 3 added by some tests. The paths are background main note taking, task note takers over the
 * database or a folder, the seek processor, note removal and regrouping. The constructor
 * configures the database, registers four players, points the model's settings at it and saves two
 * read definitions. Each test then starts a processor and polls with WaitFor until it reports
 * caught up or finished, reading results as parsed notes and as raw text from the notes table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using DorbeRex.Business;
using RennoRio.Business;
using RennoRio.Business.Database;
using Xunit;

namespace DorbeRex.Tests
{
    /// <summary>
    /// Note taking on a HEM database holding three hands written for the test (players Ann, Bob,
    /// Cid, Dan on PokerStars): hand 1 Dan steals from the button, hand 2 Bob 3-bets, hand 3 is
    /// hand 1 again without hero cards.
    /// </summary>
    public class NoteTakingTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// The hand texts are the ones EvaluationTests defines.
        /// </summary>
        const string H1 = EvaluationTests.H1, H2 = EvaluationTests.H2;

        // Hand 1 again, as another hand without the hero's cards.
        static readonly string H3 = H1.Replace("#3001", "#3004").Replace("10:00:00", "10:15:00").Replace("Dealt to Bob [Kh Qh]\r\n", "").Replace("Dealt to Bob [Kh Qh]\n", "");

        private readonly DatabaseFixture fixture;
        private readonly string database;
        private readonly CaddyModel model;
        private readonly ReadDescription steal, threeBet;

        public NoteTakingTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds the class again for every test, so each test gets its own database from
            // the fixture and sees no other test's hands or notes.
            database = fixture.Create("hem", false);
            AbstractPostgre.ConfigureDatabase(database, DatabaseFixture.Server, DatabaseFixture.Port, DatabaseFixture.Login, DatabaseFixture.Password);
            // Player ids are used raw later; id 4 is the button player in the notes-table queries.
            DatabaseFixture.Run(database, "INSERT INTO players VALUES (1, 2, 'Ann'), (2, 2, 'Bob'), (3, 2, 'Cid'), (4, 2, 'Dan')");
            AddHand(1, H1);
            AddHand(2, H2);
            model = DefinitionTests.NewModel();
            model.Settings.ServerName = DatabaseFixture.Server;
            model.Settings.PortNumber = DatabaseFixture.Port;
            model.Settings.Username = DatabaseFixture.Login;
            // The setting holds the password encrypted with the model's key, not in plain text.
            model.Settings.Password = Security.EncryptString(DatabaseFixture.Password, CaddyModel.PasswordKey);
            model.Settings.DBName = database;
            model.LoadDatabases();
            // The steal fires for an open raise from the cutoff or button when everyone before has
            // folded; hand 1 gives the button player one.
            steal = new ReadDescription { Name = "Steal", Output = "steals", Positions = { ExactPreflopPosition.Cutoff, ExactPreflopPosition.Button }, Preflopactions = { PreflopActions.OpenRaise }, IsFoldedToPlayerPreflop = true };
            threeBet = new ReadDescription { Name = "3bet", Output = "3-bets", Preflopactions = { PreflopActions.ThreeBet } };
            // Both definitions are saved before any note taking, and Note later matches notes to
            // them by ID.
            model.SaveDefinition(steal, steal.Name);
            model.SaveDefinition(threeBet, threeBet.Name);
        }

        private void AddHand(int id, string text)
        {
            // Each row gets the given id, hand number 3000 plus the id, and a minute equal to the
            // id, so ids must stay below 10. Single quotes in the text are doubled for the SQL
            // literal.
            DatabaseFixture.Run(database, "INSERT INTO handhistories VALUES (" + id + ", 2, " + (3000 + id) + ", '2010-05-03 10:0" + id + "', 0.10, false, 0, '" + text.Replace("'", "''") + "')");
        }

        private NoteDetails Note(string player, ReadDescription definition)
        {
            bool ok;
            AbstractPostgre db = model.Databases[0];
            // Returns null when the player has no note for this definition; two such notes would
            // make SingleOrDefault throw.
            return db.GetPlayerCaddyNotes(new Player(db) { Id = db.GetPlayerID(player, Sites.Stars), Name = player }, out ok).SingleOrDefault(n => n.Definition.ID == definition.ID);
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls every 100 ms and gives up after 300 tries, about 30 seconds; the final check
            // fails the test if the condition still does not hold.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        [Fact]
        public void MainNoteTakingGivesTheRightPlayersTheirNotesAndGoesOnWhereItStopped()
        {
            // With opportunities hidden, a 3-bet note with no instances adds nothing to a player's
            // note text, as the checks on the raw note show.
            threeBet.IsShowOpportunities = false;
            model.SaveDefinition(threeBet, threeBet.Name);
            model.StartMainNoteTaking(false);
            WaitFor(() => model.NoteTaker.IsCaughtUp);
            // Note taking is paused once caught up, before any note is read.
            model.PauseMainNoteTaking2();

            NoteDetails dan = Note("Dan", steal);
            // Hand 1 gives the button player one steal out of one chance, and hand 2 gives no
            // chance.
            Assert.Equal(1, dan.Instances);
            Assert.Equal(1, dan.Opportunities);
            Assert.Null(Note("Bob", steal));
            // Hero had a 3-bet chance in both hands and took it once.
            Assert.Equal(2, Note("Bob", threeBet).Opportunities);
            Assert.Equal(1, Note("Bob", threeBet).Instances);
            Assert.Equal(0, Note("Dan", threeBet).Instances);
            string hostNote = (string)DatabaseFixture.Run(database, "SELECT note FROM notes WHERE player_id = 4");
            // The raw note starts with NoteMarker, followed by the definition outputs.
            Assert.StartsWith(AbstractPostgre.NoteMarker, hostNote);
            Assert.Contains("steals 1/1 (100%)", hostNote);
            Assert.DoesNotContain("3-bets", hostNote);

            // A restart takes the new hand 3 and goes on from where it stopped, without counting
            // hands 1 and 2 again: 2 steals, 3 chances, and a last hand id of 3.
            AddHand(3, H3);
            model.StartMainNoteTaking(false);
            WaitFor(() => model.NoteTaker.IsCaughtUp);
            model.PauseMainNoteTaking2();
            Assert.Equal(2, Note("Dan", steal).Instances);
            Assert.Equal(3, Note("Bob", threeBet).Opportunities);
            Assert.Equal(3L, model.Databases[0].GetLastHandID());
            // The marker is followed by CRLF and the steal line, 2 of 2 at 100%.
            Assert.EndsWith(AbstractPostgre.NoteMarker + "\r\nsteals 2/2 (100%)", (string)DatabaseFixture.Run(database, "SELECT note FROM notes WHERE player_id = 4"));
        }

        [Fact]
        public void ResetWhileNotesAreBeingMadeStopsAndTheNextStartMakesThemFromEveryHand()
        {
            model.StartMainNoteTaking(false);
            WaitFor(() => model.NoteTaker.IsCaughtUp);
            bool isStopped = false;
            // The handler is attached before the reset, which must stop the running note taker and
            // raise handProcessingStopped.
            model.handProcessingStopped += (s, e) => isStopped = true;
            model.ResetNotes(null);
            Assert.True(isStopped && model.NoteTaker.IsFinished);
            AddHand(3, H3);
            // After the reset the next start reads every hand, and hands 1 and 3 give the button
            // player 2 steals.
            model.StartMainNoteTaking(false);
            WaitFor(() => model.NoteTaker.IsCaughtUp);
            model.PauseMainNoteTaking2();
            Assert.Equal(2, Note("Dan", steal).Instances);
        }

        [Fact]
        public void SinceNowShowsTheTableNotesOfTheHandsPlayedFromNowOn()
        {
            model.Settings.IsUseSessionNotes = true;
            model.StartMainNoteTaking(false);
            WaitFor(() => model.NoteTaker.IsCaughtUp);
            // Clearing the table's session notes sets the starting point; hand 3, added while main
            // note taking still runs, must then show up in that table's notes.
            model.SessionNotes.ClearTableSessionNotes("Gamma");
            AddHand(3, H3);
            WaitFor(() => model.HeroTableNotes.GetHeroTableNotes(database, "Gamma").Any(n => n.PlayerName == "Dan"));
            model.PauseMainNoteTaking2();
        }

        [Fact]
        public void TaskNoteTakerOnAFolderOfHandFilesNotesItsPlayers()
        {
            string folder = CoreTests.NewFolder();
            // Hands in the file are separated by blank lines, and the trailing text that is no
            // hand must be logged as an error, as checked at the end.
            File.WriteAllText(Path.Combine(folder, "session.txt"), H1 + "\r\n\r\n\r\n" + H3 + "\r\n\r\nnot a hand");
            NoteTaker taker = model.GetTaskNoteTaker(new ObservableCollection<ReadDescription> { steal }, folder);
            taker.Start();
            WaitFor(() => taker.IsFinished);
            // Hand 1 is in the database, past where the main note taking stands: it is left to it.
            Assert.Equal(1, Note("Dan", steal).Instances);
            // With the main note taking moved to hand 2, the next task run over the same folder
            // raises the steal count to 3.
            model.Databases[0].SetLastHandID(2);
            taker = model.GetTaskNoteTaker(new ObservableCollection<ReadDescription> { steal }, folder);
            taker.Start();
            WaitFor(() => taker.IsFinished);
            Assert.Equal(3, Note("Dan", steal).Instances);
            Assert.Empty(Note("Dan", steal).GuiltyHands);
            // The task ran only the steal definition, so no 3-bet note appears.
            Assert.Null(Note("Dan", threeBet));
            Assert.Contains(GlobalController.Errors, e => e.EndsWith("not a hand"));
        }

        [Fact]
        public void SeekFindsExactlyTheHandsWhereTheDefinitionFires()
        {
            AddHand(3, H3);
            // A single thread is used so that the stop at the first hit also keeps hand 3004 from
            // being reported, as asserted below.
            model.Settings.ThreadCount = 1;
            List<long> found = new List<long>();
            bool complete = false;
            NoteProcessor seek = model.GetSeekProcessor(new ObservableCollection<ReadDescription> { threeBet });
            // Opportunities as negative hand numbers; the seek screen stops the processor from its own handler, as ucSeek does at 25 hits.
            seek.notesFound += (s, e) => { found.AddRange(e.Notes.Select(n => n.Instances > 0 ? e.Hand.HandNumber : -e.Hand.HandNumber)); if (found.Any(n => n > 0)) seek.Stop(); };
            // Stopping early must keep allHandsProcessed from firing, so complete stays false.
            seek.allHandsProcessed += (s, e) => complete = true;
            seek.Start();
            WaitFor(() => seek.IsFinished);
            // Hand 3001 was a 3-bet chance without an instance, and 3002 is the one hit.
            Assert.Contains(-3001L, found);
            Assert.Equal(new[] { 3002L }, found.Where(n => n > 0).ToArray());
            Assert.DoesNotContain(found, n => Math.Abs(n) == 3004);
            Assert.False(complete);
            // Seek only reports hands; it writes no notes.
            Assert.Null(Note("Bob", threeBet));
        }

        [Fact]
        public void RemovingADefinitionsNotesLeavesTheOthers()
        {
            // A task reads the hands up to where the main note taking stands, here hand 1.
            model.Databases[0].SetLastHandID(1);
            NoteTaker taker = model.GetTaskNoteTaker(new ObservableCollection<ReadDescription> { steal, threeBet });
            double percent = 0;
            bool complete = false;
            // PercentComplete is sampled after each hand, and the largest value must reach 100.
            taker.handProcessed += (s, e) => percent = Math.Max(percent, taker.PercentComplete);
            taker.allHandsProcessed += (s, e) => complete = true;
            taker.Start();
            WaitFor(() => taker.IsFinished);
            Assert.Equal(100, percent);
            Assert.True(complete);
            // Only hand 1 was read, so hero has a single 3-bet chance.
            Assert.Equal(1, Note("Bob", threeBet).Opportunities);
            // The remover gets only the steal definition; the checks below require it to delete
            // that definition's notes and its line in the note text while the 3-bet note stays.
            NoteRemover remover = new NoteRemover(model, model.Databases, steal, false, true, false);
            bool done = false;
            remover.RunWorkerCompleted += (s, e) => done = true;
            remover.RunWorkerAsync();
            WaitFor(() => done);
            Assert.Null(Note("Dan", steal));
            Assert.NotNull(Note("Dan", threeBet));
            Assert.DoesNotContain("steals", (string)DatabaseFixture.Run(database, "SELECT note FROM notes WHERE player_id = 4"));
        }

        [Fact]
        public void ApplyingGroupingsOrdersEachPlayersNotesByTheirGroups()
        {
            steal.Category = "Steals";
            threeBet.Category = "Threebets";
            // The order is a static map from category to rank, shared with other tests.
            GlobalController.OrderedPrefixes = new Dictionary<string, int> { { "Steals", 0 } };
            // Saving adds the category of an active definition that the order lacks at its end.
            model.SaveDefinition(threeBet, threeBet.Name);
            // Threebets was missing from the order, so saving appended it with rank 1.
            Assert.Equal(1, GlobalController.OrderedPrefixes["Threebets"]);
            model.Databases[0].SetLastHandID(2);
            NoteTaker taker = model.GetTaskNoteTaker(new ObservableCollection<ReadDescription> { steal, threeBet });
            taker.Start();
            WaitFor(() => taker.IsFinished);
            Func<string> danNote = () => (string)DatabaseFixture.Run(database, "SELECT note FROM notes WHERE player_id = 4");
            // With Steals ranked first, the steal line comes before the 3-bet line in the note
            // text.
            Assert.True(danNote().IndexOf("steals") < danNote().IndexOf("3-bets"));

            GlobalController.OrderedPrefixes = new Dictionary<string, int> { { "Threebets", 0 }, { "Steals", 1 } };
            // The applier rewrites the existing notes under the new order, with Threebets now
            // first.
            GroupApplier applier = new GroupApplier(model.Databases, false, true, false, false);
            bool done = false;
            applier.RunWorkerCompleted += (s, e) => done = true;
            applier.RunWorkerAsync();
            WaitFor(() => done);
            Assert.True(danNote().IndexOf("3-bets") < danNote().IndexOf("steals"));
            // The shared order is set back to empty so later tests start with no category order.
            GlobalController.OrderedPrefixes = new Dictionary<string, int>();
        }
    }
}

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
        const string H1 = @"PokerStars Hand #3001: Hold'em No Limit ($0.05/$0.10 USD) - 2010/05/03 10:00:00 ET
Table 'Gamma' 6-max Seat #4 is the button
Seat 1: Ann ($10 in chips)
Seat 2: Bob ($10 in chips)
Seat 3: Cid ($10 in chips)
Seat 4: Dan ($10 in chips)
Ann: posts small blind $0.05
Bob: posts big blind $0.10
*** HOLE CARDS ***
Dealt to Bob [Kh Qh]
Cid: folds
Dan: raises $0.20 to $0.30
Ann: folds
Bob: calls $0.20
*** FLOP *** [Qs 7d 2c]
Bob: checks
Dan: bets $0.40
Bob: calls $0.40
*** TURN *** [Qs 7d 2c] [5h]
Bob: checks
Dan: checks
*** RIVER *** [Qs 7d 2c 5h] [Jc]
Bob: bets $1
Dan: folds
Uncalled bet ($1) returned to Bob
Bob collected $1.45 from pot";

        const string H2 = @"PokerStars Hand #3002: Hold'em No Limit ($0.05/$0.10 USD) - 2010/05/03 10:05:00 ET
Table 'Gamma' 6-max Seat #1 is the button
Seat 1: Ann ($10 in chips)
Seat 2: Bob ($10 in chips)
Seat 3: Cid ($4 in chips)
Seat 4: Dan ($10 in chips)
Bob: posts small blind $0.05
Cid: posts big blind $0.10
*** HOLE CARDS ***
Dealt to Bob [Ac Ad]
Dan: raises $0.20 to $0.30
Ann: calls $0.30
Bob: raises $0.90 to $1.20
Cid: folds
Dan: folds
Ann: calls $0.90
*** FLOP *** [Ah 9h 4c]
Bob: bets $1.50
Ann: raises $7.30 to $8.80 and is all-in
Bob: calls $7.30
*** TURN *** [Ah 9h 4c] [2h]
*** RIVER *** [Ah 9h 4c 2h] [Kh]
*** SHOW DOWN ***
Bob: shows [Ac Ad] (three of a kind, Aces)
Ann: shows [Jh Th] (a flush, Ace high)
Ann collected $20.40 from pot";

        const string H3 = @"PokerStars Hand #3004: Hold'em No Limit ($0.05/$0.10 USD) - 2010/05/03 10:15:00 ET
Table 'Gamma' 6-max Seat #4 is the button
Seat 1: Ann ($10 in chips)
Seat 2: Bob ($10 in chips)
Seat 3: Cid ($10 in chips)
Seat 4: Dan ($10 in chips)
Ann: posts small blind $0.05
Bob: posts big blind $0.10
*** HOLE CARDS ***
Cid: folds
Dan: raises $0.20 to $0.30
Ann: folds
Bob: calls $0.20
*** FLOP *** [Qs 7d 2c]
Bob: checks
Dan: bets $0.40
Bob: calls $0.40
*** TURN *** [Qs 7d 2c] [5h]
Bob: checks
Dan: checks
*** RIVER *** [Qs 7d 2c 5h] [Jc]
Bob: bets $1
Dan: folds
Uncalled bet ($1) returned to Bob
Bob collected $1.45 from pot";

        private readonly DatabaseFixture fixture;
        private readonly string database;
        private readonly CaddyModel model;
        private readonly ReadDescription steal, threeBet;

        public NoteTakingTests(DatabaseFixture fixture)
        {
            this.fixture = fixture;
            database = fixture.Create("hem", false);
            AbstractPostgre.ConfigureDatabase(database, DatabaseFixture.Server, DatabaseFixture.Port, DatabaseFixture.Login, DatabaseFixture.Password);
            DatabaseFixture.Run(database, "INSERT INTO players VALUES (1, 2, 'Ann'), (2, 2, 'Bob'), (3, 2, 'Cid'), (4, 2, 'Dan')");
            AddHand(1, H1);
            AddHand(2, H2);
            model = DefinitionTests.NewModel();
            model.Settings.ServerName = DatabaseFixture.Server;
            model.Settings.PortNumber = DatabaseFixture.Port;
            model.Settings.Username = DatabaseFixture.Login;
            model.Settings.Password = Security.EncryptString(DatabaseFixture.Password, CaddyModel.PasswordKey);
            model.Settings.DBName = database;
            model.LoadDatabases();
            steal = new ReadDescription { Name = "Steal", Output = "steals", Positions = { ExactPreflopPosition.Cutoff, ExactPreflopPosition.Button }, Preflopactions = { PreflopActions.OpenRaise }, IsFoldedToPlayerPreflop = true };
            threeBet = new ReadDescription { Name = "3bet", Output = "3-bets", Preflopactions = { PreflopActions.ThreeBet } };
            model.SaveDefinition(steal, steal.Name);
            model.SaveDefinition(threeBet, threeBet.Name);
        }

        private void AddHand(int id, string text)
        {
            DatabaseFixture.Run(database, "INSERT INTO handhistories VALUES (" + id + ", 2, " + (3000 + id) + ", '2010-05-03 10:0" + id + "', 0.10, false, 0, '" + text.Replace("'", "''") + "')");
        }

        private NoteDetails Note(string player, ReadDescription definition)
        {
            bool ok;
            AbstractPostgre db = model.Databases[0];
            return db.GetPlayerCaddyNotes(new Player(db) { Id = db.GetPlayerID(player, Sites.Stars), Name = player }, out ok).SingleOrDefault(n => n.Definition.ID == definition.ID);
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        [Fact]
        public void MainNoteTakingGivesTheRightPlayersTheirNotesAndGoesOnWhereItStopped()
        {
            model.StartMainNoteTaking(false);
            WaitFor(() => model.NoteTaker.IsCaughtUp);
            model.PauseMainNoteTaking2();

            NoteDetails dan = Note("Dan", steal);
            Assert.Equal(1, dan.Instances);
            Assert.Equal(1, dan.Opportunities);
            Assert.Null(Note("Bob", steal));
            Assert.Equal(2, Note("Bob", threeBet).Opportunities);
            Assert.Equal(1, Note("Bob", threeBet).Instances);
            Assert.Equal(0, Note("Dan", threeBet).Instances);
            string hostNote = (string)DatabaseFixture.Run(database, "SELECT note FROM notes WHERE player_id = 4");
            Assert.StartsWith(AbstractPostgre.NoteMarker, hostNote);
            Assert.Contains("steals 1/1 (100%)", hostNote);

            AddHand(3, H3);
            model.StartMainNoteTaking(false);
            WaitFor(() => model.NoteTaker.IsCaughtUp);
            model.PauseMainNoteTaking2();
            Assert.Equal(2, Note("Dan", steal).Instances);
            Assert.Equal(3, Note("Bob", threeBet).Opportunities);
            Assert.Equal(3L, model.Databases[0].GetLastHandID());
        }

        [Fact]
        public void TaskNoteTakerOnAFolderOfHandFilesNotesItsPlayers()
        {
            string folder = CoreTests.NewFolder();
            File.WriteAllText(Path.Combine(folder, "session.txt"), H1 + "\r\n\r\n\r\n" + H3);
            NoteTaker taker = model.GetTaskNoteTaker(new ObservableCollection<ReadDescription> { steal }, folder);
            taker.Start();
            WaitFor(() => taker.IsFinished);
            Assert.Equal(2, Note("Dan", steal).Instances);
            Assert.Null(Note("Dan", threeBet));
        }

        [Fact]
        public void SeekFindsExactlyTheHandsWhereTheDefinitionFires()
        {
            List<long> found = new List<long>();
            NoteProcessor seek = model.GetSeekProcessor(new ObservableCollection<ReadDescription> { threeBet });
            seek.notesFound += (s, e) => { lock (found) found.Add(e.Hand.HandNumber); };
            seek.Start();
            WaitFor(() => seek.IsFinished);
            Assert.Equal(new[] { 3002L }, found.ToArray());
            Assert.Null(Note("Bob", threeBet));
        }

        [Fact]
        public void RemovingADefinitionsNotesLeavesTheOthers()
        {
            NoteTaker taker = model.GetTaskNoteTaker(new ObservableCollection<ReadDescription> { steal, threeBet });
            taker.Start();
            WaitFor(() => taker.IsFinished);
            NoteRemover remover = new NoteRemover(model, model.Databases, steal, false, true, false);
            bool done = false;
            remover.RunWorkerCompleted += (s, e) => done = true;
            remover.RunWorkerAsync();
            WaitFor(() => done);
            Assert.Null(Note("Dan", steal));
            Assert.NotNull(Note("Dan", threeBet));
            Assert.DoesNotContain("steals", (string)DatabaseFixture.Run(database, "SELECT note FROM notes WHERE player_id = 4"));
        }
    }
}

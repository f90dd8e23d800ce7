/*
 * Runs the HEM and PT3 database code against real PostgreSQL databases that one shared
 * DatabaseFixture creates and drops. It covers connection finding, configuring, player and stat
 * lookups, colour definitions, hand queries and the notes written into the hosts' notes tables.
 * Several tests change the shared databases (notes, last hand ID, marked hands), so they clear or
 * restore what they touched. Tests that need an empty or unconfigured database make their own
 * through fx.Create.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using DorbeRex.Business;
using Npgsql;
using RennoRio.Business;
using RennoRio.Business.Database;
using Xunit;

namespace DorbeRex.Tests
{
    /// <summary>
    /// The HEM and PT3 database jobs, through the calls the screens make, on the fixture's
    /// databases (see DatabaseFixture for the hands).
    /// </summary>
    public class DatabaseTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Shared by every test in the class: xUnit builds one DatabaseFixture for the class and
        /// disposes it after the last test, which drops its databases.
        /// </summary>
        private readonly DatabaseFixture fx;

        public DatabaseTests(DatabaseFixture fixture)
        {
            fx = fixture;
        }

        /// <summary>
        /// Reads the note text straight from the host's notes table, whose column names differ
        /// between HEM and PT3. It returns null when the player has no row, and also when the
        /// column is NULL, because "as string" turns DBNull into null.
        /// </summary>
        private static string HostNote(AbstractPostgre db, int playerID)
        {
            string sql = db.IsHem ? "SELECT note FROM notes WHERE player_id = " : "SELECT txt_note FROM notes WHERE id_player = ";
            return db.RunManualQuery(sql + playerID).Rows.Cast<DataRow>().Select(r => r[0] as string).FirstOrDefault();
        }

        private CaddyModel ModelOnBothDatabases()
        {
            // A fresh folder keeps settings saved by other tests out. The settings hold the
            // password encrypted with PasswordKey, and DBName lists both fixture databases
            // separated by a semicolon, so LoadDatabases opens each of them.
            CaddyModel model = new CaddyModel(false, null, CoreTests.NewFolder());
            model.Settings.ServerName = DatabaseFixture.Server;
            model.Settings.Username = DatabaseFixture.Login;
            model.Settings.Password = Security.EncryptString(DatabaseFixture.Password, CaddyModel.PasswordKey);
            model.Settings.DBName = fx.Hem + ";" + fx.Pt3;
            model.LoadDatabases();
            return model;
        }

        #region One test a job

        private static List<object> RunFinder(string password)
        {
            CaddySettings settings = new CaddySettings { ServerName = DatabaseFixture.Server, Username = DatabaseFixture.Login,
                Password = Security.EncryptString(password, CaddyModel.PasswordKey) };
            ConnectionStringFinder finder = new ConnectionStringFinder(settings);
            List<object> reported = new List<object>();
            SemaphoreSlim done = new SemaphoreSlim(0);
            // Every progress report and the completion each release the semaphore once. The
            // handlers run on worker threads, hence the lock on the list.
            finder.ProgressChanged += (s, e) => { lock (reported) reported.Add(e.UserState); done.Release(); };
            finder.RunWorkerCompleted += (s, e) => done.Release();
            // BackgroundWorker raises its events through the SynchronizationContext that is
            // current when RunWorkerAsync is called. Clearing it sends them to the thread pool, so
            // they can fire while this thread blocks in Wait below. The previous context is
            // restored right after the start.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            finder.RunWorkerAsync();
            SynchronizationContext.SetSynchronizationContext(context);
            // Two successful waits need two releases, one report plus the completion, each within
            // 60 seconds.
            Assert.True(done.Wait(60000) && done.Wait(60000));
            lock (reported) return reported.ToList();
        }

        [Fact]
        public void FinderReportsTheSettingsServerWhoseHemAndPt3DatabasesAreListed()
        {
            Assert.Equal("8.0.7", typeof(NpgsqlConnection).Assembly.GetName().Version.ToString(3));
            // The finder must report exactly one ConnectionData, for the settings' server. That
            // server must list both fixture databases with their kinds and leave out the postgres
            // database.
            ConnectionData found = Assert.IsType<ConnectionData>(Assert.Single(RunFinder(DatabaseFixture.Password)));
            Assert.Equal(DatabaseFixture.Server, found.ServerName);
            int errorCode;
            Dictionary<string, string> databases = AbstractPostgre.GetAllDatabases(found.ServerName, found.Port, found.Login, found.Password, out errorCode);
            Assert.Equal(0, errorCode);
            Assert.Equal("HEM", databases[fx.Hem]);
            Assert.Equal("PT3", databases[fx.Pt3]);
            Assert.False(databases.ContainsKey("postgres"));
        }

        [Fact]
        public void WizardConnectionTestOpensTheServer()
        {
            // Passes as long as building the helper on the fixture login does not throw; the empty
            // body only disposes it.
            using (new GreHelper(new Pt3Postgre(DatabaseFixture.Server, DatabaseFixture.Port, DatabaseFixture.Login, DatabaseFixture.Password, "", false, false, false, false), ""))
            {
            }
        }

        [Fact]
        public void SettingsConfigureADatabaseForNotes()
        {
            string name = fx.Create("pt3", false);
            // A database made without hands and never configured reads as unconfigured until
            // ConfigureDatabase runs. After that, its last hand ID starts at 0.
            Assert.False(AbstractPostgre.IsDBConfigured(DatabaseFixture.Server, DatabaseFixture.Port, DatabaseFixture.Login, DatabaseFixture.Password, name));
            AbstractPostgre.ConfigureDatabase(name, DatabaseFixture.Server, DatabaseFixture.Port, DatabaseFixture.Login, DatabaseFixture.Password);
            Assert.True(AbstractPostgre.IsDBConfigured(DatabaseFixture.Server, DatabaseFixture.Port, DatabaseFixture.Login, DatabaseFixture.Password, name));
            Assert.Equal(0L, fx.Open(name).GetLastHandID());
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PlayerFoundByPartOfHisNameHasTheStatsOfHisHands(bool isHem)
        {
            // LIC matches Alice only if case is ignored. The Full Tilt Alice is left out by the
            // site filter and Bob does not match, so one player comes back.
            Player alice = Assert.Single(fx.Open(isHem ? fx.Hem : fx.Pt3).GetPlayerByPartialName("LIC", new List<Sites> { Sites.PokerStars }));
            Assert.Equal(Sites.Stars, alice.Site);
            PlayerStats cash = Assert.Single(alice.HoldemCashStats).Value;
            Assert.Equal(GameSizes.SH, cash.GameSize);
            // The expected values follow from the fixture's four six-handed cash hands. Vpip is 3
            // of 4 = 75, pfr 2 of 4 = 50, aggression factor (3 bets + 1 raise) / 2 calls = 2,
            // aggression percent 4 of 6 actions = 66.67. The win rate is 4 won at big blind 2,
            // which is 2 big blinds over 4 hands = 50 per 100.
            Assert.Equal(new double[] { 4, 75, 50, 2, 66.67, 50 },
                new[] { cash.Hands, cash.Vpip, cash.BetRaisePre, cash.AggressionFactor, cash.AggressionPercent, cash.WinRate }.Select(v => Math.Round(v, 2)));
            // Hand 105 is a heads-up tournament hand, so the tournament stats hold a single HU
            // entry.
            Assert.Equal(GameSizes.HU, Assert.Single(alice.HoldemTournamentStats).Key);
            Assert.Empty(alice.OmahaCashStats);
        }

        [Fact]
        public void ColourDefinitionTestedOnAPlayerUsesTheStatsOfEveryDatabase()
        {
            List<AbstractPostgre> databases = new List<AbstractPostgre> { fx.Open(fx.Hem), fx.Open(fx.Pt3) };
            ColorDefinition definition = new ColorDefinition { Description = "Loose", GameSizes = { GameSizes.SH }, ColorStatRanges = { new ColorStatRange { Stat = "Vpip", Minimum = 50 } } };
            // Collects Alice's cash and tournament tables from both databases and aggregates them
            // through the first one, so stats are summed across HEM and PT3.
            Func<string, List<PlayerStats>> stats = name => databases[0].GetAggregateStats(databases.SelectMany(d => new[]
                { d.GetPlayerCashStats(name, DateTime.MinValue, DateTime.MaxValue, Sites.Stars), d.GetPlayerTournamentStats(name, DateTime.MinValue, DateTime.MaxValue, Sites.Stars) }).ToList());

            PlayerStats alice = Assert.Single(stats("Alice"), s => s.GameType == GameTypes.Cash);
            // Each database holds the same four cash hands, so the aggregate has 8, and vpip stays
            // 6 of 8 = 75, inside 50 to 100. The matching reason ends with CRLF while the failing
            // reasons do not.
            Assert.Equal(8, alice.Hands);
            string reason;
            Assert.True(definition.IsStatsMeetCriteria("Alice", Sites.Stars, alice, databases, false, out reason, true));
            Assert.Equal("Vpip 75 is between 50 and 100\r\n", reason);
            Assert.Single(stats("Alice"), s => s.GameType == GameTypes.Tournament && s.GameSize == GameSizes.HU);
            // Bob put money in once in each database, 2 of 8 = 25, which is below the minimum of
            // 50.
            Assert.False(definition.IsStatsMeetCriteria("Bob", Sites.Stars, stats("Bob").Single(), databases, false, out reason, true));
            Assert.Equal("Vpip 25 is not between 50 and 100", reason);
            DataTable omaha = databases[1].GetPlayerCashStats("Alice", DateTime.MinValue, DateTime.MaxValue, Sites.Stars);
            // Setting the game column to 1 turns the aggregated row into an Omaha one, which the
            // definition rejects with the game reason.
            omaha.Rows[0]["game"] = 1;
            Assert.False(definition.IsStatsMeetCriteria("Alice", Sites.Stars, databases[0].GetAggregateStats(new List<DataTable> { omaha }).Single(), databases, false, out reason, true));
            Assert.Equal("Omaha is not a game of the definition", reason);
        }

        [Fact]
        public void ColourSeekMatchesOnlyThePlayersMeetingTheDefinition()
        {
            ColorDefinition definition = new ColorDefinition { GameSizes = { GameSizes.SH }, ColorStatRanges = { new ColorStatRange { Stat = "WinRate", Minimum = 0, Maximum = 60 } } };
            List<Player> players = fx.Open(fx.Pt3).GetAllPlayers(0);
            // Of the three PT3 players only Alice passes. Her six-handed win rate of 50 lies in 0
            // to 60. Bob lost 2 big blinds over 4 hands, which is -50. The Full Tilt Alice, ID 3,
            // has only a full-ring hand, outside the SH game size.
            Assert.Equal(new[] { 1 }, players.Where(definition.IsStatsMeetCriteria).Select(p => p.Id));
            Assert.Equal(3, players.Count);
        }

        [Fact]
        public void NotesWrittenAreReadBackAndResetKeepsTheUsersOwnText()
        {
            CaddyModel model = ModelOnBothDatabases();
            AbstractPostgre pt3 = model.Databases.Single(d => d.Name == fx.Pt3);
            Assert.IsType<Pt3Postgre>(pt3);
            ReadDescription steal = new ReadDescription { Name = "Steal" };
            // The note read back below carries this same definition instance, found through the
            // key steal.ID passed to QueueNote.
            GlobalController.NoteDefinitions = new List<ReadDescription> { steal };
            // The user's own text for Bob comes first, and queued notes follow the DorbeRex marker
            // line. The expected text puts "calls 3bets" before "steals 40%" although it was
            // queued second.
            pt3.InsertRawRecord(2, "fish", new DateTime(2012, 1, 1), null);
            pt3.QueueNote(2, steal.ID.ToString(), steal.ID.ToString(), "steals 40%", 1, 2, 5, 3.5m, new[] { 1, 3 });
            pt3.QueueNote(2, "calls", null, "calls 3bets", 0, 1, 1, 0, null);
            pt3.ProcessPendingInserts(true);

            Assert.Equal("fish\r\n--- DorbeRex ---\r\ncalls 3bets\r\nsteals 40%", HostNote(pt3, 2));
            bool isSuccessful;
            // Instances, opportunities and net big blinds come back as the 6th to 8th arguments
            // QueueNote was given, and the guilty hands as its last argument.
            NoteDetails note = pt3.GetPlayerCaddyNotes(pt3.GetPlayerWithNotes("Bob", Sites.Stars), out isSuccessful).Last();
            Assert.True(isSuccessful);
            Assert.Same(steal, note.Definition);
            Assert.Equal(new object[] { "steals 40%", 2, 5, 3.5m, "Bob" }, new object[] { note.Text, note.Instances, note.Opportunities, note.NetBigBlinds, note.Player.Name });
            Assert.Equal(new[] { 1, 3 }, note.GuiltyHands);

            // notesReset adds 1 and requestClearTasks adds 10, so the expected 11 is one of each.
            int raised = 0;
            model.notesReset += (s, e) => raised++;
            model.requestClearTasks += (s, e) => raised += 10;
            // The last hand ID is set to 6 so the reset can be seen to bring it back to 0. The
            // user's "fish" survives, while DorbeRex's text and the players with notes are gone.
            pt3.SetLastHandID(6);
            model.ResetNotes(false);
            Assert.Equal(11, raised);
            Assert.Equal("fish", HostNote(pt3, 2));
            Assert.Empty(pt3.GetPlayersWithNotes());
            Assert.Equal(0L, pt3.GetLastHandID());
        }

        [Fact]
        public void HemNotesImportReplacesTheNotesAndHighlightsThem()
        {
            // Opened with highlightNotes true, so the note written below carries specialchar R.
            HemPostgre hem = (HemPostgre)fx.Open(fx.Hem, true);
            // A raw note for player 1 is written and then truncated, showing that TruncateNotes
            // empties the notes before the reads are inserted.
            hem.InsertRawRecord(1, "old", DateTime.Now, null);
            hem.TruncateNotes();
            // HEM site 1 is the site of the Full Tilt Alice, ID 3. Both reads for her land in one
            // DorbeRex block, with Aggro before Tight although Tight was inserted first.
            int id = hem.GetPlayerID("Alice", new[] { AbstractPostgre.GetSiteFromHEM((HEMSites)1) });
            hem.InsertRead("zzzZzzz", id, "Tight", 2);
            hem.InsertRead("zzzZzzz", id, "Aggro", 1);

            Assert.Equal(3, id);
            Assert.Equal("--- DorbeRex ---\r\nAggro\r\nTight", HostNote(hem, 3));
            Assert.Equal("R", hem.RunManualQuery("SELECT specialchar FROM notes").Rows[0][0]);
            Assert.Null(HostNote(hem, 1));
        }

        [Fact]
        public void RedBackgroundIsRemoved()
        {
            HemPostgre hem = (HemPostgre)fx.Open(fx.Hem);
            // A note the user marked R is left with a NULL specialchar after the call.
            hem.InsertRawRecord(2, "mine", DateTime.Now, "R");
            hem.RemoveRedBackground();
            Assert.Equal(DBNull.Value, hem.RunManualQuery("SELECT specialchar FROM notes WHERE player_id = 2").Rows[0][0]);
        }

        [Fact]
        public void SafePointRestoreWritesTheSavedRows()
        {
            AbstractPostgre pt3 = fx.Open(fx.Pt3);
            // Writes a DorbeRex note for player 1 and moves the last hand ID, so the truncate
            // below can be seen to clear both.
            pt3.QueueNote(1, "k", null, "gone", 0, 0, 0, 0, null);
            pt3.ProcessPendingInserts(false);
            pt3.SetLastHandID(6);
            pt3.TruncateNotes();
            // InsertRawRecord writes the saved row back as it was: player ID, date, text and
            // special character, in the PT3 notes column order.
            pt3.InsertRawRecord(2, "saved", new DateTime(2011, 5, 6), "R");

            DataRow row = Assert.Single(pt3.RunManualQuery("SELECT * FROM notes").Rows.Cast<DataRow>());
            Assert.Equal(new object[] { 2, new DateTime(2011, 5, 6), "saved", "R" }, row.ItemArray);
            Assert.Empty(pt3.GetPlayersWithNotes());
            Assert.Equal(0L, pt3.GetLastHandID());

            // TruncateNotes also empties the notes of a HEM database that was never configured.
            AbstractPostgre never = fx.Open(fx.Create("hem", false));
            never.InsertRawRecord(1, "saved", DateTime.Now, null);
            never.TruncateNotes();
            Assert.Empty(never.RunManualQuery("SELECT * FROM notes").Rows);
        }

        [Fact]
        public void ManualQueryReturnsItsRows()
        {
            // Index 0 is the HEM database, the first name in DBName, and the query uses HEM's
            // players table. The column caption is the selected column name.
            DataTable result = ModelOnBothDatabases().Databases[0].RunManualQuery("SELECT playername FROM players WHERE site_id = 2 ORDER BY 1");
            Assert.Equal("playername", result.Columns[0].Caption);
            Assert.Equal(new[] { "Alice", "Bob" }, result.Rows.Cast<DataRow>().Select(r => r[0]));
        }

        #endregion

        [Fact]
        public void HandReadByIDIsParsedFromItsText()
        {
            string name = fx.Create("hem", false);
            // The database has no player rows for this hand, so Ann and Bob can only come from
            // parsing the text. Doubled single quotes are SQL escapes inside the literal.
            DatabaseFixture.Run(name, "INSERT INTO handhistories VALUES (7, 2, 3003, '2010-05-03 10:00', 0.1, false, 0, '" +
                "PokerStars Hand #3003: Hold''em No Limit ($0.05/$0.10 USD) - 2010/05/03 10:00:00 ET\nTable ''Gamma'' 6-max Seat #1 is the button\n" +
                "Seat 1: Ann ($10 in chips)\nSeat 2: Bob ($10 in chips)\nAnn: posts small blind $0.05\nBob: posts big blind $0.10\n*** HOLE CARDS ***\n" +
                "Ann: folds\nUncalled bet ($0.05) returned to Bob\nBob collected $0.10 from pot')");
            AbstractPostgre hem = fx.Open(name);
            Hand hand = hem.GetHandByID(7);
            Assert.Equal(new object[] { 7L, 3003L, hem }, new object[] { hand.ID, hand.HandNumber, hand.Database });
            Assert.Equal(new[] { "Ann", "Bob" }, hand.PlayersByName.Keys.OrderBy(n => n));
        }

        #region Errors

        [Fact]
        public void FinderFallsBackOnTheUsualLocalLogin()
        {
            // With the settings' password rejected, the finder still reports one connection:
            // localhost on port 5432 with postgres as both user and password.
            ConnectionData found = Assert.IsType<ConnectionData>(Assert.Single(RunFinder("wrong")));
            Assert.Equal(new object[] { "localhost", 5432, "postgres", "postgres" }, new object[] { found.ServerName, found.Port, found.Login, found.Password });
        }

        [Fact]
        public void WrongPasswordGivesThePasswordAuthenticationError()
        {
            int errorCode;
            // A rejected password surfaces as an NpgsqlException from both the database listing
            // and the helper's constructor. An unknown database kind makes Create throw
            // NonFatalException.
            NpgsqlException listing = Assert.ThrowsAny<NpgsqlException>(() => AbstractPostgre.GetAllDatabases(DatabaseFixture.Server, DatabaseFixture.Port, DatabaseFixture.Login, "wrong", out errorCode));
            Assert.Contains("password authentication failed", listing.Message);
            Assert.ThrowsAny<NpgsqlException>(() => new GreHelper(new Pt3Postgre(DatabaseFixture.Server, DatabaseFixture.Port, DatabaseFixture.Login, "wrong", "", false, false, false, false), ""));
            Assert.Throws<NonFatalException>(() => AbstractPostgre.Create("XYZ", DatabaseFixture.Server, DatabaseFixture.Port, DatabaseFixture.Login, DatabaseFixture.Password, fx.Hem, false, false, false, false));
        }

        [Fact]
        public void NotesOfAnUnconfiguredDatabaseFailWithoutLoss()
        {
            string name = fx.Create("hem", true);
            AbstractPostgre unconfigured = fx.Open(name);
            bool isSuccessful;
            // On a database with hands but no configuration, reading notes returns an empty list
            // and reports failure instead of throwing.
            Assert.Empty(unconfigured.GetPlayerCaddyNotes(new Player(unconfigured) { Id = 1, Name = "Alice" }, out isSuccessful));
            Assert.False(isSuccessful);

            unconfigured.QueueNote(1, "k", null, "kept", 0, 0, 0, 0, null);
            // Writing fails while the database is unconfigured, but the queued note is kept: after
            // ConfigureDatabase the same call writes it.
            Assert.ThrowsAny<NpgsqlException>(() => unconfigured.ProcessPendingInserts(true));
            AbstractPostgre.ConfigureDatabase(name, DatabaseFixture.Server, DatabaseFixture.Port, DatabaseFixture.Login, DatabaseFixture.Password);
            unconfigured.ProcessPendingInserts(true);
            Assert.Equal("--- DorbeRex ---\r\nkept", HostNote(unconfigured, 1));
        }

        #endregion

        #region Players and statistics

        /// <summary>
        /// The fields of the manual wizard's comparison that GetPlayerInformationBasedOnID fills.
        /// </summary>
        private class Comparison
        {
            /// <summary>
            /// Set by the test as the site on which the player is looked up.
            /// </summary>
            public Sites SearchedPlayerSite { get; set; }
            /// <summary>
            /// Filled by the lookup with the database where the player was found, and left null
            /// when none holds him on that site.
            /// </summary>
            public AbstractPostgre database { get; set; }
        }

        [Fact]
        public void PlayerLookupsOnNamesSitesAndSamples()
        {
            AbstractPostgre hem = fx.Open(fx.Hem);
            // A name not found on a site gives -1, and GetPlayerWithNotes gives null for an
            // unknown player.
            Assert.Equal(-1, hem.GetPlayerID("Alice", Sites.OnGame));
            Assert.Equal(2, hem.GetPlayerID("Bob", Sites.Stars));
            Assert.Null(hem.GetPlayerWithNotes("Carol", Sites.Stars));
            // The data provider lists each match of the part "ali" as name plus site, one entry
            // for each site Alice plays on.
            Assert.Equal(new[] { "Alice (" + Sites.FullTilt + ")", "Alice (" + Sites.Stars + ")" }.OrderBy(n => n), new AbstractGreDataProvider(new List<AbstractPostgre> { hem }).GetItems("ali"));
            Assert.Equal(new[] { "Alice", "Bob" }, hem.GetAllPlayers(2).Select(p => p.Name));

            // The static lookups below take no database list; they run after a model has loaded
            // both fixture databases, whose return value is dropped.
            ModelOnBothDatabases();
            Comparison found = new Comparison { SearchedPlayerSite = Sites.FullTilt }, missing = new Comparison { SearchedPlayerSite = Sites.OnGame };
            AbstractPostgre.GetPlayerInformationBasedOnID("Alice", found);
            AbstractPostgre.GetPlayerInformationBasedOnID("Alice", missing);
            Assert.Equal(fx.Hem, found.database.Name);
            Assert.Null(missing.database);

            PlayerLibrary library = new PlayerLibrary();
            // The library hands back the same Player instance for a repeated request, and null for
            // an ID no row has.
            Player alice = library.GetPlayer(1, hem);
            Assert.Same(alice, library.GetPlayer(1, hem));
            Assert.Equal(Sites.Stars, alice.Site);
            Assert.Null(library.GetPlayer(99, hem));
        }

        [Fact]
        public void CachedStatsFollowTheGameAndTableFlags()
        {
            List<AbstractPostgre> databases = new List<AbstractPostgre> { fx.Open(fx.Hem), fx.Open(fx.Pt3) };
            // A new static PlayerLibrary starts this test without players that other tests put in
            // it.
            GlobalController.PlayerLibrary = new PlayerLibrary();
            Player alice = GlobalController.PlayerLibrary.GetPlayer("Alice", Sites.Stars, databases[0]);
            Func<bool, bool, bool, bool, int> count = (cash, tournament, holdem, omaha) =>
                CacheManager.GetPlayerStats(alice, databases, Sites.Stars, cash, tournament, holdem, omaha).Count;
            // Alice has one cash and one tournament stat in each of the two databases. All flags
            // off gives all 4, cash or tournament alone gives 2, holdem gives 4 and omaha 0, so a
            // false flag does not filter.
            Assert.Equal(new[] { 4, 2, 2, 4, 0 }, new[] { count(false, false, false, false), count(true, false, false, false), count(false, true, false, false),
                count(false, false, true, false), count(false, false, false, true) });
            Assert.All(CacheManager.GetPlayerStats(alice, databases, Sites.Stars, true, false, false, false), s => Assert.Equal(GameTypes.Holdem, s.GameType));
        }

        [Fact]
        public void ColourCriteriaFailWithTheirReason()
        {
            PlayerStats stats = new PlayerStats { GameType = GameTypes.Holdem, GameSize = GameSizes.SH, Hands = 10, Vpip = 40 };
            Func<ColorDefinition, PlayerStats, string> reason = (definition, s) =>
            {
                string why;
                // Each definition below fails on one check, and the reason names it: an unknown
                // stat, a game size outside the definition, the wrong game, or no hands.
                Assert.False(definition.IsStatsMeetCriteria("Bob", Sites.Stars, s, null, true, out why, false));
                return why;
            };
            Assert.Equal("Fold to steal is not a statistic DorbeRex computes",
                reason(new ColorDefinition { GameSizes = { GameSizes.SH }, ColorStatRanges = { new ColorStatRange { Stat = "Fold to steal" } } }, stats));
            Assert.Equal("game size " + GameSizes.SH + " is not one of the definition", reason(new ColorDefinition { GameSizes = { GameSizes.FR } }, stats));
            Assert.Equal("Holdem is not a game of the definition", reason(new ColorDefinition { IsHoldem = false, IsOmaha = true, GameSizes = { GameSizes.SH } }, stats));
            Assert.Equal("there are no hands", reason(new ColorDefinition { GameSizes = { GameSizes.SH } }, new PlayerStats { GameSize = GameSizes.SH }));

            // Bob is on the VIP list, so he passes despite a vpip of 40 above the maximum of 10,
            // and also with no stats at all. Ann, with the same stats, fails.
            ColorDefinition tight = new ColorDefinition { GameSizes = { GameSizes.SH }, VIPList = { "Bob" }, ColorStatRanges = { new ColorStatRange { Maximum = 10, Stat = "Vpip" } } };
            string vip;
            Assert.True(tight.IsStatsMeetCriteria("Bob", Sites.Stars, stats, null, false, out vip, true));
            Assert.True(tight.IsStatsMeetCriteria(new Player(null) { Name = "Bob" }));
            Assert.False(tight.IsStatsMeetCriteria(new Player(null) { Name = "Ann", HoldemCashStats = { new KeyValuePair<GameSizes, PlayerStats>(GameSizes.SH, stats) } }));
        }

        #endregion

        #region Hands

        [Fact]
        public void HandQueriesOfTheDatabase()
        {
            AbstractPostgre hem = fx.Open(fx.Hem);
            // The stakes are the big blinds 1 and 2 of the cash hands; the tournament hand's 50 is
            // left out.
            Assert.Equal(new[] { 1m, 2m }, hem.GetStakes());
            Assert.Equal(6, hem.GetHandsCount());
            Assert.Null(hem.GetHandByID(99));
            // Of the 6 hands, (4, 10) returns the last two, IDs 5 and 6, and (4, 1) returns only
            // hand 5, the tournament one.
            Assert.Equal(new long[] { 5, 6 }, hem.GetHands(4, 10).Select(h => h.ID));
            Assert.Equal(TableTypes.Tournament, hem.GetHands(4, 1).Single().TableType);
            // These are Alice's results divided by each hand's big blind: 4/2 = 2, 2/2 = 1, -2/2 =
            // -1, 0, and 100/50 = 2 for the tournament hand.
            Assert.Equal(new decimal?[] { 2, 1, -1, 0, 2 }, hem.GetRawPostalData(Sites.Stars, "Alice").Select(p => p.Value.First));

            // Marking takes the hand number 102, whose handhistory_id is 2. The mark is cleared
            // again because other tests share the database.
            hem.SetHandMarked(102, Sites.Stars, true);
            Assert.Equal(2, Convert.ToInt32(hem.RunManualQuery("SELECT handhistory_id FROM handhistories WHERE marked").Rows[0][0]));
            hem.SetHandMarked(102, Sites.Stars, false);
        }

        [Fact]
        public void SearchKeepsThePlayersInTheRangeOnTheSites()
        {
            AbstractPostgre pt3 = fx.Open(fx.Pt3);
            List<ArbitraryParameter> loose = new List<ArbitraryParameter> { new ArbitraryParameter { Stat = "Vpip", Minimum = 20, Maximum = 100 } };
            // Alice (75) and Bob (25) fall within vpip 20 to 100 on Stars. With an empty site list
            // and a limit of 1, only Alice comes back, and an unknown stat matches no one.
            Assert.Equal(new[] { "Alice", "Bob" }, pt3.RunSearch(loose, new List<Sites> { Sites.Stars }, 5).Select(s => s.Name));
            Assert.Equal(new[] { "Alice" }, pt3.RunSearch(loose, new List<Sites>(), 1).Select(s => s.Name));
            Assert.Empty(pt3.RunSearch(new List<ArbitraryParameter> { new ArbitraryParameter { Stat = "Unknown", Maximum = 100 } }, new List<Sites>(), 5));
        }

        #endregion

        #region Notes

        [Fact]
        public void HostNotesFollowTheQueuedNotes()
        {
            AbstractPostgre pt3 = fx.Open(fx.Pt3);
            // Notes are truncated first because other tests write to the same PT3 database.
            pt3.TruncateNotes();
            pt3.QueueNote(1, "a", null, "first", 0, 1, 1, 0, null);
            // A second note with the same player and key replaces the first. The definition read
            // back has the key as its name and the note text as its output.
            pt3.QueueNote(1, "a", null, "replaced", 0, 1, 1, 0, null);
            pt3.ProcessPendingInserts(false);
            NoteDetails unknown = pt3.GetPlayerCaddyNotes(pt3.GetPlayersWithNotes().Single(), out bool isSuccessful).Single();
            Assert.Equal(new[] { "a", "replaced" }, new[] { unknown.Definition.Name, unknown.Definition.Output });
            Assert.Equal("--- DorbeRex ---\r\nreplaced", HostNote(pt3, 1));

            // Queuing null text for the key removes the note, leaving no host note text for the
            // player.
            pt3.QueueNote(1, "a", null, null, 0, 0, 0, 0, null);
            pt3.ProcessPendingInserts(true);
            Assert.Null(HostNote(pt3, 1));

            pt3.InsertRawRecord(2, "own\r\n--- DorbeRex ---\r\nold note", DateTime.Now, null);
            pt3.QueueNote(3, "b", null, "only DorbeRex", 0, 0, 0, 0, null);
            pt3.ProcessPendingInserts(true);
            // Resetting through a model on both databases strips the DorbeRex block from a mixed
            // note, keeping "own", and leaves no note text for a player whose note was all
            // DorbeRex.
            ModelOnBothDatabases().ResetNotes(null);
            Assert.Equal("own", HostNote(pt3, 2));
            Assert.Null(HostNote(pt3, 3));
        }

        #endregion
    }
}

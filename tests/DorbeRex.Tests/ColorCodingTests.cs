/*
 * Checks which players ColorCoder gives which colour definition, across the two databases of
 * DatabaseFixture. The Code helper builds a coder over hem then pt3 and collects each
 * playerProcessed event as "database/name=description" under a lock. It waits for processComplete
 * and returns the entries sorted ordinally, so assertions do not depend on the order events arrive
 * in. Two tests replay, in their onPlayer and onComplete callbacks, how Full Tilt and PokerStars
 * notes are updated and saved. Others cover definition order, VIP and black lists, samples, resume
 * points, dates, game types, sites, stopping, manual colouring and the manual wizard's comparison.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DorbeRex.Business;
using DorbeRex.Business.ColorCoding;
using DorbeRex.Business.Synchronization;
using DorbeRex.Contents.ColorCoding.ManualWizard;
using RennoRio.Business;
using RennoRio.Business.Database;
using Xunit;

namespace DorbeRex.Tests
{
    /// <summary>
    /// Colour coding (jobs 21, 25). The Create*/Remove*Colors workers cannot run under Mono (they
    /// name GlobalVariables, whose fields are of WPF types), so the ColorCoder is driven as they
    /// drive it; see DatabaseFixture for the players.
    /// </summary>
    public class ColorCodingTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// Through IClassFixture, xUnit shares this one fixture among all tests of the class.
        /// </summary>
        private readonly DatabaseFixture fx;

        public ColorCodingTests(DatabaseFixture fixture)
        {
            fx = fixture;
        }

        /// <summary>
        /// Builds a definition for one game size whose only range is on Vpip, with the same index
        /// for Stars and Full Tilt; Vpip("Rock", GameSizes.FR, 0, 10, 3) takes full-ring players
        /// with Vpip from 0 to 10 and colour index 3.
        /// </summary>
        private static ColorDefinition Vpip(string name, GameSizes size, double minimum, double maximum, int index = 1)
        {
            return new ColorDefinition { Description = name, GameSizes = { size }, StarsColorIndex = index, FullTiltColorIndex = index,
                ColorStatRanges = { new ColorStatRange { Stat = "Vpip", Minimum = minimum, Maximum = maximum } } };
        }

        /// <summary>
        /// "database/name=colour" of each player processed, in the order of the players.
        /// </summary>
        private List<string> Code(List<ColorDefinition> definitions, Sites site, string resumeDatabase = "", int resumePlayer = 0, List<string> vips = null,
            List<string> blacks = null, int minimumSample = 0, bool isCash = true, bool isTournament = true, DateTime? from = null, bool isStopped = false,
            Action<ColorCodeArgs> onPlayer = null, Action onComplete = null)
        {
            // The databases are taken in list order, which is why resuming at pt3 leaves out every
            // hem player.
            List<AbstractPostgre> databases = new List<AbstractPostgre> { fx.Open(fx.Hem), fx.Open(fx.Pt3) };
            // The from != null flag is true only when a test gives a start date; without one the
            // window runs from DateTime.MinValue.
            ColorCoder coder = new ColorCoder(definitions, from ?? DateTime.MinValue, DateTime.MaxValue, databases, site, isCash, isTournament, resumeDatabase, resumePlayer,
                vips ?? new List<string>(), blacks ?? new List<string>(), minimumSample, int.MaxValue, 2, from != null, false);
            List<string> coded = new List<string>();
            ManualResetEvent done = new ManualResetEvent(false);
            // The wait on done below implies events can arrive on another thread, so the list and
            // the callback are guarded by a lock.
            coder.playerProcessed += (s, e) =>
            {
                lock (coded)
                {
                    // A player processed without a matching definition has a null ColorCode and
                    // shows with an empty description, as "pt3/Bob=".
                    coded.Add((e.DatabaseName == fx.Hem ? "hem" : "pt3") + "/" + e.PlayerName + "=" + e.ColorCode?.Description);
                    onPlayer?.Invoke(e);
                }
            };
            // onComplete runs before done is set, so a save in it has finished when Code returns
            // and the test reads the file.
            coder.processComplete += (s, e) => { onComplete?.Invoke(); done.Set(); };
            if (isStopped)
            {
                // The coder is stopped before it starts; the stop test expects no players, yet
                // processComplete must still come or WaitOne fails after 30 seconds.
                coder.StopProcessing();
            }
            coder.StartProcessing();
            Assert.True(done.WaitOne(30000));
            // Ordinal sorting puts every hem entry before the pt3 ones and orders names by
            // character code.
            return coded.OrderBy(c => c, StringComparer.Ordinal).ToList();
        }

        #region One test a job

        /// <summary>
        /// As CreateTiltColors does it (the worker itself cannot run under Mono: its DoWork names
        /// GlobalVariables, whose fields are of WPF types): definitions with a Full Tilt index,
        /// highest priority first; a note marked ® or without colour is recoloured, a new one is
        /// marked ®, others are kept.
        /// </summary>
        [Fact]
        public void ColorCoderColoursTheFullTiltNotesAsCreateTiltColorsWritesThem()
        {
            string file = Path.Combine(CoreTests.NewFolder(), "tilt.xml");
            File.WriteAllText(file, "<NOTES><NOTE PlayerId=\"Zed\" ColourIx=\"1\">mine</NOTE></NOTES>");
            FullTiltNotes notes = FullTiltNotes.LoadFile(file);
            // Priorities become 5, 4 and 3 in list order; "None" has index -1 and is dropped, and
            // sorting by descending priority puts Rock first.
            List<ColorDefinition> definitions = new[] { Vpip("Rock", GameSizes.FR, 0, 10, 3), Vpip("Any", GameSizes.FR, 0, 100, 4), Vpip("None", GameSizes.FR, 0, 100, -1) }
                .Select((d, i) => { d.Priority = 5 - i; return d; }).Where(d => d.FullTiltColorIndex >= 0).OrderByDescending(d => d.Priority).ToList();
            Code(definitions, Sites.FullTilt, onPlayer: e =>
            {
                FullTiltNotes.NOTE note = notes.NOTES.FirstOrDefault(n => n.PlayerId.ToLower() == e.PlayerName.ToLower());
                if (note == null)
                {
                    notes.NOTES.Add(new FullTiltNotes.NOTE { ColourIx = e.ColorCode.FullTiltColorIndex.ToString(), Text = "®", PlayerId = e.PlayerName });
                }
                else if (note.Text.Contains("®") || note.ColourIx == null)
                {
                    note.ColourIx = e.ColorCode.FullTiltColorIndex.ToString();
                }
            }, onComplete: () => notes.SaveFile(file));

            // Zed's note has no ® and a colour, so it is kept. Alice is reported by both
            // databases: the first adds her note marked ® with Rock's index 3, and the second
            // finds it and, seeing ®, sets the same index, so one Alice note is saved.
            Assert.Equal(new[] { "Zed|1|mine", "Alice|3|®" }, FullTiltNotes.LoadFile(file).NOTES.Select(n => n.PlayerId + "|" + n.ColourIx + "|" + n.Text));
        }

        /// <summary>
        /// Behind CreateStarsColors' licence gate (which refuses here: authentication ends
        /// unauthorised, see OnlineServiceTests), as it labels the notes.
        /// </summary>
        [Fact]
        public void ColorCoderGivesPokerStarsLabelsAsCreateStarsColorsWritesThem()
        {
            string file = Path.Combine(CoreTests.NewFolder(), "notes.xml");
            File.WriteAllText(file, "<notes version=\"1\"><note player=\"bob\" label=\"-1\">own</note></notes>");
            PokerStarsNotes notes = PokerStarsNotes.LoadFile(file);
            // Cash games only, with Loose (Vpip 50 to 100, index 2) and Tight (0 to 30, index 5)
            // for short-handed tables.
            Code(new List<ColorDefinition> { Vpip("Loose", GameSizes.SH, 50, 100, 2), Vpip("Tight", GameSizes.SH, 0, 30, 5) }, Sites.Stars, isTournament: false, onPlayer: e =>
            {
                PokerStarsNotes.note note = notes.znotes.FirstOrDefault(n => n.player.ToLower() == e.PlayerName.ToLower());
                if (note == null)
                {
                    notes.znotes.Add(note = new PokerStarsNotes.note { player = e.PlayerName, Note = "" });
                }
                note.label = e.ColorCode.StarsColorIndex.ToString();
                note.update = "1313145215";
            }, onComplete: () => notes.SaveFile(file, false));

            // The existing note is matched case-insensitively and keeps its spelling "bob" and its
            // text, with only the label changed to Tight's 5; Alice gets a new empty note labelled
            // 2 for Loose.
            Assert.Equal(new[] { "bob|5|own", "Alice|2|" }, PokerStarsNotes.LoadFile(file).znotes.Select(n => n.player + "|" + n.label + "|" + n.Note));
        }

        #endregion

        #region Rules

        [Fact]
        public void FirstDefinitionGivenWinsAndVipsAndBlackListAndSamplesDecideWhoIsCoded()
        {
            List<ColorDefinition> definitions = new List<ColorDefinition> { Vpip("Loose", GameSizes.SH, 50, 100), Vpip("Any", GameSizes.SH, 0, 100) };
            // Alice fits both definitions but gets Loose, the first given; Bob fits only Any.
            Assert.Equal(new[] { "hem/Alice=Loose", "hem/Bob=Any", "pt3/Alice=Loose", "pt3/Bob=Any" }, Code(definitions, Sites.Stars));

            definitions[1].VIPList.Add("Bob");
            definitions.Insert(0, new ColorDefinition { Description = "Inactive", IsInactive = true, GameSizes = { GameSizes.SH } });
            // The inactive definition at the front is skipped, so Bob gets Any; the VIP list
            // matches "BOB" to Bob regardless of case, and Alice is not reported under these
            // settings.
            Assert.Equal(new[] { "hem/Bob=Any", "pt3/Bob=Any" }, Code(definitions, Sites.Stars, vips: new List<string> { "BOB" }, minimumSample: 5, isTournament: false));
            // The black list also ignores case and removes Bob, and resuming at pt3 drops all hem
            // players.
            Assert.Equal(new[] { "pt3/Alice=Loose" }, Code(definitions, Sites.Stars, blacks: new List<string> { "bob" }, resumeDatabase: fx.Pt3));
        }

        [Fact]
        public void ResumeDatesGamesAndSiteLimitThePlayersAndAStopStillCompletes()
        {
            List<ColorDefinition> definitions = new List<ColorDefinition> { Vpip("HU", GameSizes.HU, 0, 100), Vpip("FR", GameSizes.FR, 0, 100) };
            // Resuming at player 1 of pt3 skips Alice; Bob fits neither HU nor FR on Stars and is
            // reported without a colour.
            Assert.Equal(new[] { "pt3/Bob=" }, Code(definitions, Sites.Stars, resumeDatabase: fx.Pt3, resumePlayer: 1));
            Assert.Equal(new[] { "hem/Alice=HU", "pt3/Alice=HU" }, Code(definitions, Sites.Stars, from: new DateTime(2012, 1, 2)));
            Assert.Equal(new[] { "hem/Alice=", "hem/Bob=", "pt3/Alice=", "pt3/Bob=" }, Code(definitions, Sites.Stars, isTournament: false));
            Assert.Equal(new[] { "hem/Alice=FR", "pt3/Alice=FR" }, Code(definitions, Sites.FullTilt));
            // Neither database yields a player for OnGame, so nothing is reported, not even
            // uncoloured players.
            Assert.Empty(Code(definitions, Sites.OnGame));
            Assert.Empty(Code(definitions, Sites.Stars, isStopped: true));
        }

        [Fact]
        public void ManualColourLabelsAPokerStarsPlayerInTheNotesFile()
        {
            Player bob = new Player(null) { Name = "Bob", Site = Sites.Stars, AssignedColor = Vpip("Fish", GameSizes.SH, 0, 100, 4) }, hero;
            ManualColorCoder.StarsNotesFile = Path.Combine(CoreTests.NewFolder(), "notes.xml");
            // While the notes file does not exist, no colour is given.
            Assert.Null(ManualColorCoder.GiveColor(bob, out hero, false));
            File.WriteAllText(ManualColorCoder.StarsNotesFile, "<notes version=\"1\"/>");

            Assert.Same(bob.AssignedColor, ManualColorCoder.GiveColor(bob, out hero, false));
            Assert.Same(bob, hero);
            // The assigned definition's Stars index 4 is written as Bob's label in the file.
            Assert.Equal("Bob|4", PokerStarsNotes.LoadFile(ManualColorCoder.StarsNotesFile).znotes.Select(n => n.player + "|" + n.label).Single());
            bob.Site = Sites.FullTilt;
            // For a Full Tilt player this method gives no colour even though the PokerStars file
            // now exists.
            Assert.Null(ManualColorCoder.GiveColor(bob, out hero, false));
        }

        /// <summary>
        /// The manual wizard's comparison of a player without a database (a manual colour) has
        /// its one entry, dated the window's end, at every read.
        /// </summary>
        [Fact]
        public void ComparisonWithoutDatabaseKeepsItsEntryAtEveryRead()
        {
            ClientManualComparison user = new ClientManualComparison(Sites.Stars) { SearchedPlayerName = "Bob", MaximumDate = new DateTime(2012, 3, 1) };
            Assert.Single(user.PlayerPostals);
            // MaximumDate is set by the initialiser after the constructor has run, so the entry's
            // date has to follow it when set or read, not be fixed at construction.
            Assert.Equal(new DateTime(2012, 3, 1), user.lastHandPlayed);
        }

        #endregion
    }
}

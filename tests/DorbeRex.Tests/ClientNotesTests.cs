/*
 * Round-trip tests for the four poker-client notes formats: each writes or builds a sample, loads
 * it with the format's LoadFile, checks the parsed fields, adds entries full of awkward
 * characters, saves, reloads and compares. Further tests fix the label-to-colour mapping and the
 * NonFatalException that loading and saving raise on bad paths or content. They also check the
 * detection that picks the newest loadable notes file under APPDATA. The detection test changes
 * process-wide environment variables and puts them back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorbeRex.Business;
using DorbeRex.Business.Synchronization;
using RennoRio.Business;
using Xunit;

namespace DorbeRex.Tests
{
    public class ClientNotesTests
    {
        /// <summary>
        /// Mixes characters each format has to escape or encode: XML markup and quotes, CR LF and
        /// tab, non-ASCII letters and the euro sign, and the |, =, :, #, ! and backslash that mean
        /// something in the properties and pipe-separated formats; every save and reload below must
        /// give it back unchanged.
        /// </summary>
        const string Odd = "a<b>&\"c'\r\nd\te ü €|=:#!\\ ®";

        /// <summary>
        /// Creates any subfolders in name before writing, since the detection test passes names
        /// such as PokerStars\notes.old.xml, and returns the full path for later loads and
        /// assertions.
        /// </summary>
        static string Write(string folder, string name, string content)
        {
            string path = Path.Combine(folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void PokerStarsNotesSurviveLoadAndSave()
        {
            // Labels are listed with index 1 before 0, the texts hold entities and a newline, and
            // Ann's note has neither a label nor an update attribute.
            string path = Write(CoreTests.NewFolder(), "notes.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<notes version=\"1\"><labels>"
                + "<label index=\"1\" color=\"30FF97\">Rock</label><label index=\"0\" color=\"30DBFF\">Fish &amp; chips</label></labels>"
                + "<note player=\"Bob&lt;1&gt;\" label=\"1\" update=\"1234567890\">line1\nline2</note><note player=\"Ann\">x</note></notes>");
            PokerStarsNotes file = PokerStarsNotes.LoadFile(path);
            // Loading keeps the file's label order and decodes &amp; in the text.
            Assert.Equal(new[] { "1|30FF97|Rock", "0|30DBFF|Fish & chips" }, file.labels.Select(l => l.index + "|" + l.color + "|" + l.Text));
            // A note without a label reads as "-1" and its missing update concatenates as empty,
            // giving "Ann|-1||x".
            Assert.Equal(new[] { "Bob<1>|1|1234567890|line1\nline2", "Ann|-1||x" }, file.znotes.Select(n => n.player + "|" + n.label + "|" + n.update + "|" + n.Note));

            file.labels.Add(new PokerStarsNotes.label { index = "9", color = "0", Text = Odd });
            file.znotes.Add(new PokerStarsNotes.note { player = Odd, label = "9", update = "1313145215", Note = Odd });
            file.SaveFile(path, true);
            PokerStarsNotes again = PokerStarsNotes.LoadFile(path);

            // The first load kept 1 before 0, so it is the save that sorts the labels by index;
            // the Odd label therefore ends up third.
            Assert.Equal(new[] { "0", "1", "9" }, again.labels.Select(l => l.index));
            Assert.Equal(Odd, again.labels[2].Text);
            Assert.Equal(file.znotes.Select(n => n.player + "|" + n.label + "|" + n.update + "|" + n.Note),
                again.znotes.Select(n => n.player + "|" + n.label + "|" + n.update + "|" + n.Note));
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", File.ReadAllText(path));
            // Each note is on its own line, and Ann's note, which has no update, must be written
            // without an update attribute rather than with an empty one.
            Assert.DoesNotContain("update", File.ReadAllLines(path).Single(l => l.Contains("\"Ann\"")));
        }

        [Fact]
        public void LabelIndexesMapToDefaultColoursOrGrey()
        {
            // Only indexes inside the table get a colour; -1 (no label) and 8 both fall back to
            // NoLabelColor.
            Assert.Equal("#FFDB30", PokerStarsNotes.MapLabelToColor(0));
            Assert.Equal("#FF8130", PokerStarsNotes.MapLabelToColor(7));
            Assert.Equal(PokerStarsNotes.NoLabelColor, PokerStarsNotes.MapLabelToColor(-1));
            Assert.Equal(PokerStarsNotes.NoLabelColor, PokerStarsNotes.MapLabelToColor(8));
        }

        [Fact]
        public void FullTiltAndPartyNotesSurviveLoadAndSave()
        {
            string folder = CoreTests.NewFolder();
            string tiltPath = Write(folder, "user.xml", "<NOTES><NOTE PlayerId=\"Bob\" ColourIx=\"3\">hi &lt;there&gt;</NOTE><NOTE PlayerId=\"Ann\">plain</NOTE></NOTES>");
            FullTiltNotes tilt = FullTiltNotes.LoadFile(tiltPath);
            Assert.Equal(new[] { "Bob|3|hi <there>", "Ann||plain" }, tilt.NOTES.Select(n => n.PlayerId + "|" + n.ColourIx + "|" + n.Text));
            // A NOTE without a ColourIx attribute keeps a null ColourIx, not an empty string.
            Assert.Null(tilt.NOTES[1].ColourIx);

            // The trailing U+0001 cannot be held in XML 1.0; the reload below expects the text
            // without it, so the save drops it instead of failing.
            tilt.NOTES.Add(new FullTiltNotes.NOTE { PlayerId = Odd, ColourIx = "-1", Text = Odd + "\u0001" });
            tilt.SaveFile(tiltPath);
            FullTiltNotes tiltAgain = FullTiltNotes.LoadFile(tiltPath);
            // The null ColourIx survives the save, so Ann's note is written without the attribute.
            Assert.Null(tiltAgain.NOTES[1].ColourIx);
            Assert.Equal(new[] { Odd, "-1", Odd }, new[] { tiltAgain.NOTES[2].PlayerId, tiltAgain.NOTES[2].ColourIx, tiltAgain.NOTES[2].Text });

            // A Party file is built from nothing; its single note must come back with the player
            // name and the text whole, CR LF and separators included.
            PartyNotes party = new PartyNotes();
            party.Notes.Add(new PartyNotes.Note { Player = Odd, Text = Odd });
            party.SaveFile(Path.Combine(folder, "party.txt"));
            PartyNotes partyAgain = PartyNotes.LoadFile(Path.Combine(folder, "party.txt"));
            Assert.Equal(Odd + "/" + Odd, partyAgain.Notes.Single().Player + "/" + partyAgain.Notes.Single().Text);
        }

        [Fact]
        public void OnGameNotesSurviveLoadAndSave()
        {
            string path = Write(CoreTests.NewFolder(), "playernames.properties", "#comment\n! other\n\n"
                + "Bob=3|1316102097703|likes|pipes\n  Ann\\ Lee : 2|99|first\\nsecond \\\n    continued\nCaf\\u00e9=5\n");
            OnGameNotes file = OnGameNotes.LoadFile(path);
            // The value splits on its first two | only: "3|1316102097703|likes|pipes" gives Class
            // 3, that TimeStamp and Notes "likes|pipes"; "Café=5" leaves TimeStamp and Notes
            // empty.
            Assert.Equal(new[] { "Bob/3/1316102097703/likes|pipes", "Ann Lee/2/99/first\nsecond continued", "Café/5//" },
                file.Players.Select(p => p.Name + "/" + p.Class + "/" + p.TimeStamp + "/" + p.Notes));

            // The leading spaces would be dropped on reading unless the save escapes them.
            file.Players.Add(new OnGamePlayer { Name = " " + Odd, Class = "1", TimeStamp = "5", Notes = " " + Odd });
            // A player with only a name has null Notes; the comparison below maps that to "", so
            // it must reload as empty text.
            file.Players.Add(new OnGamePlayer { Name = "Nul" });
            file.SaveFile(path);
            OnGameNotes again = OnGameNotes.LoadFile(path);
            Assert.Equal(file.Players.Select(p => p.Name + "/" + p.Class + "/" + p.TimeStamp + "/" + (p.Notes ?? "")),
                again.Players.Select(p => p.Name + "/" + p.Class + "/" + p.TimeStamp + "/" + p.Notes));
            Assert.True(File.ReadAllBytes(path).All(b => b < 0x80));
        }

        [Fact]
        public void MissingUnreadableOrForeignFilesAreRefused()
        {
            string folder = CoreTests.NewFolder();
            string missing = Path.Combine(folder, "none.xml");
            string garbage = Write(folder, "garbage.xml", "<notes><note player=");
            string tilt = Write(folder, "tilt.xml", "<NOTES/>");
            // The four loaders as one delegate type, so each faces the same missing-file and
            // empty-path checks.
            var loads = new List<Func<string, object>> { PokerStarsNotes.LoadFile, FullTiltNotes.LoadFile, OnGameNotes.LoadFile, PartyNotes.LoadFile };

            foreach (var load in loads)
            {
                Assert.Contains("does not exist", Assert.Throws<NonFatalException>(() => load(missing)).Message);
                Assert.Throws<NonFatalException>(() => load(""));
            }
            // PokerStars tells unparseable XML ("cannot be read") apart from well-formed XML with
            // another root, here a Full Tilt file.
            Assert.Contains("cannot be read", Assert.Throws<NonFatalException>(() => PokerStarsNotes.LoadFile(garbage)).Message);
            Assert.Contains("is not a PokerStars notes file", Assert.Throws<NonFatalException>(() => PokerStarsNotes.LoadFile(tilt)).Message);
            Assert.Throws<NonFatalException>(() => FullTiltNotes.LoadFile(garbage));
            // Saving into folders that do not exist is refused with NonFatalException rather than
            // creating them.
            Assert.Throws<NonFatalException>(() => new FullTiltNotes().SaveFile(Path.Combine(folder, "no", "such", "x.xml")));
        }

        [Fact]
        public void DetectTakesTheNewestLoadableFileOrLeavesTheSetting()
        {
            string[] names = { "LOCALAPPDATA", "APPDATA", "ProgramFiles", "ProgramFiles(x86)" };
            var saved = names.ToDictionary(n => n, Environment.GetEnvironmentVariable);
            try
            {
                string home = CoreTests.NewFolder();
                foreach (string name in names)
                {
                    // Only APPDATA points at the new folder; the other three are cleared so no
                    // real client install is searched.
                    Environment.SetEnvironmentVariable(name, name == "APPDATA" ? home : null);
                }
                // With no notes files present, detection leaves both settings as they were, empty
                // or not.
                CaddySettings settings = new CaddySettings { StarsNotes = "", FtpNotes = "kept" };
                PokerStarsNotes.DetectStarsNotesFile(settings);
                FullTiltNotes.DetectFullTiltNotesFile(settings);
                Assert.Equal(new[] { "", "kept" }, new[] { settings.StarsNotes, settings.FtpNotes });

                // The broken Stars file and client.xml keep the current write time and so are the
                // newest; broken is passed over as unloadable, and client.xml is passed over
                // although it loads, leaving newer (one hour old) and user as the picks.
                string old = Write(home, Path.Combine("PokerStars", "notes.old.xml"), "<notes/>");
                string newer = Write(home, Path.Combine("PokerStars.EU", "notes.me.xml"), "<notes/>");
                string broken = Write(home, Path.Combine("PokerStars", "notes.broken.xml"), "not xml");
                string user = Write(home, Path.Combine("Full Tilt Poker", "me.xml"), "<NOTES/>");
                string client = Write(home, Path.Combine("Full Tilt Poker", "client.xml"), "<NOTES/>");
                var now = DateTime.UtcNow;
                File.SetLastWriteTimeUtc(old, now.AddHours(-2));
                File.SetLastWriteTimeUtc(newer, now.AddHours(-1));
                File.SetLastWriteTimeUtc(user, now.AddHours(-1));

                PokerStarsNotes.DetectStarsNotesFile(settings);
                FullTiltNotes.DetectFullTiltNotesFile(settings);
                Assert.Equal(new[] { newer, user }, new[] { settings.StarsNotes, settings.FtpNotes });
            }
            finally
            {
                // Environment variables are process-wide, so the saved values are restored even
                // when an assertion fails.
                foreach (var pair in saved)
                {
                    Environment.SetEnvironmentVariable(pair.Key, pair.Value);
                }
            }
        }
    }
}

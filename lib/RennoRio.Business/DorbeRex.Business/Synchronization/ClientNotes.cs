using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RennoRio.Business;

namespace DorbeRex.Business.Synchronization
{
    /// <summary>
    /// The PokerStars notes file (notes.xml): the notes and the colour labels.
    /// <code>
    /// &lt;notes version="1"&gt;
    ///   &lt;labels&gt;&lt;label index="0" color="30DBFF"&gt;Label text&lt;/label&gt;...&lt;/labels&gt;
    ///   &lt;note player="name" label="0" update="1234567890"&gt;note text&lt;/note&gt;...
    /// &lt;/notes&gt;
    /// </code>
    /// A label's colour is hex with the blue byte first (BBGGRR). A note's label is the index of
    /// its label, "-1" for none (also when the attribute is missing); update is in unix seconds.
    /// LoadFile throws a NonFatalException for a missing, unreadable or foreign file (the setup
    /// wizard relies on it to refuse a file); SaveFile writes every label and note back.
    /// </summary>
    public class PokerStarsNotes
    {
        private const string What = "PokerStars notes";

        /// <summary>
        /// PokerStars' default label colours by index, as "#RRGGBB" (in the file, as BBGGRR:
        /// 30DBFF, 30FF97, E1FF80, FF9C30, FF304E, E830FF, 3030FF, 3081FF).
        /// </summary>
        private static readonly string[] DefaultColors =
            { "#FFDB30", "#97FF30", "#80FFE1", "#309CFF", "#4E30FF", "#FF30E8", "#FF3030", "#FF8130" };

        /// <summary>
        /// The colour given for an index without a label (-1) or beyond the default labels.
        /// </summary>
        public const string NoLabelColor = "#808080";

        /// <summary>
        /// A colour label: its index, colour (hex, BBGGRR) and text.
        /// </summary>
        public class label
        {
            public string index { get; set; }
            public string color { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// A note on a player, with the index of its label.
        /// </summary>
        public class note
        {
            public string player { get; set; }
            public string label { get; set; }
            public string update { get; set; }
            public string Note { get; set; }
        }

        public List<label> labels { get; set; } = new List<label>();
        public List<note> znotes { get; set; } = new List<note>();

        public static PokerStarsNotes LoadFile(string fileName)
        {
            XElement root = ClientNoteFile.LoadXml(fileName, "notes", What);
            PokerStarsNotes file = new PokerStarsNotes();
            foreach (XElement l in root.Elements("labels").Elements("label"))
            {
                file.labels.Add(new label
                {
                    index = (string)l.Attribute("index") ?? "",
                    color = (string)l.Attribute("color") ?? "",
                    Text = l.Value
                });
            }
            foreach (XElement n in root.Elements("note"))
            {
                string labelIndex = (string)n.Attribute("label");
                file.znotes.Add(new note
                {
                    player = (string)n.Attribute("player") ?? "",
                    label = string.IsNullOrEmpty(labelIndex) ? "-1" : labelIndex,
                    update = (string)n.Attribute("update"),
                    Note = n.Value
                });
            }
            return file;
        }

        /// <summary>
        /// Writes the labels (in index order) and the notes; a note without an update stamp is
        /// written without one. When <paramref name="isLogging"/>, the save is written to the log.
        /// </summary>
        public void SaveFile(string fileName, bool isLogging)
        {
            if (isLogging)
            {
                Logger.WriteLog("saving " + znotes.Count + " notes and " + labels.Count + " labels to " + fileName, true);
            }
            IEnumerable<label> ordered = labels.OrderBy(l => int.TryParse(l.index, out int i) ? i : int.MaxValue);
            XElement root = new XElement("notes", new XAttribute("version", "1"),
                new XElement("labels", ordered.Select(l => new XElement("label",
                    new XAttribute("index", ClientNoteFile.Clean(l.index)),
                    new XAttribute("color", ClientNoteFile.Clean(l.color)),
                    ClientNoteFile.Clean(l.Text)))),
                znotes.Select(n => new XElement("note",
                    new XAttribute("player", ClientNoteFile.Clean(n.player)),
                    new XAttribute("label", string.IsNullOrEmpty(n.label) ? "-1" : ClientNoteFile.Clean(n.label)),
                    string.IsNullOrEmpty(n.update) ? null : new XAttribute("update", ClientNoteFile.Clean(n.update)),
                    ClientNoteFile.Clean(n.Note))));
            ClientNoteFile.SaveXml(fileName, What, root);
        }

        /// <summary>
        /// Sets settings.StarsNotes to the newest notes*.xml file that loads, in a PokerStars*
        /// folder of %LOCALAPPDATA%, %APPDATA% or the program files folders (older installs);
        /// leaves it unchanged when there is none. The settings are not saved.
        /// </summary>
        public static void DetectStarsNotesFile(CaddySettings settings)
        {
            string found = ClientNoteFile.FindNewest(new[] { "LOCALAPPDATA", "APPDATA", "ProgramFiles", "ProgramFiles(x86)" },
                "PokerStars*", "notes*.xml", f => LoadFile(f) != null);
            if (found != null)
            {
                settings.StarsNotes = found;
            }
        }

        /// <summary>
        /// The "#RRGGBB" colour of PokerStars' default label <paramref name="index"/> (0-7);
        /// NoLabelColor (grey) for -1 (no label) or any other index out of range.
        /// </summary>
        public static string MapLabelToColor(int index)
        {
            return index >= 0 && index < DefaultColors.Length ? DefaultColors[index] : NoLabelColor;
        }
    }

    /// <summary>
    /// The Full Tilt notes file:
    /// <code>&lt;NOTES&gt;&lt;NOTE PlayerId="name" ColourIx="3"&gt;text&lt;/NOTE&gt;...&lt;/NOTES&gt;</code>
    /// ColourIx is the colour index ("-1" = none); a note without the attribute has ColourIx null.
    /// LoadFile throws a NonFatalException for a missing, unreadable or foreign file.
    /// </summary>
    public class FullTiltNotes
    {
        private const string What = "Full Tilt notes";

        /// <summary>
        /// A note on a player, with its colour index.
        /// </summary>
        public class NOTE
        {
            public string PlayerId { get; set; }
            public string ColourIx { get; set; }
            public string Text { get; set; }
        }

        public List<NOTE> NOTES { get; set; } = new List<NOTE>();

        public static FullTiltNotes LoadFile(string fileName)
        {
            XElement root = ClientNoteFile.LoadXml(fileName, "NOTES", What);
            FullTiltNotes file = new FullTiltNotes();
            file.NOTES.AddRange(root.Elements("NOTE").Select(n => new NOTE
            {
                PlayerId = (string)n.Attribute("PlayerId") ?? "",
                ColourIx = (string)n.Attribute("ColourIx"),
                Text = n.Value
            }));
            return file;
        }

        public void SaveFile(string fileName)
        {
            XElement root = new XElement("NOTES", NOTES.Select(n => new XElement("NOTE",
                new XAttribute("PlayerId", ClientNoteFile.Clean(n.PlayerId)),
                n.ColourIx == null ? null : new XAttribute("ColourIx", ClientNoteFile.Clean(n.ColourIx)),
                ClientNoteFile.Clean(n.Text))));
            ClientNoteFile.SaveXml(fileName, What, root);
        }

        /// <summary>
        /// Sets settings.FtpNotes to the newest *.xml file (other than *server.xml and *client.xml)
        /// that loads as Full Tilt notes, in a "Full Tilt Poker*" folder of the program files
        /// folders, %LOCALAPPDATA% or %APPDATA%; leaves it unchanged when there is none.
        /// </summary>
        public static void DetectFullTiltNotesFile(CaddySettings settings)
        {
            string found = ClientNoteFile.FindNewest(new[] { "ProgramFiles", "ProgramFiles(x86)", "LOCALAPPDATA", "APPDATA" },
                "Full Tilt Poker*", "*.xml", f => !f.EndsWith("server.xml", StringComparison.OrdinalIgnoreCase)
                    && !f.EndsWith("client.xml", StringComparison.OrdinalIgnoreCase) && LoadFile(f) != null);
            if (found != null)
            {
                settings.FtpNotes = found;
            }
        }
    }

    /// <summary>
    /// The PartyPoker notes file (Settings.PartyNotes), for synchronising:
    /// <code>&lt;PARTYNOTES&gt;&lt;NOTE player="name"&gt;text&lt;/NOTE&gt;...&lt;/PARTYNOTES&gt;</code>
    /// The content is this XML whatever the file's extension (the settings screen offers *.txt).
    /// LoadFile throws a NonFatalException for a missing, unreadable or foreign file; a new file
    /// is made by saving a new PartyNotes.
    /// </summary>
    public class PartyNotes
    {
        private const string What = "PartyPoker notes";

        /// <summary>
        /// A note on a player.
        /// </summary>
        public class Note
        {
            public string Player { get; set; }
            public string Text { get; set; }
        }

        public List<Note> Notes { get; set; } = new List<Note>();

        public static PartyNotes LoadFile(string fileName)
        {
            XElement root = ClientNoteFile.LoadXml(fileName, "PARTYNOTES", What);
            PartyNotes file = new PartyNotes();
            file.Notes.AddRange(root.Elements("NOTE").Select(n => new Note { Player = (string)n.Attribute("player") ?? "", Text = n.Value }));
            return file;
        }

        public void SaveFile(string fileName)
        {
            ClientNoteFile.SaveXml(fileName, What, new XElement("PARTYNOTES", Notes.Select(n => new XElement("NOTE",
                new XAttribute("player", ClientNoteFile.Clean(n.Player)), ClientNoteFile.Clean(n.Text)))));
        }
    }
}

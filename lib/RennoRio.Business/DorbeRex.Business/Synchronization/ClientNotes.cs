using System;
using System.Collections.Generic;

namespace DorbeRex.Business.Synchronization
{
    /// <summary>
    /// The PokerStars notes file (notes.xml): the notes and the colour labels.
    /// </summary>
    public class PokerStarsNotes
    {
        /// <summary>
        /// A colour label: its index, colour (hex) and text.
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
            throw new NotImplementedException("Client note files come with step 6 of 7");
        }

        public void SaveFile(string fileName, bool isLogging)
        {
            throw new NotImplementedException("Client note files come with step 6 of 7");
        }

        public static void DetectStarsNotesFile(CaddySettings settings)
        {
            throw new NotImplementedException("Client note files come with step 6 of 7");
        }

        public static string MapLabelToColor(int index)
        {
            throw new NotImplementedException("Client note files come with step 6 of 7");
        }
    }

    /// <summary>
    /// The Full Tilt notes file.
    /// </summary>
    public class FullTiltNotes
    {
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
            throw new NotImplementedException("Client note files come with step 6 of 7");
        }

        public void SaveFile(string fileName)
        {
            throw new NotImplementedException("Client note files come with step 6 of 7");
        }

        public static void DetectFullTiltNotesFile(CaddySettings settings)
        {
            throw new NotImplementedException("Client note files come with step 6 of 7");
        }
    }

    /// <summary>
    /// A player of the OnGame notes file.
    /// </summary>
    public class OnGamePlayer
    {
        public string Name { get; set; }
        public string Class { get; set; }
        public string Notes { get; set; }
        public string TimeStamp { get; set; }
    }

    /// <summary>
    /// The OnGame notes file (playernames.properties).
    /// </summary>
    public class OnGameNotes
    {
        public List<OnGamePlayer> Players { get; set; } = new List<OnGamePlayer>();

        public static OnGameNotes LoadFile(string fileName)
        {
            throw new NotImplementedException("Client note files come with step 6 of 7");
        }

        public void SaveFile(string fileName)
        {
            throw new NotImplementedException("Client note files come with step 6 of 7");
        }
    }
}

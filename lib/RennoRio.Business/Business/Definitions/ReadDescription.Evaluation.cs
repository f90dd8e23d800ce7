using System;
using System.Collections.Generic;

namespace RennoRio.Business
{
    public partial class ReadDescription
    {
        /// <summary>
        /// True when the player's hand earns the note; reason tells why not, isStrengthRead tells
        /// that only the strength criteria failed.
        /// </summary>
        public bool GetReadFromHand(PlayerHand hand, List<ColorDefinition> colorDefinitions, List<RennoRio.Business.Database.AbstractPostgre> databases, bool isExplain,
            out string reason, out bool isStrengthRead, out string candidate)
        {
            throw new NotImplementedException("Definition evaluation comes with step 5 of 7");
        }

        /// <summary>
        /// The note the player's hand gives, with its opportunity counted; null when the hand is
        /// no opportunity for the definition.
        /// </summary>
        public NoteDetails GetNoteFromHand(PlayerHand hand, List<ColorDefinition> colorDefinitions, List<RennoRio.Business.Database.AbstractPostgre> databases)
        {
            throw new NotImplementedException("Definition evaluation comes with step 5 of 7");
        }
    }
}

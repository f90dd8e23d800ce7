using System;
using RennoRio.Business;

namespace DorbeRex.Business.NoteDefinitions
{
    /// <summary>
    /// Prints a note: its definition's output with the word mappings, counts, percentages and
    /// prefix.
    /// </summary>
    public class NoteFormatter
    {
        public string GetFormattedOutput(NoteDetails note, PlayerHand hand)
        {
            throw new NotImplementedException("Note formatting comes with step 5 of 7");
        }
    }
}

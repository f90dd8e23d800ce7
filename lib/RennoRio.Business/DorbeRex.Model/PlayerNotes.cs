using System;
using System.Collections.Generic;
using RennoRio.Business;

namespace DorbeRex.Model
{
    /// <summary>
    /// Reads the notes of a player for the HUD popup.
    /// </summary>
    public class PlayerNotes
    {
        public NoteCache NoteCache { get; set; }

        public List<NoteDetails> GetCaddyNotesImmediately(string databaseName, int playerID, string pokerGameType, int numberOfPlayers, string tourneyNumber, bool isHero,
            bool isCritical, bool isAllowHoldem, bool isAllowOmaha, int averageBigBlinds, int maximumNotes, string tableName)
        {
            throw new NotImplementedException("Player notes come with step 5 of 7");
        }

        public List<string> GetHandHistories(string databaseName, List<int> handIDs)
        {
            throw new NotImplementedException("Player notes come with step 5 of 7");
        }
    }
}

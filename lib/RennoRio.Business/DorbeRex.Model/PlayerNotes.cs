using System;
using System.Collections.Generic;
using System.Linq;
using RennoRio.Business;
using RennoRio.Business.Database;

namespace DorbeRex.Model
{
    /// <summary>
    /// Reads the notes of a player for the HUD popup.
    /// </summary>
    public class PlayerNotes
    {
        public NoteCache NoteCache { get; set; }

        /// <summary>
        /// The player's DorbeRex notes in the named database that are fit to be shown, those of
        /// hold'em or omaha definitions as allowed, at most maximumNotes of them.
        /// </summary>
        public List<NoteDetails> GetCaddyNotesImmediately(string databaseName, int playerID, string pokerGameType, int numberOfPlayers, string tourneyNumber, bool isHero,
            bool isCritical, bool isAllowHoldem, bool isAllowOmaha, int averageBigBlinds, int maximumNotes, string tableName)
        {
            AbstractPostgre database = Database(databaseName);
            bool isSuccessful;
            Player player = new Player(database) { Id = playerID };
            return database.GetPlayerCaddyNotes(player, out isSuccessful)
                .Where(n => n.IsFitToBeShown() && (isAllowHoldem && n.Definition.IsHoldem || isAllowOmaha && n.Definition.IsOmaha))
                .Take(maximumNotes).ToList();
        }

        /// <summary>
        /// The hand history texts of the hands.
        /// </summary>
        public List<string> GetHandHistories(string databaseName, List<int> handIDs)
        {
            AbstractPostgre database = Database(databaseName);
            return handIDs.Select(id => database.GetHandByID(Math.Abs(id))).Where(h => h != null).Select(h => h.Text).ToList();
        }

        private static AbstractPostgre Database(string name)
        {
            AbstractPostgre database = AbstractPostgre.LoadedDatabases.FirstOrDefault(d => d.Name == name);
            if (database == null)
            {
                throw new NonFatalException("The database " + name + " is not open");
            }
            return database;
        }
    }
}

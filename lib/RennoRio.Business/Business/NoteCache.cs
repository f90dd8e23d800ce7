using System;
using System.Collections.Generic;
using DorbeRex.Business;

namespace RennoRio.Business
{
    /// <summary>
    /// Works out the notes of a player that are made from his other notes: the composite notes.
    /// </summary>
    public class NoteCache
    {
        private readonly CaddyModel model;

        /// <summary>
        /// False stops the cache's background work.
        /// </summary>
        public bool IsRunning { get; set; }

        public NoteCache(CaddyModel model)
        {
            this.model = model;
            IsRunning = true;
        }

        /// <summary>
        /// Evaluates the composite definition on the player's notes and adds or updates its note.
        /// </summary>
        public static void SetCompositeNotes(Player player, List<NoteDetails> notes, CaddyModel model, out string debug, string name, ReadDescription definition)
        {
            throw new NotImplementedException("Composite notes come with step 5 of 7");
        }
    }
}

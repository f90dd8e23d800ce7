using System;
using System.Collections.Generic;
using RennoRio.Business;

namespace DorbeRex.Business
{
    /// <summary>
    /// The notes of the hero's active tables, for the HUD popup.
    /// </summary>
    public class HeroTableNotes
    {
        private readonly CaddyModel model;

        public HeroTableNotes(CaddyModel model)
        {
            this.model = model;
        }

        public List<NoteDetails> GetHeroTableNotes(string databaseName, string tableName)
        {
            throw new NotImplementedException("Hero table notes come with step 5 of 7");
        }
    }
}

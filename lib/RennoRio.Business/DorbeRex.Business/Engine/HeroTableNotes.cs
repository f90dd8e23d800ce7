using System.Collections.Generic;
using RennoRio.Business;

namespace DorbeRex.Business
{
    /// <summary>
    /// The notes of the hero's active tables, for the HUD popup: those earned at the table in
    /// this session, since the moment the caddy report's choice for the table names.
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
            return model == null ? new List<NoteDetails>() : model.CyborgNotes.GetNotes(tableName, model.SessionNotes.GetSince(tableName));
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using DorbeRex.Business;
using RennoRio.Business.Database;

namespace RennoRio.Business
{
    /// <summary>
    /// Removes the notes that a definition made.
    /// </summary>
    public class NoteRemover : BackgroundWorker
    {
        public ReadDescription Definition { get; private set; }

        public NoteRemover(CaddyModel model, List<AbstractPostgre> databases, ReadDescription definition, bool highlightNotes, bool isShowPercentage, bool addSpaceBetweenGroups)
        {
            Definition = definition;
            throw new NotImplementedException("Note removal comes with step 5 of 7");
        }
    }

    /// <summary>
    /// Rewrites every player's notes in the order of the note groupings.
    /// </summary>
    public class GroupApplier : BackgroundWorker
    {
        public GroupApplier(List<AbstractPostgre> databases, bool highlightNotes, bool isShowPercentage, bool isLogging, bool addSpaceBetweenGroups)
        {
            throw new NotImplementedException("Groupings come with step 5 of 7");
        }
    }
}

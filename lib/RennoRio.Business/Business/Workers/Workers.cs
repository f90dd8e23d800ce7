using System;
using System.Collections.Generic;
using System.ComponentModel;
using DorbeRex.Business;
using RennoRio.Business.Database;

namespace RennoRio.Business
{
    /// <summary>
    /// Writes the notes of the databases to a text file.
    /// </summary>
    public class NoteExporter : BackgroundWorker
    {
        public NoteExporter(List<AbstractPostgre> databases, bool isIncludeManualNotes)
        {
            throw new NotImplementedException("Export comes with step 6 of 7");
        }
    }

    /// <summary>
    /// Carries notes between the databases and a poker client's notes file.
    /// </summary>
    public class NoteSynchronizer : BackgroundWorker
    {
        public NoteSynchronizer(Sites site, List<AbstractPostgre> databases, string notesFile, bool isPT3Compression, bool isShowPercentage, bool useGroupings,
            bool isLogging, bool addSpaceBetweenGroups, bool isCaddyToClient, bool isClientToManual, bool isManualToClient)
        {
            throw new NotImplementedException("Synchronising comes with step 6 of 7");
        }

        public void Cancel()
        {
            CancelAsync();
        }
    }

    /// <summary>
    /// Writes a safe point: every DorbeRex note of the databases, to a file in the program's
    /// safepoints folder.
    /// </summary>
    public class NoteArchiver : BackgroundWorker
    {
        public NoteArchiver(List<AbstractPostgre> databases)
        {
            throw new NotImplementedException("Safe points come with step 6 of 7");
        }
    }

    /// <summary>
    /// A safe point: the notes of each database on a date.
    /// </summary>
    public class ExportedData
    {
        public DateTime ExportDate { get; set; }
        public List<ExportedDatabase> Databases { get; set; } = new List<ExportedDatabase>();

        public static ExportedData Load(string fileName)
        {
            throw new NotImplementedException("Safe points come with step 6 of 7");
        }
    }

    /// <summary>
    /// The notes of one database in a safe point.
    /// </summary>
    public class ExportedDatabase
    {
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public List<ExportedNote> ExportedNotes { get; set; } = new List<ExportedNote>();
    }

    /// <summary>
    /// One note row of a safe point, as stored in the database.
    /// </summary>
    public class ExportedNote
    {
        public int PlayerID { get; set; }
        public string Text { get; set; }
        public DateTime NoteDate { get; set; }
        public string SpecialChar { get; set; }
    }
}

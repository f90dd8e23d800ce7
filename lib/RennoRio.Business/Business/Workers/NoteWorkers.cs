/*
 * Runs note maintenance on a background thread over a list of databases. NoteRemover deletes the
 * notes one definition made, and GroupApplier has each database rewrite its host notes. Both
 * report progress with a message. On an exception, each logs it and stores it in e.Result rather
 * than rethrowing, so a caller must check the result for an Exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using DorbeRex.Business;
using RennoRio.Business.Database;

namespace RennoRio.Business
{
    /// <summary>
    /// Removes the notes that a definition made from every database. Progress reaches 100 when
    /// done; an error ends in e.Result.
    /// </summary>
    public class NoteRemover : BackgroundWorker
    {
        private readonly List<AbstractPostgre> databases;

        public ReadDescription Definition { get; private set; }

        public NoteRemover(CaddyModel model, List<AbstractPostgre> databases, ReadDescription definition, bool highlightNotes, bool isShowPercentage, bool addSpaceBetweenGroups)
        {
            this.databases = databases;
            Definition = definition;
            WorkerReportsProgress = true;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            try
            {
                for (int i = 0; i < databases.Count; i++)
                {
                    // Progress is reported before each database is handled: with 4 databases the
                    // values are 0, 25, 50 and 75, and 100 follows the loop.
                    ReportProgress(100 * i / Math.Max(1, databases.Count), "Removing the notes of " + Definition.Name + " from " + databases[i].Name);
                    // The definition is identified to the database by its ID as a string.
                    databases[i].RemoveDefinitionNotes(Definition.ID.ToString());
                }
                ReportProgress(100, "Notes of " + Definition.Name + " removed");
            }
            catch (Exception ex)
            {
                Logger.WriteError("Removing the notes of " + Definition.Name + " failed: " + ex.Message);
                // An exception ends the loop, so the databases after the failing one keep their
                // notes.
                e.Result = ex;
            }
        }
    }

    /// <summary>
    /// Rewrites every player's notes in the order of the note groupings.
    /// </summary>
    public class GroupApplier : BackgroundWorker
    {
        private readonly List<AbstractPostgre> databases;

        public GroupApplier(List<AbstractPostgre> databases, bool highlightNotes, bool isShowPercentage, bool isLogging, bool addSpaceBetweenGroups)
        {
            this.databases = databases;
            WorkerReportsProgress = true;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            try
            {
                foreach (AbstractPostgre database in databases)
                {
                    // The callback passes each database's own percentage, so the bar starts again
                    // from 0 for every database rather than showing overall progress.
                    database.RewriteHostNotes(percent => ReportProgress(percent, "Grouping the notes of " + database.Name));
                }
                ReportProgress(100, "Notes grouped");
            }
            catch (Exception ex)
            {
                Logger.WriteError("Grouping the notes failed: " + ex.Message);
                e.Result = ex;
            }
        }
    }
}

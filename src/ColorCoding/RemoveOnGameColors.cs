/*
 * Background job that clears color classes in an OnGame notes file. Each player loaded from the
 * configured path is copied into a new file, with Class set to "0" for qualifying entries, and
 * some entries with empty notes are left out. The new file then replaces the original. The DoWork
 * result is true on completion or the caught exception.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DorbeRex.Business.Synchronization;
using DorbeRex.Business;

namespace DorbeRex.Contents.ColorCoding
{
    public class RemoveOnGameColors : BackgroundWorker
    {

        public RemoveOnGameColors()
        {
            WorkerReportsProgress = true;
            DoWork += new DoWorkEventHandler(ApplicationLoader_DoWork);
            WorkerSupportsCancellation = true;
        }

        private void ApplicationLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                OnGameNotes notefile = OnGameNotes.LoadFile(GlobalVariables.Model.Settings.OnGameNotes);
                OnGameNotes newNotefile = new OnGameNotes();

                int totalCnt = notefile.Players.Count;
                int cnt = 0;
                foreach (OnGamePlayer note in notefile.Players)
                {
                    cnt++;
                    if (note.Notes != null)
                    {
                        // Entries with this exact TimeStamp are reset. If their Notes text is
                        // empty they are dropped instead, because continue skips both the progress
                        // report and the Add.
                        if (note.TimeStamp == "1316102097703")
                        {
                            if (note.Notes == "")
                            {
                                continue;
                            }
                            note.Class = "0";
                        }
                        // With OverwriteUserColors on, notes without an underscore are also reset
                        // to class "0", and empty ones are dropped.
                        if (GlobalVariables.Model.Settings.OverwriteUserColors && !note.Notes.Contains("_"))
                        {
                            if (note.Notes == "")
                            {
                                continue;
                            }
                            note.Class = "0";
                        }
                    }
                    // A failing progress report is not caught locally here. It ends the whole job
                    // through the outer catch, and nothing is saved.
                    ReportProgress((cnt * 100) / totalCnt, "cleared color for " + note.Name);
                    newNotefile.Players.Add(note);
                }
                GlobalVariables.Model.Settings.CurrentDatabaseColorCoding = "";
                newNotefile.SaveFile(GlobalVariables.Model.Settings.OnGameNotes);
                e.Result = true;
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }
   
    }
}

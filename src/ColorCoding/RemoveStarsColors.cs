/*
 * Background job that clears labels in a PokerStars notes file. The loaded file's label list is
 * carried over unchanged, and each note is copied with its label set to "-1" when it qualifies.
 * Some notes are left out, and the result is saved over the configured path. The DoWork result is
 * true on success or the caught exception.
 */
using System;
using System.Linq;
using DorbeRex.Business.Synchronization;
using DorbeRex.Business;
using System.ComponentModel;

namespace DorbeRex.Contents.ColorCoding
{
    class RemoveStarsColors : BackgroundWorker
    {
        public RemoveStarsColors()
        {
            WorkerReportsProgress = true;
            DoWork += new DoWorkEventHandler(ApplicationLoader_DoWork);
            WorkerSupportsCancellation = true;

        }

        private void ApplicationLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                PokerStarsNotes notefile = PokerStarsNotes.LoadFile(GlobalVariables.Model.Settings.StarsNotes);
                PokerStarsNotes newNotefile = new PokerStarsNotes();
                // Labels are copied so the saved file keeps the same label definitions, and only
                // the notes' label references change.
                newNotefile.labels = notefile.labels;
                int totalCnt = notefile.znotes.Count;
                int cnt = 0;

                foreach (PokerStarsNotes.note note in notefile.znotes)
                {
                    cnt++;
                    if (note.Note != null)
                    {
                        // Notes that contain "®" or have this exact update value are reset. Here
                        // the length check drops only empty notes, unlike the two-character cutoff
                        // in the rule below.
                        if (note.Note.Contains("®") || note.update == "1313145215")
                        {
                            if (note.Note.Length <= 0)
                            {
                                continue;
                            }
                            note.label = "-1";
                        }
                        // With OverwriteUserColors on, notes without an underscore are reset.
                        // Those of at most two characters are left out of the saved file.
                        if (GlobalVariables.Model.Settings.OverwriteUserColors && !note.Note.Contains("_"))
                        {
                            if (note.Note.Length <= 2)
                            {
                                continue;
                            }
                            note.label = "-1";
                        }
                    }
                    // The percentage uses integer math: note 1 of 3 reports 100 / 3 = 33.
                    ReportProgress((cnt * 100) / totalCnt, "cleared color for " + note.player);
                    newNotefile.znotes.Add(note);
                }
                GlobalVariables.Model.Settings.CurrentDatabaseColorCoding = "";
                newNotefile.SaveFile(GlobalVariables.Model.Settings.StarsNotes, false);
                e.Result = true;
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }

        }



    }
}

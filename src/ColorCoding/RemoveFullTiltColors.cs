/*
 * Runs in the background to strip color labels from a Full Tilt notes file. It loads the file
 * named in settings, resets ColourIx to "-1" on qualifying notes and leaves some very short notes
 * out. It then saves the rebuilt list back to the same path. Each progress message names a player,
 * and the DoWork result is true or the caught exception.
 */
using System;
using System.Linq;
using DorbeRex.Business.Synchronization;
using DorbeRex.Business;
using System.ComponentModel;

namespace DorbeRex.Contents.ColorCoding
{
    public class RemoveFullTiltColors : BackgroundWorker
    {

        /// <summary>
        /// Progress reporting must be enabled here, or the ReportProgress calls in the handler
        /// would throw.
        /// </summary>
        public RemoveFullTiltColors()
        {
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
            DoWork += new DoWorkEventHandler(ApplicationLoader_DoWork);
        }

        private void ApplicationLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                FullTiltNotes notefile = FullTiltNotes.LoadFile(GlobalVariables.Model.Settings.FtpNotes);
                FullTiltNotes newNotefile = new FullTiltNotes();
                int cnt = 0;
                int totalCnt = notefile.NOTES.Count;
                foreach (FullTiltNotes.NOTE note in notefile.NOTES)
                {
                    cnt++;
                    if (note.Text != null)
                    {
                        // A note holding "®" with at most two characters is left out of the saved
                        // file, because continue skips the Add below. Longer notes keep their text
                        // and lose their color.
                        if (note.Text.Contains("®"))
                        {
                            if (note.Text.Length <= 2)
                            {
                                continue;
                            }
                            note.ColourIx = "-1";
                        }
                        // With OverwriteUserColors on, any note without an underscore gets the
                        // same treatment, whether or not the rule above already matched.
                        if (GlobalVariables.Model.Settings.OverwriteUserColors && !note.Text.Contains("_"))
                        {
                            if (note.Text.Length <= 2)
                            {
                                continue;
                            }
                            note.ColourIx = "-1";
                        }
                    }
                    newNotefile.NOTES.Add(note);
                    try
                    {
                        // The percentage uses integer math with the multiply first: note 3 of 12
                        // gives 300 / 12 = 25. A failure while reporting is swallowed, so it
                        // cannot abort the rewrite.
                        ReportProgress((cnt * 100) / totalCnt, "cleared color for " + note.PlayerId);
                    }
                    catch { }


                }
                // The current color-coding setting is cleared before saving, so it no longer names
                // a coding once the colors are gone.
                GlobalVariables.Model.Settings.CurrentDatabaseColorCoding = "";
                newNotefile.SaveFile(GlobalVariables.Model.Settings.FtpNotes);
                e.Result = true;
            }
            catch (Exception ex)
            {
                e.Result = ex;
            }
        }




    }

}

/*
 * Runs automatic colour coding on a background worker. After checks on the notes file, running
 * processes and settings, it builds a ColorCoder from the active colour definitions and lets it
 * walk the model's databases. Each playerProcessed event does three things: it updates or adds a
 * note in the loaded notes file under a shared lock, checkpoints a resume point in settings, and
 * reports progress. processComplete saves the file and raises the isFinished flag that the polling
 * DoWork loop waits on; a cancel or application shutdown breaks that loop instead. Errors never
 * escape DoWork: they come back as the worker's Result, and the resume point is cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Linq;
using DorbeRex.Business;
using RennoRio.Business;
using DorbeRex.Business.ColorCoding;
using RennoRio.Controls;

namespace DorbeRex.Contents.ColorCoding
{
    /// <summary>
    /// DoWork and the coder's event handlers share the fields below: the handlers set isFinished
    /// and exception, and DoWork polls and reads them.
    /// </summary>
    public class CreateTiltColors:BackgroundWorker
    {
        bool isFinished = false;
        /// <summary>
        /// Guards changes to tiltNotes.NOTES in playerProcessed and the save on cancel, so the two
        /// never overlap.
        /// </summary>
        private object lockObj = new object();
        private int currentDatabase = 1;
        /// <summary>
        /// Kept so playerProcessed can read the coder's database and player counters for progress.
        /// </summary>
        ColorCoder coder;
        DorbeRex.Business.Synchronization.FullTiltNotes tiltNotes;
        /// <summary>
        /// Error caught in an event handler, returned as the worker's Result once the loop ends.
        /// </summary>
        private Exception exception;
        private CaddyModel model;

        

        /// <summary>
        /// Enables progress reports and cancellation and wires DoWork; the work starts only when
        /// the caller calls RunWorkerAsync.
        /// </summary>
        public CreateTiltColors( CaddyModel model):base()
        {
                this.model = model;
                this.WorkerReportsProgress = true;
                this.WorkerSupportsCancellation = true;
                this.DoWork += new DoWorkEventHandler(ApplicationLoader_DoWork);
            


        }

        void ApplicationLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A missing notes file stops the run before any process or database work.
                if (!File.Exists(model.Settings.FtpNotes))
                {
                    throw new NonFatalException("The file " + model.Settings.FtpNotes + " does not exist");
                }
                // Any process whose lower-cased name contains the checked text stops the run,
                // because closing that program would overwrite the colours.
                foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcesses())
                {
                    if (process.ProcessName.ToLower().Contains("fulltiltpoker"))
                    {
                        throw new NonFatalException("Full tilt is currently running.  This process can not be run while Full Tilt is open due to the fact that your color coding will be overwritten when Full Tilt closes");
                    }
                }

                // Continues only if In finds true among the two settings, so at least one of cash
                // games or tournaments must be on.
                if (!true.In(new bool[]{ 
                model.Settings.ColorCodeCashGamePlayer 
                , model.Settings.ColorCodeTournamentPlayers 
                }))
                {
                    throw new NonFatalException("cash games and/or tournaments must be selected");
                }


                // Waits in 100 ms steps for authentication; if the application starts closing
                // first, the loop ends and the run goes on regardless.
                while (!GameCoordinator.IsAuthenticationComplete && !GlobalController.IsApplicationClosing)
                {
                    System.Threading.Thread.Sleep(100);
                }

                // Uses only active, non-exempt definitions with a colour index of zero or more,
                // highest Priority first; a negative index leaves a definition out.
                List<ColorDefinition> defs = new List<ColorDefinition>(from d in GlobalVariables.Model.ColorManager.Definitions
                                                                       where !d.IsExemptForColorCoding
                                                                          && !d.IsInactive
                                                                          && d.FullTiltColorIndex >= 0
                                                                       orderby d.Priority descending
                                                                       select d);

               RennoRio.Business.Logger.WriteLog("Found " + defs.Count + " applicable definitions");

                if (defs.Count == 0)
                {
                    throw new NonFatalException("No applicable color definitions were found.  Please ensure that you have definitions that don't have 'exempt from color coding selected");
                }


                // Without filters, the date window runs from a fixed lower bound up to
                // DateTime.MaxValue.
                DateTime FTMax = DateTime.MaxValue;
                #region load settings
                DateTime FTMin = new DateTime(2000, 1, 1);
                // An exception while reading the filter dates is swallowed, keeping whatever was
                // assigned before it.
                try
                {
                    if (model.Settings.UseFilters)
                    {
                        FTMax = model.Settings.MaximumDate;
                        FTMin = model.Settings.MinimumDate;
                    }


                }
                catch { }
                #endregion

                RennoRio.Business.Logger.WriteLog("opening note file");
                // Loaded once here; every later change stays in memory until SaveFile writes it
                // back.
                tiltNotes = 
                    DorbeRex.Business.Synchronization.FullTiltNotes.LoadFile(model.Settings.FtpNotes);


                RennoRio.Business.Logger.WriteLog("creating color coder with " + model.Databases.Count + " databases");
                int LastPlayerColorCoded = 0;
                string currentDatabaseColorCoding = "";

                // A saved database name means an earlier run stopped partway, so that name and the
                // last player ID go to the coder to resume from; an empty name starts with ID 0.
                if (model.Settings.CurrentDatabaseColorCoding != "")
                {
                    LastPlayerColorCoded = model.Settings.LastPlayerColorCoded;
                    currentDatabaseColorCoding = model.Settings.CurrentDatabaseColorCoding;
                }

                coder = new ColorCoder(defs, FTMin, FTMax, model.Databases,
                    RennoRio.Business.Sites.FullTilt,
                    model.Settings.ColorCodeCashGamePlayer,
                    model.Settings.ColorCodeTournamentPlayers, currentDatabaseColorCoding, LastPlayerColorCoded, model.Settings.Vips, model.Settings.Blacks,
                    model.Settings.MinimumSample, 
                    model.Settings.MaximumSample, 
                    model.Settings.ThreadCount, model.Settings.UseFilters, GlobalController.IsLogging);

                // Both handlers are attached before StartProcessing so no event from the coder is
                // missed.
                coder.playerProcessed += new EventHandler<ColorCodeArgs>(coder_playerProcessed);
                coder.processComplete += new EventHandler<EventArgs>(coder_processComplete);

                coder.StartProcessing();

                // Polls every 100 ms; only isFinished or a cancel or shutdown request ends the
                // wait.
                while (!isFinished)
                {
                    System.Threading.Thread.Sleep(100);
                    if (this.CancellationPending || GlobalVariables.IsApplicationShuttingDown)
                    {
                        // The coder's completion after the stop is not heard, so the user's
                        // answer below decides alone what is saved.
                        coder.processComplete -= new EventHandler<EventArgs>(coder_processComplete);
                        // On cancel or shutdown the user chooses whether to keep the colours
                        // written so far (saved under the lock, as the coder threads may still
                        // add notes); otherwise the file on disk is left untouched and the
                        // resume point is cleared, as its players were never written.
                        if (tiltNotes != null && System.Windows.Forms.MessageBox.Show("Would you like to save the colors that were already created?",
                            "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                        {
                            lock (lockObj)
                            {
                                tiltNotes.SaveFile(model.Settings.FtpNotes);
                            }
                        }
                        else
                        {
                            model.Settings.CurrentDatabaseColorCoding = "";
                            model.Settings.LastPlayerColorCoded = 0;
                            model.Settings.Save();
                        }
                        // The coder is stopped only after the save decision, so players it
                        // processes while the dialog is open can still reach the lock-protected
                        // notes list.
                        coder.StopProcessing();

                        break;
                        
                    }
                }
                // Set when a handler failed; DoWork hands it back as the Result rather than
                // throwing.
                if (exception != null)
                {
                    e.Result = exception;
                }
                
            }
            catch (Exception facepalm)
            {
                RennoRio.Business.Logger.WriteLog("exeption coloring full tilt " + facepalm.StackTrace);
                e.Result = facepalm;
                model.Settings.CurrentDatabaseColorCoding = "";
                model.Settings.LastPlayerColorCoded = 0;
                model.Settings.Save();
            }
        }

        /// <summary>
        /// Called once all databases are done; clears the resume point before saving the notes
        /// file, and only then, in finally, sets isFinished so the worker ends after the save.
        /// </summary>
        void coder_processComplete(object sender, EventArgs e)
        {
            try
            {
                model.Settings.CurrentDatabaseColorCoding = "";
                model.Settings.LastPlayerColorCoded = 0;
                model.Settings.Save();

                
                    RennoRio.Business.Logger.WriteLog("saving ftp note file to location " + (model.Settings.FtpNotes ?? " NULL LOCATION"));
                    tiltNotes.SaveFile(model.Settings.FtpNotes);
            }
            catch (Exception ex)
            {
                RennoRio.Business.Logger.WriteLog("Error in color coding: " + ex.Message);
                model.Settings.CurrentDatabaseColorCoding = "";
                model.Settings.LastPlayerColorCoded = 0;
                model.Settings.Save();
                exception = ex;
            }
            finally
            {
                isFinished = true;
            }
        }

        void coder_playerProcessed(object sender, ColorCodeArgs e)
        {
            try
            {
                // Checkpoints only when the player ID is a multiple of 50, so while players 151 to
                // 199 are processed the stored resume ID stays at 150.
                if (e.PlayerID % 50 == 0)
                {
                    model.Settings.CurrentDatabaseColorCoding = e.DatabaseName;
                    model.Settings.LastPlayerColorCoded = e.PlayerID;
                    model.Settings.Save();
                }

                // A player without a ColorCode changes no note but still counts towards progress.
                if (e.ColorCode != null)
                {
                    lock (lockObj)
                    {
                        // Notes are matched to the player ignoring case; if several match, the
                        // first is the one changed.
                        if (tiltNotes.NOTES.Where(n => n.PlayerId.ToLower() == e.PlayerName.ToLower()).Count() > 0)
                        {
                            var noteToChange = tiltNotes.NOTES.Where(n => n.PlayerId.ToLower() == e.PlayerName.ToLower()).First();
                            // A note carrying the ® marker came from this code, and a note with no
                            // colour index has nothing to lose, so both simply take the new colour
                            // and keep their text.
                            if (noteToChange.Text.Contains("®") || noteToChange.ColourIx == null)
                            {
                                RennoRio.Business.Logger.WriteLog("changing existing note");


                                noteToChange.ColourIx = e.ColorCode.FullTiltColorIndex.ToString();
                            }
                            else if (model.Settings.OverwriteUserColors && !noteToChange.Text.Contains("_"))
                            {
                                // A user-coloured note is changed only when OverwriteUserColors is
                                // on and its text has no underscore; the appended ® line makes
                                // later runs treat it as their own.
                                RennoRio.Business.Logger.WriteLog("modifying user set note");
                                noteToChange.ColourIx = e.ColorCode.FullTiltColorIndex.ToString();
                                noteToChange.Text += "\r\n®";
                            }



                        }
                        else
                        {
                            // A player with no note gets one whose text is only the marker.
                            RennoRio.Business.Logger.WriteLog("creating new note");
                            DorbeRex.Business.Synchronization.FullTiltNotes.NOTE newNote =
                                new DorbeRex.Business.Synchronization.FullTiltNotes.NOTE()
                                {
                                    ColourIx = e.ColorCode.FullTiltColorIndex.ToString(),
                                    Text = "®",
                                    PlayerId = e.PlayerName
                                };
                            tiltNotes.NOTES.Add(newNote);

                        }
                    }
                }

                // Progress is an integer percentage; in a single database, player 30 of 120 gives
                // 25.
                int progress = 0;
                if (coder.CurrentDatabasePlayers > 0)
                {
                    progress = (coder.CurrentPlayer * 100) / coder.CurrentDatabasePlayers;
                }
                // With several databases the share is scaled down and offset by the database
                // counter: with 4 databases, 25 becomes 6, and with CurrentDatabase at 2, 50 is
                // added for 56.
                if (model.Databases.Count > 1)
                {
                    progress /= model.Databases.Count;
                    progress += (coder.CurrentDatabase * 100) / model.Databases.Count;
                }
               


                // A failure from ReportProgress is ignored so it cannot end the run through the
                // catch below.
                try
                {
                    ReportProgress(progress, "processed player: " + e.PlayerName + " in database " + coder.CurrentDatabaseName);
                }
                catch { }
            }
            catch (Exception ex)
            {
                RennoRio.Business.Logger.WriteLog("Error in color coding: " + ex.Message);
                model.Settings.CurrentDatabaseColorCoding = "";
                model.Settings.LastPlayerColorCoded = 0;
                model.Settings.Save();
                exception = ex;
                isFinished = true;
            }


        }
    }
}

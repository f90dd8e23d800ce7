/*
 * Runs color coding for a notes file as a BackgroundWorker job. DoWork checks that the file exists
 * and refuses to run while a matching process is open. It then checks the settings and licences,
 * picks the usable definitions, loads the notes, optionally writes definition descriptions into
 * the file's labels and starts a ColorCoder, polling until a handler sets isFinished. The
 * playerProcessed handler sets each player's note label under lockObj, checkpoints at every player
 * ID divisible by 50 and reports progress; processComplete clears the checkpoint and saves the
 * file. Handler errors come back through the exception field, and every error path clears the
 * resume checkpoint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RennoRio.Business;
using DorbeRex.Business;
using DorbeRex.Business.ColorCoding;
using DorbeRex.Business.Synchronization;
using DialogResult = System.Windows.Forms.DialogResult;

namespace DorbeRex.Contents.ColorCoding
{
    public class CreateStarsColors : BackgroundWorker
    {
        #region Fields
        /// <summary>
        /// Set by cc_processComplete, or by cc_playerProcessed when it fails; DoWork's wait loop
        /// reads it every 100 ms.
        /// </summary>
        bool isFinished = false;
        ColorCoder coder;
        PokerStarsNotes starsNotes;
        /// <summary>
        /// Holds an error caught in a coder event handler; DoWork returns it as e.Result after the
        /// wait loop ends.
        /// </summary>
        Exception exception;
        /// <summary>
        /// Guards starsNotes.znotes between the per-player handler and the save in the cancel
        /// branch.
        /// </summary>
        private object lockObj = new object();
        CaddyModel model;
        int currentDatabase = 1;
        #endregion

        #region Constructor
        public CreateStarsColors(CaddyModel model)
        {
            this.model = model;

            // Cancellation is seen only by DoWork's polling loop through CancellationPending, and
            // progress is reported from cc_playerProcessed.
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;

            DoWork += ApplicationLoader_DoWork;
        }
        #endregion

        #region Event Methods
        /// <summary>
        /// Each NonFatalException thrown by a check below is caught by the outer catch like any
        /// other error. The caller therefore reads it from the completed event's Result rather than
        /// Error, and the checkpoint is cleared.
        /// </summary>
        private void ApplicationLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            
            try 
            {
              

               
                if (!File.Exists(model.Settings.StarsNotes))
                {
                    throw new NonFatalException("The file " + model.Settings.StarsNotes + " does not exist");
                }


                // Scans every running process and stops with a NonFatalException if any
                // lower-cased process name contains the searched text; the message gives the
                // reason, that the colors would be overwritten when that program closes.
                foreach (Process process in Process.GetProcesses())
                {
                    if (process.ProcessName.ToLower().Contains("pokerstars"))
                    {
                        throw new NonFatalException("PokerStars is currently running.  This process can not be run while PokerStars is open due to the fact that your color coding will be overwritten when PokerStars closes");
                    }
                }

                if (!(model.Settings.ColorCodeCashGamePlayer || model.Settings.ColorCodeTournamentPlayers))
                {
                    throw new NonFatalException("cash games and/or tournaments must be selected");
                }

                // Blocks in 100 ms steps until authentication completes; if the application starts
                // closing first, the loop exits and the licence check runs on the flags as they
                // are.
                while (GameCoordinator.IsAuthenticationComplete == false && !GlobalController.IsApplicationClosing)
                {
                    System.Threading.Thread.Sleep(100);
                }

                if (!GlobalController.IsHoldemAuthorized && !GlobalController.IsOmahaAuthorized)
                {
                    throw new NonFatalException("Your omaha and holdem licenses are expired.  DorbeRex cannot continue color coding");
                }

                // Keeps only definitions that are neither exempt nor inactive and have a
                // StarsColorIndex of 0 or more, sorted highest Priority first.
                List<ColorDefinition> definitions = new List<ColorDefinition>(from d in GlobalVariables.Model.ColorManager.Definitions where !d.IsExemptForColorCoding && !d.IsInactive && d.StarsColorIndex >= 0 orderby d.Priority descending select d);
                Logger.WriteLog("Found " + definitions.Count + " applicable definitions", false);

                if (definitions.Count == 0)
                {
                    throw new NonFatalException("No applicable color definitions were found.  Please ensure that you have definitions that don't have 'exempt from color coding selected");
                }

                // The defaults span 1 Jan 2000 to DateTime.MaxValue and are replaced only when
                // UseFilters is on; an exception while reading the settings is swallowed, and
                // whatever was assigned before it stays.
                DateTime maxDate = DateTime.MaxValue;
                DateTime minDate = new DateTime(2000, 1, 1);

                try
                {
                    if (model.Settings.UseFilters)
                    {
                        maxDate = model.Settings.MaximumDate;
                        minDate = model.Settings.MinimumDate;
                    }  
                }
                catch { }

                Logger.WriteLog("opening note file", false);

                // Loaded before labels are exported and before the coder starts, because both the
                // export and cc_playerProcessed modify this instance.
                starsNotes = PokerStarsNotes.LoadFile(model.Settings.StarsNotes);

                // Labels are written when ExportColorDefinitionsAsLabels is on or when the file
                // has no labels at all, so a file without labels gets them even with the setting
                // off.
                if (model.Settings.ExportColorDefinitionsAsLabels || starsNotes.labels.Count == 0)
                {
                    Logger.WriteLog("exporting labels", false);

                    // Unlike the coding list above, this loop also takes exempt and inactive
                    // definitions; only a StarsColorIndex of -1 is skipped. A label whose index
                    // matches the definition's index, compared as text, gets the definition's
                    // description; when none matches, a new label with color "0" is added.
                    foreach (ColorDefinition cd in GlobalVariables.Model.ColorManager.Definitions.Where(d => d.StarsColorIndex != -1))
                    {
                        if (starsNotes.labels.Where(l => l.index == cd.StarsColorIndex.ToString()).Count() > 0)
                        {
                            PokerStarsNotes.label label = starsNotes.labels.Where(l => l.index == cd.StarsColorIndex.ToString()).First();

                            label.Text = cd.Description;
                        }
                        else
                        {
                            PokerStarsNotes.label label = new PokerStarsNotes.label();
                            label.index = cd.StarsColorIndex.ToString();
                            label.Text = cd.Description;
                            label.color = "0";
                            starsNotes.labels.Add(label);
                        }
                    }
                }
                       
                Logger.WriteLog("creating color coder with " + model.Databases.Count + " databases", false);

                int resumeFromPlayer = 0;
                string resumeFromDatabase = "";

                // A non-empty database name means an earlier run left a checkpoint, so that
                // database name and player ID are handed to the coder; otherwise it starts with an
                // empty name and player 0.
                if (model.Settings.CurrentDatabaseColorCoding != "")
                {
                    resumeFromPlayer = model.Settings.LastPlayerColorCoded;
                    resumeFromDatabase = model.Settings.CurrentDatabaseColorCoding;
                }

                coder = new ColorCoder(definitions, minDate , maxDate , model.Databases, Sites.Stars , model.Settings.ColorCodeCashGamePlayer,
                    model.Settings.ColorCodeTournamentPlayers, resumeFromDatabase, resumeFromPlayer, model.Settings.Vips, model.Settings.Blacks, 
                    model.Settings.MinimumSample, model.Settings.MaximumSample, model.Settings.ThreadCount, model.Settings.UseFilters, GlobalController.IsLogging);

                // Handlers are attached before StartProcessing so that events raised as soon as
                // processing begins already have a handler.
                coder.playerProcessed += cc_playerProcessed;
                coder.processComplete += cc_processComplete;

                coder.StartProcessing();

                // Waits in 100 ms steps; ends when a handler sets isFinished or, through the break
                // below, on cancel or application shutdown.
                while (!isFinished)
                {
                    System.Threading.Thread.Sleep(100);

                    if (CancellationPending || GlobalVariables.IsApplicationShuttingDown)
                    {
                        // The coder's completion after the stop is not heard, so the user's
                        // answer below decides alone what is saved.
                        coder.processComplete -= cc_processComplete;

                        // On cancel or shutdown the user decides whether the labels gathered so
                        // far are saved, under the lock as the coder threads may still add to
                        // them; the resume point is left in place for a later run only when they
                        // are, and cleared otherwise.
                        if (starsNotes != null)
                        {
                            if (System.Windows.Forms.MessageBox.Show("Would you like to save the colors that were already created?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                            {
                                lock (lockObj)
                                {
                                    starsNotes.SaveFile(model.Settings.StarsNotes , false);
                                }
                            }
                            else
                            {
                                model.Settings.CurrentDatabaseColorCoding = "";
                                model.Settings.LastPlayerColorCoded = 0;
                                model.Settings.Save();
                            }
                        }

                        coder.StopProcessing();
                        break;
                    }
                }

                // With no stored error, e.Result stays null, which is what a normal finish or a
                // cancel returns.
                if (exception != null)
                {
                    e.Result = exception;
                }

            }
            catch (Exception ex)
            {
                Logger.WriteLog("exeption coloring stars" + ex.StackTrace , false);
                Logger.WriteError("exeption coloring stars" + ex.StackTrace);
                e.Result = ex;

                // Any failure clears the checkpoint, so the next run passes no resume point to
                // ColorCoder.
                model.Settings.CurrentDatabaseColorCoding = "";
                model.Settings.LastPlayerColorCoded = 0;
                model.Settings.Save();
            }
        }

        /// <summary>
        /// Called for each player the coder reports. It logs the result, checkpoints, updates the
        /// player's note label and reports progress; any exception clears the checkpoint, is stored
        /// in exception and ends DoWork's wait by setting isFinished.
        /// </summary>
        void cc_playerProcessed(object sender, ColorCodeArgs e)
        {
            try
            {
                string color = "none";

                if (e.ColorCode != null)
                {
                    color = e.ColorCode.Description;
                }

                Logger.WriteLog("player : " + e.PlayerName + " has been processed.  Color: " + color, false);

                // Checkpoints only at player IDs divisible by 50: ID 100 is saved, IDs 101 to 149
                // are not. A failed settings save is ignored so that it does not abort the player.
                if (e.PlayerID % 50 == 0)
                {
                    try
                    {
                        model.Settings.CurrentDatabaseColorCoding = e.DatabaseName;
                        model.Settings.LastPlayerColorCoded = e.PlayerID;
                        model.Settings.Save();
                    }
                    catch
                    {
                    }
                }

                // A player with no matching definition leaves the notes unchanged.
                if (e.ColorCode != null)
                {
                    lock (lockObj)
                    {
                        // Names are compared lower-cased, so "Abc" and "ABC" share one note, and
                        // the first match is used.
                        if (starsNotes.znotes.Where(n => n.player.ToLower() == e.PlayerName.ToLower()).Count() > 0)
                        {
                            PokerStarsNotes.note note = starsNotes.znotes.Where(n => n.player.ToLower() == e.PlayerName.ToLower()).First();

                            // Because && binds tighter than ||, any one of three conditions is
                            // enough for the label to be replaced: the note text is non-null and
                            // contains ®, its update already equals this class's fixed value, or
                            // its label is "-1". Failing all three, the else branch changes the
                            // label only when OverwriteUserColors is on and the text is non-null
                            // without '_'; otherwise the note is left as it is.
                            if (note.Note != null && note.Note.Contains("®") || note.update == "1313145215" || note.label == "-1")
                            {

                                Logger.WriteLog("changing existing note for player: " + e.PlayerName, false);

                                note.label = e.ColorCode.StarsColorIndex.ToString();
                                note.update = "1313145215";
                            }
                            else if (model.Settings.OverwriteUserColors && note.Note != null && !note.Note.Contains("_"))
                            {
                                Logger.WriteLog("modifying user set note: " + e.PlayerName, false);

                                note.label = e.ColorCode.StarsColorIndex.ToString();
                                note.update = "1313145215";
                            }

                        }
                        else
                        {
                            Logger.WriteLog("creating new note for player: " + e.PlayerName, false);

                            // A player without a note gets one with the color index as label,
                            // empty text and the same fixed update value used above.
                            PokerStarsNotes.note note = new PokerStarsNotes.note()
                            {
                                label = e.ColorCode.StarsColorIndex.ToString(),
                                Note = "",
                                player = e.PlayerName,
                                update = "1313145215"
                            };

                            starsNotes.znotes.Add(note);
                        }
                    }

                }

                // Percent of the whole run, in integer math. With 2 databases, CurrentDatabase 1
                // and CurrentPlayer 30 of 60: 30*100/60 = 50, then 50/2 = 25, plus 1*100/2 = 50,
                // giving 75. With a single database the per-database figure is kept, and it is 0
                // when the database has no players.
                int currentPercent = 0;

                if (coder.CurrentDatabasePlayers > 0)
                {
                    currentPercent = (coder.CurrentPlayer * 100) / coder.CurrentDatabasePlayers;
                }

                if (model.Databases.Count > 1)
                {
                    currentPercent = currentPercent / model.Databases.Count;

                    currentPercent = currentPercent + ((coder.CurrentDatabase * 100) / model.Databases.Count);
                }

                // A failure to report progress is ignored so it is not treated as a color-coding
                // error.
                try
                {
                    ReportProgress(currentPercent, "processed player: " + e.PlayerName + " in database " + coder.CurrentDatabaseName);
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Error in color coding: " + ex.Message, false);
                Logger.WriteError("Error in color coding: " + ex.Message);

                model.Settings.CurrentDatabaseColorCoding = "";
                model.Settings.LastPlayerColorCoded = 0;
                model.Settings.Save();

                // Setting isFinished ends DoWork's wait, which then returns this error as
                // e.Result.
                exception = ex;
                isFinished = true;
            }
        }

        void cc_processComplete(object sender, EventArgs e)
        {
            // isFinished is set last, in finally, so the waiting loop ends only once the file is
            // saved or its error is set, even if the save below throws.
            try
            {
                // The checkpoint is cleared before the save, so a finished run leaves no resume
                // point even when the save then fails.
                model.Settings.CurrentDatabaseColorCoding = "";
                model.Settings.LastPlayerColorCoded = 0;
                model.Settings.Save();
 
                // Writes the labels and notes back to the path they were loaded from; the cancel
                // branch passes false as the second argument, while this call passes
                // GlobalController.IsLogging.
                starsNotes.SaveFile(model.Settings.StarsNotes , GlobalController.IsLogging);

                try
                {
                    ReportProgress(100, "finished color coding stars");
                }
                catch { }
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Error in color coding: " + ex.Message, false);
                Logger.WriteError("Error in color coding: " + ex.Message);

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

        #endregion
    }
}

/*
 * Runs color coding for a notes file as a BackgroundWorker job. DoWork checks the file, the
 * settings and the licences, picks the usable color definitions, loads the notes and starts a
 * ColorCoder, then polls until a handler sets isFinished. The coder's playerProcessed handler does
 * three things: it writes each color into the loaded notes under lockObj, saves a resume
 * checkpoint at every player ID divisible by 50, and reports progress. processComplete clears the
 * checkpoint and saves the file. Errors from the handlers come back through the exception field,
 * and every error path resets the checkpoint, while a cancelled run whose colors the user chose to
 * save keeps it for the next run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using RennoRio.Business;
using DorbeRex.Business;
using DorbeRex.Business.ColorCoding;
using DorbeRex.Business.Synchronization;

namespace DorbeRex.Contents.ColorCoding
{
    public class CreateOnGameColors: BackgroundWorker
    {
        #region Fields
        /// <summary>
        /// Set by cc_processComplete, or by cc_playerProcessed when it fails; DoWork's wait loop
        /// reads it every 100 ms.
        /// </summary>
        bool isFinished = false;
        ColorCoder coder;
        OnGameNotes onGameNotes;
        /// <summary>
        /// Holds an error caught in a coder event handler; DoWork hands it back as e.Result once
        /// the wait loop ends.
        /// </summary>
        Exception exception;
        /// <summary>
        /// Guards onGameNotes.Players between the per-player handler and the save in the cancel
        /// branch.
        /// </summary>
        private object lockObj = new object();
        CaddyModel model;
        int currentDatabase = 1;
        #endregion

        #region Constructor
        public CreateOnGameColors(CaddyModel model)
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
        /// Each NonFatalException thrown by a check below lands in the outer catch like any other
        /// error. The caller therefore reads it from the completed event's Result rather than
        /// Error, and the resume checkpoint is cleared.
        /// </summary>
        private void ApplicationLoader_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {
                if (!File.Exists(model.Settings.OnGameNotes))
                {
                    throw new NonFatalException("The file " + model.Settings.OnGameNotes + " does not exist");
                }
                else if (!(model.Settings.ColorCodeCashGamePlayer || model.Settings.ColorCodeTournamentPlayers))
                {
                    throw new NonFatalException("cash games and/or tournaments must be selected");
                }

                // Blocks in 100 ms steps until authentication completes; if the application starts
                // closing first, the loop exits and the licence check below runs on whatever flags
                // are set then.
                while (GameCoordinator.IsAuthenticationComplete == false && !GlobalController.IsApplicationClosing)
                {
                    System.Threading.Thread.Sleep(100);
                }

                if (!GlobalController.IsHoldemAuthorized && !GlobalController.IsOmahaAuthorized)
                {
                    throw new NonFatalException("Your omaha and holdem licenses are expired.  DorbeRex cannot continue color coding");
                }

                // Keeps only definitions that are neither exempt nor inactive and have an
                // OnGameColorIndex of 0 or more, sorted highest Priority first; a definition with
                // index -1 is left out.
                List<ColorDefinition> definitions = new List<ColorDefinition>(from d in GlobalVariables.Model.ColorManager.Definitions where !d.IsExemptForColorCoding && !d.IsInactive && d.OnGameColorIndex >= 0 orderby d.Priority descending select d);
                Logger.WriteLog("Found " + definitions.Count + " applicable definitions", false);

                if (definitions.Count == 0)
                {
                    throw new NonFatalException("No applicable color definitions were found.  Please ensure that you have definitions that don't have 'exempt from color coding selected");
                }

                // The defaults span 1 Jan 2000 to DateTime.MaxValue and are replaced by the
                // settings' dates only when UseFilters is on.
                DateTime maxDate = DateTime.MaxValue;
                DateTime minDate = new DateTime(2000, 1, 1);

                // An exception while reading the filter dates is swallowed; whatever was assigned
                // before it stays in use, so a bad date setting does not stop the run.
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

                // Loaded before the coder starts, because cc_playerProcessed and the cancel branch
                // both work on this one instance.
                onGameNotes = OnGameNotes.LoadFile(model.Settings.OnGameNotes);

                Logger.WriteLog("creating color coder with " + model.Databases.Count + " databases", false);

                int resumeFromPlayer = 0;
                string resumeFromDatabase = "";

                // A non-empty database name means an earlier run left a checkpoint, so that
                // database name and player ID are handed to the coder; otherwise it gets an empty
                // name and player 0.
                if (model.Settings.CurrentDatabaseColorCoding != "")
                {
                    resumeFromPlayer = model.Settings.LastPlayerColorCoded;
                    resumeFromDatabase = model.Settings.CurrentDatabaseColorCoding;
                }

                coder = new ColorCoder(definitions, minDate, maxDate , model.Databases, Sites.OnGame, model.Settings.ColorCodeCashGamePlayer,
                    model.Settings.ColorCodeTournamentPlayers, resumeFromDatabase , resumeFromPlayer , model.Settings.Vips , 
                    model.Settings.Blacks , model.Settings.MinimumSample, model.Settings.MaximumSample, model.Settings.ThreadCount, model.Settings.UseFilters, GlobalController.IsLogging);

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

                        // On cancel or shutdown the user decides whether the colours gathered so
                        // far are written to disk, under the lock as the coder threads may still
                        // add to them. The stored resume point is kept only when they are, so a
                        // later run can continue from it; otherwise it is cleared.
                        if (onGameNotes != null)
                        {
                            if (System.Windows.Forms.MessageBox.Show("Would you like to save the colors that were already created?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                            {
                                lock (lockObj)
                                {
                                    onGameNotes.SaveFile(model.Settings.OnGameNotes);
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
                Logger.WriteLog("exeption coloring ongame" + ex.StackTrace , false);
                Logger.WriteError("exeption coloring ongame" + ex.StackTrace);
                e.Result = ex;

                // Any failure clears the checkpoint, so the next run passes no resume point to
                // ColorCoder.
                model.Settings.CurrentDatabaseColorCoding = "";
                model.Settings.LastPlayerColorCoded = 0;
                model.Settings.Save();
            }
        }

        /// <summary>
        /// Called for each player the coder reports. It logs the result, checkpoints, merges the
        /// color into the notes and reports progress; any exception clears the checkpoint, is
        /// stored in exception and ends DoWork's wait by setting isFinished.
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

                // Checkpoints only at player IDs divisible by 50: ID 150 is saved, IDs 151 to 199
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
                        // Names are matched exactly, case included. An existing entry that already
                        // carries this class's fixed TimeStamp value is recolored. Any other entry
                        // is recolored and given that TimeStamp only when OverwriteUserColors is
                        // on and its Notes are non-null and contain no '_'; otherwise it stays as
                        // the user set it.
                        if (onGameNotes.Players.Where(p => p.Name == e.PlayerName).Count() > 0)
                        {
                            OnGamePlayer player = onGameNotes.Players.Where(p => p.Name == e.PlayerName).First();

                            if (player.TimeStamp == "1316102097703")
                            {
                                player.Class = e.ColorCode.OnGameColorIndex.ToString();
                            }
                            else if (model.Settings.OverwriteUserColors && player.Notes != null && !player.Notes.Contains("_"))
                            {
                                player.Class = e.ColorCode.OnGameColorIndex.ToString();
                                player.TimeStamp = "1316102097703";
                            }

                        }
                        else
                        {
                            // A player not yet in the file is added with the color index as Class,
                            // the same fixed TimeStamp and empty notes.
                            OnGamePlayer player = new OnGamePlayer()
                            {
                                Name = e.PlayerName,
                                Class = e.ColorCode.OnGameColorIndex.ToString(),
                                TimeStamp = "1316102097703",
                                Notes = ""
                            };

                            onGameNotes.Players.Add(player);
                        }
                    }

                }

                // Percent of the whole run, in integer math. With 3 databases, CurrentDatabase 1
                // and CurrentPlayer 40 of 200: 40*100/200 = 20, then 20/3 = 6, plus 1*100/3 = 33,
                // giving 39. With a single database the per-database figure is used unchanged, and
                // it is 0 when the database has no players.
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
                catch {}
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
            // saved or its error is set, even if saving the file below throws.
            try
            {
                // The checkpoint is cleared before the save, so a finished run leaves no resume
                // point even when the save then fails.
                model.Settings.CurrentDatabaseColorCoding = "";
                model.Settings.LastPlayerColorCoded = 0;
                model.Settings.Save();

                // Writes the notes gathered by cc_playerProcessed back to the path they were
                // loaded from.
                onGameNotes.SaveFile(model.Settings.OnGameNotes);

                try
                {
                    ReportProgress(100, "finished color coding OnGame");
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

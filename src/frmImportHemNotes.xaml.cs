/*
 * Replaces the notes of a single HEM database with notes read from a text file the user picks. The
 * constructor checks the selected databases, asks for the file and passes its path to RunProcess
 * on a pool thread. RunProcess parses the file into header lines and delimiter lines and inserts
 * one note per header. The isRunning flag, set by the worker, makes Window_Closing refuse to close
 * the window while the import runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DorbeRex.Business;
using RennoRio.Business.Database;
using System.Threading;
using RennoRio.Business;
using RennoRio.Controls;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for frmImportHemNotes.xaml
    /// </summary>
    public partial class frmImportHemNotes : Window
    {
        /// <summary>
        /// Written by the pool thread in RunProcess and read on the UI thread by Window_Closing.
        /// </summary>
        private Boolean isRunning;
        private CaddyModel model;

        public frmImportHemNotes(CaddyModel model)
        {
            try
            {
                this.model = model;
                InitializeComponent();
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

                try
                {
                    // Passes only when exactly one database is selected and its runtime type is
                    // HemPostgre itself. GetType is compared for equality, so a subclass fails the
                    // check.
                    if (model.Databases.Count != 1 || model.Databases[0].GetType() != typeof(HemPostgre))
                    {
                        MessageBox.Show("You can only have one database selected and it must be an HEM database");
                        Close();
                        return;
                    }

                    // Cancelling the file dialog closes the window without touching the database.
                    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    {
                        Close();
                        return;
                    }

                    // The chosen path becomes the work item's state, so RunProcess receives it as
                    // args.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(RunProcess), dlg.FileName);
                }
                catch (Exception ex) { MessageBox.Show(ex.Message); }
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler(false, ex, "loading frm import hem notes");
                eh.ShowDialog();
            }
        }
        
        /// <summary>
        /// Existing notes are truncated once the file has been read, so the import replaces the
        /// notes rather than merging with them, and an unreadable file leaves them as they are.
        /// </summary>
        private void RunProcess(Object args)
        {
            try
            {
                isRunning = true;
                HemPostgre hemPostgre = (HemPostgre)model.Databases[0];

                String contents = (String)args;
                // The whole text is kept so that each header can be found in it and cut out up to
                // the next delimiter.
                contents = System.IO.File.ReadAllText(contents);

                String[] strLines = System.IO.File.ReadAllLines((String)args);
                hemPostgre.TruncateNotes();
                
                String playerName = "", noteName = "";
                int notePriority = -1;
                Boolean waitingForPlayerNoteDelimiter = false;
                int site = -1;
                int notesAdded = 0;
                int currentLine = 0;
                // Lines are handled as a small state machine. A header line sets the four note
                // fields and waitingForPlayerNoteDelimiter, every later line up to the next
                // delimiter is skipped, and the delimiter line inserts the note.
                foreach (String strLine in strLines)
                {
                    try
                    {
                        currentLine++;
                        // Queued at SystemIdle, the lambda reads currentLine and notesAdded when
                        // it runs, so the label may show counts newer than this line's.
                        lblStatus.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() => { lblStatus.Content = "processing line " + currentLine + " of " + strLines.Length + "\r\nNotes added: " + notesAdded; }));
                        if (waitingForPlayerNoteDelimiter && strLine.Trim() != "----PLAYER NOTE----") continue;
                        // A blank line between notes is no header: searching for it would find the
                        // start of the file.
                        if (strLine.Trim() == "") continue;

                        if (strLine.Trim() == "----PLAYER NOTE----")
                        {
                            //add the note
                            waitingForPlayerNoteDelimiter = false;
                            if (playerName != "")
                            {
                                // The numeric site is cast to the HEM site enum and mapped to a
                                // site for the lookup. A player ID of -1 means no player was
                                // found, and the note is dropped without being counted.
                                int playerId = hemPostgre.GetPlayerID(playerName, new Sites[] { AbstractPostgre.GetSiteFromHEM((RennoRio.Business.HEMSites)site) });
                                if (playerId != -1)
                                {
                                    hemPostgre.InsertRead("zzzZzzz", playerId, noteName.Replace("'",""), notePriority);
                                    notesAdded++;
                                }
                            }
                        }
                        else
                        {
                            // Example: a header line abc~1~loose~2|~ directly followed by the
                            // delimiter line gives a substring of that header. Removing |~ and
                            // trimming leaves abc~1~loose~2, which splits into player abc, site 1,
                            // note name loose and priority 2.
                            int indexBegin = contents.IndexOf(strLine);
                            int indexEnd = contents.IndexOf("----PLAYER NOTE----", indexBegin + 1);
                            // If no delimiter follows, indexEnd is -1, Substring throws and the
                            // per-line catch skips this line.
                            String note = contents.Substring(indexBegin, indexEnd - indexBegin).Replace("|~", "").Trim();
                            String[] noteHeader = note.Split('~');

                            playerName = noteHeader[0];
                            // A non-numeric site or priority throws here after playerName has
                            // already changed. The waiting flag stays unset, so the next line is
                            // read as a header.
                            site = Int32.Parse(noteHeader[1]);
                            noteName = noteHeader[2];
                            notePriority = Int32.Parse(noteHeader[3]);
                            waitingForPlayerNoteDelimiter = true;
                        }
                    }
                    catch { }
                }
                
                // Cleared before Close is queued, so Window_Closing lets the window close.
                isRunning = false;
                MessageBox.Show("finished!");
                // Close is marshalled to the UI thread because this method runs on a pool thread.
                Dispatcher.BeginInvoke(new Action(Close));
            }
            catch (Exception ex)
            {
                // The error window is shown on the UI thread, and the window may then be closed.
                isRunning = false;
                Dispatcher.Invoke(new Action(() =>
                {
                    ErrorHandler eh = new ErrorHandler(false, ex, "running frm import hem notes");
                    eh.ShowDialog();
                }));
            }
        }

        /// <summary>
        /// Cancels every close attempt, the user's included, while the import is running.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (isRunning)
            {
                MessageBox.Show("Please wait until this process finishes");
                e.Cancel = true;
            }
        }
    }
}

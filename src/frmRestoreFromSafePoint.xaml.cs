/*
 * Restores database notes from saved safe points. LoadSafePoints lists each readable file in the
 * safepoints folder beside the executable. Picking one shows its databases, and their check boxes
 * decide whether Restore is enabled. The restore runs on a pool thread: it connects to every PT3
 * or HEM database on the configured server, keeps those whose names match checked exports, pauses
 * main note taking, then replaces each one's notes with the exported ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using DorbeRex.Business;
using System.IO;
using System.Threading;
using RennoRio.Business;
using RennoRio.Controls;
using RennoRio.Business.Database;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for frmRestoreFromSafePoint.xaml
    /// </summary>
    public partial class frmRestoreFromSafePoint : Window
    {
        /// <summary>
        /// Set on the UI thread when Restore is clicked, cleared by the worker, and checked by
        /// Window_Closing.
        /// </summary>
        private Boolean isRunning;

        public frmRestoreFromSafePoint()
        {
            InitializeComponent();
            LoadSafePoints();
        }

        private void LoadSafePoints()
        {
            try
            {
                // The folder is resolved from the running process's main module, not the working
                // directory. It is created on first use so that GetFiles finds it.
                String path = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                if (!Directory.Exists(path + "\\safepoints"))
                {
                    Directory.CreateDirectory(path + "\\safepoints");
                }

                String[] files = Directory.GetFiles(path + "\\safepoints");
                foreach (String file in files)
                {
                    try
                    {
                        // A file that ExportedData cannot load is skipped. Each item shows the
                        // export date and keeps the loaded data in its Tag for the selection
                        // handler.
                        ExportedData ed = ExportedData.Load(file);
                        lvSafePoints.Items.Add(new ListViewItem() { Content = ed.ExportDate.ToShortDateString(), Tag = ed });
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler eh = new ErrorHandler(false, ex, "loading safe points");
                eh.ShowDialog();
            }
        }

        private void lvSafePoints_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // With no selection the cast chain throws, and the catch leaves the database list
                // as it was.
                ExportedData ed = (ExportedData)((ListViewItem)lvSafePoints.SelectedItem).Tag;
                lbDatabases.ItemsSource = ed.Databases;
            }
            catch { }
        }

        private void lbDatabases_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                List<ExportedDatabase> dbs = (List<ExportedDatabase>)lbDatabases.ItemsSource;
                // Enables Restore when the safe point has any databases at all, checked or not.
                // CheckBox_Click narrows this to checked ones.
                btnRestore.IsEnabled = dbs.Count > 0;
            }
            catch { }
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            // The selection controls are disabled and isRunning is set before the worker starts.
            // This stops the user from changing the selection or closing the window during the
            // restore.
            btnRestore.IsEnabled = false;
            isRunning = true;
            lvSafePoints.IsEnabled = false;
            lbDatabases.IsEnabled = false;

            // The list is read here on the UI thread and handed to the worker as its state.
            ThreadPool.QueueUserWorkItem(new WaitCallback(RunProcess), lbDatabases.ItemsSource);
        }

        private void RunProcess(Object param)
        {
            try
            {
                List<ExportedDatabase> selectedDatabases = (List<ExportedDatabase>)param;
                // Only exported databases whose check box is set are restored.
                selectedDatabases = new List<ExportedDatabase>(selectedDatabases.Where(d => d.IsSelected));
                int numDatabases;
                // Lists every database on the configured server using the stored settings and the
                // decrypted password. Keys are passed on as database names, and values give each
                // database's kind.
                Dictionary<String, String> databases = AbstractPostgre.GetAllDatabases(GlobalVariables.Model.Settings.ServerName, GlobalVariables.Model.Settings.PortNumber, GlobalVariables.Model.Settings.Username, RennoRio.Business.Security.DecryptString(GlobalVariables.Model.Settings.Password, "SALT_PLACEHOLDER"), out numDatabases);

                List<AbstractPostgre> pgs = new List<AbstractPostgre>();
                foreach (KeyValuePair<String, String> db in databases)
                {
                    // Only the kinds PT3 and HEM get a connection object. Databases of any other
                    // kind are left out and cannot be restored.
                    if (db.Value == "PT3")
                    {
                        pgs.Add(new Pt3Postgre(GlobalVariables.Model.Settings.ServerName, GlobalVariables.Model.Settings.PortNumber, GlobalVariables.Model.Settings.Username, RennoRio.Business.Security.DecryptString(GlobalVariables.Model.Settings.Password, "SALT_PLACEHOLDER"), db.Key, GlobalController.IsLogging, GlobalVariables.Model.Settings.HighlightNotes, GlobalVariables.Model.Settings.IsShowPercentage, GlobalVariables.Model.Settings.AddSpaceBetweenGroups));
                    }
                    else if (db.Value == "HEM")
                    {
                        pgs.Add(new HemPostgre(GlobalVariables.Model.Settings.ServerName, GlobalVariables.Model.Settings.PortNumber, GlobalVariables.Model.Settings.Username, RennoRio.Business.Security.DecryptString(GlobalVariables.Model.Settings.Password, "SALT_PLACEHOLDER"), db.Key, GlobalController.IsLogging, GlobalVariables.Model.Settings.HighlightNotes, GlobalVariables.Model.Settings.IsShowPercentage, GlobalVariables.Model.Settings.AddSpaceBetweenGroups));
                    }
                }
                
                List<AbstractPostgre> databasesToRestore = new List<AbstractPostgre>{};
                foreach (AbstractPostgre db in pgs)
                {
                    // Server databases are matched to checked exports by name. A checked export
                    // with no database of that name on the server is never restored.
                    if (selectedDatabases.Where(d => d.Name == db.Name).Count() > 0)
                    {
                        databasesToRestore.Add(db);
                    }
                }
                int currentDatabase = 0;
                // The notes and the resume point are emptied below, so the main note taking stops first.
                GlobalVariables.Model.PauseMainNoteTaking2();

                foreach (AbstractPostgre db in databasesToRestore)
                {
                    // If several checked exports share this name, the first one's notes are used.
                    List<ExportedNote> notesToRestore = selectedDatabases.Where(d => d.Name == db.Name).First().ExportedNotes;
                    // Existing notes are truncated before inserting, so the restore replaces them
                    // rather than merging.
                    db.TruncateNotes();
                    foreach (ExportedNote note in notesToRestore)
                    {
                        // A note that fails to insert is skipped, and the remaining notes are
                        // still inserted.
                        try
                        {
                            db.InsertRawRecord(note.PlayerID, note.Text, note.NoteDate, note.SpecialChar);
                        }
                        catch { }
                    }

                    currentDatabase++;
                    // Integer division gives the percentage: 1 of 3 databases is 100/3 = 33, and 3
                    // of 3 is 100. The lambda reads currentDatabase when it runs at idle priority.
                    pbStatus.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new Action(() => { pbStatus.Value = (double)(currentDatabase * 100 / databasesToRestore.Count); }));
                }

                // Cleared before the completion message, so Window_Closing no longer refuses to
                // close.
                isRunning = false;
                MessageBox.Show("The restore process is complete.  You can now close this window");
            }
            catch (Exception ex)
            {
                // The error window is shown on the UI thread, and the window may then be closed.
                isRunning = false;
                Dispatcher.Invoke(new Action(() =>
                {
                    ErrorHandler eh = new ErrorHandler(false, ex, "running frm restore");
                    eh.ShowDialog();
                }));
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Refuses every close while the restore worker runs.
            if (isRunning)
            {
                MessageBox.Show("Please wait for the restore to complete before closing");
                e.Cancel = true;
            }
        }

        private void lbDatabases_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Repeats the any-databases check from lbDatabases_SelectionChanged when the list
                // is clicked.
                List<ExportedDatabase> dbs = (List<ExportedDatabase>)lbDatabases.ItemsSource;
                btnRestore.IsEnabled = dbs.Count > 0;
            }
            catch { }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<ExportedDatabase> dbs = (List<ExportedDatabase>)lbDatabases.ItemsSource;
                // Restore is enabled only while at least one exported database is checked.
                btnRestore.IsEnabled = dbs.Where(d => d.IsSelected).Count() > 0;
            }
            catch { }
        }
    }
}

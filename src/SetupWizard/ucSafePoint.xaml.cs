/*
 * Wizard panel that locks the container's Next and Back buttons and lists the databases on the
 * configured PostgreSQL server. It builds a Pt3Postgre or HemPostgre wrapper for each database
 * tagged "PT3" or "HEM" and hands the list to a NoteArchiver that runs in the background. The
 * archiver's progress reports drive pbStatus. Reaching 100 unlocks the container's buttons, and
 * IsCanProceed checks that same value. The container's Cancel button is hooked to cancel the
 * archiver. Any failure during setup is shown through ErrorHandler rather than thrown to the
 * wizard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using RennoRio.Business.Database;
using DorbeRex.Business;
using RennoRio.Controls;
using RennoRio.Business;

namespace DorbeRex.Contents.SetupWizard
{
    /// <summary>
    /// Interaction logic for ucSafePoint.xaml
    /// </summary>
    public partial class ucSafePoint : BaseWizardPanel
    {
        /// <summary>
        /// The hosting wizard, whose buttons this panel disables and re-enables from here.
        /// </summary>
        private ucWizardContainer container;
        private NoteArchiver archiver;

        public ucSafePoint(ucWizardContainer container)
        {
            try
            {
                InitializeComponent();

                this.container = container;
                // Navigation stays locked until archiver_ProgressChanged sees a report of 100.
                container.btnNext.IsEnabled = false;
                container.btnBack.IsEnabled = false;

                // The handler is added to the container's button each time this panel is
                // constructed, and this class does not remove it.
                container.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

                int errorCode;

                // Each key is later passed on as the database to open, and its value is the tag
                // that decides which wrapper is built. The stored password is decrypted with the
                // same salt here and for every wrapper.
                Dictionary<string, string> dbAndGames = AbstractPostgre.GetAllDatabases(
                    GlobalVariables.Model.Settings.ServerName,
                    GlobalVariables.Model.Settings.PortNumber,
                    GlobalVariables.Model.Settings.Username,
                    Security.DecryptString(GlobalVariables.Model.Settings.Password, "SALT_PLACEHOLDER"),
                    out errorCode);

                List<AbstractPostgre> databases = new List<AbstractPostgre>();

                foreach (KeyValuePair<string, string> kvp in dbAndGames)
                {
                    // Databases whose tag is neither "PT3" nor "HEM" are left out of the list
                    // given to the archiver.
                    if (kvp.Value == "PT3")
                    {
                        databases.Add(new Pt3Postgre(
                            GlobalVariables.Model.Settings.ServerName,
                            GlobalVariables.Model.Settings.PortNumber,
                            GlobalVariables.Model.Settings.Username,
                            Security.DecryptString(GlobalVariables.Model.Settings.Password, "SALT_PLACEHOLDER"),
                            kvp.Key,
                            GlobalController.IsLogging,
                            GlobalVariables.Model.Settings.HighlightNotes,
                            GlobalVariables.Model.Settings.IsShowPercentage,
                            GlobalVariables.Model.Settings.AddSpaceBetweenGroups));
                    }
                    else if (kvp.Value == "HEM")
                    {
                        databases.Add(new HemPostgre(
                            GlobalVariables.Model.Settings.ServerName,
                            GlobalVariables.Model.Settings.PortNumber,
                            GlobalVariables.Model.Settings.Username,
                            Security.DecryptString(GlobalVariables.Model.Settings.Password, "SALT_PLACEHOLDER"),
                            kvp.Key,
                            GlobalController.IsLogging,
                            GlobalVariables.Model.Settings.HighlightNotes,
                            GlobalVariables.Model.Settings.IsShowPercentage,
                            GlobalVariables.Model.Settings.AddSpaceBetweenGroups));
                    }
                }

                // Kept in the archiver field, so that the cancel handler can stop it.
                archiver = new NoteArchiver(databases);
                archiver.ProgressChanged += new ProgressChangedEventHandler(archiver_ProgressChanged);
                archiver.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                ErrorHandler d = new ErrorHandler(false, ex, "starting uc safe point");
                d.ShowDialog();
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // archiver is still null if construction failed before the archiver was created, so a
            // click then does nothing.
            if (archiver != null)
                archiver.CancelAsync();
        }

        void archiver_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            pbStatus.Value = e.ProgressPercentage;

            // Only an exact report of 100 re-enables navigation; if the worker stops earlier, for
            // example after a cancel, both buttons stay disabled.
            if (e.ProgressPercentage == 100)
            {
                container.btnNext.IsEnabled = true;
                container.btnBack.IsEnabled = true;
            }
        }

        public override bool IsCanProceed()
        {
            // The message only informs the user; the method still returns the comparison, so Next
            // is refused until progress reaches exactly 100.
            if (pbStatus.Value < 100)
            {
                MessageBox.Show("Please wait until the safe point creation is complete");
            }

            return pbStatus.Value == 100;
        }
    }
}

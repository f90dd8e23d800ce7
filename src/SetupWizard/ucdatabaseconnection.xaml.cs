/*
 * Wizard panel that collects the database server, port, login and password, from saved settings,
 * from a background ConnectionStringFinder, or from manual entry. The constructor fills the fields
 * from settings when a saved password exists; otherwise it starts the finder, whose
 * ProgressChanged callback fills in or reveals the fields. btnToggleType switches between manual
 * entry and a new detection run, and its caption doubles as the mode flag. IsCanProceed runs a
 * test connection and, only if that succeeds, writes the values to settings with the password
 * encrypted and saves them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RennoRio.Business;
using RennoRio.Business.Database;

namespace DorbeRex.Contents.SetupWizard
{
    /// <summary>
    /// Interaction logic for ucDatabaseConnection.xaml
    /// </summary>
    public partial class ucDatabaseConnection : BaseWizardPanel
    {
        /// <summary>
        /// Never read or written.
        /// </summary>
        private bool nextClicked = false;
        /// <summary>
        /// Detection worker. Not created when saved settings are shown, and replaced by a new
        /// instance on each switch back to detection.
        /// </summary>
        private ConnectionStringFinder finder;
        /// <summary>
        /// Last ConnectionData reported by the finder; used only to fill the form.
        /// </summary>
        private ConnectionData connectionString;

        public ucDatabaseConnection()
        {
            try
            {
                InitializeComponent();
                // A non-empty saved password is what decides to skip detection and show the saved
                // values.
                if (GlobalVariables.Model.Settings.Password != null && GlobalVariables.Model.Settings.Password != "")
                {
                    lblStatus.Content = "DorbeRex was able to automatically detect database connection\r\ninformation for your computer.  Please verify that it works by clicking\r\n\"test connection\" and click next";
                    pnlDatabaseInfo.Visibility = Visibility.Visible;
                    this.btnToggleType.Content = "auto detect";
                    this.txtServer.Text = GlobalVariables.Model.Settings.ServerName;
                    this.txtPort.Text = GlobalVariables.Model.Settings.PortNumber.ToString();
                    this.txtLogin.Text = GlobalVariables.Model.Settings.Username;
                    try
                    {
                        // Uses the same key string that IsCanProceed encrypts with. If decryption
                        // throws, the raw stored string is put in the box instead.
                        this.txtPassword.Password = Security.DecryptString(GlobalVariables.Model.Settings.Password, "SALT_PLACEHOLDER");
                    }
                    catch
                    {
                        this.txtPassword.Password = GlobalVariables.Model.Settings.Password;
                    }

                }
                else
                {
                    lblStatus.Content = "DorbeRex is attempting to detect your database connection information\r\nClick the \"enter manually\" button if you know how to set up your connection string.";
                    // Results come back through the ProgressChanged handler, not a return value.
                    finder = new ConnectionStringFinder();
                    finder.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(finder_ProgressChanged);
                    finder.RunWorkerAsync();
                }
            }
            catch (NonFatalException nfe)
            {
                MessageBox.Show(nfe.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception exc)
            {
                RennoRio.Controls.ErrorHandler handler = new RennoRio.Controls.ErrorHandler(false, exc, "wizard database connection load");
                handler.ShowDialog();
            }
        }

        /// <summary>
        /// A non-null UserState is read as ConnectionData: its values fill the form and the toggle
        /// caption becomes "auto detect". A null UserState means detection failed, and the empty
        /// form is shown for manual input. Both cases clear the wait cursor that
        /// btnToggleType_Click sets.
        /// </summary>
        private void finder_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            if (e.UserState != null)
            {
                this.connectionString = (ConnectionData)e.UserState;
                lblStatus.Content = "DorbeRex was able to automatically detect database connection\r\ninformation for your computer.  Please verify that it works by clicking\r\n\"test connection\" and click next";
                this.pnlDatabaseInfo.Visibility = Visibility.Visible;
                this.btnToggleType.Content = "auto detect";
                this.txtServer.Text = connectionString.ServerName;
                this.txtPort.Text = connectionString.Port.ToString();
                this.txtLogin.Text = connectionString.Login;
                this.txtPassword.Password = connectionString.Password;
            }
            else
            {
                this.lblStatus.Content = "DorbeRex was unable to automatically detect database connection\r\ninformation for your computer.  Please retrieve the information\r\nfrom your HEM or PT3 and enter it below";
                this.pnlDatabaseInfo.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Test only; nothing is saved. Builds a Pt3Postgre from the trimmed fields and then
        /// constructs and immediately disposes a GreHelper over it. Any exception, including
        /// int.Parse on a non-numeric port, is shown as its message.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Pt3Postgre pg = new Pt3Postgre(txtServer.Text.Trim(), int.Parse(txtPort.Text.Trim()),
                                               txtLogin.Text.Trim(), txtPassword.Password.Trim(), "",
                                               false, GlobalVariables.Model.Settings.HighlightNotes, GlobalVariables.Model.Settings.IsShowPercentage, GlobalVariables.Model.Settings.AddSpaceBetweenGroups);
                using (GreHelper h = new GreHelper(pg, ""))
                {
                }
                MessageBox.Show("Success!");
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        /// <summary>
        /// The caption is the mode state. "enter manually" means detection is running, so the
        /// finder is cancelled and the form shown for typing. Any other caption starts a new
        /// finder, hides the form and shows the wait cursor until ProgressChanged fires.
        /// </summary>
        private void btnToggleType_Click(object sender, RoutedEventArgs e)
        {
            if (this.btnToggleType.Content.ToString() == "enter manually")
            {
                this.Cursor = Cursors.Arrow;
                this.finder.CancelAsync();
                this.lblStatus.Content = "Please enter your PostGre database connection information.\r\nTo attempt auto detection, click the  \"auto detect\"";
                this.pnlDatabaseInfo.Visibility = Visibility.Visible;
                this.btnToggleType.Content = "auto detect";
            }
            else
            {
                this.pnlDatabaseInfo.Visibility = Visibility.Collapsed;
                this.btnToggleType.Content = "enter manually";
                this.finder = new ConnectionStringFinder();
                finder.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(finder_ProgressChanged);
                finder.RunWorkerAsync();
                this.Cursor = Cursors.Wait;
            }
        }

        /// <summary>
        /// TryParse first gives a readable port error, then the same GreHelper test as
        /// btnTest_Click runs. Settings are assigned and saved only after that test completes
        /// without an exception. A failure in the parse or the test shows its message and returns
        /// false, leaving the settings unchanged.
        /// </summary>
        public override bool IsCanProceed()
        {
            try
            {
                int port = 0;
                if (!int.TryParse(this.txtPort.Text.Trim(), out port))
                {
                    throw new Exception("Invalid port specified.  Please enter a value like such as 5432");
                }
                Pt3Postgre pg = new Pt3Postgre(txtServer.Text.Trim(), int.Parse(txtPort.Text.Trim()),
                                               txtLogin.Text.Trim(), txtPassword.Password.Trim(), "",
                                               false, GlobalVariables.Model.Settings.HighlightNotes, GlobalVariables.Model.Settings.IsShowPercentage, GlobalVariables.Model.Settings.AddSpaceBetweenGroups);
                using (GreHelper h = new GreHelper(pg, ""))
                {
                }
                GlobalVariables.Model.Settings.ServerName = txtServer.Text.Trim();
                GlobalVariables.Model.Settings.PortNumber = int.Parse(txtPort.Text.Trim());
                GlobalVariables.Model.Settings.Username = txtLogin.Text.Trim();
                // The key string must match the one used for DecryptString in the constructor, or
                // saved passwords cannot be read back.
                GlobalVariables.Model.Settings.Password = Security.EncryptString(txtPassword.Password.Trim(), "SALT_PLACEHOLDER");
                GlobalVariables.Model.Settings.Save();
                return true;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error!", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }
    }
}

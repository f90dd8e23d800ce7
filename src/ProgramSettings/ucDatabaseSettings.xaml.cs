/*
 * Edits connection and processing settings in a user control: every field is read from
 * GlobalVariables.Model.Settings when the control is constructed and written back in Save. The
 * constructor fills the controls and hides some of them according to
 * GlobalController.ApplicationMode. Outside PT3Windows, when a password is stored, it connects at
 * once through btnConnect_Click. That method lists the server's databases in lbDatabases, marks
 * those named in the semicolon-separated DBName setting as active, and persists the connection
 * fields. Save reads the active entries back from that list, configures each one on the server and
 * rebuilds DBName, while the small handlers forward control changes to anyChange.
 */
namespace DorbeRex.Contents.ProgramSettings
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using RennoRio.Business;
    using RennoRio.Business.Database;
    using RennoRio.Controls;

    using Image = System.Windows.Controls.Image;

    /// <summary>
    /// Interaction logic for ucDatabaseSettings.xaml
    /// </summary>
    public partial class ucDatabaseSettings
    {
        /// <summary>
        /// Raised by the change handlers below, always with this control as sender and a new
        /// RoutedEventArgs, so subscribers learn that something changed but not what.
        /// </summary>
        public event EventHandler<RoutedEventArgs> anyChange;
        
        public ucDatabaseSettings()
        {
            try
            {
                this.InitializeComponent();
                cbThreadCount.Items.Clear();
                // Offers one thread-count choice per logical processor; each item's Content is the
                // int itself, which Save parses back into ThreadCount.
                for (int i = 1; i <= Environment.ProcessorCount; i++)
                {
                    cbThreadCount.Items.Add(new ComboBoxItem() { Content = i, Style = null });
                }

                // Clamps the stored count to the offered range: with 4 processors, a stored 8
                // selects index 3 (value 4), while a stored 2 selects index 1 (value 2).
                if (GlobalVariables.Model.Settings.ThreadCount > cbThreadCount.Items.Count)
                {
                    cbThreadCount.SelectedIndex = cbThreadCount.Items.Count - 1;
                }
                else
                {
                    cbThreadCount.SelectedIndex = GlobalVariables.Model.Settings.ThreadCount - 1;
                }

                this.txtServerName.Text = GlobalVariables.Model.Settings.ServerName;
                // Overload resolution binds TextChanged to the AnyChange overload that takes
                // TextChangedEventArgs, the more specific of the two compatible signatures.
                this.txtTimeoutForHM2Stats.TextChanged += this.AnyChange;
                this.txtPortNumber.Text = GlobalVariables.Model.Settings.PortNumber.ToString();
                this.txtLoginName.Text = GlobalVariables.Model.Settings.Username;
                // Decryption runs only for a non-empty stored password; btnConnect_Click
                // re-encrypts the box's contents with the same second argument before saving.
                if (!String.IsNullOrEmpty(GlobalVariables.Model.Settings.Password))
                {
                    this.txtPassword.Password = Security.DecryptString(GlobalVariables.Model.Settings.Password, "SALT_PLACEHOLDER");
                }

                this.cbLogging.IsChecked = GlobalController.IsLogging;
                this.cbVerboseLogging.IsChecked = GlobalController.IsVerboseLogging;
                // The verbose-logging handler is attached after the stored value is applied, so
                // loading a checked value does not show its warning.
                this.cbVerboseLogging.Checked += cbVerboseLogging_Checked;
                // The turbo handler is attached before the stored value is applied, so a stored
                // true value runs its database-size check during construction.
                this.cbTurboMode.Checked += cbTurboMode_Checked;
                this.cbTurboMode.IsChecked = GlobalVariables.Model.Settings.TurboMode2;
                this.cbDisableBatchInserts.IsChecked = GlobalVariables.Model.Settings.IsDisableBatchInserts;
                this.cbAutoStartTakingNotes.IsChecked = GlobalVariables.Model.Settings.AutoStartTakingNotes;
                this.cbAutoCheckForUpdate.IsChecked = GlobalVariables.Model.Settings.AutoCheckForUpdate;
                this.cbForceSingleThreadedNoteMerging.IsChecked = GlobalVariables.Model.Settings.IsForceSingleThreadedNoteMerging;
                this.txtTimeoutForHM2Stats.Text = GlobalVariables.Model.Settings.TimeoutForHM2Stats.ToString();
                this.txtBufferSize.Text = GlobalVariables.Model.Settings.BufferSize.ToString();
                this.txtCacheSize.Text = GlobalVariables.Model.Settings.CacheSize.ToString();
                this.cbIsForceTurboProcessor.IsChecked = GlobalVariables.Model.Settings.IsForceTurboProcessor;
                this.cbMinimizeToTray.IsChecked = GlobalVariables.Model.Settings.IsMinimizeToTray;

                this.txtTargetLogPlayer.Text = GlobalVariables.Model.Settings.TargetLogPlayer;

                // The no-database label is visible only when the model reports an embedded setup.
                if (GlobalVariables.Model.IsEmbedded)
                {
                    this.lblNoDatabase.Visibility = Visibility.Visible;
                }
                else
                {
                    this.lblNoDatabase.Visibility = Visibility.Collapsed;
                }

                // not necessary in pt3windows, since general tab is disappeared.
                if (GlobalController.ApplicationMode == ApplicationMode.PT3Windows)
                {
                    this.lblServer.Visibility = this.lblLogin.Visibility = this.lblPort.Visibility = this.lblPassword.Visibility = Visibility.Collapsed;
                    this.txtServerName.Visibility = this.txtPortNumber.Visibility = this.txtLoginName.Visibility = this.txtPassword.Visibility = this.lbDatabases.Visibility = Visibility.Collapsed;
                    this.btnConnect.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.cbAutoCheckForUpdate.Visibility = Visibility.Collapsed;
                    this.cbAutoStartTakingNotes.Visibility = Visibility.Collapsed;                    
                }

                if (GlobalController.ApplicationMode == ApplicationMode.PT3Windows)
                {
                    this.cbMinimizeToTray.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // connect data source to local database
                    if (this.txtPassword.Password != "")
                    {
                        // btnConnect_Click uses neither argument, so null is passed for both; it
                        // lists the databases and also saves the connection settings.
                        this.btnConnect_Click(null, null);
                    }
                }

                UIHelper.SetAllStylesNull(this.Content as FrameworkElement);
            }
            catch (Exception ex)
            {
                // NonFatalException messages appear in a plain error box, while any other
                // exception goes to the ErrorHandler dialog.
                if (ex is NonFatalException)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    ErrorHandler eh = new ErrorHandler(false, ex, "opening usDatabaseSettings");
                    eh.ShowDialog();
                }
            }
        }

        void cbTurboMode_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbTurboMode.IsChecked == true)
            {
                // Checking Count first keeps the index at 0 from being read on an empty list; the
                // warning appears only when the first database holds more than 2,000,000 hands.
                if (GlobalVariables.Model.Databases.Count > 0 && GlobalVariables.Model.Databases[0].GetHandsCount() > 2000000)
                {
                    MessageBox.Show("WARNING: Your database is very big.  Selecting turbo hand grabber will put a lot of strain on your hard drive and may cause HM2 and the HUD to work more slowly",
                                    "Achtung!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        void cbVerboseLogging_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbVerboseLogging.IsChecked == true)
            {
                MessageBox.Show("WARNING: This will create very big log files. Please only turn on this option if requested by support",
                                                        "Achtung!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Any failure, including a non-numeric port, buffer or cache value, ends in a message box,
        /// and the settings are written only after the list has been built.
        /// </summary>
        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // DBName holds the active database names joined by ';', in the same format that
                // Save writes, so "a;b" yields "a" and "b".
                string[] dbNames = GlobalVariables.Model.Settings.DBName.Split(';');
                int errorCode;
                var database2AppTypeList = AbstractPostgre.GetAllDatabases(this.txtServerName.Text,
                                                                           int.Parse(this.txtPortNumber.Text),
                                                                           this.txtLoginName.Text,
                                                                           this.txtPassword.Password,
                                                                           out errorCode);

                List<Pt3Postgre> databases = new List<Pt3Postgre>();
                foreach (var database2AppType in database2AppTypeList)
                {
                    // hide the HM2 database when DorbeRex standalone mode is used!
                    if (GlobalController.ApplicationMode == ApplicationMode.PT3Windows || database2AppType.Value != "HM2")
                    {
                        bool isActive = false;
                        for (int i = 0; i < dbNames.Length; i++)
                        {
                            // A database is marked active when its name exactly matches one of the
                            // stored names.
                            if (dbNames[i] == database2AppType.Key)
                            {
                                isActive = true;
                                break;
                            }
                        }
                        // Each entry is built from the stored settings, which are only replaced
                        // with the text-box values after the list is complete, and its DbName is
                        // then overwritten with a display text in the form "name (type)".
                        databases.Add(new Pt3Postgre(GlobalVariables.Model.Settings.ServerName,
                                                  GlobalVariables.Model.Settings.PortNumber,
                                                  GlobalVariables.Model.Settings.Username,
                                                  GlobalVariables.Model.Settings.Password,
                                                  GlobalVariables.Model.Settings.DBName,
                                                  GlobalController.IsLogging,
                                                  GlobalVariables.Model.Settings.HighlightNotes,
                                                  GlobalVariables.Model.Settings.IsShowPercentage,
                                                  GlobalVariables.Model.Settings.AddSpaceBetweenGroups)
                                                  {
                                                       DbName = database2AppType.Key + " (" + database2AppType.Value + ")",
                                                       IsActive = isActive
                                                  });
                    }
                }

                // Save casts ItemsSource back to List<Pt3Postgre>, so the list must stay this
                // type; otherwise Save finds no databases and writes an empty DBName.
                this.lbDatabases.ItemsSource = databases;

                GlobalVariables.Model.Settings.ServerName = this.txtServerName.Text;
                GlobalVariables.Model.Settings.PortNumber = int.Parse(this.txtPortNumber.Text);
                GlobalVariables.Model.Settings.Username = this.txtLoginName.Text;
                GlobalVariables.Model.Settings.Password = Security.EncryptString(this.txtPassword.Password, "SALT_PLACEHOLDER");
                GlobalVariables.Model.Settings.BufferSize = int.Parse(this.txtBufferSize.Text);
                GlobalVariables.Model.Settings.CacheSize = int.Parse(this.txtCacheSize.Text);
                GlobalVariables.Model.Settings.Save();
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Nothing here is caught. A NonFatalException from configuring a database, or a parse
        /// error, reaches the caller before the settings after that point are written.
        /// </summary>
        public void Save()
        {
            string dbNames = "";
            // Until btnConnect_Click has filled the list, ItemsSource is null, and no database
            // names are collected.
            var dbs = this.lbDatabases.ItemsSource as List<Pt3Postgre>;
            if (dbs != null)
            {
                foreach (Pt3Postgre database in dbs.Where(d => d.IsActive))
                {
                    string nameConcatenated = database.DbName;                    
                    // Strips the " (type)" suffix added by btnConnect_Click: for "sales (HM2)",
                    // LastIndexOf gives 6, minus 1 gives 5, and Substring returns "sales".
                    string name = nameConcatenated.Substring(0, nameConcatenated.LastIndexOf("(") - 1);
                    try
                    {
                        // A database is configured on the server only when the check reports it as
                        // not yet configured, so databases that are already set up are left as
                        // they are.
                        if (!AbstractPostgre.IsDBConfigured(this.txtServerName.Text, int.Parse(this.txtPortNumber.Text), this.txtLoginName.Text, this.txtPassword.Password, name))
                        {
                            AbstractPostgre.ConfigureDatabase(name, this.txtServerName.Text, int.Parse(this.txtPortNumber.Text), this.txtLoginName.Text, this.txtPassword.Password);
                        }
                        // A name is added only after the configure check passes. A database whose
                        // check or setup throws stops the save with its message, before DBName changes.
                        dbNames += name + ";";
                    }
                    catch (Exception ex)
                    {
                        throw new NonFatalException("The database " + name + " could not be configured: " + ex.Message);
                    }
                }
            }
            // Removes the trailing separator, so "a;b;" becomes "a;b".
            if (dbNames.Length > 0)
            {
                dbNames = dbNames.Substring(0, dbNames.Length -1);
            }
            GlobalVariables.Model.Settings.DBName = dbNames;
            // The cast requires IsChecked to hold a value; the other checkboxes compare with true,
            // so a null value counts as false for them.
            GlobalVariables.Model.Settings.IsForceTurboProcessor = (bool)this.cbIsForceTurboProcessor.IsChecked;
            // Several options are copied both into the settings and onto GlobalController, so they
            // take effect without reloading the settings.
            GlobalController.IsForceTurboProcessor = GlobalVariables.Model.Settings.IsForceTurboProcessor;
            // SelectedValue is the ComboBoxItem itself, and its Content is the int added in the
            // constructor.
            GlobalVariables.Model.Settings.ThreadCount = int.Parse(((ComboBoxItem)cbThreadCount.SelectedValue).Content.ToString());
            GlobalVariables.Model.Settings.EnableLogging = this.cbLogging.IsChecked == true;
            GlobalController.IsLogging = this.cbLogging.IsChecked == true;
            GlobalVariables.Model.Settings.VerboseLogging = this.cbVerboseLogging.IsChecked == true;
            GlobalController.IsVerboseLogging = this.cbVerboseLogging.IsChecked == true;
            GlobalVariables.Model.Settings.TurboMode2 = this.cbTurboMode.IsChecked == true;
            GlobalVariables.Model.Settings.IsDisableBatchInserts = this.cbDisableBatchInserts.IsChecked == true;
            GlobalVariables.Model.Settings.BufferSize = int.Parse(this.txtBufferSize.Text);
            GlobalVariables.Model.Settings.CacheSize = int.Parse(this.txtCacheSize.Text);
            GlobalVariables.Model.Settings.IsMinimizeToTray = this.cbMinimizeToTray.IsChecked == true;
            GlobalVariables.Model.Settings.TargetLogPlayer = this.txtTargetLogPlayer.Text;            
            GlobalVariables.Model.Settings.AutoStartTakingNotes = this.cbAutoStartTakingNotes.IsChecked == true;
            GlobalVariables.Model.Settings.AutoCheckForUpdate = this.cbAutoCheckForUpdate.IsChecked == true;
            GlobalVariables.Model.Settings.IsForceSingleThreadedNoteMerging = this.cbForceSingleThreadedNoteMerging.IsChecked == true;
            GlobalVariables.Model.Settings.TimeoutForHM2Stats = int.Parse(this.txtTimeoutForHM2Stats.Text);
            GlobalController.IsForceSingleThreadedNoteMerging = this.cbForceSingleThreadedNoteMerging.IsChecked == true;
        }

        /// <summary>
        /// This overload and the three handlers below do the same thing, forwarding their event as
        /// anyChange; they differ only in the signature each event source requires.
        /// </summary>
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            if (this.anyChange != null)
            {
                this.anyChange(this, new RoutedEventArgs());
            }
        }

        private void lbDatabases_SelectedValueChanged(object sender, EventArgs e)
        {
            if (this.anyChange != null)
            {
                this.anyChange(this, new RoutedEventArgs());
            }
        }

        private void AnyChange(object sender, TextChangedEventArgs e)
        {
            if (this.anyChange != null)
            {
                this.anyChange(this, new RoutedEventArgs());
            }
        }

        void cbHandTags_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.anyChange != null)
            {
                this.anyChange(this, new RoutedEventArgs());
            }
        }
        
        /// <summary>
        /// Opens the help page through Process.Start, and any failure to launch it is silently
        /// ignored.
        /// </summary>
        private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // open this on my website!
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "http://www.vendor.example/videos/settings/settings.html";
                p.Start();
            }
            catch { }
        }
        
    }
}

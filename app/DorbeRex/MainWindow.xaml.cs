using System;
using System.Threading;
using System.Windows;
using DorbeRex.Business;
using DorbeRex.Contents;
using RennoRio.Business;
using RennoRio.Controls;
using RennoRio.Security;

namespace DorbeRex
{
    /// <summary>
    /// The main window of a standalone install: the model on the user's data folder, the licence
    /// authentication (which ends, authorised or not), the databases of the settings, the main
    /// screen, and the note taking when the settings start it.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            try
            {
                CaddyModel model = new CaddyModel(false, "");
                new Thread(() => LicenseAuthenticator.Authenticate(model.HM2LicenseKey)) { IsBackground = true }.Start();
                try
                {
                    model.LoadDatabases();
                }
                catch (Exception ex)
                {
                    Logger.WriteError("Could not open the databases: " + ex.Message);
                }
                Content = new CaddyInterface(model);
                if (model.Settings.AutoStartTakingNotes && !model.Settings.IsNoteCreationManuallyStopped && model.Databases.Count > 0)
                {
                    model.StartMainNoteTaking(true);
                }
                Closing += (s, e) => { model.Terminate(); GlobalController.IsApplicationClosing = true; Logger.FlushLogs(); };
            }
            catch (Exception ex)
            {
                new ErrorHandler(true, ex, "starting DorbeRex").ShowDialog();
            }
        }
    }
}

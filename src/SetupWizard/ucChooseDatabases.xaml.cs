/*
 * Lists the server's databases from the saved connection settings, leaving out those whose type is
 * "HM2", and ticks each one whose name is in the semicolon-separated DBName setting. When the
 * wizard asks to go on, IsCanProceed requires at least one ticked database, configures each ticked
 * one that is not yet configured, and writes the ticked names back to DBName before saving the
 * settings and reloading the model's databases.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RennoRio.Business;
using RennoRio.Business.Database;

namespace DorbeRex.Contents.SetupWizard
{
    /// <summary>
    /// Interaction logic for ucChooseDatabases.xaml: the HEM and PT3 databases of the server that
    /// the previous page connected to, ticked when the settings already name them.
    /// </summary>
    public partial class ucChooseDatabases : BaseWizardPanel
    {
        private readonly List<AbstractPostgre> databases = new List<AbstractPostgre>();

        public ucChooseDatabases()
        {
            InitializeComponent();
            // GlobalVariables.Model must be set before this page is built.
            var settings = GlobalVariables.Model.Settings;
            // The settings keep the password encrypted, so it is decrypted with the model's key
            // before connecting.
            string password = Security.DecryptString(settings.Password, DorbeRex.Business.CaddyModel.PasswordKey);
            // A null DBName becomes one empty entry, so nothing is ticked. A value of "a;b" ticks
            // databases a and b.
            string[] chosen = (settings.DBName ?? "").Split(';');
            int errorCode;
            foreach (var database in AbstractPostgre.GetAllDatabases(settings.ServerName, settings.PortNumber, settings.Username, password, out errorCode).Where(d => d.Value != "HM2"))
            {
                // Value is the database type and Key is its name.
                AbstractPostgre db = AbstractPostgre.Create(database.Value, settings.ServerName, settings.PortNumber, settings.Username, password, database.Key,
                    GlobalController.IsLogging, settings.HighlightNotes, settings.IsShowPercentage, settings.AddSpaceBetweenGroups);
                db.IsActive = chosen.Contains(database.Key);
                databases.Add(db);
            }
            lbDatabases.ItemsSource = databases;
        }

        /// <summary>
        /// Needs at least one database; configures the chosen ones and saves them in the settings.
        /// </summary>
        public override bool IsCanProceed()
        {
            List<AbstractPostgre> active = databases.Where(d => d.IsActive).ToList();
            if (active.Count == 0)
            {
                MessageBox.Show("Please choose at least one database", "Databases", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            foreach (AbstractPostgre db in active)
            {
                if (!AbstractPostgre.IsDBConfigured(db.ServerName, db.PortNumber, db.Username, db.Password, db.DbName))
                {
                    AbstractPostgre.ConfigureDatabase(db.DbName, db.ServerName, db.PortNumber, db.Username, db.Password);
                }
            }
            // The names are written in list order, so ticking b then a still stores "a;b" when a
            // is listed first.
            GlobalVariables.Model.Settings.DBName = string.Join(";", active.Select(d => d.DbName));
            GlobalVariables.Model.Settings.Save();
            GlobalVariables.Model.LoadDatabases();
            return true;
        }
    }
}

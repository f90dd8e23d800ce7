using System.Collections.Generic;
using System.Linq;
using RennoRio.Business;
using RennoRio.Business.Database;

namespace DorbeRex.Business
{
    public partial class CaddyModel
    {
        /// <summary>
        /// The key the stored database password is encrypted with.
        /// </summary>
        public const string PasswordKey = "SALT_PLACEHOLDER";

        /// <summary>
        /// Opens the databases named in the settings (DBName, separated by ";") on the server the
        /// settings name, each as the kind of database the server says it is.
        /// </summary>
        public void LoadDatabases()
        {
            Databases.Clear();
            AbstractPostgre.LoadedDatabases = Databases;
            string[] names = (Settings.DBName ?? "").Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (names.Length == 0)
            {
                return;
            }
            string password = Security.DecryptString(Settings.Password, PasswordKey);
            int errorCode;
            Dictionary<string, string> kinds = AbstractPostgre.GetAllDatabases(Settings.ServerName, Settings.PortNumber, Settings.Username, password, out errorCode)
                .ToDictionary(k => k.Key, k => k.Value);
            foreach (string name in names.Where(kinds.ContainsKey))
            {
                Databases.Add(AbstractPostgre.Create(kinds[name], Settings.ServerName, Settings.PortNumber, Settings.Username, password, name,
                    GlobalController.IsLogging, Settings.HighlightNotes, Settings.IsShowPercentage, Settings.AddSpaceBetweenGroups));
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using DorbeRex.Business;

namespace RennoRio.Business.Database
{
    /// <summary>
    /// The connection details of a PostgreSQL server.
    /// </summary>
    public class ConnectionData
    {
        public string ServerName { get; set; }
        public int Port { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Looks in the background for the PostgreSQL server of HEM or PT3: the server of the settings
    /// and, failing that, localhost:5432 with the usual postgres logins. Each working connection
    /// found is reported as the UserState of ProgressChanged; a null UserState says none was.
    /// </summary>
    public class ConnectionStringFinder : BackgroundWorker
    {
        private readonly CaddySettings settings;

        /// <summary>
        /// Tries the settings of the model's settings file.
        /// </summary>
        public ConnectionStringFinder() : this(null) { }

        public ConnectionStringFinder(CaddySettings settings)
        {
            this.settings = settings;
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            CaddySettings s = settings ?? CaddySettings.Load(Path.Combine(GlobalController.OutputPath ??
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorbeRex"), "caddysettings.xml"));
            string password = "";
            try
            {
                password = Security.DecryptString(s.Password, CaddyModel.PasswordKey);
            }
            catch (Exception)
            {
                // a password that is not ours to read: the settings' server is tried without it
            }
            List<ConnectionData> candidates = new List<ConnectionData> { new ConnectionData { ServerName = s.ServerName, Port = s.PortNumber, Login = s.Username, Password = password } };
            foreach (string defaultPassword in new[] { "postgrespass", "dbpass", "postgres" })
            {
                candidates.Add(new ConnectionData { ServerName = "localhost", Port = 5432, Login = "postgres", Password = defaultPassword });
            }
            bool isFound = false;
            foreach (ConnectionData candidate in candidates)
            {
                if (CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                try
                {
                    new GreHelper(new Pt3Postgre(candidate.ServerName, candidate.Port, candidate.Login, candidate.Password, "", false, false, false, false), "").Dispose();
                    ReportProgress(100, candidate);
                    isFound = true;
                }
                catch (Exception ex)
                {
                    Logger.WriteLog("No database at " + candidate.ServerName + ":" + candidate.Port + " for " + candidate.Login + ": " + ex.Message);
                }
                if (isFound && candidate == candidates[0])
                {
                    return;
                }
            }
            if (!isFound)
            {
                ReportProgress(100, null);
            }
        }
    }
}

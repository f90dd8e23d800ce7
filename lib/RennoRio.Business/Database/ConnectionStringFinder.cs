using System;
using System.ComponentModel;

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
    /// Looks in the background for the PostgreSQL server of HEM or PT3 and reports each working
    /// connection found as the UserState of ProgressChanged.
    /// </summary>
    public class ConnectionStringFinder : BackgroundWorker
    {
        public ConnectionStringFinder()
        {
            WorkerReportsProgress = true;
            WorkerSupportsCancellation = true;
        }

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            throw new NotImplementedException("Database access comes with step 3 of 7");
        }
    }
}

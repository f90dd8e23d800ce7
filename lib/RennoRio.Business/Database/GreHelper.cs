using System;
using Npgsql;

namespace RennoRio.Business.Database
{
    /// <summary>
    /// Opens a connection to a database (the server's "postgres" database when no name is given)
    /// to check that its details work; throws the NpgsqlException when they do not.
    /// </summary>
    public class GreHelper : IDisposable
    {
        private readonly NpgsqlConnection connection;

        public GreHelper(Pt3Postgre database, string dbName)
        {
            connection = new NpgsqlConnection(AbstractPostgre.ConnectionString(database.ServerName, database.PortNumber, database.Username, database.Password, dbName));
            connection.Open();
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}

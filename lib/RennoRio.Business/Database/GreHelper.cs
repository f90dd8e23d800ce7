using System;

namespace RennoRio.Business.Database
{
    /// <summary>
    /// Opens a connection to a database to check that its details work; throws when they do not.
    /// </summary>
    public class GreHelper : IDisposable
    {
        public GreHelper(Pt3Postgre database, string dbName)
        {
            throw new NotImplementedException("Database access comes with step 3 of 7");
        }

        public void Dispose()
        {
        }
    }
}

using System;
using System.Collections.Generic;

namespace RennoRio.Business.Database
{
    /// <summary>
    /// A PokerTracker 3 database.
    /// </summary>
    public class Pt3Postgre : AbstractPostgre
    {
        public Pt3Postgre(string serverName, int portNumber, string username, string password, string dbName, bool isLogging, bool highlightNotes, bool isShowPercentage, bool addSpaceBetweenGroups)
            : base(serverName, portNumber, username, password, dbName, isLogging, highlightNotes, isShowPercentage, addSpaceBetweenGroups) { }
    }

    /// <summary>
    /// A Holdem Manager database.
    /// </summary>
    public class HemPostgre : AbstractPostgre
    {
        public HemPostgre(string serverName, int portNumber, string username, string password, string dbName, bool isLogging, bool highlightNotes, bool isShowPercentage, bool addSpaceBetweenGroups)
            : base(serverName, portNumber, username, password, dbName, isLogging, highlightNotes, isShowPercentage, addSpaceBetweenGroups) { }

        public int GetPlayerID(string name, Sites[] sites) { throw new NotImplementedException(Step3); }
        public void InsertRead(string playerName, int playerID, string text, int site) { throw new NotImplementedException(Step3); }
        public void RemoveRedBackground() { throw new NotImplementedException(Step3); }
    }

    /// <summary>
    /// The Holdem Manager 2 database of the host program, when DorbeRex is embedded.
    /// </summary>
    public class Hm2Postgre : AbstractPostgre
    {
        public Hm2Postgre(string serverName, int portNumber, string username, string password, string dbName, bool isLogging, bool highlightNotes, bool isShowPercentage, bool addSpaceBetweenGroups)
            : base(serverName, portNumber, username, password, dbName, isLogging, highlightNotes, isShowPercentage, addSpaceBetweenGroups) { }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using RennoRio.Business.Collections;

namespace RennoRio.Business.Database
{
    /// <summary>
    /// A Holdem Manager or PokerTracker 3 PostgreSQL database that notes are made from and
    /// written to.
    /// </summary>
    public abstract class AbstractPostgre
    {
        public string ServerName { get; protected set; }
        public int PortNumber { get; protected set; }
        public string Username { get; protected set; }
        public string Password { get; protected set; }

        /// <summary>
        /// The database name as listed for the user.
        /// </summary>
        public string DbName { get; set; }

        /// <summary>
        /// Chosen by the user in the settings' database list.
        /// </summary>
        public bool IsActive { get; set; }

        public bool IsLogging { get; protected set; }
        public bool HighlightNotes { get; protected set; }
        public bool IsShowPercentage { get; protected set; }
        public bool AddSpaceBetweenGroups { get; protected set; }

        protected AbstractPostgre(string serverName, int portNumber, string username, string password, string dbName, bool isLogging, bool highlightNotes, bool isShowPercentage, bool addSpaceBetweenGroups)
        {
            ServerName = serverName;
            PortNumber = portNumber;
            Username = username;
            Password = password;
            DbName = dbName;
            IsLogging = isLogging;
            HighlightNotes = highlightNotes;
            IsShowPercentage = isShowPercentage;
            AddSpaceBetweenGroups = addSpaceBetweenGroups;
        }

        /// <summary>
        /// The database's name on the server.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// True for a Holdem Manager database.
        /// </summary>
        public bool IsHem { get; protected set; }

        /// <summary>
        /// Players whose colour the user set himself.
        /// </summary>
        public List<string> UserColors { get; protected set; } = new List<string>();

        /// <summary>
        /// Lists the databases on the server, each with its kind ("HM2", "HEM" or "PT3").
        /// </summary>
        public static Dictionary<string, string> GetAllDatabases(string serverName, int portNumber, string username, string password, out int errorCode)
        {
            throw new NotImplementedException(Step3);
        }

        /// <summary>
        /// Opens a database of the given kind ("HEM", "HM2" or "PT3").
        /// </summary>
        public static AbstractPostgre Create(string kind, string serverName, int portNumber, string username, string password, string dbName, bool isLogging, bool highlightNotes, bool isShowPercentage, bool addSpaceBetweenGroups)
        {
            throw new NotImplementedException(Step3);
        }

        public static bool IsDBConfigured(string serverName, int portNumber, string username, string password, string dbName)
        {
            throw new NotImplementedException(Step3);
        }

        public static void ConfigureDatabase(string dbName, string serverName, int portNumber, string username, string password)
        {
            throw new NotImplementedException(Step3);
        }

        public static int GetHemSite(Sites site)
        {
            throw new NotImplementedException(Step3);
        }

        public static Sites GetSiteFromHEM(HEMSites site)
        {
            throw new NotImplementedException(Step3);
        }

        public static void GetPlayerInformationBasedOnID(string playerName, object comparison)
        {
            throw new NotImplementedException(Step3);
        }

        protected const string Step3 = "Database access comes with step 3 of 7";

        public virtual List<Player> GetPlayerByPartialName(string partialName, List<Sites> sites) { throw new NotImplementedException(Step3); }
        public virtual Player GetPlayerWithNotes(string name, Sites site) { throw new NotImplementedException(Step3); }
        public virtual int GetPlayerID(string name, Sites site) { throw new NotImplementedException(Step3); }
        public virtual List<Player> GetAllPlayers(int minimumHands) { throw new NotImplementedException(Step3); }
        public virtual List<Player> GetPlayersWithNotes() { throw new NotImplementedException(Step3); }
        public virtual List<NoteDetails> GetPlayerCaddyNotes(Player player, out bool isSuccessful) { throw new NotImplementedException(Step3); }
        public virtual DataTable GetPlayerCashStats(string name, DateTime minimumDate, DateTime maximumDate, Sites site) { throw new NotImplementedException(Step3); }
        public virtual DataTable GetPlayerTournamentStats(string name, DateTime minimumDate, DateTime maximumDate, Sites site) { throw new NotImplementedException(Step3); }
        public virtual List<PlayerStats> GetAggregateStats(List<DataTable> stats) { throw new NotImplementedException(Step3); }
        public virtual List<decimal> GetStakes() { throw new NotImplementedException(Step3); }
        public virtual int GetHandsCount() { throw new NotImplementedException(Step3); }
        public virtual Hand GetHandByID(int id) { throw new NotImplementedException(Step3); }
        public virtual void SetHandMarked(long handNumber, Sites site, bool isMarked) { throw new NotImplementedException(Step3); }
        public virtual DataTable RunManualQuery(string sql) { throw new NotImplementedException(Step3); }
        public virtual List<SearchClass> RunSearch(List<ArbitraryParameter> parameters, List<Sites> sites, int top) { throw new NotImplementedException(Step3); }
        public virtual void TruncateNotes() { throw new NotImplementedException(Step3); }
        public virtual void InsertRawRecord(int playerID, string text, DateTime noteDate, string specialChar) { throw new NotImplementedException(Step3); }
        public virtual void ProcessPendingInserts(bool isFinal) { throw new NotImplementedException(Step3); }
        public virtual List<KeyValuePair<DateTime, Pair<decimal?, int>>> GetRawPostalData(Sites site, string playerName) { throw new NotImplementedException(Step3); }
        public virtual List<KeyValuePair<ColorHistory, ColorDefinition>> GetLatestColors(string playerName, DateTime minimumDate, DateTime maximumDate, List<ColorDefinition> definitions) { throw new NotImplementedException(Step3); }
    }

    /// <summary>
    /// When a player was last given a colour, and the hand-wide result then.
    /// </summary>
    public class ColorHistory
    {
        public DateTime HandDateTime { get; set; }
        public decimal? HandWidePostal { get; set; }
    }
}

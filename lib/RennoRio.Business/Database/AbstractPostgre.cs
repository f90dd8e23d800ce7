using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;
using RennoRio.Business.Collections;

namespace RennoRio.Business.Database
{
    /// <summary>
    /// A Holdem Manager or PokerTracker 3 PostgreSQL database that notes are made from and
    /// written to. The queries name the host's tables and columns by tokens ({P} the players,
    /// {H} the hands, {S} a player's statistics per hand, {N} the host notes, {P.name} a column...)
    /// that each kind of database maps to its own names (TableNames).
    /// </summary>
    public abstract partial class AbstractPostgre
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
            Name = dbName;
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
        /// Players whose colour the user set himself (none are stored: always empty).
        /// </summary>
        public List<string> UserColors { get; protected set; } = new List<string>();

        /// <summary>
        /// The databases of the model, as its LoadDatabases opened them last.
        /// </summary>
        internal static List<AbstractPostgre> LoadedDatabases { get; set; } = new List<AbstractPostgre>();

        #region Connections and tokens

        /// <summary>
        /// "token=name" pairs, separated by spaces: the host's table and column names.
        /// </summary>
        protected abstract string TableNames { get; }

        protected const string HemNames = "P=players P.id=player_id P.site=site_id P.name=playername H=handhistories H.id=handhistory_id " +
            "H.site=site_id H.no=gamenumber H.date=handtimestamp H.bb=bigblind H.tourney=istourney H.game=gametype H.text=handhistory " +
            "H.marked=marked S=playerhands S.player=player_id S.hand=handhistory_id S.players=numberofplayers S.vpip=vpip S.pfr=pfr " +
            "S.bets=postflopbets S.raises=postflopraises S.calls=postflopcalls S.net=netamount N=notes N.player=player_id N.date=notedate " +
            "N.text=note N.special=specialchar";

        private Dictionary<string, string> names;

        /// <summary>
        /// The query with its tokens replaced by this database's table and column names.
        /// </summary>
        protected string Sql(string query)
        {
            names = names ?? TableNames.Split(' ').Select(n => n.Split('=')).ToDictionary(n => n[0], n => n[1]);
            return Regex.Replace(query, @"\{([A-Z](\.\w+)?)\}", m => names[m.Groups[1].Value]);
        }

        internal static string ConnectionString(string server, int port, string user, string password, string dbName)
        {
            return new NpgsqlConnectionStringBuilder
            {
                Host = server, Port = port, Username = user, Password = password, Timeout = 15, CommandTimeout = 0,
                Database = string.IsNullOrEmpty(dbName) ? "postgres" : dbName
            }.ConnectionString;
        }

        private static NpgsqlConnection Open(string server, int port, string user, string password, string dbName)
        {
            NpgsqlConnection connection = new NpgsqlConnection(ConnectionString(server, port, user, password, dbName));
            connection.Open();
            return connection;
        }

        protected NpgsqlConnection Open()
        {
            return Open(ServerName, PortNumber, Username, Password, Name);
        }

        /// <summary>
        /// A command whose parameters are given as name, value pairs (null for SQL NULL).
        /// </summary>
        private static NpgsqlCommand Command(NpgsqlConnection connection, string sql, object[] args)
        {
            NpgsqlCommand command = new NpgsqlCommand(sql, connection);
            for (int i = 0; i < args.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)args[i], args[i + 1] ?? DBNull.Value);
            }
            return command;
        }

        private static DataTable Query(NpgsqlConnection connection, string sql, params object[] args)
        {
            using (NpgsqlCommand command = Command(connection, sql, args))
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                DataTable table = new DataTable();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                }
                object[] values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
                return table;
            }
        }

        private static int Execute(NpgsqlConnection connection, string sql, params object[] args)
        {
            using (NpgsqlCommand command = Command(connection, sql, args))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a query, its tokens replaced, and returns its rows.
        /// </summary>
        protected DataTable Query(string query, params object[] args)
        {
            using (NpgsqlConnection connection = Open())
            {
                return Query(connection, Sql(query), args);
            }
        }

        protected int Execute(string query, params object[] args)
        {
            using (NpgsqlConnection connection = Open())
            {
                return Execute(connection, Sql(query), args);
            }
        }

        private static IEnumerable<DataRow> Rows(DataTable table)
        {
            return table.Rows.Cast<DataRow>();
        }

        private static double D(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToDouble(value);
        }

        #endregion

        #region Server

        /// <summary>
        /// Lists the databases on the server, each with its kind: "HEM" when it has the Holdem
        /// Manager tables, "PT3" when it has the PokerTracker 3 ones; others are left out. A
        /// wrong login throws the NpgsqlException; errorCode is 0 on success.
        /// </summary>
        public static Dictionary<string, string> GetAllDatabases(string serverName, int portNumber, string username, string password, out int errorCode)
        {
            Dictionary<string, string> databases = new Dictionary<string, string>();
            List<string> names;
            using (NpgsqlConnection connection = Open(serverName, portNumber, username, password, "postgres"))
            {
                names = Rows(Query(connection, "SELECT datname FROM pg_database WHERE NOT datistemplate AND datallowconn ORDER BY datname"))
                    .Select(r => (string)r[0]).ToList();
            }
            foreach (string name in names)
            {
                try
                {
                    using (NpgsqlConnection connection = Open(serverName, portNumber, username, password, name))
                    {
                        string kind = Query(connection, "SELECT CASE WHEN to_regclass('handhistories') IS NOT NULL AND to_regclass('players') IS NOT NULL THEN 'HEM' " +
                            "WHEN to_regclass('hand_histories') IS NOT NULL AND to_regclass('player') IS NOT NULL THEN 'PT3' END").Rows[0][0] as string;
                        if (kind != null)
                        {
                            databases[name] = kind;
                        }
                    }
                }
                catch (NpgsqlException ex)
                {
                    Logger.WriteLog("Database " + name + " left out: " + ex.Message);
                }
            }
            errorCode = 0;
            return databases;
        }

        /// <summary>
        /// Opens a database of the given kind ("HEM", "HM2" or "PT3").
        /// </summary>
        public static AbstractPostgre Create(string kind, string serverName, int portNumber, string username, string password, string dbName, bool isLogging, bool highlightNotes, bool isShowPercentage, bool addSpaceBetweenGroups)
        {
            switch (kind)
            {
                case "HEM": return new HemPostgre(serverName, portNumber, username, password, dbName, isLogging, highlightNotes, isShowPercentage, addSpaceBetweenGroups);
                case "PT3": return new Pt3Postgre(serverName, portNumber, username, password, dbName, isLogging, highlightNotes, isShowPercentage, addSpaceBetweenGroups);
                case "HM2": return new Hm2Postgre(serverName, portNumber, username, password, dbName, isLogging, highlightNotes, isShowPercentage, addSpaceBetweenGroups);
                default: throw new NonFatalException("Database " + dbName + " is of an unknown kind: " + kind);
            }
        }

        /// <summary>
        /// True when the database has the tables DorbeRex adds for its notes.
        /// </summary>
        public static bool IsDBConfigured(string serverName, int portNumber, string username, string password, string dbName)
        {
            using (NpgsqlConnection connection = Open(serverName, portNumber, username, password, dbName))
            {
                return (bool)Query(connection, "SELECT to_regclass('dorberex_notes') IS NOT NULL AND to_regclass('dorberex_progress') IS NOT NULL").Rows[0][0];
            }
        }

        /// <summary>
        /// Adds DorbeRex's tables to the database: its notes, and the progress of note taking.
        /// </summary>
        public static void ConfigureDatabase(string dbName, string serverName, int portNumber, string username, string password)
        {
            using (NpgsqlConnection connection = Open(serverName, portNumber, username, password, dbName))
            {
                Execute(connection, "CREATE TABLE IF NOT EXISTS dorberex_notes (player_id int, read_key text, definition_id text NULL, note text, " +
                    "priority int, instances int, opportunities int, net_bb numeric, guilty_hands text, updated timestamp, PRIMARY KEY (player_id, read_key)); " +
                    "CREATE TABLE IF NOT EXISTS dorberex_progress (last_hand_id bigint); " +
                    "INSERT INTO dorberex_progress SELECT 0 WHERE NOT EXISTS (SELECT 1 FROM dorberex_progress)");
            }
        }

        /// <summary>
        /// The site number the databases store for a site; -1 for a site they do not know.
        /// </summary>
        public static int GetHemSite(Sites site)
        {
            switch (site)
            {
                case Sites.PartyPoker: return (int)HEMSites.PartyPoker;
                case Sites.FullTilt: return (int)HEMSites.FullTilt;
                case Sites.Stars: return (int)HEMSites.PokerStars;
                case Sites.OnGame: return (int)HEMSites.OnGame;
                default: return -1;
            }
        }

        /// <summary>
        /// The site of a site number the databases store; Sites.Default for an unknown number.
        /// </summary>
        public static Sites GetSiteFromHEM(HEMSites site)
        {
            switch (site)
            {
                case HEMSites.PartyPoker: return Sites.PartyPoker;
                case HEMSites.FullTilt: return Sites.FullTilt;
                case HEMSites.PokerStars: return Sites.Stars;
                case HEMSites.OnGame: return Sites.OnGame;
                default: return Sites.Default;
            }
        }

        /// <summary>
        /// Sets the comparison's database (its "database" property) to the first of the model's
        /// databases that has the player on the comparison's site (SearchedPlayerSite).
        /// </summary>
        public static void GetPlayerInformationBasedOnID(string playerName, object comparison)
        {
            Sites site = (Sites)(comparison.GetType().GetProperty("SearchedPlayerSite")?.GetValue(comparison) ?? Sites.Default);
            AbstractPostgre database = LoadedDatabases.ToList().FirstOrDefault(d => d.GetPlayerID(playerName, site) != -1);
            if (database != null)
            {
                comparison.GetType().GetProperty("database")?.SetValue(comparison, database);
            }
        }

        #endregion

        #region Players and statistics

        private const string StatColumns = "count(*) AS hands, sum(s.{S.vpip}::int) AS vpip, sum(s.{S.pfr}::int) AS pfr, sum(s.{S.bets}) AS bets, " +
            "sum(s.{S.raises}) AS raises, sum(s.{S.calls}) AS calls, sum(s.{S.net} / NULLIF(h.{H.bb}, 0)) AS netbb";
        private const string StatJoin = " FROM {S} s JOIN {H} h ON h.{H.id} = s.{S.hand} JOIN {P} p ON p.{P.id} = s.{S.player} ";
        private const string SizeColumn = "CASE WHEN s.{S.players} <= 2 THEN 'HU' WHEN s.{S.players} <= 6 THEN 'SH' ELSE 'FR' END AS size";
        private const string SitesFilter = "(cardinality(@sites) = 0 OR p.{P.site} = ANY(@sites))";

        private static int[] SiteIds(IEnumerable<Sites> sites)
        {
            return (sites ?? new Sites[0]).Select(GetHemSite).ToArray();
        }

        /// <summary>
        /// Statistics from the summed counts: Vpip and BetRaisePre in % of the hands, the
        /// aggression factor (bets+raises)/calls (bets+raises when there is no call), the
        /// aggression % (bets+raises)/(bets+raises+calls) and the win rate in big blinds per 100
        /// hands; IsOmaha for Omaha hands (type Omaha, or isOmaha).
        /// </summary>
        private static PlayerStats ToStats(Func<string, double> sum, GameTypes type, GameSizes size, bool isOmaha = false)
        {
            double hands = sum("hands"), aggressive = sum("bets") + sum("raises"), calls = sum("calls");
            Func<double, double, double> percent = (part, whole) => whole > 0 ? 100 * part / whole : 0;
            return new PlayerStats
            {
                GameType = type, IsOmaha = isOmaha || type == GameTypes.Omaha, GameSize = size, Hands = (int)hands, Vpip = percent(sum("vpip"), hands), BetRaisePre = percent(sum("pfr"), hands),
                AggressionFactor = calls > 0 ? aggressive / calls : aggressive, AggressionPercent = percent(aggressive, aggressive + calls),
                WinRate = percent(sum("netbb"), hands)
            };
        }

        /// <summary>
        /// The value of a statistic by its name ("Vpip", "BetRaisePre", "AggressionFactor",
        /// "AggressionPercent", "WinRate"); null for any other name.
        /// </summary>
        internal static double? GetStatValue(PlayerStats stats, string stat)
        {
            switch (stat)
            {
                case "Vpip": return stats.Vpip;
                case "BetRaisePre": return stats.BetRaisePre;
                case "AggressionFactor": return stats.AggressionFactor;
                case "AggressionPercent": return stats.AggressionPercent;
                case "WinRate": return stats.WinRate;
                default: return null;
            }
        }

        /// <summary>
        /// The players the condition (on "p", the players table) selects, with their statistics
        /// per game and size (GameType Holdem or Omaha) and their DorbeRex notes when asked.
        /// </summary>
        private List<Player> ReadPlayers(string where, int minimumHands, bool withStats, bool withNotes, params object[] args)
        {
            List<Player> players = Rows(Query("SELECT p.{P.id} AS id, p.{P.site} AS site, p.{P.name} AS name FROM {P} p WHERE " + where + " ORDER BY p.{P.name}", args))
                .Select(r => new Player(this) { Id = Convert.ToInt32(r["id"]), Site = GetSiteFromHEM((HEMSites)Convert.ToInt32(r["site"])), Name = (string)r["name"] }).ToList();
            if (withStats)
            {
                Dictionary<int, Player> byID = players.ToDictionary(p => p.Id);
                foreach (DataRow row in Query("SELECT p.{P.id} AS id, h.{H.tourney} AS tourney, h.{H.game} AS game, " + SizeColumn + ", " + StatColumns +
                    StatJoin + "WHERE " + where + " GROUP BY 1, 2, 3, 4", args).Rows)
                {
                    Player player = byID[Convert.ToInt32(row["id"])];
                    bool isOmaha = D(row["game"]) == 1, isTournament = row["tourney"] as bool? == true;
                    GameSizes size = (GameSizes)Enum.Parse(typeof(GameSizes), (string)row["size"]);
                    (isOmaha ? (isTournament ? player.OmahaTournamentStats : player.OmahaCashStats) : (isTournament ? player.HoldemTournamentStats : player.HoldemCashStats))
                        .Add(new KeyValuePair<GameSizes, PlayerStats>(size, ToStats(c => D(row[c]), isOmaha ? GameTypes.Omaha : GameTypes.Holdem, size)));
                }
                players = players.Where(p => new[] { p.HoldemCashStats, p.HoldemTournamentStats, p.OmahaCashStats, p.OmahaTournamentStats }
                    .Sum(l => l.Sum(s => s.Value.Hands)) >= minimumHands).ToList();
            }
            if (withNotes)
            {
                bool isSuccessful;
                players.ForEach(p => p.DbNotes = GetPlayerCaddyNotes(p, out isSuccessful));
            }
            return players;
        }

        /// <summary>
        /// The players whose name contains the text (any case) on the given sites (all sites when
        /// none are given), with their statistics.
        /// </summary>
        public virtual List<Player> GetPlayerByPartialName(string partialName, List<Sites> sites)
        {
            return ReadPlayers("strpos(lower(p.{P.name}), lower(@name)) > 0 AND " + SitesFilter, 0, true, false, "name", partialName, "sites", SiteIds(sites));
        }

        /// <summary>
        /// The player with his statistics and DorbeRex notes; null when the database has none.
        /// </summary>
        public virtual Player GetPlayerWithNotes(string name, Sites site)
        {
            return ReadPlayers("p.{P.name} = @name AND p.{P.site} = @site", 0, true, true, "name", name, "site", GetHemSite(site)).FirstOrDefault();
        }

        /// <summary>
        /// The player of that ID with his statistics and DorbeRex notes; null when there is none.
        /// </summary>
        internal Player GetPlayerWithNotes(int playerID)
        {
            return ReadPlayers("p.{P.id} = @id", 0, true, true, "id", playerID).FirstOrDefault();
        }

        /// <summary>
        /// The database ID of the player on one of the sites; -1 when there is none.
        /// </summary>
        protected int GetPlayerID(string name, IEnumerable<Sites> sites)
        {
            object id = Query("SELECT p.{P.id} FROM {P} p WHERE p.{P.name} = @name AND p.{P.site} = ANY(@sites) ORDER BY 1 LIMIT 1",
                "name", name, "sites", SiteIds(sites)).Rows.Cast<DataRow>().Select(r => r[0]).FirstOrDefault();
            return id == null ? -1 : Convert.ToInt32(id);
        }

        public virtual int GetPlayerID(string name, Sites site)
        {
            return GetPlayerID(name, new[] { site });
        }

        /// <summary>
        /// Every player with at least that many hands, with his statistics.
        /// </summary>
        public virtual List<Player> GetAllPlayers(int minimumHands)
        {
            return ReadPlayers("true", minimumHands, true, false);
        }

        /// <summary>
        /// The players that have DorbeRex notes (without statistics or notes).
        /// </summary>
        public virtual List<Player> GetPlayersWithNotes()
        {
            return ReadPlayers("p.{P.id} IN (SELECT player_id FROM dorberex_notes)", 0, false, false);
        }

        private DataTable GetPlayerStats(string name, DateTime minimumDate, DateTime maximumDate, Sites site, bool isTournament)
        {
            return Query("SELECT h.{H.tourney} AS tourney, h.{H.game} AS game, " + SizeColumn + ", " + StatColumns + StatJoin +
                "WHERE p.{P.name} = @name AND p.{P.site} = @site AND h.{H.tourney} = @tourney AND h.{H.date} BETWEEN @min AND @max GROUP BY 1, 2, 3",
                "name", name, "site", GetHemSite(site), "tourney", isTournament, "min", minimumDate, "max", maximumDate);
        }

        /// <summary>
        /// The player's cash game counts, one row per game type (game 0 hold'em, 1 omaha) and
        /// size (HU, SH, FR): hands, vpip, pfr, bets, raises, calls, netbb.
        /// </summary>
        public virtual DataTable GetPlayerCashStats(string name, DateTime minimumDate, DateTime maximumDate, Sites site)
        {
            return GetPlayerStats(name, minimumDate, maximumDate, site, false);
        }

        /// <summary>
        /// The player's tournament counts, as GetPlayerCashStats.
        /// </summary>
        public virtual DataTable GetPlayerTournamentStats(string name, DateTime minimumDate, DateTime maximumDate, Sites site)
        {
            return GetPlayerStats(name, minimumDate, maximumDate, site, true);
        }

        /// <summary>
        /// Sums the rows of the tables (of GetPlayerCashStats/GetPlayerTournamentStats, from any
        /// database) per cash or tournament, game and size, into statistics whose GameType is
        /// Cash or Tournament (IsOmaha tells the game).
        /// </summary>
        public virtual List<PlayerStats> GetAggregateStats(List<DataTable> stats)
        {
            return stats.SelectMany(Rows).GroupBy(r => Tuple.Create(r["tourney"] as bool? == true, D(r["game"]), (string)r["size"]))
                .OrderBy(g => g.Key).Select(g => ToStats(c => g.Sum(r => D(r[c])), g.Key.Item1 ? GameTypes.Tournament : GameTypes.Cash,
                    (GameSizes)Enum.Parse(typeof(GameSizes), g.Key.Item3), g.Key.Item2 == 1)).ToList();
        }

        /// <summary>
        /// The players whose statistics over all their hands on the sites (all when none) meet
        /// every parameter, the most hands first, at most top of them.
        /// </summary>
        public virtual List<SearchClass> RunSearch(List<ArbitraryParameter> parameters, List<Sites> sites, int top)
        {
            return Rows(Query("SELECT p.{P.id} AS id, p.{P.site} AS site, p.{P.name} AS name, " + StatColumns + StatJoin + "WHERE " + SitesFilter +
                    " GROUP BY 1, 2, 3 ORDER BY hands DESC, name", "sites", SiteIds(sites)))
                .Where(r => parameters.All(a =>
                {
                    double? value = GetStatValue(ToStats(c => D(r[c]), GameTypes.Cash, GameSizes.None), a.Stat);
                    return value >= a.Minimum && value <= a.Maximum;
                }))
                .Take(top).Select(r => new SearchClass { ID = Convert.ToInt32(r["id"]), Name = (string)r["name"], Site = GetSiteFromHEM((HEMSites)Convert.ToInt32(r["site"])) })
                .ToList();
        }

        /// <summary>
        /// The player's net big blinds in each of his hands, by the hand's date (the hand count
        /// of each is 1).
        /// </summary>
        public virtual List<KeyValuePair<DateTime, Pair<decimal?, int>>> GetRawPostalData(Sites site, string playerName)
        {
            return Rows(Query("SELECT h.{H.date}, s.{S.net} / NULLIF(h.{H.bb}, 0)" + StatJoin + "WHERE p.{P.name} = @name AND p.{P.site} = @site ORDER BY 1",
                    "name", playerName, "site", GetHemSite(site)))
                .Select(r => new KeyValuePair<DateTime, Pair<decimal?, int>>((DateTime)r[0], new Pair<decimal?, int>(r[1] as decimal?, 1))).ToList();
        }

        /// <summary>
        /// The colours given to the player; DorbeRex stores none, so the list is empty.
        /// </summary>
        public virtual List<KeyValuePair<ColorHistory, ColorDefinition>> GetLatestColors(string playerName, DateTime minimumDate, DateTime maximumDate, List<ColorDefinition> definitions)
        {
            return new List<KeyValuePair<ColorHistory, ColorDefinition>>();
        }

        #endregion

        #region Hands

        /// <summary>
        /// The distinct big blinds of the cash game hands.
        /// </summary>
        public virtual List<decimal> GetStakes()
        {
            return Rows(Query("SELECT DISTINCT {H.bb} FROM {H} WHERE NOT {H.tourney} AND {H.bb} IS NOT NULL ORDER BY 1")).Select(r => Convert.ToDecimal(r[0])).ToList();
        }

        public virtual int GetHandsCount()
        {
            return Convert.ToInt32(Query("SELECT count(*) FROM {H}").Rows[0][0]);
        }

        /// <summary>
        /// The hand of that ID, parsed from its text; null when there is none.
        /// </summary>
        public virtual Hand GetHandByID(int id)
        {
            string text = Rows(Query("SELECT {H.text} FROM {H} WHERE {H.id} = @id", "id", id)).Select(r => r[0] as string).FirstOrDefault();
            if (text == null)
            {
                return null;
            }
            return HandProcessor.Parse(new DataHand { ID = id, Text = text, Database = this }, GlobalController.IsLogging);
        }

        /// <summary>
        /// The ID of the site's hand of that number; -1 when the database has none.
        /// </summary>
        public long GetHandID(long handNumber, Sites site)
        {
            return Rows(Query("SELECT {H.id} FROM {H} WHERE {H.no} = @no AND {H.site} = @site", "no", handNumber, "site", GetHemSite(site))).Select(r => Convert.ToInt64(r[0])).DefaultIfEmpty(-1).First();
        }

        /// <summary>
        /// Up to count hands whose ID is above afterID and that pass the filter (all when none),
        /// in ID order.
        /// </summary>
        public List<DataHand> GetHands(long afterID, int count, HandFilter filter = null)
        {
            List<object> args = new List<object> { "after", afterID, "count", count };
            return Rows(Query("SELECT {H.id}, {H.site}, {H.text}, {H.date}, {H.tourney} FROM {H} WHERE {H.id} > @after" + FilterSql(filter, args) + " ORDER BY 1 LIMIT @count", args.ToArray()))
                .Select(r => new DataHand
                {
                    Database = this, ID = Convert.ToInt64(r[0]), Site = GetSiteFromHEM((HEMSites)Convert.ToInt32(r[1])), Text = r[2] as string,
                    Date = r[3] as DateTime? ?? DateTime.MinValue, TableType = r[4] as bool? == true ? TableTypes.Tournament : TableTypes.Ring
                }).ToList();
        }

        /// <summary>
        /// The number of hands whose ID is above afterID and that pass the filter.
        /// </summary>
        public int CountHands(long afterID, HandFilter filter)
        {
            List<object> args = new List<object> { "after", afterID };
            return Convert.ToInt32(Query("SELECT count(*) FROM {H} WHERE {H.id} > @after" + FilterSql(filter, args), args.ToArray()).Rows[0][0]);
        }

        /// <summary>
        /// The conditions of the user's hand filters (nothing when they are off), with their
        /// parameters added to args.
        /// </summary>
        private static string FilterSql(HandFilter filter, List<object> args)
        {
            if (filter == null)
            {
                return "";
            }
            string sql = "";
            if (!filter.IsHoldem) sql += " AND {H.game} <> 0";
            if (!filter.IsOmaha) sql += " AND {H.game} <> 1";
            if (!filter.UseFilters)
            {
                return sql;
            }
            sql += " AND {H.date} BETWEEN @from AND @to";
            args.AddRange(new object[] { "from", filter.MinimumDate, "to", filter.MaximumDate });
            if (!filter.IncludeTournaments) sql += " AND NOT {H.tourney}";
            if (!filter.IncludeCash) sql += " AND {H.tourney}";
            if (filter.AllowedSites.Count > 0)
            {
                sql += " AND {H.site} = ANY(@sites)";
                args.AddRange(new object[] { "sites", filter.AllowedSites.Select(GetHemSite).ToArray() });
            }
            if (filter.AllowedStakes.Count > 0)
            {
                sql += " AND ({H.tourney} OR {H.bb} = ANY(@stakes))";
                args.AddRange(new object[] { "stakes", filter.AllowedStakes.ToArray() });
            }
            return sql;
        }

        /// <summary>
        /// The ID of the last hand whose notes were taken (0 before any).
        /// </summary>
        public long GetLastHandID()
        {
            return Rows(Query("SELECT last_hand_id FROM dorberex_progress")).Select(r => Convert.ToInt64(r[0])).FirstOrDefault();
        }

        public void SetLastHandID(long handID)
        {
            Execute("DELETE FROM dorberex_progress; INSERT INTO dorberex_progress VALUES (@id)", "id", handID);
        }

        public virtual void SetHandMarked(long handNumber, Sites site, bool isMarked)
        {
            Execute("UPDATE {H} SET {H.marked} = @marked WHERE {H.no} = @no AND {H.site} = @site", "marked", isMarked, "no", handNumber, "site", GetHemSite(site));
        }

        /// <summary>
        /// Runs any SQL and returns its rows (none for a statement that returns none).
        /// </summary>
        public virtual DataTable RunManualQuery(string sql)
        {
            using (NpgsqlConnection connection = Open())
            {
                return Query(connection, sql);
            }
        }

        #endregion

        #region Notes

        /// <summary>
        /// The line that separates the user's own note text from DorbeRex's notes in a host note.
        /// </summary>
        public const string NoteMarker = "--- DorbeRex ---";

        private readonly Dictionary<string, object[]> pendingNotes = new Dictionary<string, object[]>();
        private readonly object writeLock = new object();

        /// <summary>
        /// Queues a player's note of one definition (read key) for ProcessPendingInserts; a later
        /// note of the same player and key replaces it. A null text removes the player's note of
        /// that key.
        /// </summary>
        public void QueueNote(int playerID, string readKey, string definitionID, string text, int priority, int instances, int opportunities, decimal netBigBlinds, IEnumerable<int> guiltyHands)
        {
            lock (pendingNotes)
            {
                pendingNotes[playerID + "\n" + readKey] = new object[] { "player", playerID, "key", readKey, "definition", definitionID, "text", text, "priority", priority,
                    "instances", instances, "opportunities", opportunities, "net", netBigBlinds, "hands", string.Join(",", guiltyHands ?? new int[0]) };
            }
        }

        /// <summary>
        /// Writes the queued notes to dorberex_notes and rewrites those players' host notes, in one
        /// transaction (all that is queued is written, whether final or not); when it fails, the
        /// notes stay queued and the error is thrown.
        /// </summary>
        public virtual void ProcessPendingInserts(bool isFinal)
        {
            List<object[]> notes;
            lock (pendingNotes)
            {
                notes = pendingNotes.Values.ToList();
                pendingNotes.Clear();
            }
            if (notes.Count == 0)
            {
                return;
            }
            try
            {
                lock (writeLock)
                using (NpgsqlConnection connection = Open())
                using (NpgsqlTransaction transaction = connection.BeginTransaction())
                {
                    foreach (object[] note in notes)
                    {
                        Execute(connection, note[7] == null ? "DELETE FROM dorberex_notes WHERE player_id = @player AND read_key = @key" :
                            "INSERT INTO dorberex_notes VALUES (@player, @key, @definition, @text, @priority, @instances, @opportunities, @net, @hands, now()) " +
                            "ON CONFLICT (player_id, read_key) DO UPDATE SET definition_id = @definition, note = @text, priority = @priority, " +
                            "instances = @instances, opportunities = @opportunities, net_bb = @net, guilty_hands = @hands, updated = now()", note);
                    }
                    foreach (int player in notes.Select(n => (int)n[1]).Distinct())
                    {
                        WriteHostNote(connection, player);
                    }
                    transaction.Commit();
                }
            }
            catch
            {
                // nothing was written: the notes stay queued, unless newer ones of the same key came meanwhile
                lock (pendingNotes)
                {
                    foreach (object[] note in notes.Where(n => !pendingNotes.ContainsKey(n[1] + "\n" + n[3])))
                    {
                        pendingNotes[note[1] + "\n" + note[3]] = note;
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Rewrites the player's host note: his own text, then the marker and his DorbeRex notes
        /// (no marker when he has none; notes stored without text are not shown), grouped by their definitions' groupings in the order of
        /// GlobalController.OrderedPrefixes (notes of other groupings last), by priority and text
        /// within a group, with an empty line between groups when AddSpaceBetweenGroups; an empty
        /// note is deleted.
        /// </summary>
        private void WriteHostNote(NpgsqlConnection connection, int playerID)
        {
            Dictionary<string, string> groups = (GlobalController.NoteDefinitions ?? new List<ReadDescription>()).ToDictionary(d => d.ID.ToString(), d => d.Category ?? "");
            Func<string, int> groupOrder = group => GlobalController.OrderedPrefixes.ContainsKey(group) ? GlobalController.OrderedPrefixes[group] : int.MaxValue;
            List<string> lines = new List<string>();
            foreach (var group in Rows(Query(connection, "SELECT note, definition_id FROM dorberex_notes WHERE player_id = @player ORDER BY priority, note", "player", playerID))
                .Select(r => new { Text = r[0] as string ?? "", Group = groups.TryGetValue(r[1] as string ?? "", out string g) ? g : "" }).Where(n => n.Text != "")
                .GroupBy(n => n.Group).OrderBy(g => groupOrder(g.Key)).ThenBy(g => g.Key))
            {
                if (lines.Count > 0 && AddSpaceBetweenGroups)
                {
                    lines.Add("");
                }
                lines.AddRange(group.Select(n => n.Text));
            }
            string own = Rows(Query(connection, Sql("SELECT {N.text} FROM {N} WHERE {N.player} = @player"), "player", playerID)).Select(r => r[0] as string).FirstOrDefault() ?? "";
            own = (own.Contains(NoteMarker) ? own.Substring(0, own.IndexOf(NoteMarker)) : own).TrimEnd('\r', '\n');
            string text = lines.Count == 0 ? own : (own.Length > 0 ? own + "\r\n" : "") + NoteMarker + "\r\n" + string.Join("\r\n", lines);
            Execute(connection, Sql(text.Length == 0 ? "DELETE FROM {N} WHERE {N.player} = @player" :
                "INSERT INTO {N} ({N.player}, {N.date}, {N.text}, {N.special}) VALUES (@player, now(), @text, @special) " +
                "ON CONFLICT ({N.player}) DO UPDATE SET {N.date} = now(), {N.text} = @text, {N.special} = COALESCE(@special, {N}.{N.special})"),
                "player", playerID, "text", text, "special", HighlightNotes ? "R" : null);
        }

        /// <summary>
        /// Rewrites the host note of every player with DorbeRex notes (after the groupings
        /// changed); progress gets the percentage done.
        /// </summary>
        public void RewriteHostNotes(Action<int> progress)
        {
            lock (writeLock)
            using (NpgsqlConnection connection = Open())
            {
                List<int> players = Rows(Query(connection, "SELECT DISTINCT player_id FROM dorberex_notes ORDER BY 1")).Select(r => Convert.ToInt32(r[0])).ToList();
                for (int i = 0; i < players.Count; i++)
                {
                    WriteHostNote(connection, players[i]);
                    progress?.Invoke(100 * (i + 1) / players.Count);
                }
            }
        }

        /// <summary>
        /// The player's DorbeRex notes, each with the model's definition of its definition_id (a
        /// note without a known definition gets one named after its read key, whose output is the
        /// note text); isSuccessful false (and no notes) when they could not be read.
        /// </summary>
        public virtual List<NoteDetails> GetPlayerCaddyNotes(Player player, out bool isSuccessful)
        {
            try
            {
                List<ReadDescription> definitions = GlobalController.NoteDefinitions ?? new List<ReadDescription>();
                List<NoteDetails> notes = Rows(Query("SELECT read_key, definition_id, note, instances, opportunities, net_bb, guilty_hands FROM dorberex_notes " +
                        "WHERE player_id = @player ORDER BY priority, note", "player", player.Id))
                    .Select(r => new NoteDetails
                    {
                        Definition = definitions.FirstOrDefault(d => d.ID.ToString() == r[1] as string) ?? new ReadDescription { Name = (string)r[0], Output = r[2] as string },
                        Text = r[2] as string, Instances = (int)D(r[3]), Opportunities = (int)D(r[4]), NetBigBlinds = (decimal)D(r[5]),
                        GuiltyHands = (r[6] as string ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList(),
                        Player = player, PlayerID = player.Id, PlayerName = player.Name
                    }).ToList();
                isSuccessful = true;
                return notes;
            }
            catch (Exception ex)
            {
                Logger.WriteError("Reading the notes of " + player.Name + " from " + Name + " failed: " + ex.Message);
                isSuccessful = false;
                return new List<NoteDetails>();
            }
        }

        /// <summary>
        /// The totals stored for the players' notes of one read key: instances, opportunities,
        /// net big blinds, guilty hands and the note as stored, by player ID.
        /// </summary>
        public Dictionary<int, NoteDetails> GetNoteTotals(string readKey, IEnumerable<int> playerIDs)
        {
            return Rows(Query("SELECT player_id, instances, opportunities, net_bb, guilty_hands, note FROM dorberex_notes WHERE read_key = @key AND player_id = ANY(@players)",
                    "key", readKey, "players", playerIDs.ToArray()))
                .ToDictionary(r => Convert.ToInt32(r[0]), r => new NoteDetails
                {
                    Instances = (int)D(r[1]), Opportunities = (int)D(r[2]), NetBigBlinds = (decimal)D(r[3]), Text = r[5] as string ?? "",
                    GuiltyHands = (r[4] as string ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList()
                });
        }

        /// <summary>
        /// Deletes the notes of one read key, or of one definition (all its partitions), and
        /// rewrites the host notes of their players.
        /// </summary>
        public void RemoveDefinitionNotes(string readKey)
        {
            lock (writeLock)
            using (NpgsqlConnection connection = Open())
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                List<int> players = Rows(Query(connection, "DELETE FROM dorberex_notes WHERE read_key = @key OR definition_id = @key RETURNING player_id", "key", readKey)).Select(r => Convert.ToInt32(r[0])).ToList();
                foreach (int player in players.Distinct())
                {
                    WriteHostNote(connection, player);
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Deletes every DorbeRex note and every host note (before a restore); a database configured
        /// for DorbeRex takes its notes again from the first hand.
        /// </summary>
        public virtual void TruncateNotes()
        {
            Execute((IsDBConfigured(ServerName, PortNumber, Username, Password, Name) ? "DELETE FROM dorberex_notes; DELETE FROM dorberex_progress; INSERT INTO dorberex_progress VALUES (0); " : "") + "DELETE FROM {N}");
        }

        /// <summary>
        /// Writes a host note row as it was saved (safe point restore).
        /// </summary>
        public virtual void InsertRawRecord(int playerID, string text, DateTime noteDate, string specialChar)
        {
            Execute("INSERT INTO {N} ({N.player}, {N.date}, {N.text}, {N.special}) VALUES (@player, @date, @text, @special) " +
                "ON CONFLICT ({N.player}) DO UPDATE SET {N.date} = @date, {N.text} = @text, {N.special} = @special",
                "player", playerID, "date", noteDate, "text", text, "special", specialChar);
        }

        /// <summary>
        /// Deletes DorbeRex's notes and the DorbeRex part of the host notes (the user's own text
        /// stays), and starts note taking over from the first hand.
        /// </summary>
        internal void ResetNotes()
        {
            Execute("DELETE FROM dorberex_notes; " +
                "DELETE FROM {N} WHERE strpos({N.text}, @marker) > 0 AND rtrim(split_part({N.text}, @marker, 1), E'\\r\\n') = ''; " +
                "UPDATE {N} SET {N.text} = rtrim(split_part({N.text}, @marker, 1), E'\\r\\n') WHERE strpos({N.text}, @marker) > 0; " +
                "DELETE FROM dorberex_progress; INSERT INTO dorberex_progress VALUES (0)", "marker", NoteMarker);
        }

        /// <summary>
        /// Clears the red background (special character 'R') of every host note.
        /// </summary>
        protected void ClearRedBackground()
        {
            Execute("UPDATE {N} SET {N.special} = NULL WHERE {N.special} = 'R'");
        }

        #endregion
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

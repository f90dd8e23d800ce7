using System;
using System.Collections.Generic;
using System.IO;
using Npgsql;
using RennoRio.Business.Database;

namespace DorbeRex.Tests
{
    /// <summary>
    /// A HEM and a PT3 database made from the stand-in schemas on the test server, configured for
    /// DorbeRex and holding the same small hands; every database made is dropped at the end.
    /// Players: 1 Alice (Stars), 2 Bob (Stars), 3 Alice (Full Tilt). Alice's 4 six-handed cash
    /// hold'em hands (big blind 2): vpip 3, pfr 2, bets 3, raises 1, calls 2, won 4 (2 bb); Bob's:
    /// vpip 1, calls 3, lost 4; Alice also has a heads-up tournament hand, Full Tilt Alice one
    /// full-ring hand.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public const string Server = "127.0.0.1", Login = "postgres", Password = "postgres";
        public const int Port = 5432;
        private readonly List<string> created = new List<string>();

        public string Hem { get; private set; }
        public string Pt3 { get; private set; }

        public DatabaseFixture()
        {
            Hem = Create("hem", true);
            Pt3 = Create("pt3", true);
            AbstractPostgre.ConfigureDatabase(Hem, Server, Port, Login, Password);
            AbstractPostgre.ConfigureDatabase(Pt3, Server, Port, Login, Password);
        }

        /// <summary>
        /// Makes a database from the stand-in schema of the kind ("hem" or "pt3").
        /// </summary>
        public string Create(string kind, bool withHands)
        {
            string name = "dorberex_test_" + kind + "_" + Guid.NewGuid().ToString("N");
            Run("postgres", "CREATE DATABASE " + name);
            created.Add(name);
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "schemas")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            Run(name, File.ReadAllText(Path.Combine(dir, "stubs", "schemas", kind + ".sql")));
            if (withHands)
            {
                string[] t = kind == "hem" ? new[] { "players", "handhistories", "playerhands" } : new[] { "player", "hand_histories", "hand_player_statistics" };
                Run(name, "INSERT INTO " + t[0] + " VALUES (1, 2, 'Alice'), (2, 2, 'Bob'), (3, 1, 'Alice'); INSERT INTO " + t[1] + " VALUES " +
                    "(1, 2, 101, '2012-01-01 10:00', 2, false, 0, 'hand 101'), (2, 2, 102, '2012-01-01 10:01', 2, false, 0, 'hand 102'), " +
                    "(3, 2, 103, '2012-01-01 10:02', 2, false, 0, 'hand 103'), (4, 2, 104, '2012-01-01 10:03', 2, false, 0, 'hand 104'), " +
                    "(5, 2, 105, '2012-01-02 10:00', 50, true, 0, 'hand 105'), (6, 1, 106, '2012-01-03 10:00', 1, false, 0, 'hand 106'); " +
                    "INSERT INTO " + t[2] + " VALUES (1, 1, 6, true, true, 2, 0, 1, 4), (1, 2, 6, true, true, 1, 1, 0, 2), (1, 3, 6, true, false, 0, 0, 1, -2), " +
                    "(1, 4, 6, false, false, 0, 0, 0, 0), (2, 1, 6, true, false, 0, 0, 1, -4), (2, 2, 6, false, false, 0, 0, 1, 0), (2, 3, 6, false, false, 0, 0, 1, 0), " +
                    "(2, 4, 6, false, false, 0, 0, 0, 0), (1, 5, 2, true, true, 1, 0, 0, 100), (3, 6, 9, false, false, 0, 0, 0, 0)");
            }
            return name;
        }

        public AbstractPostgre Open(string name, bool highlightNotes = false)
        {
            return AbstractPostgre.Create(name.Contains("_hem_") ? "HEM" : "PT3", Server, Port, Login, Password, name, false, highlightNotes, false, false);
        }

        public static string ConnectionString(string database)
        {
            return new NpgsqlConnectionStringBuilder { Host = Server, Port = Port, Username = Login, Password = Password, Database = database }.ConnectionString;
        }

        public static object Run(string database, string sql)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(ConnectionString(database)))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            NpgsqlConnection.ClearAllPools();
            foreach (string name in created)
            {
                Run("postgres", "DROP DATABASE IF EXISTS " + name + " WITH (FORCE)");
            }
        }
    }
}

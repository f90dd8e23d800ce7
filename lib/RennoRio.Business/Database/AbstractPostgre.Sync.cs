using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Npgsql;

namespace RennoRio.Business.Database
{
    /// <summary>
    /// A player's host note, split at the marker into the user's own text and DorbeRex's notes.
    /// </summary>
    internal class HostNote
    {
        public int PlayerID { get; set; }
        public string Name { get; set; }
        public Sites Site { get; set; }
        public string Own { get; set; }
        public string DorbeRex { get; set; }
    }

    /// <summary>
    /// What colour coding, synchronising, exporting and safe points read and write.
    /// </summary>
    public abstract partial class AbstractPostgre
    {
        /// <summary>
        /// Splits a note (host or client) at the NoteMarker line: the user's own text before it
        /// and DorbeRex's notes after it, without the line breaks around the marker; a note
        /// without the marker is all the user's own.
        /// </summary>
        internal static void SplitNote(string note, out string own, out string dorbeRex)
        {
            note = note ?? "";
            int at = note.IndexOf(NoteMarker, StringComparison.Ordinal);
            own = (at < 0 ? note : note.Substring(0, at)).TrimEnd('\r', '\n');
            dorbeRex = at < 0 ? "" : note.Substring(at + NoteMarker.Length).Trim('\r', '\n');
        }

        /// <summary>
        /// The note laid out as the host notes are: the own text, then the marker line and
        /// DorbeRex's notes when there are any.
        /// </summary>
        internal static string JoinNote(string own, string dorbeRex)
        {
            own = (own ?? "").TrimEnd('\r', '\n');
            return string.IsNullOrEmpty(dorbeRex) ? own : (own.Length > 0 ? own + "\r\n" : "") + NoteMarker + "\r\n" + dorbeRex;
        }

        /// <summary>
        /// The players of the site (all sites when null), by name, with their host notes split;
        /// only those that have a host note unless withoutNotesToo.
        /// </summary>
        internal List<HostNote> GetHostNotes(Sites? site, bool withoutNotesToo)
        {
            return Rows(Query("SELECT p.{P.id}, p.{P.name}, p.{P.site}, n.{N.text} FROM {P} p LEFT JOIN {N} n ON n.{N.player} = p.{P.id} " +
                    "WHERE (@all OR p.{P.site} = @site) AND (@every OR n.{N.text} IS NOT NULL) ORDER BY p.{P.name}, p.{P.id}",
                    "all", site == null, "site", site == null ? -1 : GetHemSite(site.Value), "every", withoutNotesToo))
                .Select(r =>
                {
                    string own, dorbeRex;
                    SplitNote(r[3] as string, out own, out dorbeRex);
                    return new HostNote { PlayerID = Convert.ToInt32(r[0]), Name = (string)r[1], Site = GetSiteFromHEM((HEMSites)Convert.ToInt32(r[2])), Own = own, DorbeRex = dorbeRex };
                }).ToList();
        }

        /// <summary>
        /// Every host note row as stored (for a safe point).
        /// </summary>
        internal List<ExportedNote> GetRawNotes()
        {
            return Rows(Query("SELECT {N.player}, {N.text}, {N.date}, {N.special} FROM {N} ORDER BY 1"))
                .Select(r => new ExportedNote { PlayerID = Convert.ToInt32(r[0]), Text = r[1] as string, NoteDate = r[2] as DateTime? ?? DateTime.MinValue, SpecialChar = r[3] as string })
                .ToList();
        }

        /// <summary>
        /// Replaces the user's own part of the player's host note, keeping DorbeRex's part; a
        /// note left empty is deleted.
        /// </summary>
        internal void SetOwnNote(int playerID, string own)
        {
            lock (writeLock)
            using (NpgsqlConnection connection = Open())
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                string old = Rows(Query(connection, Sql("SELECT {N.text} FROM {N} WHERE {N.player} = @player FOR UPDATE"), "player", playerID))
                    .Select(r => r[0] as string).FirstOrDefault();
                string ignored, dorbeRex;
                SplitNote(old, out ignored, out dorbeRex);
                string text = JoinNote(own, dorbeRex);
                Execute(connection, Sql(text.Length == 0 ? "DELETE FROM {N} WHERE {N.player} = @player" :
                    "INSERT INTO {N} ({N.player}, {N.date}, {N.text}) VALUES (@player, now(), @text) ON CONFLICT ({N.player}) DO UPDATE SET {N.date} = now(), {N.text} = @text"),
                    "player", playerID, "text", text);
                transaction.Commit();
            }
        }

        /// <summary>
        /// The players of the site that have hands between the dates, by ID, with their
        /// statistics of those hands (as GetAllPlayers fills them).
        /// </summary>
        internal List<Player> GetPlayersWithStats(Sites site, DateTime from, DateTime to)
        {
            Dictionary<int, Player> players = new Dictionary<int, Player>();
            foreach (DataRow row in Query("SELECT p.{P.id} AS id, p.{P.name} AS name, h.{H.tourney} AS tourney, h.{H.game} AS game, " + SizeColumn + ", " + StatColumns +
                StatJoin + "WHERE p.{P.site} = @site AND h.{H.date} BETWEEN @from AND @to GROUP BY 1, 2, 3, 4, 5", "site", GetHemSite(site), "from", from, "to", to).Rows)
            {
                int id = Convert.ToInt32(row["id"]);
                Player player;
                if (!players.TryGetValue(id, out player))
                {
                    players[id] = player = new Player(this) { Id = id, Name = (string)row["name"], Site = site };
                }
                bool isOmaha = D(row["game"]) == 1, isTournament = row["tourney"] as bool? == true;
                GameSizes size = (GameSizes)Enum.Parse(typeof(GameSizes), (string)row["size"]);
                (isOmaha ? (isTournament ? player.OmahaTournamentStats : player.OmahaCashStats) : (isTournament ? player.HoldemTournamentStats : player.HoldemCashStats))
                    .Add(new KeyValuePair<GameSizes, PlayerStats>(size, ToStats(c => D(row[c]), isOmaha ? GameTypes.Omaha : GameTypes.Holdem, size)));
            }
            return players.Values.OrderBy(p => p.Id).ToList();
        }
    }
}

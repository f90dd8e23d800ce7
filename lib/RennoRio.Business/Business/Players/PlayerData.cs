using System;
using System.Collections.Generic;
using RennoRio.Business.Database;

namespace RennoRio.Business
{
    /// <summary>
    /// A player's statistics for one game and table size.
    /// </summary>
    public class PlayerStats
    {
        public GameTypes GameType { get; set; }
        public GameSizes GameSize { get; set; }
        public int Hands { get; set; }
        public double Vpip { get; set; }
        public double BetRaisePre { get; set; }
        public double AggressionFactor { get; set; }
        public double AggressionPercent { get; set; }
        public double WinRate { get; set; }

        /// <summary>
        /// True for statistics of Omaha hands, false for hold'em.
        /// </summary>
        public bool IsOmaha { get; set; }

        /// <summary>
        /// The number of hands the statistics come from.
        /// </summary>
        public int VpipSample { get { return Hands; } }
    }

    /// <summary>
    /// A player found by a search.
    /// </summary>
    public class SearchClass
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public Sites Site { get; set; }
    }

    /// <summary>
    /// A condition of a player search: a statistic and its range.
    /// </summary>
    public class ArbitraryParameter
    {
        public string Stat { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
    }

    /// <summary>
    /// A player's hand-wide result and colour at a moment.
    /// </summary>
    public struct PlayerPostal
    {
        public DateTime DateTime { get; set; }
        public decimal? HandWidePostal { get; set; }
        public int HandsPlayed { get; set; }
        public ColorDefinition Color { get; set; }
    }

    /// <summary>
    /// The site numbers Holdem Manager stores.
    /// </summary>
    public enum HEMSites
    {
        PartyPoker = 0,
        FullTilt = 1,
        PokerStars = 2,
        OnGame = 3
    }

    /// <summary>
    /// The statistics of the players, read once and kept.
    /// </summary>
    public static class CacheManager
    {
        /// <summary>
        /// The player's statistics (GameType Holdem or Omaha) in every database: his own for his
        /// database, those of the player of that name and site, read once (PlayerLibrary), for
        /// the others. The first pair of flags chooses cash and/or tournament statistics, the
        /// second hold'em and/or omaha; a pair that is all false takes both.
        /// </summary>
        public static List<PlayerStats> GetPlayerStats(Player player, List<AbstractPostgre> databases, Sites site, bool isCash, bool isTournament, bool isHoldem, bool isOmaha)
        {
            bool allTables = !isCash && !isTournament, allGames = !isHoldem && !isOmaha;
            List<PlayerStats> stats = new List<PlayerStats>();
            foreach (AbstractPostgre database in databases)
            {
                Player found = database == player.Database ? player : GlobalController.PlayerLibrary.GetPlayer(player.Name, site, database);
                if (found == null)
                {
                    continue;
                }
                foreach (var list in new[] { Tuple.Create(found.HoldemCashStats, true, true), Tuple.Create(found.HoldemTournamentStats, true, false),
                    Tuple.Create(found.OmahaCashStats, false, true), Tuple.Create(found.OmahaTournamentStats, false, false) })
                {
                    if ((allGames || (list.Item2 ? isHoldem : isOmaha)) && (allTables || (list.Item3 ? isCash : isTournament)))
                    {
                        stats.AddRange(list.Item1.ConvertAll(s => s.Value));
                    }
                }
            }
            return stats;
        }
    }

    /// <summary>
    /// Asks the host program (Holdem Manager 2) for the value of one of its statistics.
    /// </summary>
    public class HM2StatValueRequestEventArgs : EventArgs
    {
        public string Stat { get; set; }
        public string PlayerName { get; set; }
        public double Value { get; set; }
    }
}

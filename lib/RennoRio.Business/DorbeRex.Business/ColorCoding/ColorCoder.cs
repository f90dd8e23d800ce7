using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorbeRex.Business.Synchronization;
using RennoRio.Business;
using RennoRio.Business.Database;

namespace DorbeRex.Business.ColorCoding
{
    /// <summary>
    /// A player given a colour (ColorCode null: none of the definitions fits him).
    /// </summary>
    public class ColorCodeArgs : EventArgs
    {
        public ColorDefinition ColorCode { get; set; }
        public string DatabaseName { get; set; }
        public int PlayerID { get; set; }
        public string PlayerName { get; set; }
    }

    /// <summary>
    /// Goes through each database's players of one site and gives each the first active colour
    /// definition that his statistics meet, the definitions taken in the order given (the
    /// callers order them highest Priority first).
    /// </summary>
    /// <remarks>
    /// On a thread of its own, StartProcessing reads each database's players of the site with
    /// their statistics (of the hands between the dates when useFilters, else of all hands), by
    /// ID, and shares them among threadCount threads (at least one). It starts at the database
    /// named resumeFromDatabase (the first when there is none of that name) and, in it, after
    /// the player whose ID is resumeFromPlayer (the callers store e.PlayerID as the resume
    /// point). Black-listed players are skipped; only cash statistics count unless
    /// isTournaments, only tournament ones unless isCashGames; a player whose hands (those
    /// counted) are fewer than minimumSample or more than maximumSample is skipped, unless he is
    /// a VIP. A VIP gets the first definition that lists him in its VIPList, else he is coded
    /// as the others. Every player not skipped raises playerProcessed, with ColorCode null when
    /// no definition fits; processComplete is raised once, when all is done, stopped or failed
    /// (a failure is logged as an error). Events come on the worker threads.
    /// </remarks>
    public class ColorCoder
    {
        public event EventHandler<ColorCodeArgs> playerProcessed;
        public event EventHandler<EventArgs> processComplete;

        private readonly List<ColorDefinition> definitions;
        private readonly DateTime minimumDate, maximumDate;
        private readonly List<AbstractPostgre> databases;
        private readonly Sites site;
        private readonly bool isCashGames, isTournaments, isLogging;
        private readonly string resumeFromDatabase;
        private readonly int resumeFromPlayer, minimumSample, maximumSample, threadCount;
        private readonly HashSet<string> vips, blacks;
        private volatile bool isStopped;
        private int currentPlayer;

        /// <summary>
        /// The index of the database being coded.
        /// </summary>
        public int CurrentDatabase { get; private set; }
        public string CurrentDatabaseName { get; private set; }
        public int CurrentDatabasePlayers { get; private set; }

        /// <summary>
        /// The number of players of the current database taken so far.
        /// </summary>
        public int CurrentPlayer
        {
            get { return currentPlayer; }
        }

        public ColorCoder(List<ColorDefinition> definitions, DateTime minimumDate, DateTime maximumDate, List<AbstractPostgre> databases, Sites site,
            bool isCashGames, bool isTournaments, string resumeFromDatabase, int resumeFromPlayer, List<string> vips, List<string> blacks,
            int minimumSample, int maximumSample, int threadCount, bool useFilters, bool isLogging)
        {
            this.definitions = (definitions ?? new List<ColorDefinition>()).Where(d => !d.IsInactive).ToList();
            this.minimumDate = useFilters ? minimumDate : DateTime.MinValue;
            this.maximumDate = useFilters ? maximumDate : DateTime.MaxValue;
            this.databases = databases ?? new List<AbstractPostgre>();
            this.site = site;
            this.isCashGames = isCashGames;
            this.isTournaments = isTournaments;
            this.resumeFromDatabase = resumeFromDatabase ?? "";
            this.resumeFromPlayer = resumeFromPlayer;
            this.vips = new HashSet<string>(vips ?? new List<string>(), StringComparer.OrdinalIgnoreCase);
            this.blacks = new HashSet<string>(blacks ?? new List<string>(), StringComparer.OrdinalIgnoreCase);
            this.minimumSample = minimumSample;
            this.maximumSample = maximumSample > 0 ? maximumSample : int.MaxValue;
            this.threadCount = Math.Max(1, threadCount);
            this.isLogging = isLogging;
        }

        /// <summary>
        /// Starts the coding on a background thread and returns.
        /// </summary>
        public void StartProcessing()
        {
            new Thread(Run) { IsBackground = true, Name = "ColorCoder" }.Start();
        }

        /// <summary>
        /// Stops the coding after the players being coded; processComplete follows.
        /// </summary>
        public void StopProcessing()
        {
            isStopped = true;
        }

        private void Run()
        {
            try
            {
                int resume = databases.FindIndex(d => d.Name == resumeFromDatabase);
                for (int i = Math.Max(0, resume); i < databases.Count && !isStopped; i++)
                {
                    AbstractPostgre database = databases[i];
                    List<Player> players = database.GetPlayersWithStats(site, minimumDate, maximumDate).Where(p => i != resume || p.Id > resumeFromPlayer).ToList();
                    CurrentDatabaseName = database.Name;
                    CurrentDatabasePlayers = players.Count;
                    currentPlayer = 0;
                    CurrentDatabase = i;
                    Parallel.ForEach(players, new ParallelOptions { MaxDegreeOfParallelism = threadCount }, (player, loop) =>
                    {
                        if (isStopped)
                        {
                            loop.Stop();
                            return;
                        }
                        Interlocked.Increment(ref currentPlayer);
                        Code(database, player);
                    });
                }
            }
            catch (Exception ex)
            {
                Exception inner = ex is AggregateException ? ex.InnerException : ex;
                Logger.WriteError("Colour coding " + site + " players stopped: " + inner.Message);
            }
            processComplete?.Invoke(this, EventArgs.Empty);
        }

        private void Code(AbstractPostgre database, Player player)
        {
            if (blacks.Contains(player.Name))
            {
                return;
            }
            if (!isCashGames)
            {
                player.HoldemCashStats.Clear();
                player.OmahaCashStats.Clear();
            }
            if (!isTournaments)
            {
                player.HoldemTournamentStats.Clear();
                player.OmahaTournamentStats.Clear();
            }
            bool isVip = vips.Contains(player.Name);
            int hands = new[] { player.HoldemCashStats, player.HoldemTournamentStats, player.OmahaCashStats, player.OmahaTournamentStats }.Sum(l => l.Sum(s => s.Value.Hands));
            if (!isVip && (hands < minimumSample || hands > maximumSample))
            {
                return;
            }
            ColorDefinition color = (isVip ? definitions.FirstOrDefault(d => d.VIPList.Contains(player.Name, StringComparer.OrdinalIgnoreCase)) : null)
                ?? definitions.FirstOrDefault(d => d.IsStatsMeetCriteria(player));
            if (isLogging)
            {
                Logger.WriteLog("colour of " + player.Name + " in " + database.Name + ": " + (color == null ? "none" : color.Description));
            }
            playerProcessed?.Invoke(this, new ColorCodeArgs { ColorCode = color, DatabaseName = database.Name, PlayerID = player.Id, PlayerName = player.Name });
        }
    }

    /// <summary>
    /// Writes the colour chosen by hand for a player into his client's notes.
    /// </summary>
    public static class ManualColorCoder
    {
        /// <summary>
        /// The PokerStars notes file GiveColor writes to (the settings' StarsNotes).
        /// </summary>
        public static string StarsNotesFile { get; set; }

        /// <summary>
        /// Sets the label of the PokerStars player's note in StarsNotesFile (made when he has
        /// none) to the StarsColorIndex of his AssignedColor, and returns that colour with
        /// heroesPlayer the player written; null (and heroesPlayer null) when nothing was
        /// written: no colour or the blank one, no Stars index, not a PokerStars player, or no
        /// notes file.
        /// </summary>
        public static ColorDefinition GiveColor(Player player, out Player heroesPlayer, bool isLogging)
        {
            heroesPlayer = null;
            ColorDefinition color = player == null ? null : player.AssignedColor;
            if (color == null || color.IsBlank || color.StarsColorIndex < 0 || player.Site != Sites.Stars || !File.Exists(StarsNotesFile))
            {
                return null;
            }
            PokerStarsNotes notes = PokerStarsNotes.LoadFile(StarsNotesFile);
            PokerStarsNotes.note note = notes.znotes.FirstOrDefault(n => string.Equals(n.player, player.Name, StringComparison.OrdinalIgnoreCase));
            if (note == null)
            {
                notes.znotes.Add(note = new PokerStarsNotes.note { player = player.Name, Note = "" });
            }
            note.label = color.StarsColorIndex.ToString();
            notes.SaveFile(StarsNotesFile, isLogging);
            heroesPlayer = player;
            return color;
        }
    }
}

using System;
using System.Collections.Generic;
using RennoRio.Business.Database;

namespace RennoRio.Business
{
    /// <summary>
    /// A player of a database, with the DorbeRex notes and statistics read for him.
    /// </summary>
    public class Player
    {
        public AbstractPostgre Database { get; private set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public Sites Site { get; set; }

        public string SiteAsString
        {
            get { return Site.ToString(); }
        }

        /// <summary>
        /// The player's DorbeRex notes as stored in the database.
        /// </summary>
        public List<NoteDetails> DbNotes { get; set; } = new List<NoteDetails>();

        /// <summary>
        /// The colour chosen for the player by hand.
        /// </summary>
        public ColorDefinition AssignedColor { get; set; }

        public List<KeyValuePair<GameSizes, PlayerStats>> HoldemCashStats { get; set; } = new List<KeyValuePair<GameSizes, PlayerStats>>();
        public List<KeyValuePair<GameSizes, PlayerStats>> HoldemTournamentStats { get; set; } = new List<KeyValuePair<GameSizes, PlayerStats>>();
        public List<KeyValuePair<GameSizes, PlayerStats>> OmahaCashStats { get; set; } = new List<KeyValuePair<GameSizes, PlayerStats>>();
        public List<KeyValuePair<GameSizes, PlayerStats>> OmahaTournamentStats { get; set; } = new List<KeyValuePair<GameSizes, PlayerStats>>();

        public Player(AbstractPostgre database)
        {
            Database = database;
        }

        public override string ToString()
        {
            return Name + " (" + Site + ")";
        }
    }

    /// <summary>
    /// The players read so far, so that each is read from its database once.
    /// </summary>
    public class PlayerLibrary
    {
        private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();

        /// <summary>
        /// The player of that database ID, read with his notes the first time.
        /// </summary>
        public Player GetPlayer(int playerID, AbstractPostgre database)
        {
            string key = database.DbName + "|#" + playerID;
            lock (players)
            {
                Player player;
                if (!players.TryGetValue(key, out player))
                {
                    player = database.GetPlayerWithNotes(playerID);
                    if (player != null)
                    {
                        players[key] = player;
                    }
                }
                return player;
            }
        }

        /// <summary>
        /// The player of that name and site in the database, read with his notes the first time;
        /// null when the database has no such player.
        /// </summary>
        public Player GetPlayer(string name, Sites site, AbstractPostgre database)
        {
            string key = database.DbName + "|" + site + "|" + name;
            lock (players)
            {
                Player player;
                if (!players.TryGetValue(key, out player))
                {
                    player = database.GetPlayerWithNotes(name, site);
                    if (player != null)
                    {
                        players[key] = player;
                    }
                }
                return player;
            }
        }
    }
}

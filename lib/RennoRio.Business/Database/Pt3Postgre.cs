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

        protected override string TableNames
        {
            get
            {
                return "P=player P.id=id_player P.site=id_site P.name=player_name H=hand_histories H.id=id_hand H.site=id_site H.no=hand_no " +
                    "H.date=date_played H.bb=amt_bb H.tourney=flg_tourney H.game=id_gametype H.text=history H.marked=flg_marked " +
                    "S=hand_player_statistics S.player=id_player S.hand=id_hand S.players=cnt_players S.vpip=flg_vpip S.pfr=flg_p_raise " +
                    "S.bets=cnt_f_bet S.raises=cnt_f_raise S.calls=cnt_f_call S.net=amt_won N=notes N.player=id_player N.date=date_note " +
                    "N.text=txt_note N.special=special_char";
            }
        }
    }

    /// <summary>
    /// A Holdem Manager database.
    /// </summary>
    public class HemPostgre : AbstractPostgre
    {
        public HemPostgre(string serverName, int portNumber, string username, string password, string dbName, bool isLogging, bool highlightNotes, bool isShowPercentage, bool addSpaceBetweenGroups)
            : base(serverName, portNumber, username, password, dbName, isLogging, highlightNotes, isShowPercentage, addSpaceBetweenGroups)
        {
            IsHem = true;
        }

        protected override string TableNames
        {
            get { return HemNames; }
        }

        /// <summary>
        /// The database ID of the player on one of the sites; -1 when there is none.
        /// </summary>
        public int GetPlayerID(string name, Sites[] sites)
        {
            return GetPlayerID(name, (IEnumerable<Sites>)sites);
        }

        /// <summary>
        /// Writes one note of the player now (the HEM notes import): its read key is the key
        /// given, ':' and the text, and the player's host note is rewritten.
        /// </summary>
        public void InsertRead(string readKey, int playerID, string text, int priority)
        {
            QueueNote(playerID, readKey + ":" + text, null, text, priority, 0, 0, 0, null);
            ProcessPendingInserts(false);
        }

        /// <summary>
        /// Clears the red background of every note.
        /// </summary>
        public void RemoveRedBackground()
        {
            ClearRedBackground();
        }
    }

    /// <summary>
    /// The Holdem Manager 2 database of the host program, when DorbeRex is embedded; read with the
    /// Holdem Manager tables.
    /// </summary>
    public class Hm2Postgre : AbstractPostgre
    {
        public Hm2Postgre(string serverName, int portNumber, string username, string password, string dbName, bool isLogging, bool highlightNotes, bool isShowPercentage, bool addSpaceBetweenGroups)
            : base(serverName, portNumber, username, password, dbName, isLogging, highlightNotes, isShowPercentage, addSpaceBetweenGroups) { }

        protected override string TableNames
        {
            get { return HemNames; }
        }
    }
}

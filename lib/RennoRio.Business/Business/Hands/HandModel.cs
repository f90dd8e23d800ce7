using System;
using System.Collections.Generic;
using RennoRio.Business.Database;

namespace RennoRio.Business
{
    /// <summary>
    /// The preflop hole cards classes.
    /// </summary>
    public enum HolecardClassifications
    {
        Unknown,
        Premium,
        Strong,
        Medium,
        Speculative,
        Weak
    }

    /// <summary>
    /// The table a hand was played at.
    /// </summary>
    public class TableInfo
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// One hand: the table, the players in their seats, the actions per street, the board and the
    /// money.
    /// </summary>
    public class Hand
    {
        public long ID { get; set; }
        public long HandNumber { get; set; }
        public Sites Site { get; set; }
        public string Text { get; set; }
        public AbstractPostgre Database { get; set; }
        public TableInfo Table { get; set; } = new TableInfo();
        public TableTypes TableType { get; set; }
        public GameTypes GameType { get; set; }
        public LimitTypes LimitType { get; set; }
        public DateTime Date { get; set; }
        public decimal SmallBlind { get; set; }
        public decimal BigBlind { get; set; }
        public decimal PotSize { get; set; }
        public string HeroName { get; set; }
        public string HeroCards { get; set; }
        public string FlopBoard { get; set; }
        public string TurnBoard { get; set; }
        public string RiverBoard { get; set; }
        public int PlayersSawFlop { get; set; }
        public int PlayersSawTurn { get; set; }
        public int PlayersSawRiver { get; set; }
        public decimal FlopEffectiveStack { get; set; }
        public BoardTextures BoardTexture { get; set; }
        public Dictionary<string, TablePlayer> PlayersByName { get; set; } = new Dictionary<string, TablePlayer>();

        /// <summary>
        /// "Heads up", "Short", "Medium" or "Full", from the players dealt in.
        /// </summary>
        public string GameSize { get; set; }

        /// <summary>
        /// Works out, once every line is read, what the hand's numbers depend on: positions, who
        /// saw each street, board textures, made hands and each player's results.
        /// </summary>
        public void FinalizeHand()
        {
            throw new NotImplementedException("Hand parsing comes with step 4 of 7");
        }
    }

    /// <summary>
    /// A player seated at a table.
    /// </summary>
    public class TablePlayer
    {
        public string Name { get; set; }
        public Player Player { get; set; }
        public string MyHoleCards { get; set; }
        public PlayerHand CurrentHand { get; set; }
    }

    /// <summary>
    /// What a player did in a hand and what he held.
    /// </summary>
    public class PlayerHand
    {
        public Hand Hand { get; set; }
        public TablePlayer EnemyPlayer { get; set; }
        public ExactPreflopPosition ExactPosition { get; set; }
        public int DistanceFromButton { get; set; }
        public HolecardClassifications HoleCards { get; set; }
        public PlayerHandStats Stats { get; set; } = new PlayerHandStats();
        public List<PreflopAction> PreFlopActions { get; set; } = new List<PreflopAction>();
        public List<PostflopAction> FlopActions { get; set; } = new List<PostflopAction>();
        public List<PostflopAction> TurnActions { get; set; } = new List<PostflopAction>();
        public List<PostflopAction> RiverActions { get; set; } = new List<PostflopAction>();
        public HandClassifications FlopHandClassification { get; set; }
        public HandClassifications TurnHandClassification { get; set; }
        public HandClassifications RiverHandClassification { get; set; }
        public string TurnHandDescription { get; set; } = "";
        public decimal FlopHandStrength { get; set; }
        public decimal TurnHandStrength { get; set; }
        public decimal RiverHandStrength { get; set; }
        public int FlopStraightOuts { get; set; }
        public int TurnStraightOuts { get; set; }
        public bool IsFlopImplicitStrength { get; set; }
        public bool IsFlopImplicitWeakness { get; set; }
        public bool IsTurnImplicitStrength { get; set; }
        public bool IsTurnImplicitWeakness { get; set; }
        public bool IsRiverImplicitStrength { get; set; }
        public bool IsRiverImplicitWeakness { get; set; }
    }

    /// <summary>
    /// A player's money and showdown in one hand.
    /// </summary>
    public class PlayerHandStats
    {
        public decimal NetAmount { get; set; }
        public int ShowedDown { get; set; }
    }

    /// <summary>
    /// A player's preflop action and the action at the table it answered.
    /// </summary>
    public class PreflopAction
    {
        public PreflopActions MyAction { get; set; }
        public TableActions MyReaction { get; set; }
        public decimal PotRatio { get; set; }
    }

    /// <summary>
    /// A player's postflop action.
    /// </summary>
    public class PostflopAction
    {
        public PostflopActions MyAction { get; set; }
        public TableActions MyReaction { get; set; }
        public decimal PotRatio { get; set; }
        public bool IsInPosition { get; set; }
    }

    /// <summary>
    /// The implicit strength and weakness a note was earned with, per street.
    /// </summary>
    public class ImplicitStrengthStatutes
    {
        public bool IsFlopImplicitStrength { get; set; }
        public bool IsFlopImplicitWeakness { get; set; }
        public bool IsTurnImplicitStrength { get; set; }
        public bool IsTurnImplicitWeakness { get; set; }
        public bool IsRiverImplicitStrength { get; set; }
        public bool IsRiverImplicitWeakness { get; set; }
    }

    /// <summary>
    /// Two or more cards written as "Ah Kd".
    /// </summary>
    public class Cards
    {
        public Cards(string cards)
        {
            throw new NotImplementedException("Hand parsing comes with step 4 of 7");
        }

        public string ToShortString()
        {
            throw new NotImplementedException("Hand parsing comes with step 4 of 7");
        }
    }

    /// <summary>
    /// The texture of a board on each street.
    /// </summary>
    public class BoardTextures
    {
        public HighCard flopHighCard { get; set; }
        public HighCard flopSecondHighCard { get; set; }
        public HighCard flopThirdHighCard { get; set; }
        public HighCard turnHighCard { get; set; }
        public HighCard turnSecondHighCard { get; set; }
        public HighCard turnThirdHighCard { get; set; }
        public HighCard riverHighCard { get; set; }
        public HighCard riverSecondHighCard { get; set; }
        public HighCard riverThirdHighCard { get; set; }
        public FlopBoardPairings FlopBoardPairing { get; set; }
        public BoardPairings DetailTurnBoardPairing { get; set; }
        public BoardPairings DetailRiverBoardPairing { get; set; }
        public FlushDraws flopflushDraw { get; set; }
        public FlushDraws TurnflushDraw { get; set; }
        public FlushDraws RiverflushDraw { get; set; }
        public StraightDraws DetailFlopStraightDraw { get; set; }
        public StraightDraws DetailTurnStraightDraw { get; set; }
        public StraightDraws DetailRiverStraightDraw { get; set; }

        /// <summary>
        /// Works out the texture of a board given as its cards, e.g. "Ah Kd 7c 2s".
        /// </summary>
        public void UpdateTexture(string board)
        {
            throw new NotImplementedException("Hand parsing comes with step 4 of 7");
        }
    }

    /// <summary>
    /// Makes board textures.
    /// </summary>
    public static class BoardTexture
    {
        public static BoardTextures CreateBoardTexture(string board)
        {
            BoardTextures texture = new BoardTextures();
            texture.UpdateTexture(board);
            return texture;
        }
    }
}

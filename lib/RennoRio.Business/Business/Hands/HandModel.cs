using System;
using System.Collections.Generic;
using System.Linq;
using RennoRio.Business.Database;
using RennoRio.Business.Tables;

namespace RennoRio.Business
{
    /// <summary>
    /// The preflop hole cards classes (hold'em; Unknown for Omaha or unknown cards):
    /// Premium AA KK QQ AK; Strong JJ TT AQ AJs KQs; Medium 99-77 ATs AJo KJs KQo QJs JTs;
    /// Speculative 66-22 and suited hands that hold an ace, are connected or one-gapped, or are both ten or higher;
    /// Weak everything else.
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
    /// money. Amounts are in the hand's money (chips for tournaments); "BB" members are in big blinds.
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

        /// <summary>
        /// Total put in by all players (antes and blinds included), less uncalled bets returned; rake is not taken off.
        /// </summary>
        public decimal PotSize { get; set; }
        public string HeroName { get; set; }

        /// <summary>
        /// The hero's hole cards, e.g. "Ah Kd" (empty when the text shows none).
        /// </summary>
        public string HeroCards { get; set; }

        /// <summary>
        /// The three flop cards, e.g. "2c 7d Jh"; TurnBoard and RiverBoard hold only the turn or river card.
        /// </summary>
        public string FlopBoard { get; set; }
        public string TurnBoard { get; set; }
        public string RiverBoard { get; set; }

        /// <summary>
        /// Players still in (not folded) when the street was dealt; 0 when the street was not dealt.
        /// </summary>
        public int PlayersSawFlop { get; set; }
        public int PlayersSawTurn { get; set; }
        public int PlayersSawRiver { get; set; }

        /// <summary>
        /// The largest effective stack at the start of the flop, in big blinds (0 without flop).
        /// </summary>
        public decimal FlopEffectiveStack { get; set; }
        public BoardTextures BoardTexture { get; set; }

        /// <summary>
        /// The players dealt in (sitting-out players are left out), by name.
        /// </summary>
        public Dictionary<string, TablePlayer> PlayersByName { get; set; } = new Dictionary<string, TablePlayer>();

        /// <summary>
        /// "Heads up", "Short", "Medium" or "Full", from the players dealt in.
        /// </summary>
        public string GameSize { get; set; }

        /// <summary>
        /// The seat number of the button.
        /// </summary>
        public int ButtonSeat { get; set; }

        /// <summary>
        /// Number of players dealt in.
        /// </summary>
        public int PlayersDealt { get; set; }

        /// <summary>
        /// GameSize as a GameSizes value: HeadsUp (2 players), Short (3-6), Medium (7-8), Full (9-10).
        /// </summary>
        public GameSizes GameSizeClass { get; set; }

        /// <summary>
        /// The players dealt in, in seat order starting after the button: small blind first, button last
        /// (heads up: big blind, then the button, who posts the small blind). This is the postflop acting order.
        /// </summary>
        public List<TablePlayer> Players { get; set; } = new List<TablePlayer>();

        /// <summary>
        /// Every action of the hand in the order taken (antes, blinds, bets...); FinalizeHand fills in each
        /// action's context (pot, bet faced, stack, ratios).
        /// </summary>
        public List<TableAction> Actions { get; set; } = new List<TableAction>();

        /// <summary>
        /// The player who made the last preflop raise; null when nobody raised.
        /// </summary>
        public TablePlayer LastPreflopRaiser { get; set; }

        /// <summary>
        /// True when two or more players were still in at the end of the hand.
        /// </summary>
        public bool IsShowdown { get; set; }

        /// <summary>
        /// The whole board, e.g. "2c 7d Jh Qs 3c" ("" before the flop).
        /// </summary>
        public string Board
        {
            get { return string.Join(" ", new[] { FlopBoard, TurnBoard, RiverBoard }.Where(b => !string.IsNullOrEmpty(b))); }
        }

        /// <summary>
        /// The actions taken on one street, in order.
        /// </summary>
        public List<TableAction> GetActions(ActionStreets street)
        {
            return Actions.Where(a => a.Street == street).ToList();
        }

        /// <summary>
        /// Works out, once every line is read, what the hand's numbers depend on: positions, who
        /// saw each street, board textures, made hands and each player's results. Can be run again:
        /// everything it sets is worked out afresh from the actions, seats, board, shown cards and winnings.
        /// </summary>
        public void FinalizeHand()
        {
            if (!PlayersByName.Values.Any(p => p.CurrentHand != null))
                throw new NonFatalException("No player is dealt in: the text is not a whole hand history.");
            HandReplay.Run(this);
        }
    }

    /// <summary>
    /// A player seated at a table.
    /// </summary>
    public class TablePlayer
    {
        public string Name { get; set; }
        public Player Player { get; set; }

        /// <summary>
        /// Hole cards when known, e.g. "Ah Kd" (Omaha: four cards), otherwise empty.
        /// </summary>
        public string MyHoleCards { get; set; }

        /// <summary>
        /// The player's part in the current hand; null when he was seated but not dealt in.
        /// </summary>
        public PlayerHand CurrentHand { get; set; }

        /// <summary>
        /// Seat number at the table.
        /// </summary>
        public int Seat { get; set; }

        /// <summary>
        /// Chips in front of the player when the hand started.
        /// </summary>
        public decimal Stack { get; set; }
    }

    /// <summary>
    /// What a player did in a hand and what he held. Per-street arrays are indexed by (int)ActionStreets
    /// (0 preflop, 1 flop, 2 turn, 3 river).
    /// </summary>
    public class PlayerHand
    {
        public Hand Hand { get; set; }

        /// <summary>
        /// The opponent the player fought: among the others still in at the player's last action, the last one
        /// to bet or raise, else the one who put the most in; null when nobody was left.
        /// </summary>
        public TablePlayer EnemyPlayer { get; set; }

        /// <summary>
        /// The seat by order from the button: Button, then counting back Cutoff, MiddlePositionThree,
        /// MiddlePositionTwo, MiddlePosition (distances 1-4), the first seat after the big blind is always
        /// UnderTheGun and the next ones UnderTheGunPlusOne/PlusTwo; the two seats after the button are
        /// SmallBlind and BigBlind. Heads up: Button (who posts the small blind) and BigBlind.
        /// </summary>
        public ExactPreflopPosition ExactPosition { get; set; }

        /// <summary>
        /// Seats counted back from the button among the players dealt: button 0, cutoff 1, ... under the gun
        /// n-3, big blind n-2, small blind n-1 (n players dealt; heads up the big blind is 1).
        /// </summary>
        public int DistanceFromButton { get; set; }
        public HolecardClassifications HoleCards { get; set; }
        public PlayerHandStats Stats { get; set; } = new PlayerHandStats();

        /// <summary>
        /// The player's preflop actions in order, blind posts included (PostSmall/PostBig, or PostDead for a post
        /// out of the blinds); a fold is None.
        /// </summary>
        public List<PreflopAction> PreFlopActions { get; set; } = new List<PreflopAction>();

        /// <summary>
        /// The player's flop actions in order (a fold is None); likewise TurnActions and RiverActions.
        /// </summary>
        public List<PostflopAction> FlopActions { get; set; } = new List<PostflopAction>();
        public List<PostflopAction> TurnActions { get; set; } = new List<PostflopAction>();
        public List<PostflopAction> RiverActions { get; set; } = new List<PostflopAction>();

        /// <summary>
        /// Made hand or draw on the flop (see HandEvaluator.Classify). With unknown cards: ImplicitStrength or
        /// ImplicitWeakness from the street's actions, else Unknown.
        /// </summary>
        public HandClassifications FlopHandClassification { get; set; }
        public HandClassifications TurnHandClassification { get; set; }
        public HandClassifications RiverHandClassification { get; set; }
        public string TurnHandDescription { get; set; } = "";

        /// <summary>
        /// 0-100: the share of the other two-card holdings the hand beats on that board (ties count half),
        /// rounded to a whole number (see HandEvaluator.GetStrength); 0 when cards or board are unknown.
        /// </summary>
        public decimal FlopHandStrength { get; set; }
        public decimal TurnHandStrength { get; set; }
        public decimal RiverHandStrength { get; set; }

        /// <summary>
        /// Cards left in the deck that would give the player a straight he has not got (4 per missing rank).
        /// </summary>
        public int FlopStraightOuts { get; set; }
        public int TurnStraightOuts { get; set; }

        /// <summary>
        /// Implicit strength on a street: the player raised, or called a raise. Implicit weakness: he acted but
        /// put nothing in (only checked and/or folded).
        /// </summary>
        public bool IsFlopImplicitStrength { get; set; }
        public bool IsFlopImplicitWeakness { get; set; }
        public bool IsTurnImplicitStrength { get; set; }
        public bool IsTurnImplicitWeakness { get; set; }
        public bool IsRiverImplicitStrength { get; set; }
        public bool IsRiverImplicitWeakness { get; set; }

        /// <summary>
        /// The seated player this hand belongs to.
        /// </summary>
        public TablePlayer TablePlayer { get; set; }

        /// <summary>
        /// The hole cards' name among the 169 hold'em starting hands, e.g. "AKs", "QQ", "72o" ("" when unknown
        /// or not hold'em).
        /// </summary>
        public string HoleCardsName { get; set; } = "";
        public bool IsHero { get; set; }
        public int PlayersDealt { get; set; }

        /// <summary>
        /// Chips at the start of the hand, in big blinds, and its class.
        /// </summary>
        public decimal StackSizeInBigBlinds { get; set; }
        public StackSizes StackSize { get; set; }

        /// <summary>
        /// Per street: the smaller of the player's stack and the biggest other stack still in, at the start of
        /// the street, in big blinds (0 when the player was not in or nobody else was).
        /// </summary>
        public decimal[] EffectiveStack { get; set; } = new decimal[4];

        /// <summary>
        /// Per street: the player was still in when the street was dealt (preflop: always).
        /// </summary>
        public bool[] SawStreet { get; set; } = new bool[4];

        /// <summary>
        /// Per postflop street: the player acts last among those who saw the street (preflop: false).
        /// </summary>
        public bool[] IsInPosition { get; set; } = new bool[4];

        /// <summary>
        /// Per street: more than two players saw it.
        /// </summary>
        public bool[] IsMultiway { get; set; } = new bool[4];

        /// <summary>
        /// Per street: the player went all-in with an action on that street.
        /// </summary>
        public bool[] IsAllIn { get; set; } = new bool[4];

        /// <summary>
        /// Per street: the player's first bet or raise, as his street total ("raise to") in big blinds (0 if none),
        /// and that action's chips over the pot before it.
        /// </summary>
        public decimal[] BetSize { get; set; } = new decimal[4];
        public decimal[] BetPotRatio { get; set; } = new decimal[4];

        /// <summary>
        /// The player made the last preflop raise.
        /// </summary>
        public bool IsLastPreflopRaiser { get; set; }

        /// <summary>
        /// Everybody before the player's first preflop action (blind posts aside) folded.
        /// </summary>
        public bool IsFoldedToPreflop { get; set; }

        /// <summary>
        /// The player's first preflop raise: raise-to over the bet it raised (an open to 3 BB is 3.0; 0 if none).
        /// </summary>
        public decimal PreflopRaiseRatio { get; set; }

        /// <summary>
        /// Raise-to of the player's open raise, and of his first re-raise (3-bet or more), in big blinds (0 if none).
        /// </summary>
        public decimal OpenRaiseSize { get; set; }
        public decimal ReraiseSize { get; set; }

        public bool IsButton { get { return ExactPosition == ExactPreflopPosition.Button; } }
        public bool IsSmallBlind { get { return ExactPosition == ExactPreflopPosition.SmallBlind; } }
        public bool IsBigBlind { get { return ExactPosition == ExactPreflopPosition.BigBlind; } }

        /// <summary>
        /// The player's own table actions on a street, in order.
        /// </summary>
        public List<TableAction> GetTableActions(ActionStreets street)
        {
            return Hand == null ? new List<TableAction>() : Hand.Actions.Where(a => a.Street == street && a.Player == TablePlayer).ToList();
        }
    }

    /// <summary>
    /// A player's money and showdown in one hand.
    /// </summary>
    public class PlayerHandStats
    {
        /// <summary>
        /// Won minus put in.
        /// </summary>
        public decimal NetAmount { get; set; }

        /// <summary>
        /// 1 when the player was still in at the end of a hand that two or more players finished, else 0.
        /// </summary>
        public int ShowedDown { get; set; }

        /// <summary>
        /// Chips collected from the pot(s), as the text gives them.
        /// </summary>
        public decimal Won { get; set; }

        /// <summary>
        /// Chips put in (antes and blinds included) less any uncalled bet returned.
        /// </summary>
        public decimal PutIn { get; set; }
    }

    /// <summary>
    /// A player's preflop action and the table action it was (MyReaction: Raise, Call, Fold...).
    /// </summary>
    public class PreflopAction
    {
        public PreflopActions MyAction { get; set; }
        public TableActions MyReaction { get; set; }

        /// <summary>
        /// Chips the action put in over the pot before it.
        /// </summary>
        public decimal PotRatio { get; set; }
    }

    /// <summary>
    /// A player's postflop action and the table action it was. Sizes: a bet of at most one big blind is Min,
    /// else by chips over pot: Small under 0.45, Medium under 0.8, Pot up to 1.1, Over above. A raise to at most
    /// twice the bet is Min, else sized by the raise increment over the pot after calling.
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
    /// Two or more cards written as "Ah Kd" (also read: "10h", comma separators, and suit-first "HA"/"D10").
    /// </summary>
    public class Cards
    {
        /// <summary>
        /// Card codes: rank * 4 + suit, rank 0 = deuce .. 12 = ace, suit 0..3 = c d h s.
        /// </summary>
        public int[] Codes { get; private set; }

        public Cards(string cards)
        {
            Codes = (cards ?? "").Split(new[] { ' ', ',', '[', ']' }, StringSplitOptions.RemoveEmptyEntries).Select(Parse).ToArray();
        }

        /// <summary>
        /// The code of one card; NonFatalException when the text is no card.
        /// </summary>
        public static int Parse(string card)
        {
            string t = card.Trim().Replace("10", "T");
            if (t.Length == 2 && HandEvaluator.SuitChars.IndexOf(char.ToLower(t[0])) >= 0 && HandEvaluator.RankChars.IndexOf(char.ToUpper(t[1])) >= 0)
                t = t.Substring(1) + t.Substring(0, 1);
            int r = t.Length == 2 ? HandEvaluator.RankChars.IndexOf(char.ToUpper(t[0])) : -1, s = t.Length == 2 ? HandEvaluator.SuitChars.IndexOf(char.ToLower(t[1])) : -1;
            if (r < 0 || s < 0)
                throw new NonFatalException("\"" + card + "\" is not a card; write cards as rank and suit, e.g. Ah Td 7c");
            return r * 4 + s;
        }

        /// <summary>
        /// "Ah" for a card code.
        /// </summary>
        public static string Name(int code)
        {
            return "" + HandEvaluator.RankChars[code >> 2] + HandEvaluator.SuitChars[code & 3];
        }

        public override string ToString()
        {
            return string.Join(" ", Codes.Select(Name));
        }

        /// <summary>
        /// Two cards: the starting hand's name ("AKs", "QQ", "72o"); more cards: the ranks high to low, then
        /// "ds" (two suits twice), "ss" (one suit at least twice) or "r" (rainbow), e.g. "AKQJds".
        /// </summary>
        public string ToShortString()
        {
            string ranks = new string(Codes.Select(c => c >> 2).OrderByDescending(r => r).Select(r => HandEvaluator.RankChars[r]).ToArray());
            int pairs = Codes.GroupBy(c => c & 3).Count(g => g.Count() >= 2);
            if (Codes.Length == 2)
                return ranks[0] == ranks[1] ? ranks : ranks + (pairs > 0 ? "s" : "o");
            return ranks + (pairs >= 2 ? "ds" : pairs == 1 ? "ss" : "r");
        }
    }

    /// <summary>
    /// The texture of a board on each street. High cards: the board's cards high to low (pairs counted
    /// twice), Ace/King/Queen/Jack or None below a jack. Pairing from rank counts. Flush draws: most cards of
    /// one suit (one is None). Straight draws: most distinct ranks within a five-rank span, ace low too
    /// (None, Two, Three, Four, Five); the Gutshot/OpenEnd kinds are not produced for boards.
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
        /// Works out the texture of a board given as its cards, e.g. "Ah Kd 7c 2s": the flop from the first
        /// three cards, the turn from four, the river from five (as many streets as there are cards).
        /// </summary>
        public void UpdateTexture(string board)
        {
            int[] cards = new Cards(board).Codes;
            for (int n = 3; n <= Math.Min(5, cards.Length); n++)
            {
                int[] ranks = cards.Take(n).Select(c => c >> 2).OrderByDescending(r => r).ToArray();
                HighCard[] high = ranks.Take(3).Select(r => r >= 9 ? (HighCard)(r - 8) : HighCard.None).ToArray();
                int[] counts = ranks.GroupBy(r => r).Select(g => g.Count()).OrderByDescending(c => c).ToArray();
                int suited = cards.Take(n).GroupBy(c => c & 3).Max(g => g.Count());
                int mask = ranks.Aggregate(0, (m, r) => m | 1 << r), low = (mask << 1) | ((mask >> 12) & 1);
                int connected = Enumerable.Range(0, 10).Max(i => HandEvaluator.BitCount((low >> i) & 31));
                FlushDraws flush = suited < 2 ? FlushDraws.None : (FlushDraws)(suited - 1);
                StraightDraws straight = connected < 2 ? StraightDraws.None : (StraightDraws)(connected - 1);
                BoardPairings pairing = counts[0] == 4 ? BoardPairings.Quads : counts[0] == 3 ? (counts.Length > 1 && counts[1] >= 2 ? BoardPairings.FullHouse : BoardPairings.Trips)
                    : counts[0] == 2 ? (counts.Length > 1 && counts[1] == 2 ? BoardPairings.TwoPair : BoardPairings.OnePair) : BoardPairings.None;
                if (n == 3)
                {
                    flopHighCard = high[0]; flopSecondHighCard = high[1]; flopThirdHighCard = high[2];
                    FlopBoardPairing = counts[0] == 3 ? FlopBoardPairings.Trips : counts[0] == 2 ? FlopBoardPairings.Paired : FlopBoardPairings.None;
                    flopflushDraw = flush; DetailFlopStraightDraw = straight;
                }
                else if (n == 4)
                {
                    turnHighCard = high[0]; turnSecondHighCard = high[1]; turnThirdHighCard = high[2];
                    DetailTurnBoardPairing = pairing; TurnflushDraw = flush; DetailTurnStraightDraw = straight;
                }
                else
                {
                    riverHighCard = high[0]; riverSecondHighCard = high[1]; riverThirdHighCard = high[2];
                    DetailRiverBoardPairing = pairing; RiverflushDraw = flush; DetailRiverStraightDraw = straight;
                }
            }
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

/*
 * Replays one hand's actions in order and fills the Hand and every dealt player's new PlayerHand
 * with positions, per-action context, preflop and postflop action classes, per-street facts and
 * made-hand classes. Run builds an instance: the constructor rotates the dealt players so the list
 * starts after the button, and Replay passes each action through Act, which updates both the
 * shared street state (pot, lastBet, level, raises) and the acting Seat. After the loop the
 * uncalled excess is taken back. Only then do Streets and Classify run, because they read the fold
 * points, per-street contributions and action lists that the loop built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoRio.Business.Tables;
using TA = RennoRio.Business.TableActions;
using PF = RennoRio.Business.PreflopActions;

namespace RennoRio.Business
{
    /// <summary>
    /// Replays a hand's actions (Hand.FinalizeHand): positions, money, each action's context and class,
    /// per-street facts, made hands and strengths. The uncalled part of the biggest contribution (over the
    /// second biggest) goes back to its player, whatever the text says about it.
    /// </summary>
    internal class HandReplay
    {
        /// <summary>
        /// Replay state of one dealt player. Committed is the amount put in on the current street
        /// and is reset at each street change. PutIn covers the whole hand, Stack is what remains,
        /// and Contrib is indexed by street from 0 (preflop) to 3 (river).
        /// </summary>
        class Seat
        {
            public TablePlayer P;
            public PlayerHand H;
            public decimal Committed, PutIn, Stack;
            public decimal[] Contrib = new decimal[4];
            /// <summary>
            /// FoldStreet 4 lies past the river index, so a seat that never folds passes every
            /// FoldStreet &gt;= st test. FoldIndex int.MaxValue passes every FoldIndex &gt;
            /// LastIndex test. RaiseLevel holds the number of the last preflop raise this seat
            /// made.
            /// </summary>
            public int FoldStreet = 4, FoldIndex = int.MaxValue, LastIndex = -1, LastAggression = -1, RaiseLevel;
            /// <summary>
            /// Checked and BetClass are per street and are cleared on a street change. Limped,
            /// ColdCalled and Acted are preflop flags that are never cleared.
            /// </summary>
            public bool Limped, ColdCalled, Checked, Acted;
            public string BetClass;
        }

        readonly Hand hand;
        readonly decimal bb;
        readonly List<Seat> seats;
        /// <summary>
        /// street is the index taken from TableAction.Street. level counts bets and raises on the
        /// current street, with the big blind counting as 1. raises counts only preflop raises and
        /// is never reset.
        /// </summary>
        int street, level, raises;
        decimal pot, lastBet, lastRaiseRatio;
        bool lastRaiseAllIn, anyVoluntary;
        /// <summary>
        /// Size class of the last bet or raise on the street, read by Postflop to build "faced"
        /// names for later callers and raisers.
        /// </summary>
        string lastClass = "Min";

        internal static void Run(Hand hand)
        {
            new HandReplay(hand).Replay();
        }

        HandReplay(Hand hand)
        {
            this.hand = hand;
            // Falls back to 1 so the divisions by bb cannot divide by zero; the big-blind figures
            // then equal money amounts.
            bb = hand.BigBlind > 0 ? hand.BigBlind : 1;
            List<TablePlayer> dealt = hand.PlayersByName.Values.Where(p => p.CurrentHand != null).OrderBy(p => p.Seat).ToList();
            // The index of the first seat after the button, or 0 when none is higher, which wraps
            // to the lowest seat. Example: seats 1, 3, 5, 8 with the button on 5 give the order 8,
            // 1, 3, 5, so index 0 is the small blind and the last index is the button.
            int start = Math.Max(0, dealt.FindIndex(p => p.Seat > hand.ButtonSeat));
            hand.Players = dealt.Skip(start).Concat(dealt.Take(start)).ToList();
            int n = hand.PlayersDealt = hand.Players.Count;
            hand.GameSizeClass = n <= 2 ? GameSizes.HeadsUp : n <= 6 ? GameSizes.Short : n <= 8 ? GameSizes.Medium : GameSizes.Full;
            // Picks the name by the enum value minus one, so GameSizes must be numbered 1 to 4 in
            // this order.
            hand.GameSize = new[] { "Heads up", "Short", "Medium", "Full" }[(int)hand.GameSizeClass - 1];
            hand.LastPreflopRaiser = null;
            seats = hand.Players.Select((p, i) => new Seat { P = p, H = Reset(p, i, n), Stack = p.Stack }).ToList();
        }

        PlayerHand Reset(TablePlayer p, int i, int n)
        {
            // The initializer reads the old CurrentHand before the assignment replaces it, so Won
            // carries over into the fresh stats. The dealt filter guarantees that the old hand is
            // not null.
            PlayerHand h = p.CurrentHand = new PlayerHand { Hand = hand, TablePlayer = p, Stats = new PlayerHandStats { Won = p.CurrentHand.Stats.Won } };
            h.ExactPosition = Position(i, n);
            h.DistanceFromButton = n - 1 - i;
            h.PlayersDealt = n;
            h.IsHero = p.Name == hand.HeroName;
            h.StackSizeInBigBlinds = p.Stack / bb;
            h.StackSize = HandEvaluator.GetStackSize(h.StackSizeInBigBlinds);
            int[] cards = Known(p.MyHoleCards);
            h.HoleCardsName = hand.GameType == GameTypes.Omaha || cards == null ? "" : HandEvaluator.HoleCardsName(cards);
            h.HoleCards = HandEvaluator.HoleCardsClass(h.HoleCardsName);
            return h;
        }

        /// <summary>
        /// i counts from the small blind, d is the distance to the button and f the distance from
        /// UTG. With n = 9, i = 7 is the Cutoff (d = 1) and i = 3 is UTG+1. With n = 4, i = 2 is
        /// UTG because the UTG test comes before the Cutoff test. Heads up, the seat that is not
        /// the button is BigBlind.
        /// </summary>
        static ExactPreflopPosition Position(int i, int n)
        {
            int d = n - 1 - i, f = i - 2;
            if (d == 0) return ExactPreflopPosition.Button;
            if (n == 2 || i == 1) return ExactPreflopPosition.BigBlind;
            if (i == 0) return ExactPreflopPosition.SmallBlind;
            if (f == 0) return ExactPreflopPosition.UnderTheGun;
            if (d <= 4) return new[] { ExactPreflopPosition.Cutoff, ExactPreflopPosition.MiddlePositionThree, ExactPreflopPosition.MiddlePositionTwo, ExactPreflopPosition.MiddlePosition }[d - 1];
            return f == 1 ? ExactPreflopPosition.UnderTheGunPlusOne : ExactPreflopPosition.UnderTheGunPlusTwo;
        }

        static int[] Known(string cards)
        {
            // Cards containing "X", fewer than two codes or a NonFatalException while parsing all
            // count as unknown (null).
            if (string.IsNullOrWhiteSpace(cards) || cards.Contains("X")) return null;
            try { int[] c = new Cards(cards).Codes; return c.Length >= 2 ? c : null; }
            catch (NonFatalException) { return null; }
        }

        void Replay()
        {
            int index = 0;
            foreach (TableAction a in hand.Actions)
            {
                // Actions of players who were not dealt are skipped and take no index.
                Seat me = seats.FirstOrDefault(s => s.P.Name == a.PlayerName);
                if (me == null) continue;
                // Assumes the actions come in street order. A change of street clears the
                // street-level state, while raises and pot carry over.
                if ((int)a.Street != street)
                {
                    street = (int)a.Street; level = 0; lastBet = 0; lastClass = "Min";
                    foreach (Seat s in seats) { s.Committed = 0; s.Checked = false; s.BetClass = null; }
                }
                Act(a, me, index++);
            }
            List<Seat> byPut = seats.OrderByDescending(s => s.PutIn).ToList();
            // Only a single largest contributor gets money back; a tie for the top leaves
            // everything. Example: 100 against 60 returns 40 to the top seat, taken from its last
            // street with a positive contribution and from the pot.
            if (byPut.Count > 1 && byPut[0].PutIn > byPut[1].PutIn)
            {
                decimal back = byPut[0].PutIn - byPut[1].PutIn;
                byPut[0].PutIn -= back;
                byPut[0].Contrib[Array.FindLastIndex(byPut[0].Contrib, c => c > 0)] -= back;
                pot -= back;
            }
            hand.PotSize = pot;
            // A showdown needs at least two seats that never folded.
            hand.IsShowdown = seats.Count(s => s.FoldStreet == 4) >= 2;
            foreach (Seat s in seats)
            {
                s.H.Stats.PutIn = s.PutIn;
                s.H.Stats.NetAmount = s.H.Stats.Won - s.PutIn;
                s.H.Stats.ShowedDown = hand.IsShowdown && s.FoldStreet == 4 ? 1 : 0;
                s.H.IsLastPreflopRaiser = hand.LastPreflopRaiser == s.P;
                // Opponents who had not folded before this seat's last action are sorted with the
                // most recent aggressor first, then by the most money put in. The result is null
                // when no other seat qualifies.
                s.H.EnemyPlayer = seats.Where(o => o != s && o.FoldIndex > s.LastIndex).OrderByDescending(o => o.LastAggression).ThenByDescending(o => o.PutIn).Select(o => o.P).FirstOrDefault();
            }
            Streets();
            Classify();
        }

        static string Size(bool min, decimal ratio)
        {
            // Min overrides the ratio. Otherwise the bands are: under 0.45 Small, under 0.8
            // Medium, up to 1.1 Pot, above that Over. Example: 0.5 gives Medium.
            return min ? "Min" : ratio < 0.45m ? "Small" : ratio < 0.8m ? "Medium" : ratio <= 1.1m ? "Pot" : "Over";
        }

        void Act(TableAction a, Seat me, int index)
        {
            PlayerHand h = me.H;
            // Captures the state before this action changes it, so PotBefore and LastBet describe
            // what the player faced.
            a.Player = me.P; a.Index = index; a.BigBlind = bb; a.PotBefore = pot; a.LastBet = lastBet; a.BetLevel = level;
            a.StackBefore = me.Stack; a.ToCall = Math.Max(0, lastBet - me.Committed);
            if (a.Action == TA.AllInRaise) a.IsAllIn = true;
            if (a.Action != TA.Fold && a.Action != TA.Check)
            {
                // Derives the increment from a raise-to total. Example: 2 already committed and a
                // raise to 6 gives Amount 4.
                if (a.Amount == 0 && a.TotalBet > 0) a.Amount = a.TotalBet - me.Committed;
                // Caps the amount at the remaining stack and marks the action all-in. Example:
                // stack 30 and amount 50 give 30.
                if (a.Amount >= me.Stack && me.Stack > 0) { a.Amount = me.Stack; a.IsAllIn = true; }
            }
            if (a.Action == TA.Call || a.Action == TA.Bet || a.Action == TA.Raise || a.Action == TA.AllInRaise)
                a.Action = me.Committed + a.Amount <= lastBet ? TA.Call : lastBet == 0 ? TA.Bet : a.IsAllIn ? TA.AllInRaise : TA.Raise;
            // A StartHand amount leaves the stack and reaches PutIn, Contrib and the pot, but not
            // Committed, and nothing else is recorded for it.
            bool dead = a.Action == TA.StartHand, raise = a.Action == TA.Bet || a.Action == TA.Raise || a.Action == TA.AllInRaise;
            if (!dead) me.Committed += a.Amount;
            a.TotalBet = me.Committed;
            me.Stack -= a.Amount; me.PutIn += a.Amount; me.Contrib[street] += a.Amount; pot += a.Amount;
            if (a.IsAllIn) h.IsAllIn[street] = true;
            if (dead) return;
            me.LastIndex = index;
            // A raise is Min when its raise-to is at most twice the bet faced, and otherwise its
            // increment is measured against the pot after calling. Example: pot 10 including a bet
            // of 5, raise to 20: (20-5)/(10+5)=1, which is Pot. The 0.01 floor avoids dividing by
            // zero.
            string size = a.Action == TA.Bet ? Size(a.Amount <= bb, a.PotRatio) : Size(a.TotalBet <= 2 * a.LastBet, (a.TotalBet - a.LastBet) / Math.Max(0.01m, a.PotBefore + a.ToCall));
            if (street == 0)
            {
                // Checked before anyVoluntary is updated, so the player's own call or raise does
                // not count against him.
                if (a.Action != TA.PostSmallBlind && a.Action != TA.PostBigBlind && !me.Acted) { h.IsFoldedToPreflop = !anyVoluntary; me.Acted = true; }
                h.PreFlopActions.Add(new PreflopAction { MyAction = Preflop(a, me), MyReaction = a.Action, PotRatio = a.PotRatio });
                anyVoluntary |= raise || a.Action == TA.Call;
            }
            else
                new[] { null, h.FlopActions, h.TurnActions, h.RiverActions }[street].Add(new PostflopAction { MyAction = Postflop(a, me, size), MyReaction = a.Action, PotRatio = a.PotRatio });
            if (raise)
            {
                // Only the street's first bet or raise sets the recorded size.
                if (h.BetSize[street] == 0) { h.BetSize[street] = a.TotalBet / bb; h.BetPotRatio[street] = a.PotRatio; }
                lastBet = a.TotalBet; level++; lastClass = size; me.LastAggression = index;
                // Preflop classes the action before this block runs, so it sees the counts from
                // before it. LastPreflopRaiser ends at the last raiser.
                if (street == 0) { raises++; lastRaiseRatio = a.LastBetRatio; lastRaiseAllIn = a.IsAllIn; hand.LastPreflopRaiser = me.P; }
            }
            else if (a.Action == TA.PostSmallBlind || a.Action == TA.PostBigBlind)
            {
                lastBet = Math.Max(lastBet, a.TotalBet);
                // The big blind makes level at least 1, so the first preflop raise reaches level
                // 2, as facing a raise does postflop.
                if (a.Action == TA.PostBigBlind) level = Math.Max(level, 1);
            }
            else if (a.Action == TA.Fold) { me.FoldStreet = street; me.FoldIndex = index; }
        }

        /// <summary>
        /// Preflop classes (raises = raises before the action, the blinds not counted): a call with no raise is
        /// PostSmallComplete (small blind) or OpenLimp (also behind limpers); facing raises: OpenRaiseCall,
        /// ThreeBetCall, LimpCall, ColdCallColdCall (second call), CallNBet, ColdCallThreeBet, or a cold call of
        /// the open: OverBet (all-in or raise-to over 5 times the bet), MinRaise (at most 2 times), Raise.
        /// Raises: LimpRaise after a limp; opens: OpenShove (all-in), OpenMinRaise (at most 2x), OpenOverBet
        /// (over 5x), OpenRaise; 3-bets: ThreeMinBet (at most 2x), ThreeOverBet (all-in or over 4x), ThreeBet;
        /// 4-bets: OpenRaiseFourBet, ColdCallThenFourBet, FourBet; then NBet.
        /// </summary>
        PF Preflop(TableAction a, Seat me)
        {
            PlayerHand h = me.H;
            // Heads up, the button counts as the small blind.
            bool sb = h.ExactPosition == ExactPreflopPosition.SmallBlind || seats.Count == 2 && h.IsButton;
            switch (a.Action)
            {
                case TA.PostSmallBlind: return sb ? PF.PostSmall : PF.PostDead;
                case TA.PostBigBlind: return h.IsBigBlind ? PF.PostBig : PF.PostDead;
                case TA.Check: return PF.Check;
                case TA.Fold: return PF.None;
                case TA.Call:
                    // Only the small blind's first unraised call is a completion; later calls, and
                    // calls by other seats, are limps.
                    if (raises == 0) { bool complete = sb && !me.Limped; me.Limped = true; return complete ? PF.PostSmallComplete : PF.OpenLimp; }
                    if (me.RaiseLevel == 1 && raises == 2) return PF.OpenRaiseCall;
                    if (me.RaiseLevel == 2 && raises == 3) return PF.ThreeBetCall;
                    if (me.Limped) return PF.LimpCall;
                    if (me.ColdCalled) return PF.ColdCallColdCall;
                    if (me.RaiseLevel > 0 || raises >= 3) return PF.CallNBet;
                    // Set before the sub-class is chosen, so this seat's next call returns
                    // ColdCallColdCall.
                    me.ColdCalled = true;
                    if (raises == 2) return PF.ColdCallThreeBet;
                    return lastRaiseAllIn || lastRaiseRatio > 5 ? PF.ColdCallOverBet : lastRaiseRatio <= 2 ? PF.ColdCallMinRaise : PF.ColdCallRaise;
                default:
                    int r = raises + 1;
                    decimal ratio = a.LastBetRatio;
                    // Keeps the ratio of the first preflop raise; OpenRaiseSize and ReraiseSize
                    // are likewise set once.
                    if (h.PreflopRaiseRatio == 0) h.PreflopRaiseRatio = ratio;
                    if (r == 1) h.OpenRaiseSize = a.TotalBet / bb;
                    else if (h.ReraiseSize == 0) h.ReraiseSize = a.TotalBet / bb;
                    PF result = me.Limped && me.RaiseLevel == 0 ? PF.LimpRaise
                        : r == 1 ? (a.IsAllIn ? PF.OpenShove : ratio <= 2 ? PF.OpenMinRaise : ratio > 5 ? PF.OpenOverBet : PF.OpenRaise)
                        : r == 2 ? (ratio <= 2 ? PF.ThreeMinBet : a.IsAllIn || ratio > 4 ? PF.ThreeOverBet : PF.ThreeBet)
                        : r == 3 ? (me.RaiseLevel == 1 ? PF.OpenRaiseFourBet : me.ColdCalled ? PF.ColdCallThenFourBet : PF.FourBet) : PF.NBet;
                    // Stored after the class is chosen, so the tests above compare with this
                    // seat's previous raise.
                    me.RaiseLevel = r;
                    return result;
            }
        }

        /// <summary>
        /// Postflop classes (sizes as in PostflopAction; "faced" = the size of the last bet or raise on the
        /// street): Check; a bet by its size; a call after checking: CheckCall+faced (CheckCallNBet facing a
        /// raise); after betting: MinBetCall/MediumBetCall/PotBetCall by the own bet (Small counts Medium,
        /// Over counts Pot); else Call+faced, or CallN+faced facing a raise. Raises alike: CheckMinRaise/
        /// CheckPotRaise/CheckOverRaise (CheckNRaise facing a raise), MinBetRaise/MediumBetRaise/PotBetRaise,
        /// size+Raise+faced, RaiseN+faced. A fold is None.
        /// </summary>
        PostflopActions Postflop(TableAction a, Seat me, string size)
        {
            // Builds enum names from strings, so every combination produced must exist in
            // PostflopActions, or Enum.Parse throws.
            Func<string, PostflopActions> p = s => (PostflopActions)Enum.Parse(typeof(PostflopActions), s);
            // Collapses the seat's own bet class: Small and Medium become Medium, and Pot, Over or
            // anything else become Pot.
            string own = me.BetClass == "Min" ? "Min" : me.BetClass == "Small" || me.BetClass == "Medium" ? "Medium" : "Pot";
            switch (a.Action)
            {
                case TA.Check: me.Checked = true; return PostflopActions.Check;
                case TA.Bet: me.BetClass = size; return p(size + "Bet");
                case TA.Call:
                    // level <= 1 means only the first bet has been faced. Example: a check
                    // followed by a call of a Pot bet gives CheckCallPotBet.
                    return me.Checked ? (level <= 1 ? p("CheckCall" + lastClass + "Bet") : PostflopActions.CheckCallNBet)
                        : me.BetClass != null ? p(own + "BetCall") : p((level <= 1 ? "Call" : "CallN") + lastClass + "Bet");
                case TA.Raise:
                case TA.AllInRaise:
                    // A check-raise keeps Min or Over as its size name; Small, Medium and Pot all
                    // become Pot.
                    return me.Checked ? (level <= 1 ? p("Check" + (size == "Min" || size == "Over" ? size : "Pot") + "Raise") : PostflopActions.CheckNRaise)
                        : me.BetClass != null ? p(own + "BetRaise") : p(level <= 1 ? size + "Raise" + lastClass + "Bet" : "RaiseN" + lastClass + "Bet");
                default: return PostflopActions.None;
            }
        }

        void Streets()
        {
            string[] boards = { "-", hand.FlopBoard, hand.TurnBoard, hand.RiverBoard };
            for (int st = 0; st < 4; st++)
            {
                // Preflop always counts as seen, and a later street counts only when its board
                // text is present. A seat that folds on a street still saw it.
                List<Seat> inHand = string.IsNullOrEmpty(boards[st]) ? new List<Seat>() : seats.Where(s => s.FoldStreet >= st).ToList();
                // Stack at the start of street st: the starting stack minus contributions on
                // earlier streets, after the uncalled refund.
                Func<Seat, decimal> stack = s => s.P.Stack - s.Contrib.Take(st).Sum();
                foreach (Seat s in inHand)
                {
                    PlayerHand h = s.H;
                    h.SawStreet[st] = true;
                    h.IsMultiway[st] = inHand.Count > 2;
                    h.IsInPosition[st] = st > 0 && s == inHand.Last();
                    // The smaller of the seat's own stack and the largest opponent's stack, in big
                    // blinds. Example: 100 against 40 and 250 with bb 2 gives 50. A lone seat gets
                    // 0.
                    h.EffectiveStack[st] = Math.Min(stack(s), inHand.Where(o => o != s).Select(stack).DefaultIfEmpty(0).Max()) / bb;
                    if (st > 0)
                        new[] { null, h.FlopActions, h.TurnActions, h.RiverActions }[st].ForEach(pa => pa.IsInPosition = h.IsInPosition[st]);
                }
            }
            hand.PlayersSawFlop = seats.Count(s => s.H.SawStreet[1]);
            hand.PlayersSawTurn = seats.Count(s => s.H.SawStreet[2]);
            hand.PlayersSawRiver = seats.Count(s => s.H.SawStreet[3]);
            hand.FlopEffectiveStack = seats.Select(s => s.H.EffectiveStack[1]).DefaultIfEmpty(0).Max();
        }

        void Classify()
        {
            // An unknown board acts as empty, so only the action-based classes can apply.
            int[] board = Known(hand.Board) ?? new int[0];
            hand.BoardTexture = board.Length >= 3 ? BoardTexture.CreateBoardTexture(hand.Board) : new BoardTextures();
            for (int st = 1; st <= 3; st++)
            {
                // Computed at most once per street and shared by the seats, since it depends only
                // on the board.
                List<int[]> holdings = null;
                foreach (Seat s in seats)
                {
                    PlayerHand h = s.H;
                    List<TableAction> mine = h.GetTableActions((ActionStreets)st);
                    // Strong means raising, or calling at level 2 or above, that is, calling a
                    // raise. Weak needs at least one action, all of them checks or folds.
                    bool strong = mine.Any(a => a.Action == TA.Raise || a.Action == TA.AllInRaise || a.Action == TA.Call && a.BetLevel >= 2);
                    bool weak = mine.Count > 0 && mine.All(a => a.Action == TA.Check || a.Action == TA.Fold);
                    HandClassifications cls = HandClassifications.Unknown;
                    decimal strength = 0;
                    int outs = 0;
                    int[] hole = Known(s.P.MyHoleCards);
                    // board.Take(st + 2) gives 3, 4 and 5 cards for the flop, turn and river;
                    // without enough board cards or known hole cards, only the action-based class
                    // applies.
                    if (hole != null && board.Length >= st + 2)
                    {
                        int[] b = board.Take(st + 2).ToArray();
                        holdings = holdings ?? HandEvaluator.Holdings(b);
                        cls = HandEvaluator.Classify(hole, b, holdings, out outs);
                        strength = HandEvaluator.Strength(hole, b, holdings);
                    }
                    else if (h.SawStreet[st])
                        cls = strong ? HandClassifications.ImplicitStrength : weak ? HandClassifications.ImplicitWeakness : HandClassifications.Unknown;
                    if (st == 1) { h.FlopHandClassification = cls; h.FlopHandStrength = strength; h.FlopStraightOuts = outs; h.IsFlopImplicitStrength = strong; h.IsFlopImplicitWeakness = weak; }
                    if (st == 2) { h.TurnHandClassification = cls; h.TurnHandStrength = strength; h.TurnStraightOuts = outs; h.IsTurnImplicitStrength = strong; h.IsTurnImplicitWeakness = weak; h.TurnHandDescription = cls.ToString(); }
                    // The river stores no straight outs.
                    if (st == 3) { h.RiverHandClassification = cls; h.RiverHandStrength = strength; h.IsRiverImplicitStrength = strong; h.IsRiverImplicitWeakness = weak; }
                }
            }
        }
    }
}

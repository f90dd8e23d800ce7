using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoRio.Business
{
    /// <summary>
    /// A plain poker hand evaluator and the classifications the hand model is built on. Cards are codes as in
    /// Cards.Codes; the string methods take cards written as "Ah Kd".
    /// </summary>
    public static class HandEvaluator
    {
        internal const string RankChars = "23456789TJQKA", SuitChars = "cdhs";
        static readonly string[] Premium = { "AA", "KK", "QQ", "AKs", "AKo" }, Strong = { "JJ", "TT", "AQs", "AQo", "AJs", "KQs" },
            Medium = { "99", "88", "77", "ATs", "AJo", "KJs", "KQo", "QJs", "JTs" };

        /// <summary>
        /// The value of the best five-card hand in 3 to 7 cards (higher is better): category (0 high card, 1 pair,
        /// 2 two pair, 3 trips, 4 straight, 5 flush, 6 full house, 7 quads, 8 straight flush) times 2^20, then the
        /// deciding ranks, 4 bits each.
        /// </summary>
        public static int Score(IList<int> cards)
        {
            int[] rc = new int[13], sc = new int[4], sm = new int[4];
            int mask = 0;
            foreach (int c in cards) { rc[c >> 2]++; sc[c & 3]++; sm[c & 3] |= 1 << (c >> 2); mask |= 1 << (c >> 2); }
            int fs = Array.IndexOf(sc, sc.Max()), sf = sc[fs] >= 5 ? StraightHigh(sm[fs]) : -1;
            if (sf >= 0) return Make(8, sf, -1, 0, rc);
            int quad = Highest(rc, 4, -1), trip = Highest(rc, 3, -1), full = trip >= 0 ? Highest(rc, 2, trip) : -1;
            if (quad >= 0) return Make(7, quad, -1, 1, rc);
            if (full >= 0) return Make(6, trip, full, 0, rc);
            if (sc[fs] >= 5)
            {
                int[] flush = new int[13];
                for (int r = 0; r < 13; r++) flush[r] = sm[fs] >> r & 1;
                return Make(5, -1, -1, 5, flush);
            }
            if (StraightHigh(mask) >= 0) return Make(4, StraightHigh(mask), -1, 0, rc);
            if (trip >= 0) return Make(3, trip, -1, 2, rc);
            int p1 = Highest(rc, 2, -1), p2 = p1 >= 0 ? Highest(rc, 2, p1) : -1;
            if (p2 >= 0) return Make(2, p1, p2, 1, rc);
            return p1 >= 0 ? Make(1, p1, -1, 3, rc) : Make(0, -1, -1, 5, rc);
        }

        /// <summary>
        /// Omaha: the best hand of exactly two hole cards and three board cards.
        /// </summary>
        public static int OmahaScore(int[] hole, int[] board)
        {
            int best = -1;
            foreach (int[] two in Pairs(hole))
                for (int a = 0; a < board.Length; a++)
                    for (int b = a + 1; b < board.Length; b++)
                        for (int c = b + 1; c < board.Length; c++)
                            best = Math.Max(best, Score(new[] { two[0], two[1], board[a], board[b], board[c] }));
            return best;
        }

        internal static IEnumerable<int[]> Pairs(int[] cards)
        {
            for (int i = 0; i < cards.Length; i++)
                for (int j = i + 1; j < cards.Length; j++)
                    yield return new[] { cards[i], cards[j] };
        }

        /// <summary>
        /// Packs the category, up to two leading ranks, then the highest other ranks present in counts as kickers.
        /// </summary>
        static int Make(int category, int first, int second, int kickers, int[] counts)
        {
            int v = category, n = 0;
            foreach (int r in new[] { first, second })
                if (r >= 0) { v = (v << 4) | (r + 1); n++; }
            for (int r = 12; r >= 0 && kickers > 0; r--)
                if (counts[r] > 0 && r != first && r != second) { v = (v << 4) | (r + 1); n++; kickers--; }
            for (; n < 5; n++) v <<= 4;
            return v;
        }

        static int Rank(int score, int i) { return ((score >> (16 - 4 * i)) & 15) - 1; }

        static int Highest(int[] rc, int min, int except)
        {
            for (int r = 12; r >= 0; r--) if (r != except && rc[r] >= min) return r;
            return -1;
        }

        /// <summary>
        /// The top rank of the best straight in a rank bit mask (ace also low), or -1.
        /// </summary>
        internal static int StraightHigh(int mask)
        {
            int m = (mask << 1) | ((mask >> 12) & 1);
            for (int h = 13; h >= 4; h--) if (((m >> (h - 4)) & 31) == 31) return h - 1;
            return -1;
        }

        internal static int BitCount(int v) { int n = 0; for (; v != 0; v &= v - 1) n++; return n; }

        static int Mask(IEnumerable<int> cards) { return cards.Aggregate(0, (m, c) => m | 1 << (c >> 2)); }

        /// <summary>
        /// Every two-card holding left in the deck with its score on the board: {card, card, score}.
        /// </summary>
        internal static List<int[]> Holdings(int[] board)
        {
            int[] deck = Enumerable.Range(0, 52).Except(board).ToArray(), cards = board.Concat(new[] { 0, 0 }).ToArray();
            return Pairs(deck).Select(p =>
            {
                cards[board.Length] = p[0];
                cards[board.Length + 1] = p[1];
                return new[] { p[0], p[1], Score(cards) };
            }).ToList();
        }

        /// <summary>
        /// Hand strength 0-100: the share of the other two-card holdings (none sharing a card with the hand) that
        /// the hand beats on the board, ties counting half, rounded to a whole number. Omaha hands are scored by
        /// Omaha rules against those two-card holdings.
        /// </summary>
        public static decimal GetStrength(string holeCards, string board)
        {
            int[] b = new Cards(board).Codes;
            return Strength(new Cards(holeCards).Codes, b, Holdings(b));
        }

        internal static decimal Strength(int[] hole, int[] board, List<int[]> holdings)
        {
            int mine = hole.Length > 2 ? OmahaScore(hole, board) : Score(hole.Concat(board).ToArray());
            decimal won = 0; int n = 0;
            foreach (int[] h in holdings)
                if (Array.IndexOf(hole, h[0]) < 0 && Array.IndexOf(hole, h[1]) < 0)
                {
                    n++;
                    won += h[2] < mine ? 1m : h[2] == mine ? 0.5m : 0m;
                }
            return n == 0 ? 0 : Math.Round(100m * won / n);
        }

        /// <summary>
        /// Classifies hole cards on a board of 3 to 5 cards; straightOuts as in PlayerHand.FlopStraightOuts.
        /// </summary>
        public static HandClassifications Classify(string holeCards, string board, out int straightOuts)
        {
            int[] b = new Cards(board).Codes;
            return Classify(new Cards(holeCards).Codes, b, Holdings(b), out straightOuts);
        }

        /// <summary>
        /// Made hands: a board that plays (five board cards as good as the hand) counts as no made hand.
        /// Straight flush; quads with a hole card; full house (Nut when no other holding makes a better one);
        /// flush (Nut as full house, else by the best hole card of the suit: High K-Q, Mid J-8, Low below);
        /// straight (Nut as above, Low when its top card is below the board's highest card, else Mid);
        /// sets (pocket pair) Top/Mid/Bottom by the board rank paired; trips (hole card and board pair) by kicker:
        /// Top = best kicker not on the board, Face J-K, Mid 8-T, Low below; two pair with both hole cards: Top
        /// (the two top board ranks), Good (with the top rank), else TwoPair; a pocket pair above the board:
        /// AA..TT_Overpair or Overpair, below the top card: KK..TT_Underpair, else Underpair below the lowest
        /// card or MiddlePair; one hole card paired: TopPair with kicker as for trips (High J-K), MiddlePair,
        /// BottomPair (a board pair adds nothing). Unpaired: AHigh/KHigh with one or two overcards, else Nothing.
        /// Draws (flop and turn): a flush draw is four of a suit with a hole card (Nut when no higher card of
        /// the suit is missing, High K-Q, Mid J-8, Low below); straight draw: OESD with two or more ranks that
        /// complete a straight with a hole card, Inside with one. Draws combine with straights
        /// (StraightAndFlushDraw), trips, two pair, top pair, other pairs (PairAnd...), two overcards
        /// (TwoOversAnd...), or stand alone (ComboDraw = flush and straight draw). Omaha: the two hole cards of
        /// the best Omaha hand are classified.
        /// </summary>
        internal static HandClassifications Classify(int[] hole, int[] board, List<int[]> holdings, out int outs)
        {
            if (hole.Length > 2)
                hole = Pairs(hole).OrderByDescending(p => OmahaScore(p, board)).First();
            int[] all = hole.Concat(board).ToArray();
            int score = Score(all), cat = score >> 20, h1 = Math.Max(hole[0], hole[1]) >> 2, h2 = Math.Min(hole[0], hole[1]) >> 2;
            int[] bc = new int[13];
            foreach (int c in board) bc[c >> 2]++;
            int[] br = Enumerable.Range(0, 13).Reverse().Where(r => bc[r] > 0).ToArray();
            int top = br[0], bottom = br[br.Length - 1], best = Enumerable.Range(0, 13).Reverse().First(r => bc[r] == 0 || r == 0);
            bool plays = board.Length == 5 && score == Score(board);
            Func<bool> nut = () => !holdings.Any(h => h[2] >> 20 == cat && h[2] > score && Array.IndexOf(hole, h[0]) < 0 && Array.IndexOf(hole, h[1]) < 0);
            Func<int, string> kicker = k => k == best ? "Top" : k >= 9 ? "High" : k >= 6 ? "Mid" : "Low";
            string made = "Nothing", group = "";
            if (!plays)
            {
                int r0 = Rank(score, 0);
                if (cat == 8) made = "StraightFlush";
                else if (cat == 7 && (r0 == h1 || r0 == h2)) made = "Quads";
                else if (cat == 6) made = nut() ? "NutFullHouse" : "FullHouse";
                else if (cat == 5)
                {
                    int suit = Enumerable.Range(0, 4).First(s => all.Count(c => (c & 3) == s) >= 5);
                    int hr = hole.Where(c => (c & 3) == suit).Select(c => c >> 2).DefaultIfEmpty(-1).Max();
                    made = nut() ? "NutFlush" : hr >= 10 ? "HighFlush" : hr >= 6 ? "MidFlush" : "LowFlush";
                }
                else if (cat == 4) { made = nut() ? "NutStraight" : r0 < top ? "LowStraight" : "MidStraight"; group = "Straight"; }
                else if (cat == 3 && h1 == h2 && r0 == h1) { made = r0 == top ? "TopSet" : r0 == bottom ? "BottomSet" : "MidSet"; group = "Trips"; }
                else if (cat == 3 && (r0 == h1 || r0 == h2))
                {
                    int k = r0 == h1 ? h2 : h1;
                    made = "Trips" + (k == best ? "Top" : k >= 9 ? "Face" : k >= 6 ? "Mid" : "Low") + "Kicker"; group = "Trips";
                }
                else if (h1 == h2 && bc[h1] == 0)
                {
                    string[] named = { "TT", "JJ", "QQ", "KK", "AA" };
                    if (h1 > top) made = h1 >= 8 ? named[h1 - 8] + "_Overpair" : "Overpair";
                    else made = h1 >= 8 ? named[h1 - 8] + "_Underpair" : h1 < bottom ? "Underpair" : "MiddlePair";
                    group = "Pair";
                }
                else if (h1 != h2 && bc[h1] > 0 && bc[h2] > 0)
                {
                    made = h1 == br[0] && br.Length > 1 && h2 == br[1] ? "TopTwoPair" : h1 == top ? "GoodTwoPair" : "TwoPair"; group = "TwoPair";
                }
                else if (bc[h1] > 0 || bc[h2] > 0)
                {
                    int m = bc[h1] > 0 ? h1 : h2, k = m == h1 ? h2 : h1;
                    if (m == top) { made = "TopPair" + kicker(k) + "Kicker"; group = "TopPair"; }
                    else { made = m == bottom ? "BottomPair" : "MiddlePair"; group = "Pair"; }
                }
                else if (h1 > top && (h1 == 12 || h1 == 11))
                    made = (h1 == 12 ? "AHigh" : "KHigh") + (h2 > top ? "TwoOvers" : "OneOver");
            }
            outs = 0;
            string draw = null;
            if (board.Length < 5 && cat < 4)
            {
                int hm = Mask(hole), bm = Mask(board);
                int ranks = Enumerable.Range(0, 13).Count(r => ((hm | bm) >> r & 1) == 0 && StraightHigh(hm | bm | 1 << r) > StraightHigh(bm | 1 << r));
                outs = 4 * ranks;
                int fs = Enumerable.Range(0, 4).FirstOrDefault(s => all.Count(c => (c & 3) == s) == 4 && hole.Any(c => (c & 3) == s));
                bool flushDraw = all.Count(c => (c & 3) == fs) == 4 && hole.Any(c => (c & 3) == fs);
                draw = flushDraw && ranks > 0 ? "ComboDraw" : flushDraw ? "FlushDraw" : ranks >= 2 ? "OESD" : ranks == 1 ? "InsideStraightDraw" : null;
                if (draw != null && group == "" && h2 > top)
                    made = "TwoOversAnd" + (draw == "OESD" || draw == "InsideStraightDraw" ? "StraightDraw" : draw);
                else if (draw != null && group == "")
                {
                    int hr = hole.Where(c => (c & 3) == fs).Select(c => c >> 2).DefaultIfEmpty(-1).Max();
                    bool nutDraw = Enumerable.Range(hr + 1, Math.Max(0, 12 - hr)).All(r => board.Contains(r * 4 + fs));
                    made = draw == "FlushDraw" ? (nutDraw ? "Nut" : hr >= 10 ? "High" : hr >= 6 ? "Mid" : "Low") + "FlushDraw"
                        : draw == "OESD" ? "OpenEndedStraightDraw" : draw;
                }
                else if (draw != null && group != "")
                    made = group + "And" + draw;
            }
            else if (board.Length < 5 && group == "Straight" && board.Concat(hole).GroupBy(c => c & 3).Any(g => g.Count() == 4 && hole.Any(c => (c & 3) == g.Key)))
                made = "StraightAndFlushDraw";
            return (HandClassifications)Enum.Parse(typeof(HandClassifications), made);
        }

        /// <summary>
        /// The starting hand's name among the 169, e.g. "AKs" ("" unless two cards).
        /// </summary>
        public static string HoleCardsName(int[] hole)
        {
            return hole.Length == 2 ? new Cards(string.Join(" ", hole.Select(Cards.Name))).ToShortString() : "";
        }

        /// <summary>
        /// The hole cards class of a starting hand name (see HolecardClassifications).
        /// </summary>
        public static HolecardClassifications HoleCardsClass(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Length < 2) return HolecardClassifications.Unknown;
            if (Premium.Contains(name)) return HolecardClassifications.Premium;
            if (Strong.Contains(name)) return HolecardClassifications.Strong;
            if (Medium.Contains(name)) return HolecardClassifications.Medium;
            int a = RankChars.IndexOf(name[0]), b = RankChars.IndexOf(name[1]);
            bool speculative = a == b || name.EndsWith("s") && (a == 12 || a - b <= 2 || b >= 8);
            return speculative ? HolecardClassifications.Speculative : HolecardClassifications.Weak;
        }

        /// <summary>
        /// Stack class of a stack in big blinds: Micro under 5, Tiny under 10, VeryShort under 20, Shorter under 30,
        /// ShortStack under 50, MidStack under 75, MediumStack under 100, FullStack under 150, DeepStack from 150.
        /// </summary>
        public static StackSizes GetStackSize(decimal bigBlinds)
        {
            decimal[] limits = { 5, 10, 20, 30, 50, 75, 100, 150 };
            int i = Array.FindIndex(limits, l => bigBlinds < l);
            return (StackSizes)(i < 0 ? limits.Length : i);
        }
    }
}

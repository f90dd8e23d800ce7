using System;
using System.Collections.Generic;
using System.Linq;
using DorbeRex.Business.NoteDefinitions;
using RennoRio.Business.Database;

namespace RennoRio.Business
{
    /// <summary>
    /// Evaluation of the definition on a player's hand. Every criterion family is a method (see
    /// ReadDescription.Criteria.cs); each failing criterion is recorded with its kind and street:
    /// Base (the situation: game, seat, stacks, what the others did, board...), Action (the
    /// player's own action on a street), Range (his made hand, strength or hole cards on a street)
    /// or Result (won or lost). The hand earns the note when nothing fails. It is an opportunity
    /// when only Result criteria fail and the player's own Action criteria of the last street
    /// that has any ("opportunities by action"); with "opportunities by range"
    /// (IsPostFlopOpportunityDeterminedByRange) the Range criteria of the last street that has
    /// any may fail instead (preflop: the hole cards). Criteria that need the player's cards
    /// while they are unknown fail as Base: such a hand is no opportunity. Empty lists mean "any".
    /// </summary>
    public partial class ReadDescription
    {
        private enum Part { Base, Action, Range, Result }

        private static readonly string[] StreetNames = { "preflop", "flop", "turn", "river" };

        private sealed class Failure
        {
            public Part Part;
            public int Street;
            public string Text;
        }

        /// <summary>
        /// One evaluation: the hand, the player and what failed so far.
        /// </summary>
        private sealed class Evaluation
        {
            public PlayerHand P;
            public Hand H;
            public List<ColorDefinition> Colors;

            /// <summary>
            /// The rules of the flop, turn and river (index 1-3).
            /// </summary>
            public StreetRules[] Rules;
            public readonly List<Failure> Failures = new List<Failure>();

            /// <summary>
            /// The player a matched previous preflop action gives the note to (IsGiveNoteToThisPlayer).
            /// </summary>
            public TablePlayer Recipient;

            public bool IsDead { get { return Failures.Any(f => f.Part == Part.Base); } }

            /// <summary>
            /// Records a failure unless ok; returns ok.
            /// </summary>
            public bool Need(bool ok, Part part, int street, string text)
            {
                if (!ok)
                    Failures.Add(new Failure { Part = part, Street = street, Text = text });
                return ok;
            }
        }

        /// <summary>
        /// True when the player's hand earns the note; reason ("" on success, else "FAIL: " and
        /// the first failing criterion) tells why not, isStrengthRead tells that only made-hand,
        /// strength or hole-card criteria failed, candidate lists those failures. isExplain adds
        /// the other failing criteria to the reason.
        /// </summary>
        public bool GetReadFromHand(PlayerHand hand, List<ColorDefinition> colorDefinitions, List<AbstractPostgre> databases, bool isExplain,
            out string reason, out bool isStrengthRead, out string candidate)
        {
            Evaluation e = Evaluate(hand, colorDefinitions);
            bool ok = e.Failures.Count == 0;
            reason = ok ? "" : "FAIL: " + (isExplain ? string.Join("; ", e.Failures.Select(f => f.Text)) : e.Failures[0].Text);
            isStrengthRead = !ok && e.Failures.All(f => f.Part == Part.Range);
            candidate = isStrengthRead ? "candidate: " + string.Join("; ", e.Failures.Select(f => f.Text)) : "";
            if (IsLogDefinition)
                Logger.WriteLog(Name + " on " + (hand?.TablePlayer?.Name ?? "?") + ": " + (ok ? "SUCCESS" : reason));
            return ok;
        }

        /// <summary>
        /// The note the player's hand gives, with its opportunity counted; null when the hand is
        /// no opportunity for the definition (composite definitions give none: see NoteCache).
        /// The note goes to the player whose hand it is, or to his enemy (IsGiveNoteToEnemy:
        /// PlayerHand.EnemyPlayer, null when there is none), or to the player of a matched previous
        /// preflop action marked IsGiveNoteToThisPlayer. Text is the formatted output for this
        /// hand (NoteFormatter.Default) with the partition the hand falls in, e.g. " (20-40bb)".
        /// </summary>
        public NoteDetails GetNoteFromHand(PlayerHand hand, List<ColorDefinition> colorDefinitions, List<AbstractPostgre> databases)
        {
            if (IsComposite || hand?.Hand == null || hand.TablePlayer == null)
                return null;
            Evaluation e = Evaluate(hand, colorDefinitions);
            bool earned = e.Failures.Count == 0;
            Part excused = IsPostFlopOpportunityDeterminedByRange ? Part.Range : Part.Action;
            int excusedStreet = LastStreet(e.Rules, r => excused == Part.Range ? r.IsCardsSet : r.IsOwnActionSet);
            if (!earned && !e.Failures.All(f => f.Part == Part.Result || f.Part == excused && f.Street == excusedStreet))
                return null;
            TablePlayer to = e.Recipient ?? (IsGiveNoteToEnemy ? hand.EnemyPlayer : hand.TablePlayer);
            if (to == null)
                return null;
            Hand h = hand.Hand;
            NoteDetails note = new NoteDetails
            {
                Definition = this, Player = to.Player, PlayerID = to.Player?.Id ?? 0, PlayerName = to.Name,
                Instances = earned ? 1 : 0, Opportunities = 1, ErrorDescription = earned ? "" : e.Failures[0].Text,
                GameType = (h.LimitType == LimitTypes.NoLimit ? "NL " : "FL ") + h.GameType, GameSize = h.GameSize ?? "", TableType = h.TableType.ToString(),
                Partition = PartitionLabel(hand),
                ImplicitStatus = new ImplicitStrengthStatutes
                {
                    IsFlopImplicitStrength = hand.IsFlopImplicitStrength, IsFlopImplicitWeakness = hand.IsFlopImplicitWeakness,
                    IsTurnImplicitStrength = hand.IsTurnImplicitStrength, IsTurnImplicitWeakness = hand.IsTurnImplicitWeakness,
                    IsRiverImplicitStrength = hand.IsRiverImplicitStrength, IsRiverImplicitWeakness = hand.IsRiverImplicitWeakness
                }
            };
            if (earned)
            {
                note.NetBigBlinds = h.BigBlind > 0 ? hand.Stats.NetAmount / h.BigBlind : 0;
                if (h.ID > 0)
                    note.GuiltyHands.Add((int)h.ID);
                int? spark = SparkValue(hand, LastStreet(e.Rules, r => r.IsAnySet));
                if (spark != null)
                    note.SparkRange.Add(spark.Value);
            }
            note.Text = NoteFormatter.Default.GetFormattedOutput(note, hand) + note.Partition;
            return note;
        }

        private Evaluation Evaluate(PlayerHand hand, List<ColorDefinition> colorDefinitions)
        {
            Evaluation e = new Evaluation { P = hand, H = hand?.Hand, Colors = colorDefinitions ?? new List<ColorDefinition>(), Rules = new[] { null, RulesOf(1), RulesOf(2), RulesOf(3) } };
            if (hand?.Hand == null || hand.TablePlayer == null)
            {
                e.Need(false, Part.Base, 0, "the player was not dealt in");
                return e;
            }
            Action<Evaluation>[] families =
            {
                CheckGeneral, CheckSizes, CheckPositionsAndStacks, CheckPlayerTypes, CheckPreflop, CheckPreviousPreflop,
                x => CheckStreet(x, 1), x => CheckStreet(x, 2), x => CheckStreet(x, 3), CheckActionFilters, CheckHoleCards, CheckRanges
            };
            foreach (Action<Evaluation> family in families)
            {
                family(e);
                if (e.IsDead)
                    break;
            }
            return e;
        }

        /// <summary>
        /// The last street (0 preflop .. 3 river) whose rules meet the condition.
        /// </summary>
        private static int LastStreet(StreetRules[] rules, Func<StreetRules, bool> isSet)
        {
            for (int s = 3; s >= 1; s--)
                if (isSet(rules[s]))
                    return s;
            return 0;
        }

        /// <summary>
        /// The partitions the hand falls in: the table's average stack (AverageStackPartitionRanges,
        /// " (20-40bb)") and the players dealt (PlayerPartitionRanges, " (3-6 players)"); "" when
        /// the definition has none or no range holds the value.
        /// </summary>
        private string PartitionLabel(PlayerHand hand)
        {
            decimal average = hand.Hand.Players.Where(p => p.CurrentHand != null).Select(p => p.CurrentHand.StackSizeInBigBlinds).DefaultIfEmpty(0).Average();
            PartitionRange stack = AverageStackPartitionRanges.FirstOrDefault(r => average >= r.Minimum && average <= r.Maximum);
            PartitionRange players = PlayerPartitionRanges.FirstOrDefault(r => hand.PlayersDealt >= r.Minimum && hand.PlayersDealt <= r.Maximum);
            return (stack == null ? "" : " (" + stack.Minimum + "-" + stack.Maximum + "bb)") + (players == null ? "" : " (" + players.Minimum + "-" + players.Maximum + " players)");
        }

        /// <summary>
        /// The strength (0-100) of the player's hand on the street: postflop HandEvaluator's
        /// strength when his cards are known, else 70 for implicit strength and 30 for implicit
        /// weakness (the settings' defaults); preflop the Chen score of known hold'em cards times 5.
        /// </summary>
        private static int? SparkValue(PlayerHand p, int street)
        {
            bool known = IsKnown(p);
            if (street == 0)
                return known && p.HoleCardsName.Length > 0 ? (int?)Math.Max(0, Math.Min(100, (int)Math.Round(Chen(p.HoleCardsName) * 5))) : null;
            if (known)
                return (int)new[] { 0, p.FlopHandStrength, p.TurnHandStrength, p.RiverHandStrength }[street];
            bool strong = new[] { false, p.IsFlopImplicitStrength, p.IsTurnImplicitStrength, p.IsRiverImplicitStrength }[street];
            bool weak = new[] { false, p.IsFlopImplicitWeakness, p.IsTurnImplicitWeakness, p.IsRiverImplicitWeakness }[street];
            return strong ? 70 : weak ? (int?)30 : null;
        }

        /// <summary>
        /// Bill Chen's starting hand score of a hand name such as "AKs" (-1.5 to 20).
        /// </summary>
        private static double Chen(string name)
        {
            const string ranks = "23456789TJQKA";
            int a = ranks.IndexOf(name[0]), b = ranks.IndexOf(name[1]), gap = a - b - 1;
            double score = a == 12 ? 10 : a == 11 ? 8 : a == 10 ? 7 : a == 9 ? 6 : (a + 2) / 2.0;
            if (a == b)
                return Math.Max(5, score * 2);
            score += (name.EndsWith("s") ? 2 : 0) - (gap <= 0 ? 0 : gap == 1 ? 1 : gap == 2 ? 2 : gap == 3 ? 4 : 5);
            return score + (gap <= 1 && a < 10 ? 1 : 0);
        }
    }
}

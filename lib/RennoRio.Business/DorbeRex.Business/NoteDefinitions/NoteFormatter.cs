using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using RennoRio.Business;

namespace DorbeRex.Business.NoteDefinitions
{
    /// <summary>
    /// Prints a note. GetFormattedOutput fills the definition's Output with one hand: each
    /// $variable (the list of the Variables window) becomes its value for the player's hand, names
    /// of positions, actions and hands go through the word mappings (WordMappings.Words, else the
    /// name split into words: "TopPairTopKicker" -> "Top Pair Top Kicker"), and "range" variables
    /// print their value in braces, e.g. $cardrange -> "{AKs}". Decorate prints a note as shown:
    /// "[Category: ]text[ i/o[ (p%)]][ +n bb][ +a bb/hand]" — the prefix when asked, the range
    /// values gathered in the braces (most frequent first, "AKs x3", at most maximumEnumerations,
    /// then "+n more"), the counts "3/10 (30%)" when opportunities are shown (" (3)" otherwise;
    /// none for composite notes), the net and average big blinds when
    /// GlobalController.IsPrintNetBigBlinds / IsPrintAverageBigBlinds. The $...versus... variables
    /// need the totals, so Decorate fills them.
    /// </summary>
    public class NoteFormatter
    {
        /// <summary>
        /// The formatter GetNoteFromHand prints with; the model sets it to its own when it loads
        /// the word mappings.
        /// </summary>
        public static NoteFormatter Default { get; set; } = new NoteFormatter();

        /// <summary>
        /// The words printed for the program's names.
        /// </summary>
        public WordMappings WordMappings { get; set; }

        /// <summary>
        /// A formatter with the default word mappings.
        /// </summary>
        public NoteFormatter() : this(null)
        {
        }

        public NoteFormatter(WordMappings wordMappings)
        {
            WordMappings = wordMappings ?? WordMappings.LoadFromFile("");
        }

        /// <summary>
        /// The definition's output (the note's Text without a definition) with its variables
        /// filled from the hand; the counts and prefix are added when the note holds more than one
        /// hand (see Decorate), as the single-hand callers (test environment, seek, history) show
        /// the bare text and NoteDetails.ToString adds them.
        /// </summary>
        public string GetFormattedOutput(NoteDetails note, PlayerHand hand)
        {
            string output = note.Definition != null && !string.IsNullOrEmpty(note.Definition.Output) ? note.Definition.Output : note.Text ?? "";
            string text = hand == null ? output : Regex.Replace(output, @"\$[a-z]+", m => Value(m.Value.Substring(1), hand) ?? m.Value);
            if (note.Instances <= 1 && note.Opportunities <= 1)
                return (note.ShowPrefix && note.Prefix != "" ? note.Prefix + ": " : "") + Versus(note, text);
            string context;
            return Decorate(note, text, note.ShowPrefix, note.ShowOpportunities || note.Definition != null && note.Definition.IsShowOpportunities, note.ShowPercentage, 0, out context);
        }

        /// <summary>
        /// The printed word for a name.
        /// </summary>
        public string Word(object name)
        {
            string key = name.ToString(), word;
            return WordMappings?.Words != null && WordMappings.Words.TryGetValue(key, out word) ? word : SplitName(key);
        }

        /// <summary>
        /// A program name as words: "OpenRaise" -> "Open Raise", "AA_Overpair" -> "AA Overpair".
        /// </summary>
        public static string SplitName(string name)
        {
            return Regex.Replace(name.Replace("_", " "), "(?<=[a-z])(?=[A-Z])", " ");
        }

        private string Value(string variable, PlayerHand p)
        {
            Hand h = p.Hand;
            PlayerHand enemy = p.EnemyPlayer?.CurrentHand;
            Func<decimal, string> bb = v => v.ToString("0.#", CultureInfo.InvariantCulture) + "bb";
            Func<string, string> range = v => "{" + v + "}";
            string[] boards = { "", h.FlopBoard, (h.FlopBoard + " " + h.TurnBoard).Trim(), h.Board };
            for (int s = 1; s <= 3; s++)
            {
                string street = new[] { "", "flop", "turn", "river" }[s];
                if (!variable.StartsWith(street))
                    continue;
                string rest = variable.Substring(street.Length);
                string board = string.IsNullOrEmpty(new[] { "", h.FlopBoard, h.TurnBoard, h.RiverBoard }[s]) ? "" : boards[s];
                HandClassifications made = new[] { HandClassifications.Unknown, p.FlopHandClassification, p.TurnHandClassification, p.RiverHandClassification }[s];
                string hand = made == HandClassifications.Unknown ? "" : Word(made);
                string actions = Actions(new[] { null, p.FlopActions, p.TurnActions, p.RiverActions }[s].Select(a => a.MyAction), a => a == PostflopActions.None);
                switch (rest)
                {
                    case "board": return board;
                    case "boardrange": return range(board.Split(' ').Length < 3 ? "" : new Cards(board).ToShortString());
                    case "hand": return hand;
                    case "handrange": return range(hand);
                    case "action": return actions;
                    case "actionrange": return range(actions);
                    case "betaspotfraction": return p.BetPotRatio[s].ToString("0.00", CultureInfo.InvariantCulture);
                    case "effectivestack": return bb(p.EffectiveStack[s]);
                    case "position": return p.IsInPosition[s] ? "in position" : "out of position";
                }
            }
            string pfActions = Actions(p.PreFlopActions.Select(a => a.MyAction).Where(a => a != PreflopActions.PostSmall && a != PreflopActions.PostBig && a != PreflopActions.PostDead),
                a => a == PreflopActions.None);
            switch (variable)
            {
                case "pfposition": return Word(p.ExactPosition);
                case "distancefrombutton": return p.DistanceFromButton.ToString();
                case "enemypfposition": return enemy == null ? "nobody" : Word(enemy.ExactPosition);
                case "stacksize": return bb(p.StackSizeInBigBlinds);
                case "cards": return string.IsNullOrEmpty(p.TablePlayer.MyHoleCards) ? "unknown cards" : p.TablePlayer.MyHoleCards;
                case "cardrange": return range(CardsName(p));
                case "enemycardrange": return range(enemy == null ? "" : CardsName(enemy));
                case "pfaction": return pfActions;
                case "pfactionrange": return range(pfActions);
                case "pfraiseinbigblinds": return bb(p.BetSize[0]);
                case "gamesize": return h.GameSize;
                case "playersdealtin": return p.PlayersDealt.ToString();
                case "effectivestack": return bb(p.EffectiveStack[0]);
                case "bigblind": return h.BigBlind.ToString("0.##", CultureInfo.InvariantCulture);
                case "winorlose": return p.Stats.NetAmount > 0 ? "won" : p.Stats.NetAmount < 0 ? "lost" : "broke even";
                default: return null;
            }
        }

        private string Actions<T>(IEnumerable<T> actions, Func<T, bool> isFold)
        {
            return string.Join(", ", actions.Select(a => isFold(a) ? Word("Fold") : Word(a)));
        }

        private static string CardsName(PlayerHand p)
        {
            string cards = p.TablePlayer?.MyHoleCards;
            return string.IsNullOrWhiteSpace(cards) || cards.Contains("X") ? "" : p.HoleCardsName.Length > 0 ? p.HoleCardsName : new Cards(cards).ToShortString();
        }

        /// <summary>
        /// The note as shown (see the class summary); context gets every range value.
        /// </summary>
        internal static string Decorate(NoteDetails note, string text, bool isShowPrefix, bool isShowOpportunities, bool isShowPercentage, int maximumEnumerations, out string context)
        {
            string prefix = isShowPrefix && note.Prefix != "" ? note.Prefix + ": " : "";
            List<string> contexts = new List<string>();
            text = Regex.Replace(Body(note, text), @"\{([^{}]*)\}", m =>
            {
                List<string> items = Values(m.Groups[1].Value).GroupBy(v => v.Key).OrderByDescending(g => g.Sum(v => v.Value))
                    .Select(g => g.Key + (g.Sum(v => v.Value) > 1 ? " x" + g.Sum(v => v.Value) : "")).ToList();
                if (items.Count > 0)
                    contexts.Add(string.Join(", ", items));
                bool cut = maximumEnumerations > 0 && items.Count > maximumEnumerations;
                return "{" + string.Join(", ", cut ? items.Take(maximumEnumerations) : items) + (cut ? ", +" + (items.Count - maximumEnumerations) + " more" : "") + "}";
            });
            context = string.Join(" | ", contexts);
            return prefix + Versus(note, text) + Counts(note, isShowOpportunities, isShowPercentage);
        }

        /// <summary>
        /// The text without a prefix or counts that an earlier Decorate of this note added (the
        /// stored note text is the printed one).
        /// </summary>
        internal static string Body(NoteDetails note, string text)
        {
            text = text ?? "";
            if (note.Prefix != "" && text.StartsWith(note.Prefix + ": "))
                text = text.Substring(note.Prefix.Length + 2);
            string counts = Regex.Escape(" " + note.Instances + "/" + note.Opportunities) + "(" + Regex.Escape(" (" + note.Success + "%)") + ")?|" + Regex.Escape(" (" + note.Instances + ")");
            return Regex.Replace(text, "(" + counts + ")?(" + Regex.Escape(Net(note)) + ")?(" + Regex.Escape(Average(note)) + ")?$", "");
        }

        private static string Counts(NoteDetails note, bool isShowOpportunities, bool isShowPercentage)
        {
            if (note.Definition != null && note.Definition.IsComposite)
                return "";
            return (isShowOpportunities && note.Opportunities > 0 ? " " + note.Instances + "/" + note.Opportunities + (isShowPercentage ? " (" + note.Success + "%)" : "")
                : note.Instances > 0 ? " (" + note.Instances + ")" : "") + (GlobalController.IsPrintNetBigBlinds ? Net(note) : "") + (GlobalController.IsPrintAverageBigBlinds ? Average(note) : "");
        }

        private static string Net(NoteDetails note)
        {
            return " " + note.NetBigBlinds.ToString("+0.#;-0.#;0", CultureInfo.InvariantCulture) + " bb";
        }

        private static string Average(NoteDetails note)
        {
            return " " + note.BigBlindsPerHand.ToString("+0.##;-0.##;0", CultureInfo.InvariantCulture) + " bb/hand";
        }

        /// <summary>
        /// The values of a range with their counts: "AKs x3, QQ, +2 more" reads as AKs 3, QQ 1.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, int>> Values(string list)
        {
            foreach (string item in list.Split(',').Select(v => v.Trim()).Where(v => v != "" && !Regex.IsMatch(v, @"^\+\d+ more$")))
            {
                Match m = Regex.Match(item, @"^(.*) x(\d+)$");
                yield return m.Success ? new KeyValuePair<string, int>(m.Groups[1].Value, int.Parse(m.Groups[2].Value)) : new KeyValuePair<string, int>(item, 1);
            }
        }

        /// <summary>
        /// First's text with the values of second's ranges added to its ranges, brace by brace
        /// (second's text when they have not the same number of ranges).
        /// </summary>
        internal static string MergeRanges(string first, string second)
        {
            MatchCollection more = Regex.Matches(second ?? "", @"\{([^{}]*)\}");
            if (Regex.Matches(first ?? "", @"\{([^{}]*)\}").Count != more.Count)
                return second;
            int i = 0;
            return Regex.Replace(first, @"\{([^{}]*)\}", m =>
                "{" + string.Join(", ", new[] { m.Groups[1].Value, more[i++].Groups[1].Value }.Where(v => v.Trim() != "")) + "}");
        }

        /// <summary>
        /// The variables that compare the note with the definition's totals (signed differences;
        /// "n/a" when the totals have nothing): success, strength, win rate, and another definition's
        /// note of the player (DifferentDefinition). $definitionversusstat needs a host statistic:
        /// "n/a" outside Holdem Manager.
        /// </summary>
        private static string Versus(NoteDetails note, string text)
        {
            ReadDescription d = note.Definition;
            if (d == null || !text.Contains("versus"))
                return text;
            NoteDetails other = note.Player?.DbNotes.FirstOrDefault(n => n.Definition != null && n.Definition.Name == d.DifferentDefinition && n.Definition != d);
            Func<decimal, string, string> signed = (v, unit) => v.ToString("+0.##;-0.##;0", CultureInfo.InvariantCulture) + unit;
            return text.Replace("$successversusaverage", d.TotalOpportunities > 0 ? signed(note.Success - d.AverageSuccess, "%") : "n/a")
                .Replace("$strengthversusaverage", d.StrengthInstances > 0 && note.SparkRange.Count > 0 ? signed((decimal)note.SparkRange.Average() - d.AverageStrength, "") : "n/a")
                .Replace("$winrateversusaverage", d.TotalInstances > 0 ? signed(note.BigBlindsPerHand - d.BigBlindsPerHand, " bb/hand") : "n/a")
                .Replace("$definitionversusdefinition", other != null ? signed(note.Success - other.Success, "%") : "n/a")
                .Replace("$definitionversusstat", "n/a");
        }
    }
}

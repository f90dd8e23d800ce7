using System;
using System.Collections.Generic;
using System.Linq;
using DorbeRex.Business.NoteDefinitions;

namespace RennoRio.Business
{
    /// <summary>
    /// One note of a player: the definition it comes from, the counts behind it and how it is
    /// shown.
    /// </summary>
    public class NoteDetails
    {
        public ReadDescription Definition { get; set; }
        public Player Player { get; set; }
        public int PlayerID { get; set; }
        public string PlayerName { get; set; }
        public string Text { get; set; }
        public int Instances { get; set; }
        public int Opportunities { get; set; }
        public decimal NetBigBlinds { get; set; }
        public string GameType { get; set; } = "";
        public string GameSize { get; set; } = "";
        public string TableType { get; set; } = "";
        public string ErrorDescription { get; set; } = "";
        public ImplicitStrengthStatutes ImplicitStatus { get; set; }
        public List<int> GuiltyHands { get; set; } = new List<int>();
        public List<int> HandsToPlay { get; set; } = new List<int>();
        public List<int> SparkRange { get; set; } = new List<int>();
        public bool ShowOpportunities { get; set; }
        public bool ShowPercentage { get; set; }
        public bool ShowPrefix { get; set; }

        /// <summary>
        /// The ID of the definition the note comes from.
        /// </summary>
        public Guid ReadID
        {
            get { return Definition == null ? Guid.Empty : Definition.ID; }
        }

        public string Prefix
        {
            get { return Definition == null ? "" : Definition.Category; }
        }

        public string BadgeIdentifier
        {
            get { return Definition == null ? "" : Definition.BadgeFile + "|" + Definition.BadgeIndex; }
        }

        /// <summary>
        /// Percentage of the opportunities in which the note was earned.
        /// </summary>
        public int Success
        {
            get { return Opportunities > 0 ? (int)Math.Round(100.0 * Instances / Opportunities) : 0; }
        }

        public decimal BigBlindsPerHand
        {
            get { return Instances > 0 ? Math.Round(NetBigBlinds / Instances, 2) : 0; }
        }

        /// <summary>
        /// The partitions the note's hand fell in (e.g. " (20-40bb)"), also at the end of Text; ""
        /// without partitions. Notes of one player and definition are added up per partition.
        /// </summary>
        public string Partition { get; set; } = "";

        /// <summary>
        /// Why IsFitToBeShown last refused the note ("" when it did not).
        /// </summary>
        public string ReasonNotShown { get; protected set; } = "";

        /// <summary>
        /// True when the note meets its definition's limits, in this order: occurrences
        /// (instances), opportunities, success percent (when there are opportunities),
        /// occurrence sample (opportunities, or instances without them) within
        /// OccurrenceSampleFloor..Ceiling, big blinds per hand (only when the bounds differ from
        /// the defaults 0..9999), and the distance from the definition's pool average of the
        /// success, the strength (average of SparkRange) and the big blinds per hand (absolute
        /// differences, when the pool has values). ReasonNotShown names the first that fails.
        /// </summary>
        public bool IsFitToBeShown()
        {
            ReadDescription d = Definition;
            ReasonNotShown = "";
            if (d == null)
                return true;
            int sample = Opportunities > 0 ? Opportunities : Instances;
            Func<bool, string, bool> need = (ok, text) => ok || (ReasonNotShown = text) == null;
            decimal strength = SparkRange.Count > 0 ? (decimal)SparkRange.Average() : 0;
            return need(Instances >= d.MinimumOccurrences, Instances + " occurrences, fewer than " + d.MinimumOccurrences)
                && need(Instances <= d.MaximumOccurrences, Instances + " occurrences, more than " + d.MaximumOccurrences)
                && need(Opportunities >= d.MinimumOpportunities, Opportunities + " opportunities, fewer than " + d.MinimumOpportunities)
                && need(Opportunities <= d.MaximumOpportunities, Opportunities + " opportunities, more than " + d.MaximumOpportunities)
                && need(Opportunities == 0 || Success >= d.MinimumSuccessPercent && Success <= d.MaximumSuccessPercent,
                    "success " + Success + "% is not within " + d.MinimumSuccessPercent + "-" + d.MaximumSuccessPercent + "%")
                && need(sample >= d.OccurrenceSampleFloor && sample <= d.OccurrenceSampleCeiling,
                    "sample of " + sample + " is not within " + d.OccurrenceSampleFloor + "-" + d.OccurrenceSampleCeiling)
                && need(d.MinimumBigBlindsPerHand == 0 && d.MaximumBigBlindsPerHand == 9999 || BigBlindsPerHand >= d.MinimumBigBlindsPerHand && BigBlindsPerHand <= d.MaximumBigBlindsPerHand,
                    BigBlindsPerHand.ToString("0.##") + " bb per hand is not within " + d.MinimumBigBlindsPerHand.ToString("0.##") + "-" + d.MaximumBigBlindsPerHand.ToString("0.##"))
                && need(d.TotalOpportunities == 0 || Opportunities == 0 || Within(Success - d.AverageSuccess, d.MinDifferenceSuccess, d.MaxDifferenceSuccess),
                    "success differs by " + Math.Abs(Success - d.AverageSuccess) + " from the average " + d.AverageSuccess + "%")
                && need(d.StrengthInstances == 0 || SparkRange.Count == 0 || Within(strength - d.AverageStrength, d.MinDifferenceStrength, d.MaxDifferenceStrength),
                    "strength differs by " + Math.Abs(strength - d.AverageStrength).ToString("0") + " from the average " + d.AverageStrength)
                && need(d.TotalInstances == 0 || Instances == 0 || Within(BigBlindsPerHand - d.BigBlindsPerHand, d.MinDifferenceBigBlindPerHand, d.MaxDifferenceBigBlindPerHand),
                    "bb per hand differs by " + Math.Abs(BigBlindsPerHand - d.BigBlindsPerHand).ToString("0.##") + " from the average " + d.StrBigBlindsPerHand);
        }

        private static bool Within(decimal difference, int minimum, int maximum)
        {
            return Math.Abs(difference) >= minimum && Math.Abs(difference) <= maximum;
        }

        /// <summary>
        /// The note as printed (see NoteFormatter.Decorate): the prefix when ShowPrefix, the text
        /// with at most maximumEnumerations values per range (0 = all), the counts (opportunities
        /// when the definition shows them, the percentage when isShowPercentage); context gets
        /// every range value with its count ("" without ranges).
        /// </summary>
        public string ToString(bool isShowPercentage, int maximumEnumerations, out string context)
        {
            return NoteFormatter.Decorate(this, Text, ShowPrefix, ShowOpportunities || Definition != null && Definition.IsShowOpportunities, isShowPercentage, maximumEnumerations, out context);
        }

        /// <summary>
        /// The note as printed with the ShowPrefix, ShowOpportunities (or the definition's) and
        /// ShowPercentage flags and every range value.
        /// </summary>
        public override string ToString()
        {
            string context;
            return NoteFormatter.Decorate(this, Text, ShowPrefix, ShowOpportunities || Definition != null && Definition.IsShowOpportunities, ShowPercentage, 0, out context);
        }

        /// <summary>
        /// Adds another note of the same player, definition and partition (e.g. the next hand's
        /// note from GetNoteFromHand): counts, net big blinds, guilty hands and spark values add
        /// up; the range values ({...}) of earned notes are gathered in Text.
        /// </summary>
        public void Add(NoteDetails other)
        {
            bool wasEarned = Instances > 0;
            Instances += other.Instances;
            Opportunities += other.Opportunities;
            NetBigBlinds += other.NetBigBlinds;
            GuiltyHands.AddRange(other.GuiltyHands);
            SparkRange.AddRange(other.SparkRange);
            if (other.Instances > 0 || string.IsNullOrEmpty(Text))
                Text = wasEarned && !string.IsNullOrEmpty(Text) ? NoteFormatter.MergeRanges(Text, other.Text) : other.Text;
        }
    }
}

using System;
using System.Collections.Generic;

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
        /// Why IsFitToBeShown last refused the note.
        /// </summary>
        public string ReasonNotShown { get; protected set; } = "";

        /// <summary>
        /// True when the note meets its definition's limits on instances, opportunities and
        /// success.
        /// </summary>
        public bool IsFitToBeShown()
        {
            throw new NotImplementedException("Note evaluation comes with step 5 of 7");
        }

        /// <summary>
        /// The note as printed, with its percentage and at most the given number of values.
        /// </summary>
        public string ToString(bool isShowPercentage, int maximumEnumerations, out string context)
        {
            throw new NotImplementedException("Note formatting comes with step 5 of 7");
        }
    }
}

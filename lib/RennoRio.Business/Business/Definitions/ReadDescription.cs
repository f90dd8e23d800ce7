/*
 * Holds one note definition as a serializable object: many public criteria properties with wide
 * default ranges, display settings, and running totals from which the read-only statistics below
 * are computed. LoadFromFile and SaveToFile go through XmlSerializer, either directly or behind
 * the four-byte header and a gzip stream. Reading chooses the format by the header and writing
 * chooses it by IsBinary, so a loaded definition is saved back in the form it came in. Clone
 * copies by the same XML round trip, and Equals and GetHashCode rest on ID alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace RennoRio.Business
{
    /// <summary>
    /// A note definition: the criteria a player's hand must meet for the note, how the note is
    /// printed, and the totals of the notes made with it. Kept as an XML file, or as a binary .n2d
    /// file when it comes locked from a coaching pack.
    /// </summary>
    [Serializable]
    public partial class ReadDescription
    {
        #region Fields

        /// <summary>
        /// The first bytes of a binary (.n2d) definition file; gzip-compressed XML follows.
        /// </summary>
        public static readonly byte[] BinaryHeader = Encoding.ASCII.GetBytes("N2D1");

        #endregion

        #region Properties

        /// <summary>
        /// Collection properties start as empty lists rather than null, so on a freshly made
        /// definition, code such as AutoDetectCategory can read Count without a null check.
        /// </summary>
        public List<PartitionRange> AverageStackPartitionRanges { get; set; } = new List<PartitionRange>();
        public string BadgeFile { get; set; } = "";
        public int BadgeIndex { get; set; } = -1;
        public string Category { get; set; } = "";
        public string CompositeExpression { get; set; } = "";
        public string DifferentDefinition { get; set; } = "";
        public string DifferentStat { get; set; } = "";
        public string Documentation { get; set; } = "";
        public List<ColorDefinition> EnemyColorDefinitions { get; set; } = new List<ColorDefinition>();
        public List<string> EnemyColors { get; set; } = new List<string>();
        public List<PlayerActionFilterCollection> FlopActionFilters { get; set; } = new List<PlayerActionFilterCollection>();
        public List<PostflopActions> FlopActions { get; set; } = new List<PostflopActions>();
        public List<FlopBoardPairings> FlopBoardPairing { get; set; } = new List<FlopBoardPairings>();
        public List<FlushDraws> FlopFlushDraws { get; set; } = new List<FlushDraws>();
        public List<HandClassifications> FlopHands { get; set; } = new List<HandClassifications>();
        public List<HighCard> FlopHighCard { get; set; } = new List<HighCard>();
        public bool FlopImplicitStrength { get; set; }
        public bool FlopImplicitWeakness { get; set; }
        public List<bool> FlopInPosition { get; set; } = new List<bool>();
        /// <summary>
        /// Together with FlopMinimumStrength, which keeps the decimal default of zero, the default
        /// flop strength bounds span 0 to 100; the turn and river pairs below default the same way.
        /// </summary>
        public decimal FlopMaximumStrength { get; set; } = 100m;
        public decimal FlopMinimumStrength { get; set; }
        public List<bool> FlopMultiway { get; set; } = new List<bool>();
        public List<HighCard> FlopSecondHighCard { get; set; } = new List<HighCard>();
        public List<StraightDraws> FlopStraightDraws { get; set; } = new List<StraightDraws>();
        public List<HighCard> FlopThirdHighCard { get; set; } = new List<HighCard>();
        /// <summary>
        /// Colour as an #AARRGGBB string; the default is opaque black.
        /// </summary>
        public string FontColor { get; set; } = "#FF000000";
        public string FontFamily { get; set; } = "Segoe UI";
        public double FontSize { get; set; } = 12;
        public List<LimitTypes> GameLimits { get; set; } = new List<LimitTypes>();
        public List<GameSizes> Gamesizes { get; set; } = new List<GameSizes>();
        public List<string> GameTypes { get; set; } = new List<string>();
        public List<ColorDefinition> HeroColorDefinitions { get; set; } = new List<ColorDefinition>();
        public List<string> HeroColors { get; set; } = new List<string>();
        public List<string> HoleCards { get; set; } = new List<string>();
        /// <summary>
        /// Each new instance gets a fresh ID; deserialization replaces it with the stored one when
        /// the XML holds an ID, and equality and hashing depend on it.
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();
        public bool IsBlockEdit { get; set; }
        public bool IsBold { get; set; }
        public bool IsBystanderNote { get; set; }
        public bool IsComposite { get; set; }
        public bool IsCyborgNote { get; set; }
        public bool IsFlopActionsExclusive { get; set; }
        public bool IsFoldedToPlayerPreflop { get; set; }
        public bool IsGiveNoteToEnemy { get; set; }
        public bool IsHoldem { get; set; } = true;
        public bool IsItalic { get; set; }
        public bool IsLogDefinition { get; set; }
        public bool IsLostHand { get; set; }
        public bool IsManualFlopBet { get; set; }
        public bool IsManualOpenRaise { get; set; }
        public bool IsManualReraise { get; set; }
        public bool IsManualRiverBet { get; set; }
        public bool IsManualTurnBet { get; set; }
        public bool IsMustActFlop { get; set; }
        public bool IsMustActRiver { get; set; }
        public bool IsMustActTurn { get; set; }
        public bool IsMustAIFlop { get; set; }
        public bool IsMustAIPF { get; set; }
        public bool IsMustAIRiver { get; set; }
        public bool IsMustAITurn { get; set; }
        public bool IsMustNotActFlop { get; set; }
        public bool IsMustNotActRiver { get; set; }
        public bool IsMustNotActTurn { get; set; }
        public bool IsMustNotAIPF { get; set; }
        public bool IsMustNotShowdown { get; set; }
        public bool IsMustShowdown { get; set; }
        public bool IsOmaha { get; set; }
        public bool IsOnlyForHero { get; set; }
        public bool IsOnlyVersusHero { get; set; }
        public bool IsPassiveFlop { get; set; }
        public bool IsPassiveRiver { get; set; }
        public bool IsPassiveTurn { get; set; }
        public bool IsPostFlopOpportunityDeterminedByRange { get; set; }
        public bool IsPreflopActionsExclusive { get; set; }
        public bool IsRiverActionsExclusive { get; set; }
        public bool IsRiverAlpha { get; set; }
        public bool IsShowAbbreviationAsValue { get; set; }
        public bool IsShowInNotesPopup { get; set; } = true;
        public bool IsShowOpportunities { get; set; } = true;
        public bool IsSNGWizard { get; set; }
        public bool IsTurnActionsExclusive { get; set; }
        public bool IsTurnAlpha { get; set; }
        public bool IsUnderline { get; set; }
        public bool IsUseZeroForNotFound { get; set; }
        public bool IsWonHand { get; set; }
        public List<string> LicenseKeys { get; set; } = new List<string>();
        /// <summary>
        /// Upper bounds in this block mostly default to 9999, while their lower counterparts
        /// further down keep the type default of zero.
        /// </summary>
        public int MaxDefinitionDifference { get; set; } = 9999;
        public int MaxDifferenceBigBlindPerHand { get; set; } = 9999;
        public int MaxDifferenceStrength { get; set; } = 9999;
        public int MaxDifferenceSuccess { get; set; } = 9999;
        public decimal MaximumBigBlind { get; set; } = 9999m;
        public decimal MaximumBigBlindsPerHand { get; set; } = 9999m;
        /// <summary>
        /// Defaults give a distance range of 0 to 9; MinimumDistanceFromButton keeps zero.
        /// </summary>
        public int MaximumDistanceFromButton { get; set; } = 9;
        public decimal MaximumEffectiveFlopStack { get; set; } = 9999m;
        public decimal MaximumEffectivePreflopStack { get; set; } = 9999m;
        public decimal MaximumEffectiveRiverStack { get; set; } = 9999m;
        public decimal MaximumEffectiveTurnStack { get; set; } = 9999m;
        public int MaximumFlopStraightOuts { get; set; } = 20;
        public decimal MaximumManualFlopBet { get; set; } = 9999m;
        public decimal MaximumManualOpenRaise { get; set; } = 9999m;
        public decimal MaximumManualRiverBet { get; set; } = 9999m;
        public decimal MaximumManualTurnBet { get; set; } = 9999m;
        public int MaximumOccurrences { get; set; } = 9999;
        public int MaximumOpportunities { get; set; } = 9999;
        /// <summary>
        /// Defaults give a range of 2 to 10 players dealt, paired with MinimumPlayersDealt below.
        /// </summary>
        public int MaximumPlayersDealt { get; set; } = 10;
        public decimal MaximumPotSize { get; set; } = 9999m;
        public decimal MaximumPreflopRaiseRatio { get; set; } = 9999m;
        public int MaximumStackSize { get; set; } = 9999;
        public int MaximumSuccessPercent { get; set; } = 100;
        public decimal MaximumTourneyBuyin { get; set; } = 9999m;
        public int MaximumTurnStraightOuts { get; set; } = 20;
        public int MaxStatDifference { get; set; } = 9999;
        public int MinDefinitionDifference { get; set; }
        public int MinDifferenceBigBlindPerHand { get; set; }
        public int MinDifferenceStrength { get; set; }
        public int MinDifferenceSuccess { get; set; }
        public decimal MinimumBigBlind { get; set; }
        public decimal MinimumBigBlindsPerHand { get; set; }
        public int MinimumDistanceFromButton { get; set; }
        public decimal MinimumEffectiveFlopStack { get; set; }
        public decimal MinimumEffectivePreflopStack { get; set; }
        public decimal MinimumEffectiveRiverStack { get; set; }
        public decimal MinimumEffectiveTurnStack { get; set; }
        public int MinimumFlopStraightOuts { get; set; }
        public decimal MinimumManualFlopBet { get; set; }
        public decimal MinimumManualOpenRaise { get; set; }
        public decimal MinimumManualRiverBet { get; set; }
        public decimal MinimumManualTurnBet { get; set; }
        public int MinimumOccurrences { get; set; }
        public int MinimumOpportunities { get; set; }
        public int MinimumPlayersDealt { get; set; } = 2;
        public decimal MinimumPotSize { get; set; }
        public decimal MinimumPreflopRaiseRatio { get; set; }
        public int MinimumSparkPoints { get; set; }
        public int MinimumStackSize { get; set; }
        public int MinimumSuccessPercent { get; set; }
        public decimal MinimumTourneyBuyin { get; set; }
        public int MinimumTurnStraightOuts { get; set; }
        public int MinStatDifference { get; set; }
        public string Name { get; set; } = "";
        public int NotePriority { get; set; }
        public int OccurrenceSampleCeiling { get; set; } = 9999;
        public int OccurrenceSampleFloor { get; set; }
        public List<string> OmahaFilterGroups { get; set; } = new List<string>();
        public string Output { get; set; } = "";
        public List<PartitionRange> PlayerPartitionRanges { get; set; } = new List<PartitionRange>();
        public List<ExactPreflopPosition> Positions { get; set; } = new List<ExactPreflopPosition>();
        public List<PlayerActionFilterCollection> PreflopActionFilters { get; set; } = new List<PlayerActionFilterCollection>();
        public List<PreflopActions> Preflopactions { get; set; } = new List<PreflopActions>();
        public List<PreviousPostflopAction> PreviousFlopActions { get; set; } = new List<PreviousPostflopAction>();
        public List<PreviousPreflopAction> PreviousPreflopactions { get; set; } = new List<PreviousPreflopAction>();
        public List<PreviousPostflopAction> PreviousRiverActions { get; set; } = new List<PreviousPostflopAction>();
        public List<PreviousPostflopAction> PreviousTurnActions { get; set; } = new List<PreviousPostflopAction>();
        public List<PlayerActionFilterCollection> RiverActionFilters { get; set; } = new List<PlayerActionFilterCollection>();
        public List<PostflopActions> RiverActions { get; set; } = new List<PostflopActions>();
        public List<BoardPairings> RiverBoardPairing { get; set; } = new List<BoardPairings>();
        public List<FlushDraws> RiverFlushDraws { get; set; } = new List<FlushDraws>();
        public List<HandClassifications> RiverHands { get; set; } = new List<HandClassifications>();
        public List<HighCard> RiverHighCard { get; set; } = new List<HighCard>();
        public bool RiverImplicitStrength { get; set; }
        public bool RiverImplicitWeakness { get; set; }
        public List<bool> RiverInPosition { get; set; } = new List<bool>();
        public decimal RiverMaximumStrength { get; set; } = 100m;
        public decimal RiverMinimumStrength { get; set; }
        public List<bool> RiverMultiway { get; set; } = new List<bool>();
        public List<HighCard> RiverSecondHighCard { get; set; } = new List<HighCard>();
        public List<StraightDraws> RiverStraightDraws { get; set; } = new List<StraightDraws>();
        public List<HighCard> RiverThirdHighCard { get; set; } = new List<HighCard>();
        public List<StackSizes> StackSizes { get; set; } = new List<StackSizes>();
        /// <summary>
        /// IsActive reads this and treats every value except Inactive as active, including the
        /// enum's default when State is never set.
        /// </summary>
        public ReadDescriptionStates State { get; set; }
        /// <summary>
        /// Divisor of TotalStrength in AverageStrength.
        /// </summary>
        public int StrengthInstances { get; set; }
        public List<TableTypes> TableTypes { get; set; } = new List<TableTypes>();
        public List<string> Tags { get; set; } = new List<string>();
        /// <summary>
        /// Numerator of AverageSuccess and divisor of BigBlindsPerHand.
        /// </summary>
        public int TotalInstances { get; set; }
        public int TotalNetBigBlinds { get; set; }
        public int TotalOpportunities { get; set; }
        public int TotalRuntime { get; set; }
        public int TotalStrength { get; set; }
        public List<PlayerActionFilterCollection> TurnActionFilters { get; set; } = new List<PlayerActionFilterCollection>();
        public List<PostflopActions> TurnActions { get; set; } = new List<PostflopActions>();
        public List<BoardPairings> TurnBoardPairing { get; set; } = new List<BoardPairings>();
        public List<FlushDraws> TurnFlushDraws { get; set; } = new List<FlushDraws>();
        public List<HandClassifications> TurnHands { get; set; } = new List<HandClassifications>();
        public List<HighCard> TurnHighCard { get; set; } = new List<HighCard>();
        public bool TurnImplicitStrength { get; set; }
        public bool TurnImplicitWeakness { get; set; }
        public List<bool> TurnInPosition { get; set; } = new List<bool>();
        public decimal TurnMaximumStrength { get; set; } = 100m;
        public decimal TurnMinimumStrength { get; set; }
        public List<bool> TurnMultiway { get; set; } = new List<bool>();
        public List<HighCard> TurnSecondHighCard { get; set; } = new List<HighCard>();
        public List<StraightDraws> TurnStraightDraws { get; set; } = new List<StraightDraws>();
        public List<HighCard> TurnThirdHighCard { get; set; } = new List<HighCard>();
        public bool UseCaddySpark { get; set; }

        /// <summary>
        /// True when the definition was read from, and is saved as, a binary .n2d file.
        /// </summary>
        [XmlIgnore]
        public bool IsBinary { get; set; }

        /// <summary>
        /// True unless the definition is inactive.
        /// </summary>
        [XmlIgnore]
        public bool IsActive
        {
            get { return State != ReadDescriptionStates.Inactive; }
        }

        /// <summary>
        /// Mean strength per counted instance, serialized nowhere because it is derived from the
        /// totals.
        /// </summary>
        [XmlIgnore]
        public int AverageStrength
        {
            // Integer division truncates: TotalStrength 250 over StrengthInstances 3 gives 83.
            // With no instances it returns 0 instead of dividing by zero.
            get { return StrengthInstances > 0 ? TotalStrength / StrengthInstances : 0; }
        }

        /// <summary>
        /// Percentage of the opportunities in which the note was earned.
        /// </summary>
        [XmlIgnore]
        public int AverageSuccess
        {
            // A negative TotalInstances is clamped to 0 before dividing. Math.Round rounds halves
            // to even by default, so 1 instance in 8 opportunities (12.5) gives 12, while 3 in 8
            // (37.5) gives 38.
            get { return TotalOpportunities > 0 ? (int)Math.Round(100.0 * Math.Max(TotalInstances, 0) / TotalOpportunities) : 0; }
        }

        /// <summary>
        /// Net result per instance, in big blinds.
        /// </summary>
        [XmlIgnore]
        public decimal BigBlindsPerHand
        {
            // Decimal division rounded to two places: TotalNetBigBlinds -7 over 3 instances gives
            // -2.33. With zero instances it returns 0.
            get { return TotalInstances > 0 ? Math.Round((decimal)TotalNetBigBlinds / TotalInstances, 2) : 0; }
        }

        [XmlIgnore]
        public string StrBigBlindsPerHand
        {
            // The format always shows two decimals, so 1.5 becomes "1.50"; the decimal separator
            // follows the current culture.
            get { return BigBlindsPerHand.ToString("0.00"); }
        }

        [XmlIgnore]
        public string CleanTotalNetBigBlinds
        {
            // "#,0" adds group separators and drops decimals, so 12345 becomes "12,345" under a
            // culture that groups with commas.
            get { return TotalNetBigBlinds.ToString("#,0"); }
        }

        [XmlIgnore]
        public bool IsCash
        {
            // An empty TableTypes list makes both IsCash and IsTourney true. Otherwise, any
            // CashGame or Ring entry makes the definition count as cash.
            get { return TableTypes.Count == 0 || TableTypes.Any(t => t == RennoRio.Business.TableTypes.CashGame || t == RennoRio.Business.TableTypes.Ring); }
        }

        [XmlIgnore]
        public bool IsTourney
        {
            // Any entry other than CashGame and Ring counts as a tourney, so a list holding Ring
            // and one other type makes both IsCash and IsTourney true.
            get { return TableTypes.Count == 0 || TableTypes.Any(t => t != RennoRio.Business.TableTypes.CashGame && t != RennoRio.Business.TableTypes.Ring); }
        }

        [XmlIgnore]
        public string TagDescription
        {
            // Empty Tags give an empty string; two tags "a" and "b" give "a, b".
            get { return string.Join(", ", Tags); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads a definition from an .xml or a binary .n2d file.
        /// </summary>
        public static ReadDescription LoadFromFile(string fileName)
        {
            // The whole file is read into memory, so the header can be checked before choosing how
            // to read it.
            byte[] bytes = File.ReadAllBytes(fileName);
            // A file shorter than the header, or starting with other bytes, is read as plain XML.
            // Take yields at most the header's four bytes for SequenceEqual to compare.
            bool isBinary = bytes.Length >= BinaryHeader.Length && bytes.Take(BinaryHeader.Length).SequenceEqual(BinaryHeader);
            Stream stream = new MemoryStream(bytes);
            if (isBinary)
            {
                // Skipping the header makes the gzip stream begin at the compressed data. Created
                // without leaveOpen, the GZipStream also disposes the MemoryStream when it is
                // disposed.
                stream.Position = BinaryHeader.Length;
                stream = new GZipStream(stream, CompressionMode.Decompress);
            }
            // The using disposes whichever stream the variable ends up holding: the plain
            // MemoryStream, or the GZipStream wrapping it.
            using (stream)
            {
                ReadDescription read = (ReadDescription)new XmlSerializer(typeof(ReadDescription)).Deserialize(stream);
                // IsBinary is XmlIgnore, so it is set here from the header; SaveToFile then writes
                // the same format back.
                read.IsBinary = isBinary;
                // A definition with no stored Name takes the file name without its extension, so
                // "Steal.n2d" gives "Steal".
                if (string.IsNullOrEmpty(read.Name))
                {
                    read.Name = Path.GetFileNameWithoutExtension(fileName);
                }
                return read;
            }
        }

        /// <summary>
        /// Writes the definition to the path given without extension: ".n2d" is added for a binary
        /// definition, ".xml" otherwise.
        /// </summary>
        public void SaveToFile(string fileNameWithoutExtension)
        {
            // The extension comes from IsBinary, so the caller passes a path without one: "Steal"
            // with IsBinary false writes Steal.xml.
            string fileName = fileNameWithoutExtension + (IsBinary ? ".n2d" : ".xml");
            // File.Create replaces any existing file of that name.
            using (FileStream file = File.Create(fileName))
            {
                Stream stream = file;
                if (IsBinary)
                {
                    // The header is written raw, uncompressed and ahead of the gzip data, matching
                    // what LoadFromFile checks for and skips.
                    file.Write(BinaryHeader, 0, BinaryHeader.Length);
                    // leaveOpen is true, so disposing the gzip stream leaves the file open for the
                    // using block to close.
                    stream = new GZipStream(file, CompressionMode.Compress, true);
                }
                new XmlSerializer(typeof(ReadDescription)).Serialize(stream, this);
                // The gzip stream has to be disposed while the file is still open, because
                // disposing it flushes the remaining compressed data and the gzip footer into the
                // file.
                if (IsBinary)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// A deep copy, with the same ID.
        /// </summary>
        public object Clone()
        {
            // The XML round trip builds new objects for every serialized property, lists included,
            // so the copy shares no list with this instance. ID is serialized too, which is why
            // the copy equals the original.
            XmlSerializer serializer = new XmlSerializer(typeof(ReadDescription));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, this);
                stream.Position = 0;
                ReadDescription copy = (ReadDescription)serializer.Deserialize(stream);
                // IsBinary is XmlIgnore, so the round trip drops it and it is copied by hand.
                copy.IsBinary = IsBinary;
                return copy;
            }
        }

        /// <summary>
        /// Names the category after the last street that the criteria look at.
        /// </summary>
        public void AutoDetectCategory()
        {
            // Streets are checked river first, then turn, then flop, so the latest street with any
            // action, hand, action filter or previous-action entry wins. For example, flop hands
            // plus a turn action give "Turn". Other per-street lists, such as board pairings or
            // high cards, are not looked at, and when none of the checked lists has entries the
            // category is "Preflop".
            if (RiverActions.Count > 0 || RiverHands.Count > 0 || RiverActionFilters.Count > 0 || PreviousRiverActions.Count > 0)
                Category = "River";
            else if (TurnActions.Count > 0 || TurnHands.Count > 0 || TurnActionFilters.Count > 0 || PreviousTurnActions.Count > 0)
                Category = "Turn";
            else if (FlopActions.Count > 0 || FlopHands.Count > 0 || FlopActionFilters.Count > 0 || PreviousFlopActions.Count > 0)
                Category = "Flop";
            else
                Category = "Preflop";
        }

        /// <summary>
        /// Two definitions are the same when they have the same ID.
        /// </summary>
        public override bool Equals(object obj)
        {
            // as gives null for null or any other type, so those never compare equal.
            ReadDescription other = obj as ReadDescription;
            // Only ID is compared, so two definitions with different criteria but the same ID,
            // such as an edited clone, are equal.
            return other != null && other.ID == ID;
        }

        public override int GetHashCode()
        {
            // Hashing ID alone keeps GetHashCode consistent with Equals for dictionaries and sets;
            // changing ID after adding a definition to one would leave it under the old hash.
            return ID.GetHashCode();
        }

        public override string ToString()
        {
            // Returns Name, which LoadFromFile fills from the file name when it is empty.
            return Name;
        }

        #endregion
    }
}

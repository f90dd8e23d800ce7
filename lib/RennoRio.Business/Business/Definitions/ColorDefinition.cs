using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace RennoRio.Business
{
    /// <summary>
    /// A colour code: the statistics (and DorbeRex notes) a player must have to be given the
    /// colour, and the colour index in each poker client.
    /// </summary>
    [Serializable]
    public class ColorDefinition
    {
        public Guid ID { get; set; } = Guid.NewGuid();
        public string Description { get; set; } = "";
        public string SubDescription { get; set; } = "";
        public string Prefix { get; set; } = "";
        public int Priority { get; set; }
        public bool IsInactive { get; set; }
        public bool IsExemptForColorCoding { get; set; }
        public bool IsHoldem { get; set; } = true;
        public bool IsOmaha { get; set; }
        public int StarsColorIndex { get; set; }
        public int OnGameColorIndex { get; set; }
        public int FullTiltColorIndex { get; set; } = -1;
        public string BadgeFile { get; set; } = "";
        public int BadgeIndex { get; set; } = -1;
        public List<GameSizes> GameSizes { get; set; } = new List<GameSizes>();
        public List<ColorStatRange> ColorStatRanges { get; set; } = new List<ColorStatRange>();
        public List<ReadRangeHolder> RequiredDorbeRex { get; set; } = new List<ReadRangeHolder>();
        public List<string> NotesTaken { get; set; } = new List<string>();
        public List<string> VIPList { get; set; } = new List<string>();

        /// <summary>
        /// Asks the host program for the value of a statistic it keeps.
        /// </summary>
        public event EventHandler<HM2StatValueRequestEventArgs> requestStatValue;

        /// <summary>
        /// True for the "no colour" definition.
        /// </summary>
        [XmlIgnore]
        public bool IsBlank { get; set; }

        /// <summary>
        /// The badge the definition shows, as notes are matched with it.
        /// </summary>
        [XmlIgnore]
        public string BadgeIdentifier
        {
            get { return BadgeFile + "|" + BadgeIndex; }
        }

        /// <summary>
        /// The "no colour" definition.
        /// </summary>
        public static ColorDefinition GetBlank()
        {
            return new ColorDefinition { IsBlank = true, Description = "" };
        }

        /// <summary>
        /// True when the player's statistics in some game and size the definition allows meet
        /// every range of the definition; players on the VIP list always meet it.
        /// </summary>
        public bool IsStatsMeetCriteria(Player player)
        {
            List<KeyValuePair<GameSizes, PlayerStats>> stats = new List<KeyValuePair<GameSizes, PlayerStats>>();
            if (IsHoldem)
            {
                stats.AddRange(player.HoldemCashStats);
                stats.AddRange(player.HoldemTournamentStats);
            }
            if (IsOmaha)
            {
                stats.AddRange(player.OmahaCashStats);
                stats.AddRange(player.OmahaTournamentStats);
            }
            string reason;
            return VIPList.Contains(player.Name) || stats.Exists(s => IsStatsMeetCriteria(player.Name, player.Site, s.Value, null, false, out reason, false));
        }

        /// <summary>
        /// True when the statistics meet every range of the definition; reason tells which did
        /// not.
        /// </summary>
        /// <remarks>
        /// The statistics must be of a size of the definition, of an allowed game (hold'em or
        /// Omaha) and of at least one hand; each range's statistic ("Vpip",
        /// "BetRaisePre", "AggressionFactor", "AggressionPercent", "WinRate"; no other is known)
        /// must lie within it. When isExplain, the reason lists the ranges met on success.
        /// </remarks>
        public bool IsStatsMeetCriteria(string playerName, Sites site, PlayerStats stats, List<RennoRio.Business.Database.AbstractPostgre> databases, bool isLogging, out string reason, bool isExplain)
        {
            string failure = null, explanation = "";
            if (VIPList.Contains(playerName))
            {
                explanation = playerName + " is on the VIP list\r\n";
            }
            else if (!GameSizes.Contains(stats.GameSize))
            {
                failure = "game size " + stats.GameSize + " is not one of the definition";
            }
            else if (stats.IsOmaha ? !IsOmaha : !IsHoldem)
            {
                failure = (stats.IsOmaha ? GameTypes.Omaha : GameTypes.Holdem) + " is not a game of the definition";
            }
            else if (stats.Hands < 1)
            {
                failure = "there are no hands";
            }
            else
            {
                foreach (ColorStatRange range in ColorStatRanges)
                {
                    double? value = RennoRio.Business.Database.AbstractPostgre.GetStatValue(stats, range.Stat) ?? RequestStatValue(range.Stat, playerName);
                    bool isMet = value >= range.Minimum && value <= range.Maximum;
                    string line = value == null ? range.Stat + " is not a statistic DorbeRex computes" : string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "{0} {1:0.##} is {2}between {3:0.##} and {4:0.##}", range.Stat, value, isMet ? "" : "not ", range.Minimum, range.Maximum);
                    if (!isMet)
                    {
                        failure = line;
                        break;
                    }
                    explanation += line + "\r\n";
                }
            }
            reason = failure ?? (isExplain ? explanation : "");
            if (isLogging)
            {
                Logger.WriteLog("Colour " + Description + " for " + playerName + ": " + (failure ?? "met"));
            }
            return failure == null;
        }

        /// <summary>
        /// Asks the host program for a statistic DorbeRex does not compute; null when nobody
        /// answers.
        /// </summary>
        private double? RequestStatValue(string stat, string playerName)
        {
            HM2StatValueRequestEventArgs request = new HM2StatValueRequestEventArgs { Stat = stat, PlayerName = playerName, Value = double.NaN };
            requestStatValue?.Invoke(this, request);
            return double.IsNaN(request.Value) ? (double?)null : request.Value;
        }

        /// <summary>
        /// Two colour definitions are the same when they have the same ID.
        /// </summary>
        public override bool Equals(object obj)
        {
            ColorDefinition other = obj as ColorDefinition;
            return other != null && other.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>
    /// The range a player's statistic must lie in.
    /// </summary>
    [Serializable]
    public class ColorStatRange
    {
        public string Stat { get; set; } = "";
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
    }

    /// <summary>
    /// A DorbeRex note that a colour definition requires, with the success range it must show.
    /// </summary>
    [Serializable]
    public class ReadRangeHolder
    {
        public Guid DefinitionID { get; set; }
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 100;
    }

    /// <summary>
    /// The colour definitions, kept as XML (colordefinitions.xml).
    /// </summary>
    [Serializable]
    public class ColorManager
    {
        [XmlIgnore]
        public string FileName { get; set; }

        public List<ColorDefinition> Definitions { get; set; } = new List<ColorDefinition>();

        /// <summary>
        /// Reads the colour definitions from a file; a missing file gives none.
        /// </summary>
        public static ColorManager Load(string fileName)
        {
            ColorManager manager = new ColorManager();
            if (File.Exists(fileName))
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    manager = (ColorManager)new XmlSerializer(typeof(ColorManager)).Deserialize(stream);
                }
            }
            manager.FileName = fileName;
            return manager;
        }

        /// <summary>
        /// Writes the colour definitions to the file they came from.
        /// </summary>
        public void Save()
        {
            using (FileStream stream = File.Create(FileName))
            {
                new XmlSerializer(typeof(ColorManager)).Serialize(stream, this);
            }
        }
    }
}

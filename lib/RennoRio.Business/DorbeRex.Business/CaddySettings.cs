/*
 * Keeps the user's settings as public properties that XmlSerializer reads and writes by name, with
 * initializers giving the defaults. Load builds the object from a file and remembers the path in
 * FileName, and Save writes it back there through a temporary file, so Load must come before Save.
 * The XmlIgnore properties are worked out on each read from the ";"-separated strings through
 * Split, so nothing derived is stored. CaddyModel reads these values when it starts and when it
 * opens the databases.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using RennoRio.Business;

namespace DorbeRex.Business
{
    /// <summary>
    /// The user's settings, kept as XML in caddysettings.xml.
    /// </summary>
    [XmlRoot("CaddySettings")]
    public partial class CaddySettings
    {
        #region Properties

        /// <summary>
        /// The file the settings were loaded from and are saved to.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; } = "";

        public bool AddSpaceBetweenGroups { get; set; }
        public bool AutoCheckForUpdate { get; set; }
        public bool AutoStartTakingNotes { get; set; }
        public string BlackList { get; set; } = "";
        public int BufferSize { get; set; } = 500;
        public int CacheSize { get; set; } = 5000;
        public List<decimal> CaddyColumnWidths { get; set; } = new List<decimal>();
        public decimal CaddyReportHeight { get; set; }
        public decimal CaddyReportLeft { get; set; }
        public decimal CaddyReportTop { get; set; }
        public decimal CaddyReportWidth { get; set; }
        public bool ColorCodeCashGamePlayer { get; set; } = true;
        public bool ColorCodeTournamentPlayers { get; set; } = true;
        public DateTime ColorCodingDateTime { get; set; } = DateTime.MinValue;
        public string CurrentDatabaseColorCoding { get; set; } = "";
        /// <summary>
        /// A ";"-separated list of database names; LoadDatabases opens only those the server
        /// reports, in this order.
        /// </summary>
        public string DBName { get; set; } = "";
        public bool DontShowPendingTaskAdded { get; set; }
        public bool EnableLogging { get; set; }
        public bool ExportColorDefinitionsAsLabels { get; set; }
        public string FtpNotes { get; set; } = "";
        /// <summary>
        /// A ";"-separated list; the CaddyModel constructor maps each distinct grouping to the
        /// index where it first appears, so "A;B;A" gives A→0 and B→1. Categories missing from it
        /// are later added at the highest index plus one.
        /// </summary>
        public string Groupings { get; set; } = "";
        public bool HasSeenFilterWarning { get; set; }
        public bool HighlightNotes { get; set; }
        public int ImplicitStrengthSparkValue { get; set; } = 70;
        public int ImplicitWeaknessSparkValue { get; set; } = 30;
        public bool IncludeCashHands { get; set; } = true;
        public bool IncludeTournamentHands { get; set; } = true;
        public bool IsColorCodingScheduled { get; set; }
        public bool IsCombineSessionNotesAcrossTables { get; set; }
        public bool IsDisableBatchInserts { get; set; }
        public bool IsForceSingleThreadedNoteMerging { get; set; }
        public bool IsForceTurboProcessor { get; set; }
        public bool IsMinimizeToTray { get; set; }
        public bool IsNoteCreationManuallyStopped { get; set; }
        public bool IsPrintAverageBigBlinds { get; set; }
        public bool IsPrintNetBigBlinds { get; set; }
        public bool IsPrintPreflopRangeStoveStyle { get; set; }
        public bool IsPrintValuesForImplicits { get; set; }
        public bool IsProcessHeroReads { get; set; }
        public bool IsProcessHoldem { get; set; } = true;
        public bool IsProcessOmaha { get; set; } = true;
        public bool IsScaleBadges { get; set; }
        public bool IsShowHM2MainNoteTab { get; set; }
        public bool IsShowMissedOpportunitiesInHM2Replayer { get; set; }
        public bool IsShowPercentage { get; set; } = true;
        public bool IsShowPoolStrengthInSpark { get; set; }
        public bool IsShowTestEnvironmentGameTypeMessage { get; set; } = true;
        public bool IsUseSessionNotes { get; set; }
        public string LastExportPath { get; set; } = "";
        public int LastPlayerColorCoded { get; set; }
        /// <summary>
        /// The date part of DateTime.MaxValue, so the default carries no time of day.
        /// </summary>
        public DateTime MaximumDate { get; set; } = DateTime.MaxValue.Date;
        public int MaximumEnumerationsToShow { get; set; } = 5;
        public int MaximumNotesInNotesPopup { get; set; } = 20;
        public int MaximumSample { get; set; } = int.MaxValue;
        public DateTime MinimumDate { get; set; } = DateTime.MinValue;
        public int MinimumOpportunitiesForDeviation { get; set; } = 10;
        public int MinimumSample { get; set; }
        public int MinimumSparkPoints { get; set; } = 5;
        public string OnGameNotes { get; set; } = "";
        public bool OverwriteUserColors { get; set; }
        public string PartyNotes { get; set; } = "";
        /// <summary>
        /// Kept encrypted; LoadDatabases decrypts it with CaddyModel.PasswordKey before it
        /// connects.
        /// </summary>
        public string Password { get; set; } = "";
        /// <summary>
        /// 5432 is PostgreSQL's standard port.
        /// </summary>
        public int PortNumber { get; set; } = 5432;
        public List<string> PriorityList { get; set; } = new List<string>();
        public bool PT3Compression { get; set; }
        public string ServerName { get; set; } = "localhost";
        public bool ShowHeroActiveTableNotes { get; set; }
        public string SiteList { get; set; } = "";
        public bool SortNotesByStreet { get; set; }
        public string StakesList { get; set; } = "";
        public string StarsNotes { get; set; } = "";
        public string TargetLogPlayer { get; set; } = "";
        /// <summary>
        /// The processor count of the machine that creates the object; a value saved in the file
        /// replaces it on Load.
        /// </summary>
        public int ThreadCount { get; set; } = Environment.ProcessorCount;
        public int TimeoutForHM2Stats { get; set; } = 60;
        public bool TurboMode2 { get; set; }
        public bool UseFilters { get; set; }
        public string Username { get; set; } = "postgres";
        public bool VerboseLogging { get; set; }
        public string VipList { get; set; } = "";

        /// <summary>
        /// The file of hand histories the manual colour wizard compares notes with, and its site.
        /// </summary>
        public string HandHistoriesInput { get; set; } = "";
        public Sites HandHistoriesSite { get; set; }

        /// <summary>
        /// The VIP players (VipList, separated by ";").
        /// </summary>
        [XmlIgnore]
        public List<string> Vips
        {
            // Built anew on each read, so changes to the returned list are lost; change VipList
            // instead.
            get { return Split(VipList); }
        }

        /// <summary>
        /// The black-listed players (BlackList, separated by ";").
        /// </summary>
        [XmlIgnore]
        public List<string> Blacks
        {
            get { return Split(BlackList); }
        }

        /// <summary>
        /// The sites hands are taken from when filtering (SiteList); empty means all.
        /// </summary>
        [XmlIgnore]
        public List<Sites> AllowedSites
        {
            // Names are matched to Sites ignoring case, so "stars" and "Stars" give the same
            // value; a name Sites lacks makes Enum.Parse throw on every read.
            get { return Split(SiteList).Select(s => (Sites)Enum.Parse(typeof(Sites), s, true)).ToList(); }
        }

        /// <summary>
        /// The cash big blinds hands are taken from when filtering (StakesList holds them times
        /// 100); empty means all.
        /// </summary>
        [XmlIgnore]
        public List<decimal> AllowedStakes
        {
            // The invariant culture makes "." the decimal separator whatever the user's locale, so
            // "25" gives 0.25 and "2.5" gives 0.025; text that is not a number throws
            // FormatException.
            get { return Split(StakesList).Select(s => decimal.Parse(s, CultureInfo.InvariantCulture) / 100).ToList(); }
        }

        /// <summary>
        /// True when notes are grouped by prefix.
        /// </summary>
        [XmlIgnore]
        public bool UseGroupings
        {
            get { return !string.IsNullOrEmpty(Groupings); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the settings from a file; a missing file gives the default settings.
        /// </summary>
        public static CaddySettings Load(string fileName)
        {
            // Starting from a fresh instance makes a missing file yield the defaults.
            CaddySettings settings = new CaddySettings();
            if (File.Exists(fileName))
            {
                using (FileStream stream = File.OpenRead(fileName))
                {
                    // The serializer makes its own instance, so a setting the XML lacks keeps its
                    // initializer value. Malformed XML throws here, and the exception reaches the
                    // caller.
                    settings = (CaddySettings)new XmlSerializer(typeof(CaddySettings)).Deserialize(stream);
                }
            }
            // Set after reading because FileName is XmlIgnore and never comes from the file.
            settings.FileName = fileName;
            return settings;
        }

        /// <summary>
        /// Writes the settings to the file they came from.
        /// </summary>
        public void Save()
        {
            // The whole XML is written to a separate file first, so a failure while serializing
            // leaves the existing settings file as it was.
            string temp = FileName + ".tmp";
            using (FileStream stream = File.Create(temp))
            {
                new XmlSerializer(typeof(CaddySettings)).Serialize(stream, this);
            }
            // File.Move throws when the target exists, so the old file is deleted first.
            if (File.Exists(FileName))
            {
                File.Delete(FileName);
            }
            File.Move(temp, FileName);
        }

        private static List<string> Split(string list)
        {
            // Null counts as empty; entries are trimmed and blanks dropped, so " a; ;b;" gives
            // ["a", "b"].
            return (list ?? "").Split(';').Select(s => s.Trim()).Where(s => s != "").ToList();
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RennoRio.Business;
using RennoRio.Business.Database;

namespace DorbeRex.Business
{
    /// <summary>
    /// The application model: paths, settings, definitions and the note-taking machinery that the
    /// screens work on.
    /// </summary>
    public partial class CaddyModel
    {
        #region Properties

        /// <summary>
        /// True when the program runs inside Holdem Manager 2, false for a standalone install.
        /// </summary>
        public bool IsEmbedded { get; private set; }

        /// <summary>
        /// The licence key that the host hands in; null when standalone.
        /// </summary>
        public string HM2LicenseKey { get; private set; }

        /// <summary>
        /// The folder of the user's DorbeRex data.
        /// </summary>
        public string AppDataPath { get; private set; }

        /// <summary>
        /// The folder of the note definition files.
        /// </summary>
        public string DefinitionPath { get; private set; }

        /// <summary>
        /// The folder of the output files: word mappings, tags, colour definitions, log.
        /// </summary>
        public string OutputPath { get; private set; }

        public CaddySettings Settings { get; set; }

        /// <summary>
        /// The databases notes are made from, as chosen in the settings.
        /// </summary>
        public List<AbstractPostgre> Databases { get; private set; } = new List<AbstractPostgre>();

        #endregion

        #region Init

        /// <summary>
        /// Creates the model on the user's data folder (by default ApplicationData\DorbeRex), loads
        /// its settings (and hands the global ones to GlobalController) and its definitions.
        /// </summary>
        public CaddyModel(bool isEmbedded, string hm2LicenseKey, string appDataPath = null)
        {
            IsEmbedded = isEmbedded;
            HM2LicenseKey = hm2LicenseKey;
            AppDataPath = appDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorbeRex");
            OutputPath = AppDataPath;
            DefinitionPath = Path.Combine(AppDataPath, "NoteDefinitions");
            Directory.CreateDirectory(DefinitionPath);
            GlobalController.OutputPath = OutputPath;

            Settings = CaddySettings.Load(Path.Combine(AppDataPath, "caddysettings.xml"));
            GlobalController.IsLogging = Settings.EnableLogging;
            GlobalController.IsVerboseLogging = Settings.VerboseLogging;
            GlobalController.IsForceTurboProcessor = Settings.IsForceTurboProcessor;
            GlobalController.IsForceSingleThreadedNoteMerging = Settings.IsForceSingleThreadedNoteMerging;
            GlobalController.IsPrintNetBigBlinds = Settings.IsPrintNetBigBlinds;
            GlobalController.IsPrintAverageBigBlinds = Settings.IsPrintAverageBigBlinds;
            GlobalController.IsPrintPreflopRangeStoveStyle = Settings.IsPrintPreflopRangeStoveStyle;
            GlobalController.OrderedPrefixes = Settings.Groupings.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select((grouping, index) => new { grouping, index }).GroupBy(g => g.grouping).ToDictionary(g => g.Key, g => g.First().index);
            LoadDefinitionFiles();
            HeroTableNotes = new HeroTableNotes(this);
        }

        #endregion
    }
}

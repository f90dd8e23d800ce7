using System;
using System.Collections.Generic;

namespace RennoRio.Business
{
    /// <summary>
    /// Static state shared by every part of the program.
    /// </summary>
    public static class GlobalController
    {
        private static readonly List<string> errors = new List<string>();

        /// <summary>
        /// Raised with each error that is logged.
        /// </summary>
        public static event EventHandler<GlobalLogEventArgs> errorOccurred;

        public static ApplicationMode ApplicationMode { get; set; } = ApplicationMode.DorbeRex;
        public static string ApplicationName { get; set; } = "DorbeRex";

        /// <summary>
        /// Folder of the output files (word mappings, tags, log); set by the model.
        /// </summary>
        public static string OutputPath { get; set; }

        /// <summary>
        /// All note definitions of the model.
        /// </summary>
        public static List<ReadDescription> NoteDefinitions { get; set; } = new List<ReadDescription>();

        /// <summary>
        /// The players read so far; the task processor starts a new one for each run.
        /// </summary>
        public static PlayerLibrary PlayerLibrary { get; set; } = new PlayerLibrary();

        /// <summary>
        /// Set by licence authentication; false until it authorises the game.
        /// </summary>
        public static bool IsHoldemAuthorized { get; internal set; }
        public static bool IsOmahaAuthorized { get; internal set; }

        /// <summary>
        /// Seconds spent in each part of note taking, for the profiler.
        /// </summary>
        public static double TimePullingHands { get; set; }
        public static double TimeComputingStats { get; set; }
        public static double TimeApplyingDefinitions { get; set; }
        public static double TimeWritingNotes { get; set; }

        public static bool IsApplicationClosing { get; set; }
        public static bool IsLogging { get; set; }
        public static bool IsVerboseLogging { get; set; }
        public static bool IsForceDetailedGeneralStrength { get; set; }
        public static bool IsForceSingleThreadedNoteMerging { get; set; }
        public static bool IsForceTurboProcessor { get; set; }
        public static bool IsPrintAverageBigBlinds { get; set; }
        public static bool IsPrintNetBigBlinds { get; set; }
        public static bool IsPrintPreflopRangeStoveStyle { get; set; }

        /// <summary>
        /// Note prefixes (groupings) in the order they are printed.
        /// </summary>
        public static Dictionary<string, int> OrderedPrefixes { get; set; } = new Dictionary<string, int>();

        /// <summary>
        /// A copy of the errors logged so far, oldest first.
        /// </summary>
        public static List<string> Errors
        {
            get { lock (errors) { return new List<string>(errors); } }
        }

        /// <summary>
        /// Asks the online service whether a newer version is out; throws when the service refuses.
        /// </summary>
        public static bool IsNewCaddyVersionAvailable()
        {
            Version latest = new Version(new ServiceReference1.AuthUpdateSoapClient().GetLatestVersion());
            return latest > typeof(GlobalController).Assembly.GetName().Version;
        }

        /// <summary>
        /// Asks the online service to rebuild the coaching pack of the licence key and mail its
        /// address; throws when the service refuses.
        /// </summary>
        public static void RequestNewAdvantageDownloads(string licenseKey)
        {
            new ServiceReference1.AuthUpdateSoapClient().RequestNewAdvantageDownloads(licenseKey);
        }

        internal static void AddError(string error)
        {
            lock (errors)
            {
                errors.Add(error);
            }
            errorOccurred?.Invoke(null, new GlobalLogEventArgs(error));
        }
    }
}

/*
 * Checks two things. First, a model saves settings to a folder, and a second model built on that
 * folder reads them back. Second, messages written through the static Logger reach the events, the
 * error list and the log file. Event handlers and the IsLogging flag are put back in finally
 * blocks, because that static state outlives each test and would otherwise leak into the next one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DorbeRex.Business;
using RennoRio.Business;
using Xunit;

// The program keeps its state in statics (GlobalController, Logger), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorbeRex.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Returns a new, empty folder under the temp path, made unique by a 32-digit GUID, so a
        /// model built on it starts with no saved settings. DatabaseTests reuses it. The folder is
        /// not removed afterwards.
        /// </summary>
        internal static string NewFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "dorberex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void SettingsSavedByOneModelAreReadByANewOne()
        {
            string folder = NewFolder();
            CaddyModel first = new CaddyModel(false, null, folder);
            first.Settings.ServerName = "db.local";
            first.Settings.PortNumber = 5433;
            first.Settings.PriorityList.Add("Steal");
            first.Settings.MinimumDate = new DateTime(2010, 5, 1);
            first.Settings.Save();

            // A second model on the same folder has to load the file that Save wrote, so the
            // asserts compare values read back from disk rather than the first model's objects.
            CaddyModel second = new CaddyModel(false, null, folder);
            Assert.Equal("db.local", second.Settings.ServerName);
            Assert.Equal(5433, second.Settings.PortNumber);
            Assert.Equal(new List<string> { "Steal" }, second.Settings.PriorityList);
            Assert.Equal(new DateTime(2010, 5, 1), second.Settings.MinimumDate);
            Assert.True(File.Exists(Path.Combine(folder, "caddysettings.xml")));
        }

        [Fact]
        public void LoggedErrorReachesSubscribersErrorsAndLogFile()
        {
            // The model is built only for the static state it sets up; the instance itself is
            // dropped.
            new CaddyModel(false, null, NewFolder());
            List<string> logged = new List<string>();
            List<string> raised = new List<string>();
            EventHandler<GlobalLogEventArgs> onLog = (s, e) => logged.Add(e.Contents);
            EventHandler<GlobalLogEventArgs> onError = (s, e) => raised.Add(e.Contents);
            Logger.logReady += onLog;
            GlobalController.errorOccurred += onError;
            try
            {
                Logger.WriteError("disk full");
            }
            finally
            {
                Logger.logReady -= onLog;
                GlobalController.errorOccurred -= onError;
            }
            // Log lines carry text before the level and end with a newline, so only the ending is
            // matched. The error event and GlobalController.Errors get the bare message.
            Assert.Contains(logged, l => l.EndsWith("ERROR disk full" + Environment.NewLine));
            Assert.Equal(new List<string> { "disk full" }, raised);
            Assert.Contains("disk full", GlobalController.Errors);
            Assert.Contains("ERROR disk full", File.ReadAllText(Logger.LogFile));
        }

        [Fact]
        public void OrdinaryMessagesAreLoggedOnlyWhenLoggingIsOn()
        {
            List<string> logged = new List<string>();
            EventHandler<GlobalLogEventArgs> onLog = (s, e) => logged.Add(e.Contents);
            Logger.logReady += onLog;
            bool wasLogging = GlobalController.IsLogging;
            try
            {
                GlobalController.IsLogging = false;
                Logger.WriteLog("quiet");
                // The second argument, true, writes the message even though IsLogging is off.
                Logger.WriteLog("important", true);
                GlobalController.IsLogging = true;
                Logger.WriteLog("loud");
            }
            finally
            {
                GlobalController.IsLogging = wasLogging;
                Logger.logReady -= onLog;
            }
            Assert.DoesNotContain(logged, l => l.EndsWith("quiet" + Environment.NewLine));
            Assert.Contains(logged, l => l.EndsWith("important" + Environment.NewLine));
            Assert.Contains(logged, l => l.EndsWith("loud" + Environment.NewLine));
        }
    }
}

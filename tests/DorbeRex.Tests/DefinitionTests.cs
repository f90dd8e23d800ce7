/*
 * Round-trip tests for note definitions and the files kept beside them. Each test builds a model
 * on an empty folder, saves or changes something, then reads it back: either through a second
 * model on the same AppDataPath or by listing the folder. Steal supplies a definition with entries
 * in several criterion lists, an enum and a nested action filter, so one save and load covers most
 * of the stored shape. The licensing tests write binary definitions by hand, as a header followed
 * by gzip-compressed XML, and repeat the licence checks made before importing. One of them zips a
 * whole coaching pack with Ionic.Zip and unpacks it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Ionic.Zip;
using ZipFile = Ionic.Zip.ZipFile;
using DorbeRex.Business;
using RennoRio.Business;
using Xunit;

namespace DorbeRex.Tests
{
    /// <summary>
    /// Assertions such as Single and Empty on the definition lists rely on each model starting from
    /// a folder that holds only what the test itself writes.
    /// </summary>
    public class DefinitionTests
    {
        /// <summary>
        /// Passing an existing folder opens a second model on the same data, which proves that
        /// saved state reached disk and was not only held in memory. With no folder, a new one is
        /// made.
        /// </summary>
        internal static CaddyModel NewModel(string folder = null)
        {
            CaddyModel model = new CaddyModel(false, "", folder ?? CoreTests.NewFolder());
            // Set on every model the tests create, so each one starts from the same value of this
            // setting.
            model.Settings.DontShowPendingTaskAdded = true;
            return model;
        }

        /// <summary>
        /// Each call returns a fresh object, so a test may rename or change it freely. The action
        /// filter requires a raise of at least half the pot, which gives the nested filter a
        /// decimal to check after reload.
        /// </summary>
        internal static ReadDescription Steal(string name)
        {
            ReadDescription rd = new ReadDescription { Name = name, Output = "steals", Category = "PF" };
            rd.Preflopactions.Add(PreflopActions.OpenRaise);
            rd.Positions.AddRange(new[] { ExactPreflopPosition.Cutoff, ExactPreflopPosition.Button });
            rd.FlopHands.Add(HandClassifications.TopSet);
            rd.PreflopActionFilters.Add(new PlayerActionFilterCollection { Description = "raise", ActionSequence = { new PlayerActionFilter { ActionType = TableActions.Raise, MinimumPotRatio = 0.5m } } });
            return rd;
        }

        [Fact]
        public void SavedDefinitionIsReadBackWithItsCriteria()
        {
            CaddyModel model = NewModel();
            // Saved under its own name, so one file is written for the second model below to read.
            model.SaveDefinition(Steal("Steal"), "Steal");

            // Reading through a new model ensures every asserted value came from the saved file.
            // Single also fails if saving left more than one definition.
            ReadDescription read = NewModel(model.AppDataPath).AllNoteDefinitions.Single();
            Assert.Equal("Steal", read.Name);
            Assert.Equal(new[] { PreflopActions.OpenRaise }, read.Preflopactions.ToArray());
            Assert.Equal(new[] { ExactPreflopPosition.Cutoff, ExactPreflopPosition.Button }, read.Positions.ToArray());
            Assert.Equal(new[] { HandClassifications.TopSet }, read.FlopHands.ToArray());
            Assert.Equal(0.5m, read.PreflopActionFilters.Single().ActionSequence.Single().MinimumPotRatio);
            // The test never set IsActive, so a saved and reloaded definition counts as active by
            // default.
            Assert.True(read.IsActive);
        }

        [Fact]
        public void RenamingReplacesTheFileAndANameInUseIsRefused()
        {
            CaddyModel model = NewModel();
            ReadDescription steal = Steal("Steal");
            model.SaveDefinition(steal, "Steal");
            // SaveDefinitionAs takes no previous name and adds Other.xml next to Steal.xml.
            model.SaveDefinitionAs(Steal("Other"));

            steal.Name = "Steal wide";
            // Saving under the old name after a rename removes Steal.xml and writes Steal
            // wide.xml, as the listing below checks.
            model.SaveDefinition(steal, "Steal");
            Assert.Equal(new[] { "Other.xml", "Steal wide.xml" }, Directory.GetFiles(model.DefinitionPath).Select(Path.GetFileName).OrderBy(f => f).ToArray());

            // Save As New from the lists: the editor writes the new name into the listed definition, then copies it.
            steal.Name = "Steal copy";
            // The clone carries the new name into a separate entry. The lists below show both
            // Steal copy and Steal wide afterwards.
            model.SaveDefinitionAs((ReadDescription)steal.Clone());
            // A new definition opened under a name in use is saved beside that definition.
            model.SaveDefinition(Steal("Second"), "Other");
            Assert.Equal(new[] { "Other", "Second", "Steal copy", "Steal wide" }, model.AllNoteDefinitions.Select(d => d.Name).OrderBy(n => n).ToArray());
            Assert.Equal(new[] { "Other.xml", "Second.xml", "Steal copy.xml", "Steal wide.xml" }, Directory.GetFiles(model.DefinitionPath).Select(Path.GetFileName).OrderBy(f => f).ToArray());

            steal.Name = "Other";
            // Renaming the listed definition to Other, a name another definition already uses,
            // throws NonFatalException.
            Assert.Throws<NonFatalException>(() => model.SaveDefinition(steal, "Steal wide"));
        }

        [Fact]
        public void ActivatingAndInactivatingMoveTheDefinitionAndTellThePendingTaskList()
        {
            // PendingTaskManager (WPF side) turns these two events into its Activate and
            // Deactivate tasks.
            CaddyModel model = NewModel();
            ReadDescription steal = Steal("Steal");
            model.SaveDefinition(steal, "Steal");
            ReadDescription activated = null, inactivated = null;
            // The handlers keep the event argument's Definition, so Assert.Same can check that the
            // listed instance itself is reported.
            model.definitionActivated += (s, e) => activated = e.Definition;
            model.definitionInactivated += (s, e) => inactivated = e.Definition;

            // Inactivating raises definitionInactivated and moves the object into
            // InactiveNoteDefinitions. It also saves an Inactive state, which a fresh model reads
            // back.
            model.SetDefinitionInactive(steal);
            Assert.Same(steal, inactivated);
            Assert.Contains(steal, model.InactiveNoteDefinitions);
            Assert.Equal(ReadDescriptionStates.Inactive, NewModel(model.AppDataPath).AllNoteDefinitions.Single().State);

            // Reactivating reverses each step: the event fires, the object joins
            // ActiveNoteDefinitions and the inactive list is left empty.
            model.SetDefinitionActive(steal);
            Assert.Same(steal, activated);
            Assert.Contains(steal, model.ActiveNoteDefinitions);
            Assert.Empty(model.InactiveNoteDefinitions);
        }

        [Fact]
        public void BinaryDefinitionNotLicensedToTheKeyIsRefused()
        {
            string folder = CoreTests.NewFolder();
            ReadDescription coach = Steal("Coach");
            coach.LicenseKeys.Add("someone-elses-key");
            coach.IsBlockEdit = true;
            // The .n2d file is built by hand as BinaryHeader followed by the definition's XML
            // compressed with gzip. It is licensed only to a key the model does not hold.
            string file = Path.Combine(folder, "Coach.n2d");
            using (FileStream stream = File.Create(file))
            {
                stream.Write(ReadDescription.BinaryHeader, 0, ReadDescription.BinaryHeader.Length);
                // The inner using ends first, so the compressed data is flushed before the
                // FileStream's block ends. Disposing a GZipStream created this way also closes the
                // stream beneath it.
                using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress))
                {
                    new XmlSerializer(typeof(ReadDescription)).Serialize(zip, coach);
                }
            }
            CaddyModel model = NewModel();

            // LoadFromFile recognises the header, sets IsBinary and keeps IsBlockEdit from the
            // XML.
            ReadDescription rdNew = ReadDescription.LoadFromFile(file);
            Assert.True(rdNew.IsBinary);
            Assert.True(rdNew.IsBlockEdit);
            // The check mnuImportDefinitions_Click makes before taking a definition in.
            Assert.True(rdNew.IsBinary && !rdNew.LicenseKeys.Contains(model.HM2LicenseKey.ToLower().Trim()));

            // Saving a binary definition to a path with no extension produces Copy.n2d, which is
            // still binary on reload.
            rdNew.SaveToFile(Path.Combine(folder, "Copy"));
            Assert.True(ReadDescription.LoadFromFile(Path.Combine(folder, "Copy.n2d")).IsBinary);

            // Copied into the definition folder by hand, it is not loaded either.
            File.Copy(file, Path.Combine(model.DefinitionPath, "Coach.n2d"));
            // Reloading the definition folder skips the unlicensed binary file, so the list stays
            // empty.
            model.LoadNoteDefinitions();
            Assert.Empty(model.AllNoteDefinitions);
        }

        [Fact]
        public void ColourDefinitionsWordsTagsAndFiltersSurviveASaveAndALoad()
        {
            CaddyModel model = NewModel();
            // Fish has a stat range and a game size, while Rock is marked inactive, so after
            // reload the two land in the active and inactive lists respectively.
            model.ColorManager.Definitions.Add(new ColorDefinition { Description = "Fish", Priority = 2, GameSizes = { GameSizes.SH }, ColorStatRanges = { new ColorStatRange { Stat = "Vpip", Minimum = 40, Maximum = 100 } } });
            model.ColorManager.Definitions.Add(new ColorDefinition { Description = "Rock", Priority = 1, IsInactive = true });
            model.ColorManager.Save();
            // Word mappings and tags are saved under fixed names in OutputPath, and the model
            // built below reads them from there.
            model.WordMappings.Words["Button"] = "BTN";
            model.WordMappings.SaveToFile(Path.Combine(model.OutputPath, "defaultmappings.xml"));
            model.TagCollection.Tags.Add("aggression");
            model.TagCollection.SaveToFile(Path.Combine(model.OutputPath, "DorbeRexTags.xml"));
            // List settings are stored as semicolon-separated text and come back as typed lists.
            model.Settings.SiteList = "Stars;FullTilt";
            model.Settings.StakesList = "25;100";
            model.Settings.VipList = "alice;bob";
            model.Settings.Save();

            CaddyModel again = NewModel(model.AppDataPath);
            Assert.Equal("Fish", again.ActiveColorDefinitions.Single().Description);
            Assert.Equal(40, again.ActiveColorDefinitions.Single().ColorStatRanges.Single().Minimum);
            Assert.Equal("Rock", again.InactiveColorDefinitions.Single().Description);
            Assert.Equal("BTN", again.WordMappings.Words["Button"]);
            // Only Button was changed, yet the default SmallBlind mapping is still there after
            // reload, so defaults survive beside the saved words.
            Assert.Equal("Small Blind", again.WordMappings.Words["SmallBlind"]);
            Assert.Equal(new[] { "aggression" }, again.TagCollection.Tags.ToArray());
            Assert.Equal(new[] { Sites.Stars, Sites.FullTilt }, again.Settings.AllowedSites.ToArray());
            // Stakes are written in cents: 25 becomes 0.25 and 100 becomes 1.
            Assert.Equal(new[] { 0.25m, 1m }, again.Settings.AllowedStakes.ToArray());
            Assert.Equal(new[] { "alice", "bob" }, again.Settings.Vips.ToArray());
        }

        [Fact]
        public void CoachingPackSettingsAndColourDefinitionsAreTakenInAndItsUnlicensedDefinitionRefused()
        {
            // The pack is read the way mnuImportAdvantage_Click reads it: unzipped, then each file
            // taken in by its kind.
            string pack = CoreTests.NewFolder(), unpacked = CoreTests.NewFolder();
            // Settings, colours and a binary definition are written into one folder, zipped whole,
            // then extracted into a second folder.
            CaddySettings coachSettings = CaddySettings.Load(Path.Combine(pack, "caddysettings.xml"));
            coachSettings.Groupings = "PF;F";
            coachSettings.PriorityList.Add("Steal");
            coachSettings.Save();
            ColorManager coachColours = ColorManager.Load(Path.Combine(pack, "colordefinitions.xml"));
            coachColours.Definitions.Add(new ColorDefinition { Description = "Maniac" });
            coachColours.Save();
            ReadDescription coach = Steal("Coach");
            // Setting IsBinary before SaveToFile makes the save write the .n2d form that is loaded
            // back below.
            coach.IsBinary = true;
            coach.LicenseKeys.Add("coach-key");
            coach.SaveToFile(Path.Combine(pack, "Coach"));
            using (ZipFile zip = new ZipFile())
            {
                zip.AddDirectory(pack);
                zip.Save(Path.Combine(unpacked, "pack.zip"));
            }
            CaddyModel model = NewModel();

            // Each entry is extracted over any existing file of the same name, so existing files
            // in the target folder cause no error.
            foreach (ZipEntry entry in ZipFile.Read(Path.Combine(unpacked, "pack.zip")))
            {
                entry.Extract(unpacked, ExtractExistingFileAction.OverwriteSilently);
            }
            CaddySettings load = CaddySettings.Load(Path.Combine(unpacked, "caddysettings.xml"));
            model.Settings.Groupings = load.Groupings;
            // Only Groupings and PriorityList are taken from the pack's settings. The model's
            // other settings stay as they were.
            model.Settings.PriorityList = load.PriorityList;
            // Colour definitions are appended, not replaced. The model had none, so Maniac is the
            // single entry.
            model.ColorManager.Definitions.AddRange(ColorManager.Load(Path.Combine(unpacked, "colordefinitions.xml")).Definitions);
            // The definition is loaded but never added to the model. The assertion below only
            // applies the licence test to it.
            ReadDescription rdNew = ReadDescription.LoadFromFile(Path.Combine(unpacked, "Coach.n2d"));

            Assert.Equal("PF;F", model.Settings.Groupings);
            Assert.Equal(new[] { "Steal" }, model.Settings.PriorityList.ToArray());
            Assert.Equal("Maniac", model.ColorManager.Definitions.Single().Description);
            // ImportCoachDefinition's licence check: the standalone key is no key of the pack.
            Assert.True(!rdNew.LicenseKeys.Contains(model.HM2LicenseKey.ToLower().Trim()) && rdNew.LicenseKeys[0].ToLower().Trim() != model.HM2LicenseKey.ToLower().Trim());
        }
    }
}

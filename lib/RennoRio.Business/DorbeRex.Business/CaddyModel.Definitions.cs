using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DorbeRex.Business.NoteDefinitions;
using RennoRio.Business;

namespace DorbeRex.Business
{
    public partial class CaddyModel
    {
        #region Events

        public event EventHandler<DefinitionActivatedArgs> definitionActivated;
        public event EventHandler<DefinitionInactivatedArgs> definitionInactivated;
        public event EventHandler<DefinitionModifiedArgs> definitionModified;
        public event EventHandler<DefinitionCreatedArgs> definitionCreated;

        /// <summary>
        /// Asks the pending task list to drop its tasks.
        /// </summary>
        public event EventHandler requestClearTasks;

        #endregion

        #region Definition properties

        public List<ReadDescription> AllNoteDefinitions { get; private set; } = new List<ReadDescription>();
        public ObservableCollection<ReadDescription> ActiveNoteDefinitions { get; private set; } = new ObservableCollection<ReadDescription>();
        public ObservableCollection<ReadDescription> InactiveNoteDefinitions { get; private set; } = new ObservableCollection<ReadDescription>();

        public ColorManager ColorManager { get; private set; }
        public ObservableCollection<ColorDefinition> ActiveColorDefinitions { get; private set; } = new ObservableCollection<ColorDefinition>();
        public ObservableCollection<ColorDefinition> InactiveColorDefinitions { get; private set; } = new ObservableCollection<ColorDefinition>();

        /// <summary>
        /// Names of the definitions made inactive because they use statistics the host no longer
        /// has; null until FindBrokenDefinitions has run.
        /// </summary>
        public List<string> BrokenNoteDefinitions { get; private set; }
        public List<string> BrokenColorDefinitions { get; private set; }

        /// <summary>
        /// The statistics that Holdem Manager 2 offers when it hosts the program; none when
        /// standalone.
        /// </summary>
        public List<HM2Stat> HM2Stats { get; private set; } = new List<HM2Stat>();

        public WordMappings WordMappings { get; private set; }
        public TagCollection TagCollection { get; private set; }

        /// <summary>
        /// The built-in badges, by index.
        /// </summary>
        public List<Badge> BadgeMappings { get; private set; }

        /// <summary>
        /// The action sequences of all definitions, per street, for the action filter editor.
        /// </summary>
        public List<PlayerActionFilterCollection> PreflopGlobalSequences { get; private set; } = new List<PlayerActionFilterCollection>();
        public List<PlayerActionFilterCollection> FlopGlobalSequences { get; private set; } = new List<PlayerActionFilterCollection>();
        public List<PlayerActionFilterCollection> TurnGlobalSequences { get; private set; } = new List<PlayerActionFilterCollection>();
        public List<PlayerActionFilterCollection> RiverGlobalSequences { get; private set; } = new List<PlayerActionFilterCollection>();

        #endregion

        #region Definition methods

        /// <summary>
        /// Loads the user's files beside the settings: word mappings, tags, badges, colour and
        /// note definitions.
        /// </summary>
        private void LoadDefinitionFiles()
        {
            WordMappings = WordMappings.LoadFromFile(Path.Combine(OutputPath, "defaultmappings.xml"));
            NoteFormatter = new NoteFormatter(WordMappings);
            NoteFormatter.Default = NoteFormatter;
            TagCollection = TagCollection.LoadFromFile(Path.Combine(OutputPath, "DorbeRexTags.xml"));
            BadgeMappings = Enumerable.Range(1, 38).Select(i => new Badge { ImageSource = "badge" + i + ".png", Text = i.ToString() }).ToList();
            ColorManager = ColorManager.Load(Path.Combine(OutputPath, "colordefinitions.xml"));
            LoadColorDefinitions();
            LoadNoteDefinitions();
        }

        /// <summary>
        /// Reads every definition file (.xml, .n2d) in the definition folder into the lists.
        /// A file that is no definition is logged and skipped; a binary definition not licensed to
        /// the key is skipped.
        /// </summary>
        public void LoadNoteDefinitions()
        {
            AllNoteDefinitions.Clear();
            foreach (string file in Directory.GetFiles(DefinitionPath).Where(f => f.EndsWith(".xml", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".n2d", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f))
            {
                try
                {
                    ReadDescription definition = ReadDescription.LoadFromFile(file);
                    if (!definition.IsBinary || definition.LicenseKeys.Contains(HM2LicenseKey.ToLower().Trim()))
                    {
                        AllNoteDefinitions.Add(definition);
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteError("Could not read definition " + file + ": " + ex.Message);
                }
            }
            GlobalController.NoteDefinitions = AllNoteDefinitions;
            RefreshDefinitionLists();
        }

        /// <summary>
        /// Saves a definition opened under oldName: it replaces the definition of the same ID, or
        /// is added as a new one. A renamed definition's old file is removed.
        /// </summary>
        public void SaveDefinition(ReadDescription definition, string oldName)
        {
            ReadDescription existing = AllNoteDefinitions.FirstOrDefault(d => d.ID == definition.ID);
            if (existing == null)
            {
                SaveNewDefinition(definition);
                return;
            }
            CheckNameIsFree(definition, existing);
            AllNoteDefinitions.Remove(existing);
            DeleteDefinitionFile(existing.Name);
            if (!string.IsNullOrEmpty(oldName) && !AllNoteDefinitions.Any(d => d.Name == oldName))
            {
                DeleteDefinitionFile(oldName);
            }
            definition.ID = existing.ID;
            bool isActive = existing.State != ReadDescriptionStates.Inactive;
            if (isActive && definition.State != ReadDescriptionStates.NewInValidated)
            {
                definition.State = ReadDescriptionStates.ModifiedInvalidated;
            }
            else if (!isActive)
            {
                definition.State = ReadDescriptionStates.Inactive;
            }
            AllNoteDefinitions.Add(definition);
            definition.SaveToFile(Path.Combine(DefinitionPath, definition.Name));
            RefreshDefinitionLists();
            if (isActive)
            {
                definitionModified?.Invoke(this, new DefinitionModifiedArgs(definition));
            }
        }

        /// <summary>
        /// Saves the definition as a new one, with a new ID. The definitions are read again from
        /// their files first, as the editor writes its fields into the listed definition it copies.
        /// </summary>
        public void SaveDefinitionAs(ReadDescription definition)
        {
            LoadNoteDefinitions();
            definition.ID = Guid.NewGuid();
            SaveNewDefinition(definition);
        }

        public void SetDefinitionActive(ReadDescription definition)
        {
            definition.State = ReadDescriptionStates.NewInValidated;
            definition.SaveToFile(Path.Combine(DefinitionPath, definition.Name));
            RefreshDefinitionLists();
            definitionActivated?.Invoke(this, new DefinitionActivatedArgs(definition));
        }

        public void SetDefinitionInactive(ReadDescription definition)
        {
            definition.State = ReadDescriptionStates.Inactive;
            definition.SaveToFile(Path.Combine(DefinitionPath, definition.Name));
            RefreshDefinitionLists();
            definitionInactivated?.Invoke(this, new DefinitionInactivatedArgs(definition));
        }

        /// <summary>
        /// Removes the definition and its file.
        /// </summary>
        public void DeleteNoteDefinition(ReadDescription definition)
        {
            AllNoteDefinitions.Remove(definition);
            DeleteDefinitionFile(definition.Name);
            RefreshDefinitionLists();
        }

        /// <summary>
        /// Fills the active and inactive colour lists from the colour manager's definitions.
        /// </summary>
        public void LoadColorDefinitions()
        {
            ActiveColorDefinitions.Clear();
            InactiveColorDefinitions.Clear();
            foreach (ColorDefinition definition in ColorManager.Definitions.OrderBy(d => d.Priority))
            {
                (definition.IsInactive ? InactiveColorDefinitions : ActiveColorDefinitions).Add(definition);
            }
        }

        /// <summary>
        /// Makes inactive the composite and colour definitions that use a statistic the host does
        /// not offer, and lists their names.
        /// </summary>
        public void FindBrokenDefinitions()
        {
            BrokenNoteDefinitions = new List<string>();
            BrokenColorDefinitions = new List<string>();
            if (!IsEmbedded)
            {
                return;
            }
            HashSet<string> stats = new HashSet<string>(HM2Stats.Select(s => s.DisplayName));
            foreach (ColorDefinition definition in ColorManager.Definitions.Where(d => !d.IsInactive && d.ColorStatRanges.Any(r => !stats.Contains(r.Stat))).ToList())
            {
                definition.IsInactive = true;
                BrokenColorDefinitions.Add(definition.Description);
            }
            if (BrokenColorDefinitions.Count > 0)
            {
                ColorManager.Save();
                LoadColorDefinitions();
            }
            foreach (ReadDescription definition in ActiveNoteDefinitions.Where(d => d.IsComposite && !string.IsNullOrEmpty(d.CompositeExpression)).ToList())
            {
                IEnumerable<string> statNames = definition.CompositeExpression.Split('"').Where((s, i) => i % 2 == 1);
                if (statNames.Any(s => !stats.Contains(s.Replace("_", " ")) && !AllNoteDefinitions.Any(d => d.Name == s)))
                {
                    BrokenNoteDefinitions.Add(definition.Name);
                    definition.State = ReadDescriptionStates.Inactive;
                    definition.SaveToFile(Path.Combine(DefinitionPath, definition.Name));
                }
            }
            RefreshDefinitionLists();
        }

        /// <summary>
        /// Gathers the action sequences of all definitions, per street, one per description.
        /// </summary>
        public void LoadGlobalSequences()
        {
            Func<Func<ReadDescription, List<PlayerActionFilterCollection>>, List<PlayerActionFilterCollection>> gather =
                street => AllNoteDefinitions.SelectMany(street).GroupBy(s => s.Description).Select(g => g.First()).OrderBy(s => s.Description).ToList();
            PreflopGlobalSequences = gather(d => d.PreflopActionFilters);
            FlopGlobalSequences = gather(d => d.FlopActionFilters);
            TurnGlobalSequences = gather(d => d.TurnActionFilters);
            RiverGlobalSequences = gather(d => d.RiverActionFilters);
        }

        private void SaveNewDefinition(ReadDescription definition)
        {
            CheckNameIsFree(definition, null);
            definition.State = ReadDescriptionStates.NewInValidated;
            AllNoteDefinitions.Add(definition);
            definition.SaveToFile(Path.Combine(DefinitionPath, definition.Name));
            RefreshDefinitionLists();
            definitionCreated?.Invoke(this, new DefinitionCreatedArgs(definition));
        }

        private void CheckNameIsFree(ReadDescription definition, ReadDescription replaced)
        {
            if (string.IsNullOrWhiteSpace(definition.Name) || definition.Name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new NonFatalException("The definition name '" + definition.Name + "' can not be used as a file name");
            }
            if (AllNoteDefinitions.Any(d => d != replaced && d.Name.Equals(definition.Name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new NonFatalException("A definition named '" + definition.Name + "' already exists");
            }
        }

        private void DeleteDefinitionFile(string name)
        {
            foreach (string extension in new[] { ".xml", ".n2d" })
            {
                string file = Path.Combine(DefinitionPath, name + extension);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Fills the active and inactive lists; a category of an active definition that the order
        /// of groupings lacks is added at its end.
        /// </summary>
        private void RefreshDefinitionLists()
        {
            ActiveNoteDefinitions.Clear();
            InactiveNoteDefinitions.Clear();
            foreach (ReadDescription definition in AllNoteDefinitions.OrderBy(d => d.Name))
            {
                (definition.State == ReadDescriptionStates.Inactive ? InactiveNoteDefinitions : ActiveNoteDefinitions).Add(definition);
            }
            foreach (string category in ActiveNoteDefinitions.Select(d => d.Category).Distinct().Where(c => !GlobalController.OrderedPrefixes.ContainsKey(c)).ToList())
            {
                GlobalController.OrderedPrefixes.Add(category, GlobalController.OrderedPrefixes.Values.DefaultIfEmpty(-1).Max() + 1);
            }
        }

        #endregion
    }
}

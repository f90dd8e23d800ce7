/*
 * Moves a note definition between a ReadDescription object and the editor's tab controls, in both
 * directions. Assigning the ReadDescription property stores the object and pushes its values into
 * every tab while isLoading is raised, so the change events the tabs fire during filling are
 * ignored. Reading the property runs the Get helpers instead: they validate the general tab, parse
 * each text box and write the results back into the same stored object, then show warnings and
 * return it. The Get helpers write into the readDescription field and several Set helpers and
 * handlers read it, so the setter must run before the getter or those handlers. Change events from
 * every tab funnel into AnyChange or preflopGeneral_anyChange, which set isChanged and add an
 * asterisk to the caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Globalization;

using DorbeRex.Business;
using RennoRio.Business;
using System.Threading;
using RennoRio.Controls;

using DorbeRex.Contents.NoteDefinitions.Flop;
using DorbeRex.Contents.NoteDefinitions.Turn;
using DorbeRex.Contents.NoteDefinitions.River;
using DorbeRex.Contents.NoteDefinitions.Preflop;

namespace DorbeRex.Contents.NoteDefinitions
{
    /// <summary>
    /// This is the file that performs most of the editing functions for note definitions.  
    /// 
    /// Each tab in the note definition is in it's own tab.  This class creates the containing 
    /// tabs and reads and writes values from/to the containted tabs.
    /// </summary>
    public partial class pnlNoteEditor 
    {
        /// <summary>
        /// Indicates wether or not this editor has unsaved changes
        /// </summary>
        private bool isChanged = false;

        /// <summary>
        /// When set to true this editor will ignore all edits
        /// </summary>
        private bool isLoading = false;

        /// <summary>
        /// The model handed to the constructor; within this class it is only passed on to the seek
        /// panel that mnuSeek_Click opens.
        /// </summary>
        private CaddyModel model;

        /// <summary>
        /// Sets or gets the ReadDescription.  When it is set it also moves the 
        /// data from the readDescription object into place.  When it is gotten it
        /// collects the variables from the 
        /// </summary>
        private ReadDescription readDescription;
        /// <summary>
        /// Not a plain property: the getter rebuilds the definition from the tabs on every read,
        /// with validation, possible exceptions and message boxes, and returns the object the
        /// setter stored, edited in place. The setter must have run first, since every Get helper
        /// writes into the stored field.
        /// </summary>
        public ReadDescription ReadDescription
        {
            get
            {
                return GetReadDescription();
            }
            set
            {
                // The field is stored before the tabs are filled because SetReadDescription and
                // its helpers read the field as well as the parameter, for example for the
                // abbreviation checkbox, the game types, the priority and the player counts.
                readDescription = value;

                SetReadDescription(value);

                // A definition flagged both binary and block edit has every listed tab item
                // collapsed and the advanced tab selected, so the editor does not stay on a
                // collapsed page. This runs after SetReadDescription, so the collapsed tabs still
                // hold the definition's values and GetReadDescription still reads them.
                if (readDescription.IsBinary &&
                    readDescription.IsBlockEdit)
                {
                    tiPF.Visibility = Visibility.Collapsed;
                    tiFlop.Visibility = Visibility.Collapsed;
                    tiTurn.Visibility = Visibility.Collapsed;
                    tiRiver.Visibility = Visibility.Collapsed;
                    tiPlayerTypes.Visibility = Visibility.Collapsed;
                    tpHud.Visibility = Visibility.Collapsed;
                    tpPartitions.Visibility = Visibility.Collapsed;
                    tpGeneral.Visibility = Visibility.Collapsed;
                    tpAdvanced.IsSelected = true;
                    
                    MessageBox.Show("This definition has been locked by its creator.  Only the advanced tab and documentation field are visible");
                }
            }
        }

        /// <summary>
        /// Sets or retrieves the IsChanged flag.  When it is set to false, it resets the
        /// "*" in the caption.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return isChanged;
            }
            // Setting false rebuilds the caption from the name box rather than stripping the
            // asterisk, so the caption follows whatever the name box holds at that moment; setting
            // true leaves the caption alone, and only the change handlers add the asterisk.
            set
            {
                isChanged = value;
                if (!value)
                { 
                    Caption = general.txtName.Text;
                }
            }
        }

        /// <summary>
        /// Sets or gets the OriginalName.  When a note definition is opened, its OriginalName is taken
        /// from the file name.  Since the Name within the definition can be changed, this allows the
        /// program to save the edited file under the original name.
        /// </summary>
        public string OriginalName { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public pnlNoteEditor(
                CaddyModel model
            )
        {
            // InitializeComponent creates the named tab controls, so it has to come before the
            // mode check and before SetupEventHandlers subscribes to them.
            InitializeComponent();

            this.model = model;

            // In Coach mode the HUD, advanced and partitions tabs are made visible; in any other
            // mode they keep the visibility the markup gives them.
            if (RennoRio.Business.GlobalController.ApplicationMode == ApplicationMode.Coach)
            {
                tpHud.Visibility = Visibility.Visible;
                tpAdvanced.Visibility = Visibility.Visible;
                tpPartitions.Visibility = Visibility.Visible;
            }

            // Default caption until a definition is assigned through ReadDescription, which
            // replaces it with the definition name.
            Caption = "New_Note_Definition";

            // Handlers are attached before any definition is loaded, so loading relies on
            // isLoading to keep the filled-in values from counting as edits.
            SetupEventHandlers();
        }

        /// <summary>
        /// This simply tells each contained tab which function in this class it should send data
        /// to when the user changes a value.
        /// </summary>
        private void SetupEventHandlers()
        {
            // Every tab except preflopGeneral routes into AnyChange; preflopGeneral raises a plain
            // EventArgs event and has its own handler, which also ignores binary definitions.
            general.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            preflopGeneral.anyChange += new EventHandler<EventArgs>(preflopGeneral_anyChange);
            preflopCards.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            preflopPreviousActions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            PreflopActions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);

            FlopGeneral.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            FlopRange.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            OmahaCards.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            FlopPreviousActions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            FlopActions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);

            TurnGeneral.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            TurnRange.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);

            TurnPreviousActions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            TurnActions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);

            RiverGeneral.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            RiverRange.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);

            RiverPreviousActions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            RiverActions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);

            PlayerTypes.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            hudOptions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            advanced.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            partitions.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);

            // TextChanged has its own delegate type, but AnyChange still fits because
            // TextChangedEventArgs derives from RoutedEventArgs and C# method group conversion
            // accepts the broader parameter type.
            txtDocumentation.TextChanged += new TextChangedEventHandler(AnyChange);
            cbTags.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);

            preflopActionFilters.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            flopActionFilters.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            turnActionFilters.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
            riverActionFilters.anyChange += new EventHandler<RoutedEventArgs>(AnyChange);
        }

        /// <summary>
        /// This function sets the document as containing unsaved changes and appends an asterisk
        /// to the caption of the document.  It is the EventHandler invoked on each tab's anyChange
        /// or TextChanged event.
        /// </summary>
        private void AnyChange(object sender, RoutedEventArgs e)
        {
            // isLoading is raised while SetReadDescription fills the tabs and while the
            // documentation prompt is swapped in or out, so those programmatic changes never set
            // the flag.
            if (!isLoading)
            {
                isChanged = true;
                // The Contains check keeps a single asterisk however many edits arrive; the flag
                // and the asterisk are set together here and cleared together through IsChanged.
                if (!Caption.Contains("*"))
                    Caption += "*";
            }
        }

        /// <summary>
        /// Collects the values filled into all the tabs and creates a ReadDescription that can
        /// be easily saved, analyzed, or otherwise used.
        /// </summary>
        private ReadDescription GetReadDescription()
        {
            // progress counts finished steps so a wrapped error tells where collection stopped;
            // for example a non-numeric minimum occurrences box passes GetGeneralTab, fails inside
            // GetAdvancedTab and is reported as Progress: 1.
            int progress = 0;
            try
            {
                // Parsing and formatting below follow the thread culture; setting it to en-US
                // makes a box holding 0.50 parse as one half whatever the user's regional
                // separator is. The culture stays set on this thread after the method returns.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

                // The general tab goes first because it holds the checks that throw
                // NonFatalException; the name and description checks throw before anything at all
                // is written into the definition.
                GetGeneralTab();
                progress++;
                GetAdvancedTab();
                progress++;
                GetPreflopGeneral();
                progress++;
                GetFlopGeneral();
                progress++;
                GetTurnGeneral();
                progress++;
                GetRiverGeneral();
                progress++;
                // The previous-action selections are copied straight from the four tabs; their
                // write side sits in SetReadDescription rather than in the street helpers.
                readDescription.PreviousPreflopactions = preflopPreviousActions.SelectedPreviousActions;
                progress++;
                readDescription.PreviousFlopActions = FlopPreviousActions.SelectedPreviousActions;
                progress++;
                readDescription.PreviousTurnActions = TurnPreviousActions.SelectedPreviousActions;
                progress++;
                readDescription.PreviousRiverActions = RiverPreviousActions.SelectedPreviousActions;
                progress++;
                readDescription.HoleCards = preflopCards.Cards.SelectedCards;
                progress++;
                // Fix for situation where someone envokes all 169 options and saves the definition.
                if (readDescription.HoleCards.Count == 169)
                    readDescription.HoleCards.Clear();
                progress++;
                GetPostFlopRanges();
                progress++;
                GetPreflopActions();
                progress++;
                GetPostflopActions();
                progress++;
                // Hero and enemy player types are copied as selected; the embedded color
                // definition lists below are replaced with empty lists on every collection, so
                // unchecking the embed box drops any definitions saved earlier.
                readDescription.HeroColors = PlayerTypes.HeroPlayerType.SelectedPlayerTypes;
                progress++;
                readDescription.EnemyColors = PlayerTypes.EnemyPlayerType.SelectedPlayerTypes;
                progress++;
                readDescription.HeroColorDefinitions = new List<ColorDefinition>();
                progress++;
                readDescription.EnemyColorDefinitions = new List<ColorDefinition>();
                progress++;
                // With embedding on, each selected type name pulls every color definition from the
                // global color manager whose Description equals that name exactly; a type with no
                // match adds nothing.
                if (PlayerTypes.cbEmbedColorDefinitions.IsChecked == true)
                {
                    progress++;
                    foreach (string heroType in PlayerTypes.HeroPlayerType.SelectedPlayerTypes)
                        readDescription.HeroColorDefinitions.AddRange(GlobalVariables.Model.ColorManager.Definitions.Where(d => d.Description == heroType).ToList());
                    progress++;
                    foreach (string enemyType in PlayerTypes.EnemyPlayerType.SelectedPlayerTypes)
                        readDescription.EnemyColorDefinitions.AddRange(GlobalVariables.Model.ColorManager.Definitions.Where(d => d.Description == enemyType).ToList());
                    progress++;
                }

                readDescription.IsOnlyVersusHero = PlayerTypes.cbOnlyVersusHero.IsChecked == true;
                // Both branches meet here: with embedding on, progress has reached 22 and becomes
                // 23; with it off, progress goes from 19 straight to 23, so the step numbers after
                // this point are the same either way.
                progress = 23;
                readDescription.IsOnlyForHero = PlayerTypes.cbOnlyHero.IsChecked == true;
                progress++;
                readDescription.OmahaFilterGroups = OmahaCards.SelectedFilters;
                progress++;

                readDescription.IsBold = hudOptions.cbBold.IsChecked == true;
                progress++;
                readDescription.IsItalic = hudOptions.cbItalic.IsChecked == true;
                progress++;
                readDescription.IsUnderline = hudOptions.cbUnderline.IsChecked == true;
                progress++;
                // A custom color is stored as the WPF color string, for example #FFFF0000 for
                // opaque red, which SetReadDescription turns back into a brush with
                // ColorConverter; an empty string means the default color option.
                if (hudOptions.rbCustomColor.IsChecked == true)
                    readDescription.FontColor = hudOptions.colorPicker.CurrentColor.Color.ToString();
                else
                    readDescription.FontColor = "";
                readDescription.IsShowAbbreviationAsValue = hudOptions.cbShowAbbreviationAsValue.IsChecked == true;
                progress++;

                // The italic prompt shown in an empty documentation box is never saved; text equal
                // to it is stored as an empty string, which SetReadDescription turns back into the
                // prompt.
                if (txtDocumentation.Text == "Enter documentation information here.")
                    readDescription.Documentation = "";
                else
                    readDescription.Documentation = txtDocumentation.Text;
                progress++;
                
                // Tags are rebuilt from the selected combo items, whose Tag holds the tag string
                // set in CreateTagList; a saved tag missing from the global tag collection has no
                // item there, so it is not written back.
                readDescription.Tags.Clear();
                progress++;
                foreach (DevExpress.Xpf.Editors.ComboBoxEditItem item in cbTags.SelectedItems)
                    readDescription.Tags.Add(item.Tag.ToString());
                progress++;

                // Font errors are swallowed: an empty font selection or a non-numeric size stops
                // this block, any value not yet assigned keeps its earlier content, and the save
                // goes on.
                try
                {
                    readDescription.FontFamily = ((ComboBoxItem)hudOptions.cbFontFamilies.SelectedItem).Content.ToString();
                    readDescription.FontSize = double.Parse(hudOptions.txtFontSize.Text);
                    // Sizes above 100 are divided by ten once, so 120 becomes 12 while 1500
                    // becomes 150.
                    if (readDescription.FontSize > 100)
                        readDescription.FontSize /= 10;
                    readDescription.IsBold = hudOptions.cbBold.IsChecked == true;
                    readDescription.IsItalic = hudOptions.cbItalic.IsChecked == true;
                    readDescription.IsUnderline = hudOptions.cbUnderline.IsChecked == true;
                }
                catch
                { }
                progress++;

                // PossibleWarnings needs the action lists and filters already copied by
                // GetPreflopActions and GetPostflopActions, so it has to stay after them; it only
                // shows messages and never stops the save.
                PossibleWarnings(readDescription);

                // An empty grouping box lets the definition pick its own category; a typed
                // category is kept as entered.
                if (string.IsNullOrEmpty(readDescription.Category))
                    readDescription.AutoDetectCategory();

                // The global sequences are reloaded on every successful read of the property,
                // including each read made by mnuSeek_Click.
                GlobalVariables.Model.LoadGlobalSequences();

                return readDescription;
            }
            catch (NonFatalException nfe)
            {
                // A NonFatalException passes through as it is, so its user-facing message arrives
                // without a progress suffix.
                throw nfe;
            }
            catch (Exception e)
            {
                // Any other failure is written both as an error and as a log entry, then rethrown
                // as a plain Exception whose message is the original one followed by the step
                // count, for example Progress: 3 for a non-numeric effective stack on the flop
                // tab.
                Logger.WriteError("Error saving definition at: " + progress.ToString());
                Logger.WriteLog("Error saving definition at: " + progress.ToString(), true);
                throw new Exception(e.Message + " Progress: " + progress.ToString());
            }
        }

        /// <summary>
        /// These are a set of pretty safe things that the program will warn the user about
        /// when saving a definition.
        /// </summary>
        private void PossibleWarnings(ReadDescription readDescription)
        {
            // The whole body sits in a catch-all, so a failure while checking only ends the
            // remaining checks and never reaches GetReadDescription.
            try { 
                // Each street is checked for action sequences (the filters) and plain actions
                // being defined together; each box offers only OK, so saving continues after it is
                // closed.
                if (readDescription.PreflopActionFilters.Count > 0 && readDescription.Preflopactions.Count != 0)
                    MessageBox.Show("You have pre flop action sequences as well as pre flop actions defined.  This is quite possibly an oversight that " +
                        "will cause your definition to not work!", "Achtung!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                if (readDescription.FlopActionFilters.Count > 0 && readDescription.FlopActions.Count != 0)
                    MessageBox.Show("You have flop action sequences as well as flop actions defined.  This is quite possibly an oversight that " +
                        "will cause your definition to not work!", "Achtung!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                if (readDescription.TurnActionFilters.Count > 0 && readDescription.TurnActions.Count != 0)
                    MessageBox.Show("You have turn action sequences as well as turn actions defined.  This is quite possibly an oversight that " +
                        "will cause your definition to not work!", "Achtung!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                if (readDescription.RiverActionFilters.Count > 0 && readDescription.RiverActions.Count != 0)
                    MessageBox.Show("You have river action sequences as well as river actions defined.  This is quite possibly an oversight that " +
                        "will cause your definition to not work!", "Achtung!", MessageBoxButton.OK, MessageBoxImage.Exclamation);

                // For each street only the first sequence with no step flagged
                // IsPlayerHadToBeRecipient is named; later offending sequences on the same street
                // get no message of their own.
                if (preflopActionFilters.Filters != null && preflopActionFilters.Filters.Count() > 0)
                {
                    // An empty string means nothing found, so an offending sequence whose
                    // Description is null or empty produces no message.
                    string problemSequence = "";
                    foreach (PlayerActionFilterCollection filter in preflopActionFilters.Filters)
                    {
                        if (filter.ActionSequence.Where(s => s.IsPlayerHadToBeRecipient).Count() == 0)
                        {
                            problemSequence = filter.Description;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(problemSequence))
                        MessageBox.Show(
                            "Your pre flop action sequence: " + problemSequence +
                            " does not contain any actions that need to be performed by the note recipient and therefore is likely to produce unexpected results", "Warning!", 
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                // Same recipient check as the pre flop one, applied to the flop sequences.
                if (flopActionFilters.Filters != null && flopActionFilters.Filters.Count() > 0)
                {
                    string problemSequence = "";
                    foreach (PlayerActionFilterCollection filter in flopActionFilters.Filters)
                    {
                        if (filter.ActionSequence.Where(s => s.IsPlayerHadToBeRecipient).Count() == 0)
                        {
                            problemSequence = filter.Description;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(problemSequence))
                        MessageBox.Show(
                            "Your flop action sequence: " + problemSequence +
                            " does not contain any actions that need to be performed by the note recipient and therefore is likely to produce unexpected results", "Warning!", 
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                // Same recipient check, applied to the turn sequences.
                if (turnActionFilters.Filters != null && turnActionFilters.Filters.Count() > 0)
                {
                    string problemSequence = "";
                    foreach (PlayerActionFilterCollection filter in turnActionFilters.Filters)
                    {
                        if (filter.ActionSequence.Where(s => s.IsPlayerHadToBeRecipient).Count() == 0)
                        {
                            problemSequence = filter.Description;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(problemSequence))
                        MessageBox.Show(
                            "Your turn action sequence: " + problemSequence +
                            " does not contain any actions that need to be performed by the note recipient and therefore is likely to produce unexpected results", "Warning!", 
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                // Same recipient check, applied to the river sequences.
                if (riverActionFilters.Filters != null && riverActionFilters.Filters.Count() > 0)
                {
                    string problemSequence = "";
                    foreach (PlayerActionFilterCollection filter in riverActionFilters.Filters)
                    {
                        if (filter.ActionSequence.Where(s => s.IsPlayerHadToBeRecipient).Count() == 0)
                        {
                            problemSequence = filter.Description;
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(problemSequence))
                        MessageBox.Show(
                            "Your river action sequence: " + problemSequence +
                            " does not contain any actions that need to be performed by the note recipient and therefore is likely to produce unexpected results", "Warning!", 
                            MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch { }
        }

        /// <summary>
        /// Copies the individual values of the ReadDescription into the appropriate places in the
        /// val contained controls.
        /// </summary>
        /// <param name="read"></param>
        private void SetReadDescription(ReadDescription read)
        {
            // Sets en-US for the same reason as GetReadDescription: the numbers written into the
            // text boxes here must parse back in the Get helpers, for example a big blind written
            // as 0.50.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // isLoading stays raised until the last step, so every control event fired while
            // filling the tabs is ignored by AnyChange and preflopGeneral_anyChange.
            isLoading = true;

            OriginalName = read.Name;
            Caption = read.Name;

            // The four action-filter controls are filled here rather than in the street helpers;
            // GetPreflopActions and GetPostflopActions read them back.
            preflopActionFilters.Filters = read.PreflopActionFilters;
            flopActionFilters.Filters = read.FlopActionFilters;
            turnActionFilters.Filters = read.TurnActionFilters;
            riverActionFilters.Filters = read.RiverActionFilters;

            preflopPreviousActions.SelectedPreviousActions = read.PreviousPreflopactions;

            hudOptions.cbCaddySpark.IsChecked = read.UseCaddySpark;
            hudOptions.txtMinimumSparkPoints.Text = read.MinimumSparkPoints.ToString();
            hudOptions.cbBold.IsChecked = read.IsBold;
            hudOptions.cbItalic.IsChecked = read.IsItalic;
            hudOptions.cbUnderline.IsChecked = read.IsUnderline;
            // This line reads the field rather than the parameter, which is one reason the
            // property setter stores the field before calling this method.
            hudOptions.cbShowAbbreviationAsValue.IsChecked = readDescription.IsShowAbbreviationAsValue;

            hudOptions.ReadDescription = read;
            // An empty FontColor selects the default-color option; any other value must be a
            // string ColorConverter accepts, such as the #AARRGGBB form that GetReadDescription
            // writes.
            if (string.IsNullOrEmpty(read.FontColor))
                hudOptions.rbDefaultColor.IsChecked = true;
            else
            {
                hudOptions.rbCustomColor.IsChecked = true;
                hudOptions.colorPicker.CurrentColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString(read.FontColor));
            }
            hudOptions.cbShowInNotes.IsChecked = read.IsShowInNotesPopup;

            SetGeneralTab(read);
            SetAdvancedTab(read);
            SetPreflopGeneral(read);
            SetFlopGeneral(read);
            SetTurnGeneral(read);
            SetRiverGeneral(read);

            SetPreflopActions(read);
            SetPostflopActions(read);
            SetPostFlopRanges(read);
            preflopCards.Cards.SelectedCards = read.HoleCards;

            OmahaCards.SelectedFilters = read.OmahaFilterGroups;
            
            FlopPreviousActions.SelectedPreviousActions = read.PreviousFlopActions;
            TurnPreviousActions.SelectedPreviousActions = read.PreviousTurnActions;
            RiverPreviousActions.SelectedPreviousActions = read.PreviousRiverActions;

            PlayerTypes.HeroPlayerType.SelectedPlayerTypes = read.HeroColors;
            PlayerTypes.EnemyPlayerType.SelectedPlayerTypes = read.EnemyColors;
            PlayerTypes.cbOnlyVersusHero.IsChecked = read.IsOnlyVersusHero;
            PlayerTypes.cbOnlyHero.IsChecked = read.IsOnlyForHero;
            // The embed box is only ever checked here, when either list holds definitions; with
            // both lists empty it keeps its current state.
            if (read.HeroColorDefinitions.Count > 0 || read.EnemyColorDefinitions.Count > 0)
                PlayerTypes.cbEmbedColorDefinitions.IsChecked = true;

            // The partitions tab gets the definition object itself and its list boxes show the
            // definition's own partition lists; GetReadDescription has no step that copies
            // partitions back.
            partitions.Definition = read;
            partitions.lbAverageStackPartitions.ItemsSource = read.AverageStackPartitionRanges;
            partitions.lbGameSizePartitions.ItemsSource = read.PlayerPartitionRanges;

            // An empty documentation string shows the italic prompt; GetReadDescription and both
            // mouse handlers compare against the same prompt text, so all of them must agree on
            // it.
            if (string.IsNullOrEmpty(read.Documentation))
            {
                txtDocumentation.FontStyle = FontStyles.Italic;
                txtDocumentation.Text = "Enter documentation information here.";
            }
            else
            {
                txtDocumentation.FontStyle = FontStyles.Normal;
                txtDocumentation.Text = read.Documentation;
            }

            // The tag combo is rebuilt last, from the global tags, with the definition's own tags
            // preselected.
            CreateTagList();

            isLoading = false;
        }

        /// <summary>
        /// Copies the values from the ReadDescription to the visible fields on the General tab.
        /// The ReadDescription is what actually keeps the variables in memory.  readDescription 
        /// also has the functions to save the definition.
        /// </summary>
        private void SetGeneralTab(ReadDescription read)
        {
            // Output is the note text shown in the description box; it is the text GetGeneralTab
            // scans for $ variables.
            general.txtDescription.Text = read.Output;
            general.txtName.Text = read.Name;
            // general receives the stored field, which is the same object as read when this runs
            // from the property setter.
            general.Definition = readDescription;

            general.gameTypes.SelectedGameTypes = readDescription.GameTypes;

            general.cbIsLogDefinition.IsChecked = read.IsLogDefinition;

            general.txtGrouping.Text = read.Category;

            general.txtPriority.Text = readDescription.NotePriority.ToString();
            general.cbCyborgNote.IsChecked = read.IsCyborgNote;
            general.cbAssignNoteToEnemy.IsChecked = read.IsGiveNoteToEnemy;
            general.cbBystanderNote.IsChecked = read.IsBystanderNote;

            general.cbHoldem.IsChecked = read.IsHoldem;
            general.cbOmaha.IsChecked = read.IsOmaha;

            // An empty limit list is shown as both limits checked; GetGeneralTab then writes both
            // back, so an empty list becomes FixedLimit plus NoLimit after a load and save.
            general.cbNoLimit.IsChecked = read.GameLimits.Contains(LimitTypes.NoLimit);
            general.cbFixedLimit.IsChecked = read.GameLimits.Contains(LimitTypes.FixedLimit);
            if (read.GameLimits.Count == 0)
                general.cbNoLimit.IsChecked = general.cbFixedLimit.IsChecked = true;

            // Both boxes are cleared first so a definition with one flag set shows only that box;
            // neither flag set is shown as both checked, matching GetGeneralTab, which stores both
            // boxes unchecked as both flags true.
            general.cbWonHand.IsChecked = general.cbLostHand.IsChecked = false;
            if (!read.IsWonHand && !read.IsLostHand)
                general.cbWonHand.IsChecked = general.cbLostHand.IsChecked = true;
            else
            {
                if (read.IsWonHand)
                    general.cbWonHand.IsChecked = true;
                if (read.IsLostHand)
                    general.cbLostHand.IsChecked = true;
            }

            // An empty table type list checks every CheckBox in the grid; otherwise all are
            // cleared and each stored type checks the box named cb followed by its enum name, so
            // each stored value needs a box with that name in the grid.
            if (read.TableTypes.Count == 0)
            {
                foreach (UIElement element in general.GameTypeGrid.Children)
                {
                    if (element.GetType() == typeof(CheckBox))
                    {
                        CheckBox checkbox = (CheckBox)element;
                        checkbox.IsChecked = true;
                    }
                }
            }
            else
            {
                foreach (UIElement element in general.GameTypeGrid.Children)
                {
                    if (element.GetType() == typeof(CheckBox))
                    {
                        CheckBox checkbox = (CheckBox)element;
                        checkbox.IsChecked = false;
                    }
                }
                foreach (TableTypes tableType in read.TableTypes)
                {
                    CheckBox checkbox = (CheckBox)UIHelper.FindChild(general.GameTypeGrid, "cb" + tableType.ToString(), typeof(CheckBox));
                    checkbox.IsChecked = true;
                }
            }

            // IsShowOpportunities wins over IsSNGWizard: a definition with both flags set shows
            // one of the two opportunity options and not the SNG wizard option.
            if (read.IsShowOpportunities)
            {
                if (read.IsPostFlopOpportunityDeterminedByRange)
                    general.rbOpportunitiesByRange.IsChecked = true;
                else
                    general.rbOpportunitiesByAction.IsChecked = true;
            }
            else
                if (read.IsSNGWizard)
                general.rbSngWizard.IsChecked = true;
            else
                general.rbNoOpportunities.IsChecked = true;

            // Badge errors are ignored, so a definition whose badge cannot be shown still loads
            // with the rest of its values.
            try
            {
                general.SetBadgeValue(
                        read.BadgeIndex, 
                        read.BadgeFile
                    );
            }
            catch { }
        }

        /// <summary>
        /// Sets the values on the advanced tab for note minimum/maximums.
        /// </summary>
        private void SetAdvancedTab(ReadDescription read)
        {
            // Every box here is read back by GetAdvancedTab with int.Parse or decimal.Parse, so
            // the formats matter: the big blind limits get two decimals for decimal.Parse, and the
            // stat and definition differences use the 0 format so no decimal point reaches
            // int.Parse.
            advanced.txtMinimumOccurrences.Text = read.MinimumOccurrences.ToString();
            advanced.txtMinimumOpportunities.Text = read.MinimumOpportunities.ToString();

            advanced.txtMaximumOccurrences.Text = read.MaximumOccurrences.ToString();
            advanced.txtMaximumOpportunities.Text = read.MaximumOpportunities.ToString();

            advanced.txtMinimumSuccessPercent.Text = read.MinimumSuccessPercent.ToString();
            advanced.txtMaximumSuccessPercent.Text = read.MaximumSuccessPercent.ToString();

            advanced.txtOccurrenceSampleFloor.Text = read.OccurrenceSampleFloor.ToString();
            advanced.txtOccurrenceSampleCeiling.Text = read.OccurrenceSampleCeiling.ToString();

            advanced.txtMinimumBigBlinds.Text = read.MinimumBigBlindsPerHand.ToString("0.00");
            advanced.txtMaximumBigBlinds.Text = read.MaximumBigBlindsPerHand.ToString("0.00");

            advanced.txtMinDifferenceSuccess.Text = read.MinDifferenceSuccess.ToString();
            advanced.txtMaxDifferenceSuccess.Text = read.MaxDifferenceSuccess.ToString();

            advanced.txtMinDifferenceStrength.Text = read.MinDifferenceStrength.ToString();
            advanced.txtMaxDifferenceStrength.Text = read.MaxDifferenceStrength.ToString();

            advanced.txtMinDifferenceBigBlindPerHand.Text = read.MinDifferenceBigBlindPerHand.ToString();
            advanced.txtMaxDifferenceBigBlindPerHand.Text = read.MaxDifferenceBigBlindPerHand.ToString();

            // An empty stat or definition name leaves its combo on the current selection; any
            // error from selecting the definition is ignored by the empty catch.
            if (read.DifferentStat != "")
                advanced.cbDifferentStat.SelectedValue = read.DifferentStat;
            if (read.DifferentDefinition != "")
            {
                try
                {
                    advanced.cbDifferentDefinition.SelectedValue = read.DifferentDefinition;
                }
                catch
                {
                }
            }
            advanced.txtMinStatDifference.Text = read.MinStatDifference.ToString("0");
            advanced.txtMaxStatDifference.Text = read.MaxStatDifference.ToString("0");

            advanced.txtMinDefinitionDifference.Text = read.MinDefinitionDifference.ToString("0");
            advanced.txtMaxDefinitionDifference.Text = read.MaxDefinitionDifference.ToString("0");
        }

        /// <summary>
        /// Copies values from the advanced tab into the ReadDescription object
        /// </summary>
        private void GetAdvancedTab()
        {
            // Each box is parsed under the en-US culture set by GetReadDescription; an empty or
            // non-numeric box throws a FormatException, which GetReadDescription reports with
            // Progress: 1. No range check is made, so a minimum above its maximum is stored as
            // typed.
            readDescription.MinimumOccurrences = int.Parse(advanced.txtMinimumOccurrences.Text);
            readDescription.MinimumOpportunities = int.Parse(advanced.txtMinimumOpportunities.Text);

            readDescription.MaximumOccurrences = int.Parse(advanced.txtMaximumOccurrences.Text);
            readDescription.MaximumOpportunities = int.Parse(advanced.txtMaximumOpportunities.Text);

            readDescription.MinimumSuccessPercent = int.Parse(advanced.txtMinimumSuccessPercent.Text);
            readDescription.MaximumSuccessPercent = int.Parse(advanced.txtMaximumSuccessPercent.Text);

            readDescription.OccurrenceSampleFloor = int.Parse(advanced.txtOccurrenceSampleFloor.Text);
            readDescription.OccurrenceSampleCeiling = int.Parse(advanced.txtOccurrenceSampleCeiling.Text);

            readDescription.MinimumBigBlindsPerHand = decimal.Parse(advanced.txtMinimumBigBlinds.Text);
            readDescription.MaximumBigBlindsPerHand = decimal.Parse(advanced.txtMaximumBigBlinds.Text);

            readDescription.MinDifferenceSuccess = int.Parse(advanced.txtMinDifferenceSuccess.Text);
            readDescription.MaxDifferenceSuccess = int.Parse(advanced.txtMaxDifferenceSuccess.Text);

            readDescription.MinDifferenceStrength = int.Parse(advanced.txtMinDifferenceStrength.Text);
            readDescription.MaxDifferenceStrength = int.Parse(advanced.txtMaxDifferenceStrength.Text);

            readDescription.MinDifferenceBigBlindPerHand = int.Parse(advanced.txtMinDifferenceBigBlindPerHand.Text);
            readDescription.MaxDifferenceBigBlindPerHand = int.Parse(advanced.txtMaxDifferenceBigBlindPerHand.Text);

            // Both combo selections are optional: with nothing selected the definition stores an
            // empty string, which SetAdvancedTab treats as no selection.
            readDescription.DifferentStat = "";
            if (advanced.cbDifferentStat.SelectedValue != null)
                readDescription.DifferentStat = advanced.cbDifferentStat.SelectedValue.ToString();
            readDescription.DifferentDefinition = "";
            if (advanced.cbDifferentDefinition.SelectedValue != null)
                readDescription.DifferentDefinition = advanced.cbDifferentDefinition.SelectedValue.ToString();
            readDescription.MinStatDifference = int.Parse(advanced.txtMinStatDifference.Text);
            readDescription.MaxStatDifference = int.Parse(advanced.txtMaxStatDifference.Text);

            readDescription.MinDefinitionDifference = int.Parse(advanced.txtMinDefinitionDifference.Text);
            readDescription.MaxDefinitionDifference = int.Parse(advanced.txtMaxDefinitionDifference.Text);
        }

        /// <summary>
        /// Copies values from the general tab into the ReadDescription object
        /// </summary>
        private void GetGeneralTab()
        {
            #region error checking to make sure this definition is likely to work
            // hasRangeVariable records whether the description uses one of the four hand-range
            // variables; only the CaddySpark check further down uses it.
            bool hasRangeVariable = false;
            // The name must be non-blank and hold no space anywhere, since Replace changes the
            // text whenever one space is present; for example My Note is refused while MyNote
            // passes.
            if (general.txtName.Text.Trim() == "")
                throw new NonFatalException("The note name cannot be blank");
            else if (general.txtName.Text.Replace(" ", "") != general.txtName.Text)
                throw new NonFatalException("The note name cannot have any spaces");
            if (general.txtDescription.Text.Trim() == "")
                throw new NonFatalException("The note description cannot be blank");
            else 
            {
                int rangeVariableCount = 0;
                // Split with no arguments breaks on any whitespace, so each word is a run of
                // non-space characters, including any attached punctuation.
                string[] splitDescription = general.txtDescription.Text.Split();
                foreach (string word in splitDescription)
                {
                    // Every word that starts with $ and ends with range counts toward the limit of
                    // one, including $enemycardrange, $pfactionrange and the board and action
                    // ranges; only the four hand-range names also set hasRangeVariable. For
                    // example $cardrange plus $flopboardrange throws on the second word.
                    if (word.StartsWith("$") && word.EndsWith("range"))
                    {
                        rangeVariableCount++;

                        if (rangeVariableCount > 1)
                            throw new NonFatalException("You can only use one 'range' variable per definition.  Using more than one would create nonsense output.");

                        if (word.In("$cardrange", "$flophandrange", "$turnhandrange", "$riverhandrange"))
                            hasRangeVariable = true;
                    }
                    // A $ inside a word, as in x$cards, is refused, so a variable must begin its
                    // word.
                    if (word.Contains("$") && !word.StartsWith("$"))
                        throw new NonFatalException("The $ character is reserved for variables.  If you are using a variable, it must have a space in front of it or be the first word");
                    // Whole-word matching means trailing punctuation makes a variable invalid:
                    // $cards, with an attached comma is not in the list and throws, while $cards
                    // followed by a space passes.
                    if (word.Contains("$"))
                    {
                        if (!word.In(
                               "$pfposition"
                            ,  "$distancefrombutton"
                            ,  "$enemypfposition"
                            ,  "$stacksize"
                            ,  "$cards"
                            ,  "$cardrange"
                            ,  "$enemycardrange"
                            ,  "$pfactionrange"
                            ,  "$pfraiseinbigblinds"
                            ,  "$pfaction"
                            ,  "$flopboardrange"
                            ,  "$flopboard"
                            ,  "$flophandrange"
                            ,  "$flophand"
                            ,  "$flopactionrange"
                            ,  "$flopaction"
                            ,  "$turnboardrange"
                            ,  "$turnboard"
                            ,  "$turnhandrange"
                            ,  "$turnhand"
                            ,  "$turnactionrange"
                            ,  "$turnaction"
                            ,  "$riverboardrange"
                            ,  "$riverboard"
                            ,  "$riverhandrange"
                            ,  "$riverhand"
                            ,  "$riveractionrange"
                            ,  "$riveraction"
                            ,  "$flopbetaspotfraction"
                            ,  "$turnbetaspotfraction"
                            ,  "$riverbetaspotfraction"
                            ,  "$gamesize"
                            ,  "$flopposition"
                            ,  "$bigblind"
                            ,  "$winorlose"
                            ,  "$successversusaverage"
                            ,  "$strengthversusaverage"
                            ,  "$winrateversusaverage"
                            ,  "$definitionversusstat"
                            ,  "$definitionversusdefinition"
                            ,  "$successversusaverage"
                            ,  "$strengthversusaverage"
                            ,  "$winrateversusaverage"
                            ,  "$definitionversusstat"
                            ,  "$definitionversusdefinition"
                            ,  "$effectivestack"
                            ,  "$flopeffectivestack"
                            ,  "$turneffectivestack"
                            ,  "$rivereffectivestack"
                            ,  "$playersdealtin"
                                ))
                            throw new NonFatalException(word + " is not a valid variable");
                    }
                }
            }
            #endregion
            // The HUD tab's spark settings are read here so the spark rules below can check them;
            // a non-numeric minimum spark points box fails in int.Parse and is reported as
            // Progress: 0.
            readDescription.UseCaddySpark = hudOptions.cbCaddySpark.IsChecked == true;
            readDescription.IsShowInNotesPopup = hudOptions.cbShowInNotes.IsChecked == true;
            readDescription.MinimumSparkPoints = int.Parse(hudOptions.txtMinimumSparkPoints.Text);

            readDescription.GameTypes = general.gameTypes.SelectedGameTypes;
            // From here on a NonFatalException can leave earlier assignments in place, since the
            // definition is edited as the method goes; for example a bad name character is found
            // after UseCaddySpark, GameTypes and Output are already written.
            if (!readDescription.UseCaddySpark && readDescription.MinimumSparkPoints > 0)
                throw new NonFatalException("You cannot set minimum spark points if you do not have CaddySpark selected");

            readDescription.IsLogDefinition = general.cbIsLogDefinition.IsChecked == true;
            // The range-variable rule applies only in Coach mode; in other modes CaddySpark can be
            // saved without a hand-range variable.
            if (readDescription.UseCaddySpark && !hasRangeVariable && GlobalController.ApplicationMode == ApplicationMode.Coach)
                throw new NonFatalException("You have selected to use CaddySpark.  This requires that you use EXACTLY ONE of the following variables: $cardrange, $flophandrange, $turnhandrange, $riverhandrange.");

            readDescription.Output = general.txtDescription.Text.Trim();
            readDescription.Name = general.txtName.Text.Trim();
            // The characters refused are the ones Windows does not allow in file names.
            if (readDescription.Name.ContainsAny("\\", "/", ":", "*", "?", "\"", "<", ">", "|"))
                throw new NonFatalException("Your definition name contains an invalid character.  It cannot contain \\ / : * ? \" < > | ");
            readDescription.Category = general.txtGrouping.Text.Trim();

            readDescription.IsCyborgNote = general.cbCyborgNote.IsChecked == true;
            readDescription.IsBystanderNote = general.cbBystanderNote.IsChecked == true;
            readDescription.IsGiveNoteToEnemy = general.cbAssignNoteToEnemy.IsChecked == true;

            // NotePriority must be an integer, as SetGeneralTab writes it with ToString.
            readDescription.NotePriority = int.Parse(general.txtPriority.Text);

            readDescription.IsHoldem = general.cbHoldem.IsChecked == true;
            readDescription.IsOmaha = general.cbOmaha.IsChecked == true;

            // A fresh list is built each time, holding FixedLimit and then NoLimit for whichever
            // boxes are checked; none checked gives an empty list, the same value SetGeneralTab
            // shows as both checked.
            readDescription.GameLimits = new List<LimitTypes>();
            if (general.cbFixedLimit.IsChecked == true)
                readDescription.GameLimits.Add(LimitTypes.FixedLimit);
            if (general.cbNoLimit.IsChecked == true)
                readDescription.GameLimits.Add(LimitTypes.NoLimit);
            // Neither box checked is stored as both flags true, so the definition is never saved
            // with both the won and lost flags off.
            if (general.cbWonHand.IsChecked == false && general.cbLostHand.IsChecked == false)
            {
                readDescription.IsWonHand = true;
                readDescription.IsLostHand = true;
            }
            else
            {
                if (general.cbWonHand.IsChecked == true)
                    readDescription.IsWonHand = true;
                else
                    readDescription.IsWonHand = false;
                if (general.cbLostHand.IsChecked == true)
                    readDescription.IsLostHand = true;
                else
                    readDescription.IsLostHand = false;
            }

            // isIncompleteSelection stays true only when every CheckBox in the grid is named with
            // cb and checked; then the list is cleared, so a full selection is saved as an empty
            // list, which SetGeneralTab shows as all checked again. One unchecked box keeps the
            // explicit list of checked ones.
            bool isIncompleteSelection = true;
            readDescription.TableTypes.Clear();
            foreach (UIElement element in general.GameTypeGrid.Children)
            {
                if (element.GetType() == typeof(CheckBox))
                {
                    CheckBox checkbox = (CheckBox)element;
                    if (checkbox.Name.StartsWith("cb"))
                    {
                        if (checkbox.IsChecked == true)
                        {
                            // The enum member is the box name after the cb prefix, matched
                            // ignoring case; a box whose remainder is not a TableTypes name makes
                            // Enum.Parse throw.
                            readDescription.TableTypes.Add((TableTypes)Enum.Parse(typeof(TableTypes), checkbox.Name.Substring(2), true));
                        }
                        else
                            isIncompleteSelection = false;
                    }
                    else
                        isIncompleteSelection = false;
                }
            }
            if (isIncompleteSelection)
                readDescription.TableTypes.Clear();

            // The checked option decides the three flags; the SNG wizard branch leaves
            // IsPostFlopOpportunityDeterminedByRange as it was, and if no option is checked all
            // three keep their earlier values.
            if (general.rbNoOpportunities.IsChecked == true)
            {
                readDescription.IsShowOpportunities = false;
                readDescription.IsPostFlopOpportunityDeterminedByRange = false;
                readDescription.IsSNGWizard = false;
            }
            else if (general.rbOpportunitiesByAction.IsChecked == true)
            {
                readDescription.IsShowOpportunities = true;
                readDescription.IsPostFlopOpportunityDeterminedByRange = false;
                readDescription.IsSNGWizard = false;
            }
            else if (general.rbOpportunitiesByRange.IsChecked == true)
            {
                readDescription.IsShowOpportunities = true;
                readDescription.IsPostFlopOpportunityDeterminedByRange = true;
                readDescription.IsSNGWizard = false;
            }
            else if (general.rbSngWizard.IsChecked == true)
            {
                readDescription.IsShowOpportunities = false;
                readDescription.IsSNGWizard = true;
            }

            // Entry 0 of the badge combo means no badge; a badge file from the general tab takes
            // precedence over the list, and otherwise the index is shifted down by one, so
            // SelectedIndex 3 stores BadgeIndex 2. BadgeIndex -1 marks that no list badge is used.
            if (general.cbBadge.SelectedIndex == 0)
            {
                readDescription.BadgeFile = "";
                readDescription.BadgeIndex = -1;                
            }
            else
            {
                if (!string.IsNullOrEmpty(general.BadgeFile))
                {
                    readDescription.BadgeFile = general.BadgeFile;
                    readDescription.BadgeIndex = -1;
                }
                else
                {
                    readDescription.BadgeIndex = general.cbBadge.SelectedIndex - 1;
                    readDescription.BadgeFile = "";
                }
            }
        }

        #region Preflop settings

        /// <summary>
        /// Copies values from the ReadDescription to the pre flop tab
        /// </summary>
        private void SetPreflopGeneral(ReadDescription read)
        {
            preflopGeneral.preflopPositions.SelectedPositions = read.Positions;

            preflopGeneral.StackSizes.SelectedStackSizes = read.StackSizes;
            preflopGeneral.StackSizes.MinimumStackSize = read.MinimumStackSize;
            preflopGeneral.StackSizes.MaximumStackSize = read.MaximumStackSize;

            // Same empty-means-all rule as the table types, but only CheckBoxes named with cb are
            // touched; each stored game size needs a box named cb plus its enum name in the grid.
            if (read.Gamesizes.Count == 0)
            {
                foreach (UIElement element in preflopGeneral.GameSizeGrid.Children)
                {
                    if (element.GetType() == typeof(CheckBox))
                    {
                        CheckBox checkbox = (CheckBox)element;
                        if (checkbox.Name.StartsWith("cb"))
                            checkbox.IsChecked = true;
                    }
                }
            }
            else
            {
                foreach (UIElement element in preflopGeneral.GameSizeGrid.Children)
                {
                    if (element.GetType() == typeof(CheckBox))
                    {
                        CheckBox checkbox = (CheckBox)element;
                        if (checkbox.Name.StartsWith("cb"))
                            checkbox.IsChecked = false;
                    }
                }

                foreach (GameSizes gameSize in read.Gamesizes)
                {
                    CheckBox checkbox = (CheckBox)UIHelper.FindChild(preflopGeneral.GameSizeGrid, "cb" + gameSize.ToString(), typeof(CheckBox));
                    checkbox.IsChecked = true;
                }
            }

            // The player counts are read from the stored field, the same object as read when
            // loading through the property.
            preflopGeneral.txtMinimumPlayersDealt.Text = readDescription.MinimumPlayersDealt.ToString();
            preflopGeneral.txtMaximumPlayersDealt.Text = readDescription.MaximumPlayersDealt.ToString();


            // Two decimals keep these values in a form decimal.Parse accepts on save, for example
            // 0.25.
            preflopGeneral.txtMinimumBigBlind.Text = read.MinimumBigBlind.ToString("0.00");
            preflopGeneral.txtMaximumBigBlind.Text = read.MaximumBigBlind.ToString("0.00");

            preflopGeneral.txtMinimumTourneyBuyin.Text = read.MinimumTourneyBuyin.ToString("0.00");
            preflopGeneral.txtMaximumTourneyBuyin.Text = read.MaximumTourneyBuyin.ToString("0.00");

            preflopGeneral.txtMinimumPotSize.Text = read.MinimumPotSize.ToString();
            preflopGeneral.txtMaximumPotSize.Text = read.MaximumPotSize.ToString();

            preflopGeneral.txtMinimumEffectiveStack.Text = read.MinimumEffectivePreflopStack.ToString();
            preflopGeneral.txtMaximumEffectiveStack.Text = read.MaximumEffectivePreflopStack.ToString();

            preflopGeneral.txtMinimumDistanceFromButton.Text = read.MinimumDistanceFromButton.ToString();
            preflopGeneral.txtMaximumDistanceFromButton.Text = read.MaximumDistanceFromButton.ToString();

            preflopGeneral.cbMustShowdown.IsChecked = read.IsMustShowdown;
            preflopGeneral.cbMustNotShowdown.IsChecked = read.IsMustNotShowdown;
            preflopGeneral.cbAIPF.IsChecked = read.IsMustAIPF;
            preflopGeneral.cbNotAIPF.IsChecked = read.IsMustNotAIPF;
            preflopGeneral.cbFoldedToPlayerPreflop.IsChecked = read.IsFoldedToPlayerPreflop;
        }

        /// <summary>
        /// Copies values from the pre flop tab to the ReadDescription
        /// </summary>
        private void GetPreflopGeneral()
        {
            readDescription.Positions = preflopGeneral.preflopPositions.SelectedPositions;

            readDescription.StackSizes = preflopGeneral.StackSizes.SelectedStackSizes;
            readDescription.MinimumStackSize = preflopGeneral.StackSizes.MinimumStackSize;
            readDescription.MaximumStackSize = preflopGeneral.StackSizes.MaximumStackSize;

            // selectedAll turns a full game size selection into an empty list, mirroring
            // SetPreflopGeneral; any unchecked cb box, or any CheckBox without the cb prefix,
            // keeps the explicit list.
            bool selectedAll = true;
            readDescription.Gamesizes.Clear();
            foreach (UIElement element in preflopGeneral.GameSizeGrid.Children)
            {
                if (element.GetType() == typeof(CheckBox))
                {
                    CheckBox checkbox = (CheckBox)element;
                    if (checkbox.Name.StartsWith("cb"))
                    {
                        if (checkbox.IsChecked == true)
                        {
                            readDescription.Gamesizes.Add((GameSizes)Enum.Parse(typeof(GameSizes), checkbox.Name.Substring(2), true));
                        }
                        else
                            selectedAll = false;
                    }
                    else
                        selectedAll = false;
                }
            }

            readDescription.MinimumPlayersDealt = int.Parse(preflopGeneral.txtMinimumPlayersDealt.Text.Trim());
            readDescription.MaximumPlayersDealt = int.Parse(preflopGeneral.txtMaximumPlayersDealt.Text.Trim());

            if (selectedAll)
                readDescription.Gamesizes.Clear();

            // decimal.Parse under en-US accepts a thousands separator and a decimal point, so
            // 1,000.50 parses as 1000.5; a failure anywhere in this method is reported as
            // Progress: 2.
            readDescription.MinimumBigBlind = decimal.Parse(preflopGeneral.txtMinimumBigBlind.Text);
            readDescription.MaximumBigBlind = decimal.Parse(preflopGeneral.txtMaximumBigBlind.Text);

            readDescription.MinimumTourneyBuyin = decimal.Parse(preflopGeneral.txtMinimumTourneyBuyin.Text);
            readDescription.MaximumTourneyBuyin = decimal.Parse(preflopGeneral.txtMaximumTourneyBuyin.Text);

            readDescription.MinimumPotSize = decimal.Parse(preflopGeneral.txtMinimumPotSize.Text);
            readDescription.MaximumPotSize = decimal.Parse(preflopGeneral.txtMaximumPotSize.Text);

            readDescription.MinimumEffectivePreflopStack = decimal.Parse(preflopGeneral.txtMinimumEffectiveStack.Text);
            readDescription.MaximumEffectivePreflopStack = decimal.Parse(preflopGeneral.txtMaximumEffectiveStack.Text);

            readDescription.MinimumDistanceFromButton = int.Parse(preflopGeneral.txtMinimumDistanceFromButton.Text);
            readDescription.MaximumDistanceFromButton = int.Parse(preflopGeneral.txtMaximumDistanceFromButton.Text);

            readDescription.IsMustShowdown = preflopGeneral.cbMustShowdown.IsChecked == true;
            readDescription.IsMustNotShowdown = preflopGeneral.cbMustNotShowdown.IsChecked == true;
            readDescription.IsMustAIPF = preflopGeneral.cbAIPF.IsChecked == true;
            readDescription.IsMustNotAIPF = preflopGeneral.cbNotAIPF.IsChecked == true;
            readDescription.IsFoldedToPlayerPreflop = preflopGeneral.cbFoldedToPlayerPreflop.IsChecked == true;
        }
        #endregion

        #region Postflop General Settings
        /// <summary>
        /// Each multiway and position list is read as a set of allowed values: true checks the
        /// first box, false the second. An empty list changes neither box, so both keep whatever
        /// state the tab already had.
        /// </summary>
        private void SetFlopGeneral(ReadDescription read)
        {
            if (read.FlopMultiway.Count > 0)
            {
                FlopGeneral.cbFlopMultiway.IsChecked = read.FlopMultiway.Contains(true);
                FlopGeneral.cbFlopHeadsUp.IsChecked = read.FlopMultiway.Contains(false);
            }
            if (read.FlopInPosition.Count > 0)
            {
                FlopGeneral.cbFlopIsInPosition.IsChecked = read.FlopInPosition.Contains(true);
                FlopGeneral.cbFlopOutOfPosition.IsChecked = read.FlopInPosition.Contains(false);
            }

            FlopGeneral.FlopFilters.SelectedBoardPairings = read.FlopBoardPairing;
            FlopGeneral.FlopFilters.SelectedFlushDraws = read.FlopFlushDraws;
            FlopGeneral.FlopFilters.SelectedHighCards = read.FlopHighCard;
            FlopGeneral.FlopFilters.SelectedSecondHighCards = read.FlopSecondHighCard;
            FlopGeneral.FlopFilters.SelectedThirdHighCards = read.FlopThirdHighCard;
            FlopGeneral.FlopFilters.SelectedStraightDraws = read.FlopStraightDraws;

            FlopGeneral.cbMustActFlop.IsChecked = read.IsMustActFlop;
            FlopGeneral.cbMustNotActFlop.IsChecked = read.IsMustNotActFlop;
            FlopGeneral.cbAIFlop.IsChecked = read.IsMustAIFlop;
            FlopGeneral.cbPassiveFlop.IsChecked = read.IsPassiveFlop;

            FlopGeneral.txtMinimumEffectiveStack.Text = read.MinimumEffectiveFlopStack.ToString();
            FlopGeneral.txtMaximumEffectiveStack.Text = read.MaximumEffectiveFlopStack.ToString();
        }
        /// <summary>
        /// Mirrors SetFlopGeneral: both boxes checked and neither checked both store an empty list,
        /// and a single checked box stores just its value, true for multiway or in position, false
        /// for heads up or out of position.
        /// </summary>
        private void GetFlopGeneral()
        {
            readDescription.FlopMultiway.Clear();
            if (
                    FlopGeneral.cbFlopMultiway.IsChecked == true && FlopGeneral.cbFlopHeadsUp.IsChecked == true
                )
            { }
            else
                if (FlopGeneral.cbFlopMultiway.IsChecked == true)
                    readDescription.FlopMultiway.Add(true);
                else
                    if (FlopGeneral.cbFlopHeadsUp.IsChecked == true)
                        readDescription.FlopMultiway.Add(false);

            readDescription.FlopInPosition.Clear();
            if (
                    FlopGeneral.cbFlopIsInPosition.IsChecked == true && FlopGeneral.cbFlopOutOfPosition.IsChecked == true
                )
            { }
            else
                if (FlopGeneral.cbFlopIsInPosition.IsChecked == true)
                    readDescription.FlopInPosition.Add(true);
                else
                    if (FlopGeneral.cbFlopOutOfPosition.IsChecked == true)
                        readDescription.FlopInPosition.Add(false);

            readDescription.FlopBoardPairing = FlopGeneral.FlopFilters.SelectedBoardPairings;
            readDescription.FlopFlushDraws = FlopGeneral.FlopFilters.SelectedFlushDraws;
            readDescription.FlopHighCard = FlopGeneral.FlopFilters.SelectedHighCards;
            readDescription.FlopSecondHighCard = FlopGeneral.FlopFilters.SelectedSecondHighCards;
            readDescription.FlopThirdHighCard = FlopGeneral.FlopFilters.SelectedThirdHighCards;
            readDescription.FlopStraightDraws = FlopGeneral.FlopFilters.SelectedStraightDraws;
            readDescription.IsMustActFlop = FlopGeneral.cbMustActFlop.IsChecked == true;
            readDescription.IsMustNotActFlop = FlopGeneral.cbMustNotActFlop.IsChecked == true;
            readDescription.IsMustAIFlop = FlopGeneral.cbAIFlop.IsChecked == true;
            readDescription.IsPassiveFlop = FlopGeneral.cbPassiveFlop.IsChecked == true;

            // The effective stacks go through decimal.Parse; a failure here is reported as
            // Progress: 3.
            readDescription.MinimumEffectiveFlopStack = decimal.Parse(FlopGeneral.txtMinimumEffectiveStack.Text);
            readDescription.MaximumEffectiveFlopStack = decimal.Parse(FlopGeneral.txtMaximumEffectiveStack.Text);
        }
        /// <summary>
        /// Same pattern as the flop tab, plus the alpha flag that only the turn and river tabs
        /// carry.
        /// </summary>
        private void SetTurnGeneral(ReadDescription read)
        {
            if (read.TurnMultiway.Count > 0)
            {
                TurnGeneral.cbTurnMultiway.IsChecked = read.TurnMultiway.Contains(true);
                TurnGeneral.cbTurnHeadsUp.IsChecked = read.TurnMultiway.Contains(false);
            }
            if (read.TurnInPosition.Count > 0)
            {
                TurnGeneral.cbTurnIsInPosition.IsChecked = read.TurnInPosition.Contains(true);
                TurnGeneral.cbTurnOutOfPosition.IsChecked = read.TurnInPosition.Contains(false);
            }

            TurnGeneral.TurnFilters.SelectedBoardPairings = read.TurnBoardPairing;
            TurnGeneral.TurnFilters.SelectedFlushDraws = read.TurnFlushDraws;
            TurnGeneral.TurnFilters.SelectedHighCards = read.TurnHighCard;
            TurnGeneral.TurnFilters.SelectedSecondHighCards = read.TurnSecondHighCard;
            TurnGeneral.TurnFilters.SelectedThirdHighCards = read.TurnThirdHighCard;
            TurnGeneral.TurnFilters.SelectedStraightDraws = read.TurnStraightDraws;

            TurnGeneral.cbMustActTurn.IsChecked = read.IsMustActTurn;
            TurnGeneral.cbMustNotActTurn.IsChecked = read.IsMustNotActTurn;
            TurnGeneral.cbAITurn.IsChecked = read.IsMustAITurn;
            TurnGeneral.cbPassiveTurn.IsChecked = read.IsPassiveTurn;
            TurnGeneral.cbIsTurnAlpha.IsChecked = read.IsTurnAlpha;

            TurnGeneral.txtMinimumEffectiveStack.Text = read.MinimumEffectiveTurnStack.ToString();
            TurnGeneral.txtMaximumEffectiveStack.Text = read.MaximumEffectiveTurnStack.ToString();
        }
        /// <summary>
        /// Same rule as GetFlopGeneral for the turn lists; a bad effective stack here is reported
        /// as Progress: 4.
        /// </summary>
        private void GetTurnGeneral()
        {
            readDescription.TurnMultiway.Clear();
            if (
                    TurnGeneral.cbTurnMultiway.IsChecked == true && TurnGeneral.cbTurnHeadsUp.IsChecked == true
                )
            { }
            else
                if (TurnGeneral.cbTurnMultiway.IsChecked == true)
                    readDescription.TurnMultiway.Add(true);
                else
                    if (TurnGeneral.cbTurnHeadsUp.IsChecked == true)
                        readDescription.TurnMultiway.Add(false);

            readDescription.TurnInPosition.Clear();
            if (
                    TurnGeneral.cbTurnIsInPosition.IsChecked == true && TurnGeneral.cbTurnOutOfPosition.IsChecked == true
                )
            { }
            else
                if (TurnGeneral.cbTurnIsInPosition.IsChecked == true)
                    readDescription.TurnInPosition.Add(true);
                else
                    if (TurnGeneral.cbTurnOutOfPosition.IsChecked == true)
                        readDescription.TurnInPosition.Add(false);

            readDescription.TurnBoardPairing = TurnGeneral.TurnFilters.SelectedBoardPairings;
            readDescription.TurnFlushDraws = TurnGeneral.TurnFilters.SelectedFlushDraws;
            readDescription.TurnHighCard = TurnGeneral.TurnFilters.SelectedHighCards;
            readDescription.TurnSecondHighCard = TurnGeneral.TurnFilters.SelectedSecondHighCards;
            readDescription.TurnThirdHighCard = TurnGeneral.TurnFilters.SelectedThirdHighCards;
            readDescription.TurnStraightDraws = TurnGeneral.TurnFilters.SelectedStraightDraws;
            readDescription.IsMustActTurn = TurnGeneral.cbMustActTurn.IsChecked == true;
            readDescription.IsMustNotActTurn = TurnGeneral.cbMustNotActTurn.IsChecked == true;
            readDescription.IsMustAITurn = TurnGeneral.cbAITurn.IsChecked == true;
            readDescription.IsPassiveTurn = TurnGeneral.cbPassiveTurn.IsChecked == true;
            readDescription.IsTurnAlpha = TurnGeneral.cbIsTurnAlpha.IsChecked == true;

            readDescription.MinimumEffectiveTurnStack = decimal.Parse(TurnGeneral.txtMinimumEffectiveStack.Text);
            readDescription.MaximumEffectiveTurnStack = decimal.Parse(TurnGeneral.txtMaximumEffectiveStack.Text);
        }
        /// <summary>
        /// Same pattern as the turn tab, applied to the river.
        /// </summary>
        private void SetRiverGeneral(ReadDescription read)
        {
            if (read.RiverMultiway.Count > 0)
            {
                RiverGeneral.cbRiverMultiway.IsChecked = read.RiverMultiway.Contains(true);
                RiverGeneral.cbRiverHeadsUp.IsChecked = read.RiverMultiway.Contains(false);
            }
            if (read.RiverInPosition.Count > 0)
            {
                RiverGeneral.cbRiverIsInPosition.IsChecked = read.RiverInPosition.Contains(true);
                RiverGeneral.cbRiverOutOfPosition.IsChecked = read.RiverInPosition.Contains(false);
            }

            RiverGeneral.RiverFilters.SelectedBoardPairings = read.RiverBoardPairing;
            RiverGeneral.RiverFilters.SelectedFlushDraws = read.RiverFlushDraws;
            RiverGeneral.RiverFilters.SelectedHighCards = read.RiverHighCard;
            RiverGeneral.RiverFilters.SelectedSecondHighCards = read.RiverSecondHighCard;
            RiverGeneral.RiverFilters.SelectedThirdHighCards = read.RiverThirdHighCard;
            RiverGeneral.RiverFilters.SelectedStraightDraws = read.RiverStraightDraws;
            RiverGeneral.cbMustActRiver.IsChecked = read.IsMustActRiver;
            RiverGeneral.cbMustNotActRiver.IsChecked = read.IsMustNotActRiver;
            RiverGeneral.cbAIRiver.IsChecked = read.IsMustAIRiver;
            RiverGeneral.cbPassiveRiver.IsChecked = read.IsPassiveRiver;
            RiverGeneral.cbIsRiverAlpha.IsChecked = read.IsRiverAlpha;

            RiverGeneral.txtMinimumEffectiveStack.Text = read.MinimumEffectiveRiverStack.ToString();
            RiverGeneral.txtMaximumEffectiveStack.Text = read.MaximumEffectiveRiverStack.ToString();
        }
        /// <summary>
        /// Same rule as GetFlopGeneral for the river lists; a bad effective stack here is reported
        /// as Progress: 5.
        /// </summary>
        private void GetRiverGeneral()
        {
            readDescription.RiverMultiway.Clear();
            if (
                    RiverGeneral.cbRiverMultiway.IsChecked == true && RiverGeneral.cbRiverHeadsUp.IsChecked == true
                )
            { }
            else
                if (RiverGeneral.cbRiverMultiway.IsChecked == true)
                    readDescription.RiverMultiway.Add(true);
                else
                    if (RiverGeneral.cbRiverHeadsUp.IsChecked == true)
                        readDescription.RiverMultiway.Add(false);

            readDescription.RiverInPosition.Clear();
            if (
                    RiverGeneral.cbRiverIsInPosition.IsChecked == true && RiverGeneral.cbRiverOutOfPosition.IsChecked == true
                )
            { }
            else
                if (RiverGeneral.cbRiverIsInPosition.IsChecked == true)
                    readDescription.RiverInPosition.Add(true);
                else
                    if (RiverGeneral.cbRiverOutOfPosition.IsChecked == true)
                        readDescription.RiverInPosition.Add(false);

            readDescription.RiverBoardPairing = RiverGeneral.RiverFilters.SelectedBoardPairings;
            readDescription.RiverFlushDraws = RiverGeneral.RiverFilters.SelectedFlushDraws;
            readDescription.RiverHighCard = RiverGeneral.RiverFilters.SelectedHighCards;
            readDescription.RiverSecondHighCard = RiverGeneral.RiverFilters.SelectedSecondHighCards;
            readDescription.RiverThirdHighCard = RiverGeneral.RiverFilters.SelectedThirdHighCards;
            readDescription.RiverStraightDraws = RiverGeneral.RiverFilters.SelectedStraightDraws;
            readDescription.IsMustActRiver = RiverGeneral.cbMustActRiver.IsChecked == true;
            readDescription.IsMustNotActRiver = RiverGeneral.cbMustNotActRiver.IsChecked == true;
            readDescription.IsMustAIRiver = RiverGeneral.cbAIRiver.IsChecked == true;
            readDescription.IsPassiveRiver = RiverGeneral.cbPassiveRiver.IsChecked == true;
            readDescription.IsRiverAlpha = RiverGeneral.cbIsRiverAlpha.IsChecked == true;

            readDescription.MinimumEffectiveRiverStack = decimal.Parse(RiverGeneral.txtMinimumEffectiveStack.Text);
            readDescription.MaximumEffectiveRiverStack = decimal.Parse(RiverGeneral.txtMaximumEffectiveStack.Text);
        }
        #endregion

        #region Preflop actions
        /// <summary>
        /// Copies values from the ReadDescription into the pre flop actions tab
        /// </summary>
        private void SetPreflopActions(ReadDescription read)
        {
            // The tab's reraise boxes hold the definition's pre flop raise ratio values;
            // GetPreflopActions maps them back the same way.
            PreflopActions.MinimumManualOpenRaise = read.MinimumManualOpenRaise;
            PreflopActions.MaximumManualOpenRaise = read.MaximumManualOpenRaise;
            PreflopActions.MinimumManualReraise = read.MinimumPreflopRaiseRatio;
            PreflopActions.MaximumManualReraise = read.MaximumPreflopRaiseRatio;
            PreflopActions.SelectedActions = read.Preflopactions;
            PreflopActions.IsExclusive = read.IsPreflopActionsExclusive;
            // Posts are always hidden in this tab, whatever the definition holds.
            PreflopActions.IsHidePosts = true;
        }

        /// <summary>
        /// Copies values from the pre flop actions tab into the ReadDescription
        /// </summary>
        private void GetPreflopActions()
        {
            readDescription.Preflopactions = PreflopActions.SelectedActions;
            readDescription.IsPreflopActionsExclusive = PreflopActions.IsExclusive;
            readDescription.IsManualOpenRaise = PreflopActions.IsManualOpenRaise;
            readDescription.IsManualReraise = PreflopActions.IsManualReraise;
            readDescription.MinimumManualOpenRaise = PreflopActions.MinimumManualOpenRaise;
            readDescription.MaximumManualOpenRaise = PreflopActions.MaximumManualOpenRaise;
            readDescription.MinimumPreflopRaiseRatio = PreflopActions.MinimumManualReraise;
            readDescription.MaximumPreflopRaiseRatio = PreflopActions.MaximumManualReraise;

            // The pre flop filters are collected here, though SetReadDescription is where they are
            // filled in; this step must run before PossibleWarnings, which checks them against the
            // actions.
            readDescription.PreflopActionFilters = preflopActionFilters.Filters;
        }
        #endregion

        #region Postflop ranges
        /// <summary>
        /// Copies values from the ReadDescription into the post flop tabs
        /// </summary>
        private void SetPostFlopRanges(ReadDescription read)
        {
            FlopRange.madeHands.IsImplicitStrength = read.FlopImplicitStrength;
            TurnRange.madeHands.IsImplicitStrength = read.TurnImplicitStrength;
            RiverRange.madeHands.IsImplicitStrength = read.RiverImplicitStrength;

            FlopRange.madeHands.IsImplicitWeakness = read.FlopImplicitWeakness;
            TurnRange.madeHands.IsImplicitWeakness = read.TurnImplicitWeakness;
            RiverRange.madeHands.IsImplicitWeakness = read.RiverImplicitWeakness;

            FlopRange.generalStrength.MinimumStrength = read.FlopMinimumStrength;
            FlopRange.generalStrength.MaximumStrength = read.FlopMaximumStrength;

            TurnRange.generalStrength.MinimumStrength = read.TurnMinimumStrength;
            TurnRange.generalStrength.MaximumStrength = read.TurnMaximumStrength;

            RiverRange.generalStrength.MinimumStrength = read.RiverMinimumStrength;
            RiverRange.generalStrength.MaximumStrength = read.RiverMaximumStrength;
            
            FlopRange.SelectedClassifications = read.FlopHands;
            TurnRange.SelectedClassifications = read.TurnHands;
            RiverRange.SelectedClassifications = read.RiverHands;

            // A street with no classifications and neither implicit flag is shown with everything
            // selected, so an empty stored list loads as a full selection; a street using an
            // implicit flag keeps its empty selection.
            if (read.FlopHands.Count == 0 &&
                !read.FlopImplicitStrength &&
                !read.FlopImplicitWeakness)
                FlopRange.SelectAll();

            if (read.TurnHands.Count == 0 &&
                !read.TurnImplicitStrength &&
                !read.TurnImplicitWeakness)
                TurnRange.SelectAll();

            if (read.RiverHands.Count == 0 &&
                !read.RiverImplicitStrength &&
                !read.RiverImplicitWeakness)
                RiverRange.SelectAll();

            // Only the flop and turn carry straight-out limits here; GetPostFlopRanges parses each
            // with int.Parse.
            FlopRange.drawingHands.txtMinimumStraightOuts.Text = read.MinimumFlopStraightOuts.ToString();
            FlopRange.drawingHands.txtMaximumStraightOuts.Text = read.MaximumFlopStraightOuts.ToString();

            TurnRange.drawingHands.txtMinimumStraightOuts.Text = read.MinimumTurnStraightOuts.ToString();
            TurnRange.drawingHands.txtMaximumStraightOuts.Text = read.MaximumTurnStraightOuts.ToString();
        }

        /// <summary>
        /// Copies values from the post flop tabs into the ReadDescription
        /// </summary>
        private void GetPostFlopRanges()
        {
            readDescription.FlopHands = FlopRange.SelectedClassifications;
            readDescription.TurnHands = TurnRange.SelectedClassifications;
            readDescription.RiverHands = RiverRange.SelectedClassifications;

            readDescription.FlopImplicitWeakness = FlopRange.madeHands.IsImplicitWeakness;
            readDescription.FlopImplicitStrength = FlopRange.madeHands.IsImplicitStrength;
            readDescription.TurnImplicitWeakness = TurnRange.madeHands.IsImplicitWeakness;
            readDescription.TurnImplicitStrength = TurnRange.madeHands.IsImplicitStrength;
            readDescription.RiverImplicitWeakness = RiverRange.madeHands.IsImplicitWeakness;
            readDescription.RiverImplicitStrength = RiverRange.madeHands.IsImplicitStrength;

            readDescription.FlopMinimumStrength = FlopRange.generalStrength.MinimumStrength;
            readDescription.FlopMaximumStrength = FlopRange.generalStrength.MaximumStrength;

            readDescription.TurnMinimumStrength = TurnRange.generalStrength.MinimumStrength;
            readDescription.TurnMaximumStrength = TurnRange.generalStrength.MaximumStrength;

            readDescription.RiverMinimumStrength = RiverRange.generalStrength.MinimumStrength;
            readDescription.RiverMaximumStrength = RiverRange.generalStrength.MaximumStrength;

            // A decimal or empty straight-outs box throws in int.Parse and is reported as
            // Progress: 12.
            readDescription.MinimumFlopStraightOuts = int.Parse(FlopRange.drawingHands.txtMinimumStraightOuts.Text);
            readDescription.MaximumFlopStraightOuts = int.Parse(FlopRange.drawingHands.txtMaximumStraightOuts.Text);

            readDescription.MinimumTurnStraightOuts = int.Parse(TurnRange.drawingHands.txtMinimumStraightOuts.Text);
            readDescription.MaximumTurnStraightOuts = int.Parse(TurnRange.drawingHands.txtMaximumStraightOuts.Text);
        }
        #endregion

        #region Postflop actions
        /// <summary>
        /// Collects the three post flop filter sets and, per street, the reactions tab's actions,
        /// exclusive flag and manual bet limits; it runs before PossibleWarnings, which compares
        /// these filters with these actions. A failure here is reported as Progress: 14.
        /// </summary>
        private void GetPostflopActions()
        {
            readDescription.FlopActionFilters = flopActionFilters.Filters;
            readDescription.TurnActionFilters = turnActionFilters.Filters;
            readDescription.RiverActionFilters = riverActionFilters.Filters;

            readDescription.FlopActions = FlopActions.FlopReactions.SelectedActions;
            readDescription.IsFlopActionsExclusive = FlopActions.FlopReactions.IsExclusive;
            readDescription.IsManualFlopBet = FlopActions.FlopReactions.IsManualBet;
            readDescription.MinimumManualFlopBet = FlopActions.FlopReactions.MinimumManualBet;
            readDescription.MaximumManualFlopBet = FlopActions.FlopReactions.MaximumManualBet;

            readDescription.TurnActions = TurnActions.TurnReactions.SelectedActions;
            readDescription.IsTurnActionsExclusive = TurnActions.TurnReactions.IsExclusive;
            readDescription.IsManualTurnBet = TurnActions.TurnReactions.IsManualBet;
            readDescription.MinimumManualTurnBet = TurnActions.TurnReactions.MinimumManualBet;
            readDescription.MaximumManualTurnBet = TurnActions.TurnReactions.MaximumManualBet;

            readDescription.RiverActions = RiverActions.RiverReactions.SelectedActions;
            readDescription.IsRiverActionsExclusive = RiverActions.RiverReactions.IsExclusive;
            readDescription.IsManualRiverBet = RiverActions.RiverReactions.IsManualBet;
            readDescription.MinimumManualRiverBet = RiverActions.RiverReactions.MinimumManualBet;
            readDescription.MaximumManualRiverBet = RiverActions.RiverReactions.MaximumManualBet;
        }
        /// <summary>
        /// Write side of GetPostflopActions, field for field; the post flop filter controls are
        /// filled in SetReadDescription instead.
        /// </summary>
        private void SetPostflopActions(ReadDescription read)
        {
            FlopActions.FlopReactions.SelectedActions = read.FlopActions;
            FlopActions.FlopReactions.IsExclusive = read.IsFlopActionsExclusive;
            FlopActions.FlopReactions.IsManualBet = read.IsManualFlopBet;
            FlopActions.FlopReactions.MinimumManualBet = read.MinimumManualFlopBet;
            FlopActions.FlopReactions.MaximumManualBet = read.MaximumManualFlopBet;

            TurnActions.TurnReactions.SelectedActions = read.TurnActions;
            TurnActions.TurnReactions.IsExclusive = read.IsTurnActionsExclusive;
            TurnActions.TurnReactions.IsManualBet = read.IsManualTurnBet;
            TurnActions.TurnReactions.MinimumManualBet = read.MinimumManualTurnBet;
            TurnActions.TurnReactions.MaximumManualBet = read.MaximumManualTurnBet;

            RiverActions.RiverReactions.SelectedActions = read.RiverActions;
            RiverActions.RiverReactions.IsExclusive = read.IsRiverActionsExclusive;
            RiverActions.RiverReactions.IsManualBet = read.IsManualRiverBet;
            RiverActions.RiverReactions.MinimumManualBet = read.MinimumManualRiverBet;
            RiverActions.RiverReactions.MaximumManualBet = read.MaximumManualRiverBet;
        }
        #endregion

        /// <summary>
        /// Opens a hand viewer that only looks at hand that conform to the browsed note definition.
        /// </summary>
        private void mnuSeek_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reading ReadDescription twice runs the whole collection twice, with its checks,
                // any warning boxes and the sequence reload each time; a validation error from the
                // first read lands in the catch below and nothing is opened.
                pnlSeek seek = new pnlSeek(model, ReadDescription, ReadDescription.IsShowOpportunities);
                GlobalVariables.MainPage.documentGroup1.Items.Add(seek);
                // The seek panel is the item just added, so selecting Count - 1 brings it to the
                // front.
                GlobalVariables.MainPage.documentGroup1.SelectedTabIndex = GlobalVariables.MainPage.documentGroup1.Items.Count - 1;
                // Let's assume it saved properly...
                Caption = Caption.Replace("*", "");
            }
            catch (Exception ex)
            {
                // Validation messages from GetGeneralTab reach the user here, prefixed with
                // Error:.
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Sadly this is the only way I can think of to monitor when a game size checkbox is 
        /// checked because there are no events emitted on CheckBox or ListBoxItems (the parent
        /// control of the CheckBoxes).
        /// </summary>
        private void preflopGeneral_anyChange(object sender, EventArgs e)
        {
            // Binary definitions are never marked as changed from this tab; the check reads the
            // stored field, so it relies on the property setter having run before the tab raises
            // its event.
            if (readDescription.IsBinary)
                return;
            // Past the binary check, the same steps as AnyChange.
            if (!isLoading)
            {
                isChanged = true;
                if (!Caption.Contains("*"))
                    Caption += "*";
            }
        }

        /// <summary>
        /// Displays a friendly message to the user if the documentation field is blank
        /// by setting default text to ghost the textbox.
        /// </summary>
        private void txtDocumentation_MouseEnter(object sender, MouseEventArgs e)
        {
            // The placeholder is cleared only when the text is exactly the prompt, so real
            // documentation is kept.
            // Swapping the prompt is no edit, so it does not mark the editor as changed.
            if (txtDocumentation.Text.Trim() == "Enter documentation information here.")
            {
                isLoading = true;
                txtDocumentation.Text = "";
                txtDocumentation.FontStyle = FontStyles.Normal;
                isLoading = false;
            }
        }

        /// <summary>
        /// Displays a friendly message to the user if the documentation field is blank
        /// by setting default text to ghost the textbox.
        /// </summary>
        private void txtDocumentation_MouseLeave(object sender, MouseEventArgs e)
        {
            // Whitespace-only text counts as empty and is replaced by the prompt, which
            // GetReadDescription later stores as an empty string.
            if (txtDocumentation.Text.Trim() == "")
            {
                isLoading = true;
                txtDocumentation.Text = "Enter documentation information here.";
                txtDocumentation.FontStyle = FontStyles.Italic;
                isLoading = false;
            }
        }

        /// <summary>
        /// Rebuilds the tag combo from the global tag collection, one item per tag with the tag
        /// string as both Content and Tag; tags already on the definition are marked selected on
        /// the item and in SelectedItems. Items are cleared first, so repeated loads do not stack
        /// duplicates.
        /// </summary>
        private void CreateTagList()
        {
            cbTags.Items.Clear();
            foreach (string tag in GlobalVariables.Model.TagCollection.Tags)
            {
                DevExpress.Xpf.Editors.ComboBoxEditItem item = new DevExpress.Xpf.Editors.ComboBoxEditItem();
                item.Content = tag;
                item.Tag = tag;
                cbTags.Items.Add(item);
                // The lookup uses the stored field, so this must run after the property setter has
                // stored the definition.
                if (readDescription.Tags.Contains(tag))
                {
                    item.IsSelected = true;
                    cbTags.SelectedItems.Add(item);
                }
            }
        }
    }
}

/*
 * Builds a WPF panel listing reads about one player. Each constructor gathers a list of
 * NoteDetails from the CaddyModel (by popup definitions, by badge, or from a list the caller
 * passes in), filters it, and hands it to CommonLoad. CommonLoad lays out one grid row per
 * distinct note, with a text block, an optional play icon and an optional CaddySpark chart.
 * Callers check IsWorthy after construction to learn whether any row was produced. CommonLoad also
 * stores the model in a field, so the play icon's click handler can later fetch hand histories and
 * ask the model to open the replayer for that note.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using RennoRio.Business;
using DorbeRex.Business;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using RennoRio.Controls;


namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for ucCaddyGrid.xaml
    /// </summary>
    public partial class ucCaddyGrid : UserControl
    {
        /// <summary>
        /// Set to true only at the very end of CommonLoad, after at least one row was built; every
        /// early exit leaves it false.
        /// </summary>
        public bool IsWorthy { get; private set; }

        public Grid MainGrid { get { return mainGrid; } }

        /// <summary>
        /// Number of definitions configured for the popup, counted before any note filtering; only
        /// the popup-name constructor sets it.
        /// </summary>
        public int OriginalReads { get; private set; }

        /// <summary>
        /// Stored by CommonLoad so imgBolt_MouseDown can reach settings, note queries and the
        /// replayer after construction.
        /// </summary>
        CaddyModel model;

        /// <summary>
        /// Becomes true once any row gets a CaddySpark; CommonLoad reads it after the loop to
        /// decide whether to collapse the spark column.
        /// </summary>
        bool isAnySpark;

        /// <summary>
        /// Only loads the XAML; no rows are built and IsWorthy stays false.
        /// </summary>
        public ucCaddyGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the notes whose definition IDs are configured for popupName. When no definitions
        /// are found, it returns without calling CommonLoad, so no rows are built and IsWorthy
        /// stays false.
        /// </summary>
        public ucCaddyGrid(int playerID, string playerName, string popupName, bool isHero, string pokerGameType, int numberOfPlayers, string tourneyNumber, int averageBigBlinds,
            CaddyModel model, string tableName, bool isCritical, bool isAllowHoldem, bool isAllowOmaha)
        {

            List<NoteDetails> caddyNotes;

            Logger.WriteLog("trying to get popup: " + popupName + " for player " + playerName + " ID: " + playerID);

            // A popup name ending in "0" is retried without that character, but only when the full
            // name has no definitions; for example, "Flop0" falls back to "Flop".
            string stripName = popupName;
            if (popupName.EndsWith("0"))
            {
                stripName = popupName.Substring(0, popupName.Length - 1);
            }

            List<ReadDescription> allReads = model.GetDefinitionsForPopup(popupName);
            if (allReads.Count == 0 && popupName != stripName)
            {
                Logger.WriteLog("No notes found for original popup name");
                allReads = model.GetDefinitionsForPopup(stripName);
            }

            Logger.WriteLog("found: " + allReads.Count + " definitions that are configured for this popup");
            OriginalReads = allReads.Count;
            // IDs are kept as strings so they can be matched with In against each note's
            // definition ID, which is converted with ToString below.
            List<string> allDefinitions = new List<string>();
            foreach (ReadDescription rd in allReads)
            {
                allDefinitions.Add(rd.ID.ToString());
            }

            if (allReads.Count() == 0)
            {
                IsWorthy = false;
                return;
            }

            caddyNotes = null;

            // A hero with a table name gets that table's notes and nothing else; everyone else
            // gets the notes queried for this player and game context.
            if (isHero && !string.IsNullOrEmpty(tableName))
            {
                caddyNotes = model.HeroTableNotes.GetHeroTableNotes(model.Databases[0].Name, tableName);
            }
            else
            {
                caddyNotes = model.PlayerNotes.GetCaddyNotesImmediately(model.Databases[0].Name, playerID, pokerGameType, numberOfPlayers, tourneyNumber, false, isCritical, isAllowHoldem, isAllowOmaha, averageBigBlinds, 9999, tableName);
            }

            // remove freehand reads unless holdem or omaha are allowed
            if (!isAllowHoldem && !isAllowOmaha)
            {
                // When neither game is allowed, only notes whose ReadID appears in
                // model.FreeDefinitions are kept.
                caddyNotes = new List<NoteDetails>(caddyNotes.Where(n => model.FreeDefinitions.Where(r => r == n.ReadID).Count() > 0));
            }

            Logger.WriteLog("holdem: " +isAllowHoldem + " omaha: " +isAllowOmaha + " notes after permission filter: " + caddyNotes.Count);

            // Final filter: only notes whose definition is configured for this popup reach
            // CommonLoad.
            caddyNotes = caddyNotes.Where(nd => nd.Definition.ID.ToString().In(allDefinitions.ToArray())).ToList();

            CommonLoad(playerID, playerName, caddyNotes, model);
            Logger.WriteLog("returning grid with " + mainGrid.RowDefinitions.Count + " rows");
        }

        /// <summary>
        /// Shows the notes tagged with badgeIdentifier. For each of the badge's active color
        /// definitions that the player's stats satisfy, it also adds a bold header line and the
        /// player's supporting reads at the top of the list.
        /// </summary>
        public ucCaddyGrid(int playerID, string playerName, bool isHero, string pokerGameType, int numberOfPlayers, string tourneyNumber, int averageBigBlinds,
            CaddyModel model, string tableName, bool isCritical, bool isAllowHoldem, bool isAllowOmaha, string badgeIdentifier)
        {

            List<NoteDetails> caddyNotes;
            caddyNotes = new List<NoteDetails>();

            Logger.WriteLog("trying to get notes for player " + playerName + " ID: " + playerID);

            bool isFound = false;
            // For the hero, table notes are tried first; if they yield nothing, control falls
            // through to the player-notes query.
            if (isHero && !string.IsNullOrEmpty(tableName))
            {
                caddyNotes = model.HeroTableNotes.GetHeroTableNotes(model.Databases[0].Name, tableName);
                if (caddyNotes.Count > 0) { isFound = true; }
            }

            if (!isFound)
            {
                caddyNotes = model.PlayerNotes.GetCaddyNotesImmediately(model.Databases[0].Name, playerID, pokerGameType, numberOfPlayers, tourneyNumber, true, isCritical, isAllowHoldem, isAllowOmaha, averageBigBlinds, 9999, tableName);
            }

            // Copies into a new list, so the Insert calls below modify this copy and not the list
            // the query returned.
            caddyNotes = new List<NoteDetails>(caddyNotes.ToArray());

            // remove freehand reads unless holdem or omaha are allowed
            if (!isAllowHoldem && !isAllowOmaha)
            {
                caddyNotes = new List<NoteDetails>(caddyNotes.Where(n => model.FreeDefinitions.Where(r => r == n.ReadID).Count() > 0));
            }

            Logger.WriteLog("holdem: " + isAllowHoldem + " omaha: " + isAllowOmaha + " notes after permission filter: " + caddyNotes.Count);

            caddyNotes = caddyNotes.Where(n => n.BadgeIdentifier == badgeIdentifier).ToList();

            if (model.ActiveColorDefinitions.Where(c => c.BadgeIdentifier == badgeIdentifier).Count() > 0)
            {
                Player player = GlobalController.PlayerLibrary.GetPlayer(playerID, model.Databases[0]);

                // make sure we have the exact stats for that player
                GameTypes gt = GameTypes.Holdem;
                GameSizes gs = GameSizes.SixMax;
                TableTypes tt = TableTypes.Ring;
                if (pokerGameType.ToLower().Contains("omaha"))
                {
                    gt = GameTypes.Omaha;
                }

                if (numberOfPlayers == 0)
                {
                    gs = GameSizes.None;
                }
                else if (numberOfPlayers > 6)
                {
                    gs = GameSizes.FullRing;
                }
                else if (numberOfPlayers == 2)
                {
                    gs = GameSizes.HU;
                }

                if (!string.IsNullOrEmpty(tourneyNumber))
                {
                    tt = TableTypes.Tournament;
                }

                // The two flags request ring or tournament stats, matching tt.
                List<PlayerStats> stats = CacheManager.GetPlayerStats(player, model.Databases, player.Site, tt == TableTypes.Ring, tt == TableTypes.Tournament, false, false);
                foreach (ColorDefinition def in model.ActiveColorDefinitions.Where(c => c.BadgeIdentifier == badgeIdentifier))
                {
                    foreach (PlayerStats stat in stats)
                    {
                        // With GameSizes.None, every stat row is tested; otherwise only rows whose
                        // size and game type both match. A definition can therefore qualify
                        // against several stat rows.
                        if (gs != RennoRio.Business.GameSizes.None && (stat.GameSize != gs || stat.GameType != gt))
                        {
                            continue;
                        }

                        // lets see if the stats mean this read is correct
                        string debugInfo = "";
                        bool isMeetsCriteria = def.IsStatsMeetCriteria(player.Name, player.Site, stat, model.Databases, GlobalController.IsLogging, out debugInfo, false);
                        if (isMeetsCriteria)
                        {
                            // insert the action description right above each note that qualifies
                            if (caddyNotes.Where(n => n.Text == def.Description + " - " + def.SubDescription).Count() == 0)
                            {
                                caddyNotes.Insert(0, new NoteDetails() { Text = def.Description + " - " + def.SubDescription, Definition = new ReadDescription() { IsBold = true } });
                            }

                            foreach (ReadRangeHolder rrh in def.RequiredDorbeRex)
                            {

                                // lets see if this particular read qualifies
                                if (player.DbNotes.Where(n => n.Definition.ID == rrh.DefinitionID).Count() > 0)
                                {
                                    // ok lets find the notedetail that we are going to insert
                                    caddyNotes.Insert(1, player.DbNotes.Where(n => n.Definition.ID == rrh.DefinitionID).First());
                                }
                            }
                        }
                    }
                }
            }


            CommonLoad(playerID, playerName, caddyNotes, model);
            Logger.WriteLog("returning grid with " + mainGrid.RowDefinitions.Count + " rows");
        }

        /// <summary>
        /// Builds from notes supplied by the caller, keeping only those whose definition ID is in
        /// definitionIDs. Any exception, including one thrown by the filter, is logged and leaves
        /// IsWorthy false.
        /// </summary>
        public ucCaddyGrid(int playerID, string playerName, List<NoteDetails> caddyNotes, List<string> definitionIDs, CaddyModel model)
        {
            // make sure we are allowed to see those read ids
            try
            {
                CommonLoad(playerID, playerName, caddyNotes.Where(nd => nd.Definition.ID.ToString().In(definitionIDs.ToArray())).ToList(), model);
            }
            catch (Exception ex)
            {
                Logger.WriteError("error getting popup grid for player: " + playerID + " " + ex.Message);
                IsWorthy = false;
            }
        }

        /// <summary>
        /// Loads the XAML, then adds one content row per non-null, distinct note, with a separator
        /// row before every row except the first. Text sits in column 0, the play icon in column 1
        /// and the spark in column 2, and the text spans whichever of those columns stay free.
        /// </summary>
        private void CommonLoad(int playerID, string playerName, List<NoteDetails> caddyNotes, CaddyModel model)
        {
            InitializeComponent();
            // Clears the style and minimum sizes so the heights added per row below are the only
            // contributions to MinHeight.
            mainGrid.Style = null;
            mainGrid.MinHeight = 0;
            mainGrid.MinWidth = 0;
            this.MinHeight = 0;
            this.MinWidth = 0;
            this.model = model;
            mainGrid.Background = new SolidColorBrush(Colors.White);

            // An empty list leaves the grid with no rows and IsWorthy false.
            if (caddyNotes.Count == 0)
            {
                IsWorthy = false;
                return;
            }

            var backgroundBrush = new SolidColorBrush(Colors.White);
            List<string> dupeChecker = new List<string>();
            foreach (NoteDetails nd in caddyNotes)
            {
                int columnCount = 1;
                bool includeRead = true;

                if (nd != null)
                {
                    // The note objects are changed in place, so the caller's instances also carry
                    // this player's ID and name afterwards.
                    nd.PlayerID = playerID;
                    nd.PlayerName = playerName;
                    nd.ShowPercentage = true;

                    string context;
                    string text = nd.ToString(true, model.Settings.MaximumEnumerationsToShow, out context);

                    // Duplicates are detected by rendered text, not by object identity, so two
                    // different notes that render the same text appear only once.
                    if (dupeChecker.Contains(text)) { continue; }
                    dupeChecker.Add(text);

                    // The separator rectangle is capped at 3 pixels high and, with no column span
                    // set, covers column 0 only.
                    if (mainGrid.RowDefinitions.Count > 0)
                    {
                        mainGrid.RowDefinitions.Add(new RowDefinition() { MinHeight = .5 });

                        Rectangle r = new Rectangle() { HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch, VerticalAlignment = System.Windows.VerticalAlignment.Stretch, Fill = new SolidColorBrush(Colors.DarkGray) };
                        r.MaxHeight = 3;
                        mainGrid.Children.Add(r);
                        Grid.SetRow(r, mainGrid.RowDefinitions.Count - 1);

                        mainGrid.MinHeight += .5;
                        this.MinHeight += .5;
                    }

                    mainGrid.RowDefinitions.Add(new RowDefinition());

                    TextBlock tb = new TextBlock();
                    tb.Style = null;
                    tb.TextWrapping = TextWrapping.WrapWithOverflow;
                    bool isSpark = false;
                    var fontBrush = (Brush)new BrushConverter().ConvertFrom("#000000");


                    tb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                    if (!string.IsNullOrEmpty(context))
                    {
                        tb.ToolTip = context;
                    }
                    // Keeps the context tooltip open for 99999 ms instead of the default timeout.
                    ToolTipService.SetShowDuration(tb, 99999);
                    mainGrid.Children.Add(tb);
                    Grid.SetRow(tb, mainGrid.RowDefinitions.Count - 1);

                    // The deviation is shown only when the pool has instances and this note's
                    // opportunities reach the configured minimum.
                    if (nd.ShowOpportunities && nd.Definition.TotalInstances > 0 && nd.Opportunities >= model.Settings.MinimumOpportunitiesForDeviation)
                    {
                        // Both ratios are whole percentages from integer division. For example, a
                        // pool of 200 instances over 1000 opportunities gives ratio 20; a player
                        // with 6 of 20 gives readRatio 30. Deviation is then 3000/20 - 100 = 50,
                        // shown as " (+50%)".
                        long ratio = ((nd.Definition.TotalInstances * 100) / nd.Definition.TotalOpportunities);
                        long readRatio = ((nd.Instances * 100) / nd.Opportunities);
                        // When the pool ratio truncates to 0, deviation stays 0 and no suffix is
                        // appended.
                        long deviation = 0;
                        if (ratio > 0)
                        {
                            deviation = ((readRatio * 100) / ratio) - 100;
                        }

                        if (deviation > 0)
                        {
                            text += " (+" + deviation + "%)";
                        }
                        else if (deviation < 0)
                        {
                            text += " (" + deviation + "%)";
                        }

                        // Deviations beyond ±20 color the text: above +20 is red (#CC0000), below
                        // -20 is green (#006600). The worked example above at +50 would be red.
                        if (deviation > 20)
                        {
                            fontBrush = (Brush)new BrushConverter().ConvertFrom("#CC0000");
                        }
                        else if (deviation < -20)
                        {
                            fontBrush = (Brush)new BrushConverter().ConvertFrom("#006600");
                        }
                    }


                    // if this definition has a color defined, use it instead of the above processed color
                    if (nd.Definition != null && !string.IsNullOrEmpty(nd.Definition.FontColor))
                    {
                        fontBrush = (Brush)new BrushConverter().ConvertFrom(nd.Definition.FontColor);
                    }

                    tb.Text = text;
                    tb.Foreground = fontBrush;
                    tb.TextWrapping = System.Windows.TextWrapping.Wrap;
                    if (nd.Definition.IsBold)
                    {
                        tb.FontWeight = FontWeights.Bold;
                    }
                    if (nd.Definition.IsItalic)
                    {
                        tb.FontStyle = FontStyles.Italic;
                    }
                    if (nd.Definition.IsUnderline)
                    {
                        tb.TextDecorations = TextDecorations.Underline;
                    }
                    tb.FontFamily = new System.Windows.Media.FontFamily(nd.Definition.FontFamily);
                    tb.FontSize = nd.Definition.FontSize;

                    // if the text of this is really wide then cap it
                    var ft = new FormattedText(
                        text,
                        System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                        System.Windows.FlowDirection.LeftToRight,
                        new Typeface("Arial"),
                        tb.FontSize,
                        fontBrush);
                    // The width is measured in Arial with the en-us culture, whatever
                    // tb.FontFamily is, so the 500-pixel cap rests on that estimate.
                    if (ft.Width > 500)
                    {
                        tb.MaxWidth = 500;
                    }


                    // Notes with instances get a play icon in column 1 and keep a text span of 1.
                    // The note travels in the image's Tag so the click handler can retrieve it.
                    if (nd.Instances > 0)
                    {
                        var playIcon = new BitmapImage();
                        playIcon.BeginInit();
                        playIcon.BaseUri = new Uri("pack://application:,,,/DorbeRex.Contents", UriKind.Absolute);
                        playIcon.UriSource = new Uri("/DorbeRex.Contents;component/Images/play_small.png", UriKind.Relative);
                        playIcon.EndInit();
                        Image img = new Image();

                        img.Width = 15;
                        img.Source = playIcon;
                        img.Tag = nd;
                        img.Cursor = System.Windows.Input.Cursors.Hand;
                        img.MouseDown +=new MouseButtonEventHandler(imgBolt_MouseDown);
                        img.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

                        mainGrid.Children.Add(img);
                        Grid.SetColumn(img, 1);
                        Grid.SetRow(img, mainGrid.RowDefinitions.Count - 1);
                        includeRead = false; 
                    }
                    else
                    {
                        // columnCount goes from 1 to 2 here, letting text without an icon reach
                        // into column 1.
                        Grid.SetColumnSpan(tb, ++columnCount);
                    }

                    // A spark is added only when the definition enables it and SparkRange has at
                    // least the configured minimum number of points.
                    if (nd.Definition.UseCaddySpark && nd.SparkRange != null && nd.SparkRange.Count >= model.Settings.MinimumSparkPoints)
                    {
                        var csp = new CaddySpark();
                        isAnySpark = true;

                        csp.Height = 45;
                        csp.Width = 150;
                        csp.AddSparkRange(nd.SparkRange, nd, backgroundBrush, true, nd.Definition.AverageStrength, model.Settings.IsShowPoolStrengthInSpark);

                        mainGrid.Children.Add(csp);
                        isSpark = true;
                        Grid.SetRow(csp, mainGrid.RowDefinitions.Count - 1);
                        Grid.SetColumn(csp, 2);

                    }
                    else if (includeRead)
                    {
                        // With neither icon nor spark, the span reaches 3, so the text covers the
                        // whole row.
                        Grid.SetColumnSpan(tb, ++columnCount);
                    }

                    // Minimum height grows by 55 for a spark row and 12 for any other row, plus
                    // 0.5 per separator. For example, three rows, one with a spark, give 55 + 12 +
                    // 12 + 0.5 + 0.5 = 80.
                    if (isSpark)
                    {
                        mainGrid.MinHeight += 55;
                        this.MinHeight += 55;
                    }
                    else
                    {
                        mainGrid.MinHeight += 12;
                        this.MinHeight += 12;
                    }

                }
            }

            // Rows can still be zero here when every note in the list was null.
            if (mainGrid.RowDefinitions.Count == 0)
            {
                IsWorthy = false;
                return;
            }

            // lower the caddy spark column if no sparks
            if (!isAnySpark)
            {
                // Without any spark, column 2 collapses to zero width and the control is fixed at
                // 300 wide.
                sparkColumn.Width = new GridLength(0);
                this.Width = 300;
            }

            IsWorthy = true;
        }

        /// <summary>
        /// Sends the clicked note's hands to the model's replayer, after optional filtering and a
        /// cap of 100 hands.
        /// </summary>
        void imgBolt_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = (Image)sender;
                NoteDetails nd = (NoteDetails)img.Tag;

                List<string> hands = new List<string>();
                List<int> handIDs = nd.GuiltyHands;
                // With this setting off, only hand IDs greater than zero are kept.
                if (!model.Settings.IsShowMissedOpportunitiesInHM2Replayer)
                {
                    handIDs = handIDs.Where(h => h > 0).ToList();
                }

                if (handIDs.Count > 0)
                {
                    // Only the last 100 IDs are kept; for example, 130 IDs skip the first 30.
                    if (handIDs.Count > 100)
                    {
                        handIDs = handIDs.Skip(handIDs.Count - 100).ToList();
                    }
                    nd.HandsToPlay = handIDs;

                    hands = model.PlayerNotes.GetHandHistories(model.Databases[0].Name, handIDs);
                }

                // The replayer is requested even when no IDs remain, in which case it receives an
                // empty hand list.
                model.RequestReplayer(hands, nd);
            }
            catch (Exception ex)
            {
                // Any failure, such as a null model or GuiltyHands, is shown in a message box
                // rather than propagated.
                MessageBox.Show(ex.Message);
                return;
            }
        }
        }
}

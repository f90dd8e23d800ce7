/*
 * Runs a pasted hand history through the same parsing and read evaluation the program uses, and
 * shows the outcome as a tree. The Run handler works out a table type from the text and feeds it
 * the hand, either as an action sequence or line by line. It then finalizes the hand and builds
 * two root nodes. One describes the board texture on each street; the other gives, for each
 * player, position, hand class, actions and the result of every read definition in the list handed
 * to the constructor. While Run works, the thread culture and the logging flags are switched and
 * later put back in a finally block. The Replay, Clear, help and placeholder handlers act only on
 * the text box, the result tree or a new window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;
using DorbeRex.Business;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using System.Diagnostics;
using RennoRio.Controls;
using RennoRio.Business.Tables;
using RennoRio.Business.Database;
using System.Windows.Input;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Core;

namespace DorbeRex.Contents
{
    /// <summary>
    /// Interaction logic for pnlTestEnvironment.xaml
    /// </summary>
    public partial class pnlTestEnvironment : DocumentPanel
    {
        /// <summary>
        /// Read definitions supplied by the creator. Run evaluates each one against every player in
        /// the parsed hand, so the list is read many times but never changed here.
        /// </summary>
        List<ReadDescription> definitions;
        /// <summary>
        /// Model passed in by the creator. Run uses its Databases and NoteFormatter while
        /// evaluating reads and its Settings for the game-type message.
        /// </summary>
        DorbeRex.Business.CaddyModel model;

        /// <summary>
        /// Takes the model and the read definitions and keeps both for later runs of the test.
        /// </summary>
        public pnlTestEnvironment(CaddyModel model, List<ReadDescription> definitions)
        {
            // InitializeComponent runs first so that this.Content holds the loaded element tree
            // before styles are cleared on it below.
            InitializeComponent();
            this.definitions = definitions;
            this.model = model;
            // Sets the creating thread to en-US and leaves it that way, so number text is
            // formatted with a '.' decimal separator. Run later restores the culture it found at
            // click time, which on the same thread is this en-US culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
           
            UIHelper.SetAllStylesNull((FrameworkElement)this.Content);
        }

        /// <summary>
        /// Parses the pasted hand and fills tvResults. Any exception from parsing or tree building
        /// is logged and shown in a message box, and the earlier contents of the tree stay on
        /// screen.
        /// </summary>
        private void btnRun_Click(object sender, RoutedEventArgs e)
        {
            // Holds the last raw line given to ProcessLine so the error box can show where line
            // parsing stopped. It stays empty when the action-sequence branch is taken.
            String lastLine = "";
            // The caller's culture and logging flag are captured before any change, so the finally
            // block can restore them even if parsing throws.
            CultureInfo originalCulture = Thread.CurrentThread.CurrentCulture;
            bool originalLogging = GlobalController.IsLogging;
            // en-US makes the "0.00" formats and number parsing use '.', so pasted amounts such as
            // 1.50 are read the same way on any system locale.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                // Logging is forced on for the test run so each parse step reaches the log. The
                // second argument of GetTableFromHandText below reads this flag, which is why it
                // is set first.
                GlobalController.IsLogging = true;
                GlobalController.IsVerboseLogging = true;

                Logger.WriteLog("Running hand in test environment");
                
                Logger.WriteLog("Figuring out table type");
                // Picks a table object from the hand text. Its runtime type decides which of the
                // two parsing paths below is used.
                MineTable table = MineTable.GetTableFromHandText(txtHand.Text, GlobalController.IsLogging);
                Logger.WriteLog("Found table type: " + table.GetType().ToString());

                List<TableAction> actions;

                // Tables whose runtime type is one of these five turn the whole text into a list
                // of actions first and then apply each one. Every other type is fed the text line
                // by line.
                if (table.GetType().In(new Type[] { typeof(IPokerMineTable), typeof(MicroGamingMineTable), typeof(MergeMineTable), typeof(BossMineTable), typeof(EverestMineTable) }))
                {
                    actions = table.GetActionSequence(txtHand.Text);
                    foreach (TableAction action in actions)
                        table.ProcessAction(action, false);
                }
                else
                {
                    // The text is split on '\n' only. Trim then removes any trailing '\r' before
                    // ProcessLine, and lines that are blank after trimming are skipped. The log
                    // and lastLine keep the untrimmed line.
                    String[] lines = txtHand.Text.Split('\n');
                    foreach (String line in lines)
                        if (!String.IsNullOrEmpty(line.Trim()))
                        {
                            Logger.WriteLog("Processing line: " + line);
                            lastLine = line;
                            table.ProcessLine(line.Trim(), false);
                        }
                }

                Logger.WriteLog("Finalizing hand");
                // Finalizing has to come after every action or line has been processed, because
                // all the CurrentHand data read below (board texture, players per street, player
                // stats) is taken from the finished hand.
                table.CurrentHand.FinalizeHand();
                // Assigned only after the hand has been processed and finalized, so the parsing
                // above ran with whatever type GetTableFromHandText chose.
                table.TableType = TableTypes.ChipAssault;

                // Cached once because the flop, turn and river sections each read their high-card
                // value from it.
                BoardTextures texture = table.CurrentHand.BoardTexture;

                // Root node for hand-level data. Site, hero, preflop and one node per street are
                // added beneath it in that order.
                TreeViewItem residenthand = new TreeViewItem() { Header = "Hand", Style = null };                
                residenthand.Style = null;

                TreeViewItem residentgamesize = new TreeViewItem() { Header = table.CurrentHand.GameSize, Style = null };
                residentgamesize.Style = null;

                // Falls back to "none" when the parser found no hero name, so the node never reads
                // "Hero: " with nothing after it.
                String hero = "none";
                if (!String.IsNullOrEmpty(table.CurrentHand.HeroName))
                    hero = table.CurrentHand.HeroName;

                TreeViewItem residentsite = new TreeViewItem() { Header = "Site: " + table.Site, Style = null };
                residenthand.Items.Add(residentsite);

                TreeViewItem residenthero = new TreeViewItem() { Header = "Hero: " + hero, Style = null };
                residenthand.Items.Add(residenthero);

                TreeViewItem residentpreflop = new TreeViewItem() { Header = "Pre flop", Style = null };
                // Game size sits under the preflop node, not directly under the hand node.
                residentpreflop.Items.Add(residentgamesize);
                residenthand.Items.Add(residentpreflop);

                // A street with zero players gets a single "No flop" node. Otherwise one node is
                // built with player count, effective stack and texture children.
                if (table.CurrentHand.PlayersSawFlop == 0)
                {
                    TreeViewItem residentnoflop = new TreeViewItem() { Header = "No flop", Style = null };
                    residenthand.Items.Add(residentnoflop);
                }
                else
                {
                    TreeViewItem residentflop = new TreeViewItem() { Header = "Flop", Style = null };

                    TreeViewItem residentplayers;
                    // Starts as "Heads Up" and changes only when more than two players saw the
                    // street. A count of 2, or even 1, is therefore labelled heads up, while 3
                    // reads "Multiway".
                    residentplayers = new TreeViewItem() { Header = "Heads Up", Style = null };
                    if (table.CurrentHand.PlayersSawFlop > 2)
                        residentplayers.Header = "Multiway";
                    residentflop.Items.Add(residentplayers);

                    // Effective stack on the flop as computed by the hand, shown as-is without
                    // conversion to big blinds.
                    TreeViewItem residenteffstack = new TreeViewItem() { Header = "effective: " + table.CurrentHand.FlopEffectiveStack, Style = null };
                    residentflop.Items.Add(residenteffstack);

                    String highcardID = texture.flopHighCard.ToString();
                    highcardID = texture.flopHighCard.ToString();
                    TreeViewItem residenthigh = new TreeViewItem() { Header = highcardID, Style = null };
                    // The enum name is shown unless the high card is None, which is shown as "No
                    // Face Cards" instead.
                    if (texture.flopHighCard == HighCard.None)
                        residenthigh.Header = "No Face Cards";
                    residentflop.Items.Add(residenthigh);

                    // Shows the flop pairing enum name. None is replaced by a readable label, and
                    // the same pattern is repeated for flush draws below.
                    TreeViewItem residentboardpair = new TreeViewItem() { Header = table.CurrentHand.BoardTexture.FlopBoardPairing.ToString(), Style = null };
                    if (table.CurrentHand.BoardTexture.FlopBoardPairing == FlopBoardPairings.None)
                        residentboardpair.Header = "No board pairing";
                    residentflop.Items.Add(residentboardpair);

                    TreeViewItem residentflushdraws = new TreeViewItem() { Header = table.CurrentHand.BoardTexture.flopflushDraw.ToString(), Style = null };
                    if (table.CurrentHand.BoardTexture.flopflushDraw == FlushDraws.None)
                        residentflushdraws.Header = "No flush draws";
                    residentflop.Items.Add(residentflushdraws);

                    TreeViewItem residentstraightdraw = new TreeViewItem() { Style = null };
                    // The flop switch only recognises Three and Two. Any other value, including
                    // draws such as OpenEnd that the turn and river switches do map, falls to "No
                    // Straights" here.
                    switch (table.CurrentHand.BoardTexture.DetailFlopStraightDraw)
                    {
                        case StraightDraws.Three:
                            residentstraightdraw.Header = "Three Straight";
                            break;
                        case StraightDraws.Two:
                            residentstraightdraw.Header = "Two Straight";
                            break;
                        default:
                            residentstraightdraw.Header = "No Straights";
                            break;
                    }
                    residentflop.Items.Add(residentstraightdraw);
                    residenthand.Items.Add(residentflop);
                }

                // Same layout as the flop node except that there is no effective-stack child, and
                // the turn and river use the Detail pairing property with the BoardPairings enum.
                if (table.CurrentHand.PlayersSawTurn == 0)
                {
                    TreeViewItem residentnoturn = new TreeViewItem() { Header = "No Turn", Style = null };
                    residenthand.Items.Add(residentnoturn);
                }
                else
                {
                    TreeViewItem residentturn = new TreeViewItem() { Header = "Turn", Style = null };

                    TreeViewItem residentplayers;
                    residentplayers = new TreeViewItem() { Header = "Heads Up", Style = null };
                    if (table.CurrentHand.PlayersSawTurn > 2)
                        residentplayers.Header = "Multiway";
                    residentturn.Items.Add(residentplayers);

                    String highcardID = texture.turnHighCard.ToString();
                    highcardID = texture.turnHighCard.ToString();
                    TreeViewItem residenthigh = new TreeViewItem() { Header = highcardID, Style = null };
                    if (texture.turnHighCard == HighCard.None)
                        residenthigh.Header = "No Face Cards";
                    residentturn.Items.Add(residenthigh);

                    TreeViewItem residentboardpair = new TreeViewItem() { Header = table.CurrentHand.BoardTexture.DetailTurnBoardPairing.ToString(), Style = null };
                    if (table.CurrentHand.BoardTexture.DetailTurnBoardPairing == BoardPairings.None)
                        residentboardpair.Header = "No board pairing";
                    residentturn.Items.Add(residentboardpair);

                    TreeViewItem residentflushdraws = new TreeViewItem() { Header = table.CurrentHand.BoardTexture.TurnflushDraw.ToString(), Style = null };
                    if (table.CurrentHand.BoardTexture.TurnflushDraw == FlushDraws.None)
                        residentflushdraws.Header = "No flush draws";
                    residentturn.Items.Add(residentflushdraws);

                    TreeViewItem residentstraightdraw = new TreeViewItem() { Style = null };
                    // Several draw kinds fold into one label. For example, OpenEnd and
                    // OpenEndWithFlush both show "Three Straight", and Gutshot shows "Two
                    // Straight". Four is shown as its own label.
                    switch (table.CurrentHand.BoardTexture.DetailTurnStraightDraw)
                    {
                        case StraightDraws.Four:
                            residentstraightdraw.Header = "Four Straight";
                            break;
                        case StraightDraws.Three:
                        case StraightDraws.OpenEnd:
                        case StraightDraws.TwoGutshotsWithFlush:
                        case StraightDraws.OpenEndWithFlush:
                            residentstraightdraw.Header = "Three Straight";
                            break;
                        case StraightDraws.Two:
                        case StraightDraws.Gutshot:
                        case StraightDraws.GutshotWithFlush:
                            residentstraightdraw.Header = "Two Straight";
                            break;
                        default:
                            residentstraightdraw.Header = "No Straights";
                            break;
                    }
                    residentturn.Items.Add(residentstraightdraw);
                    residenthand.Items.Add(residentturn);
                }

                if (table.CurrentHand.PlayersSawRiver == 0)
                {
                    TreeViewItem residentnoriver = new TreeViewItem() { Header = "No River", Style = null };
                    residenthand.Items.Add(residentnoriver);
                }
                else
                {
                    TreeViewItem residentriver = new TreeViewItem() { Header = "River", Style = null };

                    TreeViewItem residentplayers;
                    residentplayers = new TreeViewItem() { Header = "Heads Up", Style = null };
                    if (table.CurrentHand.PlayersSawRiver > 2)
                        residentplayers.Header = "Multiway";
                    residentriver.Items.Add(residentplayers);

                    String highcardID = texture.riverHighCard.ToString();
                    highcardID = texture.riverHighCard.ToString();
                    TreeViewItem residenthigh = new TreeViewItem() { Header = highcardID, Style = null };
                    if (texture.riverHighCard == HighCard.None)
                        residenthigh.Header = "No Face Cards";
                    residentriver.Items.Add(residenthigh);

                    TreeViewItem residentboardpair = new TreeViewItem() { Header = table.CurrentHand.BoardTexture.DetailRiverBoardPairing.ToString(), Style = null };
                    if (table.CurrentHand.BoardTexture.DetailRiverBoardPairing == BoardPairings.None)
                        residentboardpair.Header = "No board pairing";
                    residentriver.Items.Add(residentboardpair);

                    TreeViewItem residentflushdraws = new TreeViewItem() { Header = table.CurrentHand.BoardTexture.RiverflushDraw.ToString(), Style = null };
                    if (table.CurrentHand.BoardTexture.RiverflushDraw == FlushDraws.None)
                        residentflushdraws.Header = "No flush draws";
                    residentriver.Items.Add(residentflushdraws);

                    TreeViewItem residentstraightdraw = new TreeViewItem() { Style = null };
                    // Same mapping as the turn with one more case: Five is listed before Four, so
                    // a completed five-card straight shows "Five Straight".
                    switch (table.CurrentHand.BoardTexture.DetailRiverStraightDraw)
                    {
                        case StraightDraws.Five:
                            residentstraightdraw.Header = "Five Straight";
                            break;
                        case StraightDraws.Four:
                            residentstraightdraw.Header = "Four Straight";
                            break;
                        case StraightDraws.Three:
                        case StraightDraws.OpenEnd:
                        case StraightDraws.TwoGutshotsWithFlush:
                        case StraightDraws.OpenEndWithFlush:
                            residentstraightdraw.Header = "Three Straight";
                            break;
                        case StraightDraws.Two:
                        case StraightDraws.Gutshot:
                        case StraightDraws.GutshotWithFlush:
                            residentstraightdraw.Header = "Two Straight";
                            break;
                        default:
                            residentstraightdraw.Header = "No Straights";
                            break;
                    }
                    residentriver.Items.Add(residentstraightdraw);
                    residenthand.Items.Add(residentriver);
                }

                // Root node for per-player results. It is filled in the order of
                // PlayersByName.Values, and players whose CurrentHand is null get no node.
                TreeViewItem players = new TreeViewItem() { Header = "Players", Style = null };
                foreach (TablePlayer player in table.PlayersByName.Values)
                    if (player.CurrentHand != null)
                    {
                        Logger.WriteLog("expanding player" + player.Name);

                        TreeViewItem p1 = new TreeViewItem() { Header = player.Name, Style = null };

                        TreeViewItem p1enemy = new TreeViewItem() { Header = "Enemy: None", Style = null };
                        if (player.CurrentHand.EnemyPlayer != null)
                            p1enemy.Header = "Enemy: " + player.CurrentHand.EnemyPlayer.Name;
                        p1.Items.Add(p1enemy);

                        // Net result divided by the big blind and formatted to two places. A net
                        // of -10 with a big blind of 2 shows "Net: -5.00 big blinds".
                        TreeViewItem p1net = new TreeViewItem() { Header = "Net: " + (player.CurrentHand.Stats.NetAmount / player.CurrentHand.Hand.BigBlind).ToString("0.00") + " big blinds", Style = null };
                        p1.Items.Add(p1net);

                        TreeViewItem p1preflop = new TreeViewItem() { Header = "Pre flop", Style = null };

                        TreeViewItem p1relativepositionpre = new TreeViewItem() { Header = player.CurrentHand.ExactPosition.ToString(), Style = null };
                        p1preflop.Items.Add(p1relativepositionpre);

                        TreeViewItem p1distancebuttonpre = new TreeViewItem() { Header = "distance from button: " + player.CurrentHand.DistanceFromButton.ToString(), Style = null };
                        p1preflop.Items.Add(p1distancebuttonpre);

                        TreeViewItem p1handclasspre = new TreeViewItem() { Style = null };
                        // Order matters here. Empty cards show "Unknown Cards". A 5-character
                        // value with a known classification shows the classification. An
                        // 11-character value is parsed into Cards and shown in short form. Any
                        // other length, or a 5-character value classified Unknown, leaves this
                        // node with no header.
                        if (String.IsNullOrEmpty(player.MyHoleCards))
                            p1handclasspre.Header = "Unknown Cards";
                        else if (player.MyHoleCards.Length == 5 && player.CurrentHand.HoleCards != RennoRio.Business.HolecardClassifications.Unknown)
                            p1handclasspre.Header = player.CurrentHand.HoleCards.ToString();
                        else if (player.MyHoleCards.Length == 11)
                        {
                            Cards hand = new Cards(player.MyHoleCards);
                            p1handclasspre.Header = hand.ToShortString();
                        }
                        p1preflop.Items.Add(p1handclasspre);

                        TreeViewItem p1preflopactions = new TreeViewItem() { Header = "Actions", Style = null };
                        foreach (PreflopAction action in player.CurrentHand.PreFlopActions)
                        {
                            // An action whose name is "None" is displayed as "Fold".
                            TreeViewItem child = new TreeViewItem() { Header = action.MyAction.ToString() == "None" ? "Fold" : action.MyAction.ToString(), Style = null };
                            // The label comes from MyAction but the pot size test uses MyReaction.
                            // Preflop only Raise gets a pot size; a PotRatio of 0.75 appends
                            // "(75.00% pot)".
                            if (action.MyReaction == TableActions.Raise)
                                child.Header += "(" + (action.PotRatio * 100).ToString("0.00") + "% pot)";
                            p1preflopactions.Items.Add(child);
                        }
                        p1preflop.Items.Add(p1preflopactions);

                        p1.Items.Add(p1preflop);

                        // Each postflop street is built inside its own try. If any property read
                        // throws, that street's node is never added to p1, because the add is its
                        // last step, and the next street is still tried.
                        try
                        {
                            TreeViewItem p1flop = new TreeViewItem() { Header = "Flop", Style = null };

                            // The header set here is replaced just below, either by "Unknown hand"
                            // or by the classification name.
                            TreeViewItem p1flophand = new TreeViewItem() { Header = player.CurrentHand.FlopHandClassification.ToString(), Style = null };
                            p1flop.Items.Add(p1flophand);

                            if (player.CurrentHand.FlopHandClassification == RennoRio.Business.HandClassifications.Unknown)
                                p1flophand.Header = "Unknown hand";
                            else
                                p1flophand.Header = player.CurrentHand.FlopHandClassification.ToString();

                            // Position is taken from the player's first flop action only. With no
                            // flop actions, no position node is added.
                            if (player.CurrentHand.FlopActions.Count > 0 && player.CurrentHand.FlopActions[0].IsInPosition)
                            {
                                TreeViewItem p1flopposition = new TreeViewItem() { Header = "In position", Style = null };
                                p1flop.Items.Add(p1flopposition);
                            }
                            else if (player.CurrentHand.FlopActions.Count > 0 && !player.CurrentHand.FlopActions[0].IsInPosition)
                            {
                                TreeViewItem p1flopposition = new TreeViewItem() { Header = "Out of position", Style = null };
                                p1flop.Items.Add(p1flopposition);
                            }

                            // When the player has more than 3 straight outs, the count is appended
                            // to the hand label; 8 outs turns "X" into "X/8".
                            if (player.CurrentHand.FlopStraightOuts > 3)
                                p1flophand.Header += "/" + player.CurrentHand.FlopStraightOuts;

                            TreeViewItem p1flopstrength = new TreeViewItem() { Header = "Strength: Unknown", Style = null };
                            // Strength is printed only when both the flop board and the player's
                            // hole cards are known. Otherwise the node keeps "Strength: Unknown".
                            if (!String.IsNullOrEmpty(table.CurrentHand.FlopBoard) && !String.IsNullOrEmpty(player.MyHoleCards))
                                p1flopstrength.Header = "Strength: " + player.CurrentHand.FlopHandStrength;
                            p1flop.Items.Add(p1flopstrength);

                            TreeViewItem p1flopactions = new TreeViewItem() { Header = "Actions", Style = null };
                            foreach (PostflopAction action in player.CurrentHand.FlopActions)
                            {
                                TreeViewItem child = new TreeViewItem() { Header = action.MyAction.ToString() == "None" ? "Fold" : action.MyAction.ToString(), Style = null };
                                // Postflop actions get a pot size for all-in raises as well as
                                // plain raises, unlike the preflop list.
                                if (action.MyReaction.In(new TableActions[] { TableActions.Raise, TableActions.AllInRaise }))
                                    child.Header += "(" + (action.PotRatio * 100).ToString("0.00") + "% pot)";

                                p1flopactions.Items.Add(child);
                            }
                            p1flop.Items.Add(p1flopactions);
                            p1.Items.Add(p1flop);
                        }
                        catch
                        {
                        }

                        try
                        {
                            TreeViewItem p1turn = new TreeViewItem() { Header = "Turn", Style = null };

                            // Starts with TurnHandDescription, but the header is always replaced
                            // by the classification result on the following lines.
                            TreeViewItem p1turnhand = new TreeViewItem() { Header = player.CurrentHand.TurnHandDescription.ToString(), Style = null };
                            p1turn.Items.Add(p1turnhand);

                            if (player.CurrentHand.TurnHandClassification == RennoRio.Business.HandClassifications.Unknown)
                                p1turnhand.Header = "Unknown hand";
                            else
                                p1turnhand.Header = player.CurrentHand.TurnHandClassification.ToString();

                            if (player.CurrentHand.TurnActions.Count > 0 && player.CurrentHand.TurnActions[0].IsInPosition)
                            {
                                TreeViewItem p1turnposition = new TreeViewItem() { Header = "In position", Style = null };
                                p1turn.Items.Add(p1turnposition);
                            }
                            else if (player.CurrentHand.TurnActions.Count > 0 && !player.CurrentHand.TurnActions[0].IsInPosition)
                            {
                                TreeViewItem p1turnposition = new TreeViewItem() { Header = "Out of position", Style = null };
                                p1turn.Items.Add(p1turnposition);
                            }

                            if (player.CurrentHand.TurnStraightOuts > 3)
                                p1turnhand.Header += "/" + player.CurrentHand.TurnStraightOuts;

                            // Turn strength follows the same rule as the flop: it needs the turn
                            // board and the hole cards, or it shows "Strength: Unknown".
                            TreeViewItem p1turnstrength = new TreeViewItem() { Header = "Strength: Unknown", Style = null };
                            if (!String.IsNullOrEmpty(table.CurrentHand.TurnBoard) && !String.IsNullOrEmpty(player.MyHoleCards))
                                p1turnstrength.Header = "Strength: " + player.CurrentHand.TurnHandStrength;
                            p1turn.Items.Add(p1turnstrength);

                            TreeViewItem p1turnactions = new TreeViewItem() { Header = "Actions", Style = null };
                            foreach (PostflopAction action in player.CurrentHand.TurnActions)
                            {
                                TreeViewItem child = new TreeViewItem() { Header = action.MyAction.ToString() == "None" ? "Fold" : action.MyAction.ToString(), Style = null };
                                if (action.MyReaction.In(new TableActions[] { TableActions.Raise, TableActions.AllInRaise }))
                                    child.Header += "(" + (action.PotRatio * 100).ToString("0.00") + "% pot)";

                                p1turnactions.Items.Add(child);
                            }
                            p1turn.Items.Add(p1turnactions);
                            p1.Items.Add(p1turn);
                        }
                        catch
                        {
                        }

                        try
                        {
                            // The river node has no straight-outs suffix but adds a showdown entry
                            // that the earlier streets lack.
                            TreeViewItem p1river = new TreeViewItem() { Header = "River", Style = null };

                            TreeViewItem p1riverhand = new TreeViewItem() { Header = player.CurrentHand.RiverHandClassification.ToString(), Style = null };
                            p1river.Items.Add(p1riverhand);

                            if (player.CurrentHand.RiverHandClassification == RennoRio.Business.HandClassifications.Unknown)
                                p1riverhand.Header = "Unknown hand";
                            else
                                p1riverhand.Header = player.CurrentHand.RiverHandClassification.ToString();

                            if (player.CurrentHand.RiverActions.Count > 0 && player.CurrentHand.RiverActions[0].IsInPosition)
                            {
                                TreeViewItem p1riverposition = new TreeViewItem() { Header = "In position", Style = null };
                                p1river.Items.Add(p1riverposition);
                            }
                            else if (player.CurrentHand.RiverActions.Count > 0 && !player.CurrentHand.RiverActions[0].IsInPosition)
                            {
                                TreeViewItem p1riverposition = new TreeViewItem() { Header = "Out of position", Style = null };
                                p1river.Items.Add(p1riverposition);
                            }

                            TreeViewItem p1riverstrength = new TreeViewItem() { Header = "Strength: Unknown", Style = null };
                            if (!String.IsNullOrEmpty(table.CurrentHand.RiverBoard) && !String.IsNullOrEmpty(player.MyHoleCards))
                                p1riverstrength.Header = "Strength: " + player.CurrentHand.RiverHandStrength;
                            p1river.Items.Add(p1riverstrength);




                            TreeViewItem p1riverdown = new TreeViewItem() { Style = null };
                            p1riverdown.Header = "Showed down: ";
                            // ShowedDown is compared with 1. Any other value, including 0, shows
                            // "false".
                            if (player.CurrentHand.Stats.ShowedDown == 1)
                                p1riverdown.Header += "true";
                            else
                                p1riverdown.Header += "false";
                            p1river.Items.Add(p1riverdown);

                            TreeViewItem p1rivementactions = new TreeViewItem() { Header = "Actions", Style = null };
                            foreach (PostflopAction action in player.CurrentHand.RiverActions)
                            {
                                TreeViewItem child = new TreeViewItem() { Header = action.MyAction.ToString() == "None" ? "Fold" : action.MyAction.ToString(), Style = null };
                                if (action.MyReaction.In(new TableActions[] { TableActions.Raise, TableActions.AllInRaise }))
                                    child.Header += "(" + (action.PotRatio * 100).ToString("0.00") + "% pot)";

                                p1rivementactions.Items.Add(child);
                            }
                            p1river.Items.Add(p1rivementactions);

                            p1.Items.Add(p1river);
                        }
                        catch
                        {
                        }

                        // Holds one child per read definition for this player, including failures
                        // and errors, so every definition shows up in the tree.
                        TreeViewItem p1notes = new TreeViewItem() { Header = "Notes", Style = null };

                        Logger.WriteLog("Analyzing reads");
                        foreach (ReadDescription desc in definitions)
                        {
                            // Each definition is evaluated in its own try. A definition that
                            // throws adds a node with its error, and the remaining definitions
                            // still run.
                            try
                            {
                                // The header starts as SUCCESS. It is overwritten only on the
                                // failure paths below, while success appends the formatted note to
                                // it.
                                TreeViewItem childvalue = new TreeViewItem() { Header = desc.Name + ": SUCCESS", Style = null };

                                String reason = "";
                                bool isStrengthRead = false;
                                // The player's six implicit strength and weakness flags are copied
                                // here. They are attached to the note only if the read succeeds.
                                ImplicitStrengthStatutes implicitStatus = new ImplicitStrengthStatutes()
                                {
                                    IsFlopImplicitStrength = player.CurrentHand.IsFlopImplicitStrength,
                                    IsFlopImplicitWeakness = player.CurrentHand.IsFlopImplicitWeakness,
                                    IsTurnImplicitStrength = player.CurrentHand.IsTurnImplicitStrength,
                                    IsTurnImplicitWeakness = player.CurrentHand.IsTurnImplicitWeakness,
                                    IsRiverImplicitStrength = player.CurrentHand.IsRiverImplicitStrength,
                                    IsRiverImplicitWeakness = player.CurrentHand.IsRiverImplicitWeakness
                                };

                                String candidate = "";
                                // Evaluates the read for this player's hand and gives back whether
                                // a note can be added, a reason text and a strength-read flag. The
                                // fourth argument, true, is passed in the test environment.
                                bool canAdd = desc.GetReadFromHand(player.CurrentHand, GlobalVariables.Model.ColorManager.Definitions, model.Databases, true, out reason, out isStrengthRead, out candidate);
                                // A failed read with an empty reason shows a generic FAIL. With a
                                // reason, the reason alone follows the name, so "Cbet" failing
                                // with "no flop" reads "Cbet: no flop".
                                if (!canAdd && reason == "")
                                    childvalue.Header = desc.Name + ": FAIL (indetermined reason)";
                                if (!canAdd && reason != "")
                                    childvalue.Header = desc.Name + ": " + reason;

                                // A failed strength read is marked as a candidate. With the
                                // example above, this gives "Cbet: no flop *CANDIDATE*".
                                if (!canAdd && isStrengthRead != false)
                                    childvalue.Header += " *CANDIDATE*";
                                else if (canAdd)
                                {
                                    // A note built from one hand, so Instances is 1. It is
                                    // formatted the same way the program formats notes and shown
                                    // in quotes after SUCCESS.
                                    NoteDetails note = new NoteDetails()
                                    {
                                        Text = desc.Output,
                                        Instances = 1,
                                        Definition = desc
                                    };
                                    note.ImplicitStatus = implicitStatus;
                                    note.Player = player.Player;
                                    childvalue.Header += " \"" + model.NoteFormatter.GetFormattedOutput(note, player.CurrentHand) + "\"";
                                }

                                p1notes.Items.Add(childvalue);
                            }
                            catch (Exception ex)
                            {
                                // The definition's name and the exception message are shown in
                                // place of the result, and the loop moves on to the next
                                // definition.
                                p1notes.Items.Add(new TreeViewItem() { Header = desc.Name + ": ERROR " + ex.Message, Style = null });
                            }
                        }

                        p1.Items.Add(p1notes);

                        players.Items.Add(p1);
                    }

                // The tree is cleared only after both roots are fully built. If an exception is
                // thrown earlier, the results of the previous run stay visible.
                tvResults.Items.Clear();
                tvResults.Items.Add(residenthand);
                tvResults.Items.Add(players);
                
                // Shown after the results are in place. ShowDialog blocks until the message is
                // closed; ticking the box turns the setting off and saves it, so the message does
                // not appear again.
                if (model.Settings.IsShowTestEnvironmentGameTypeMessage)
                {
                    var msg = new IgnorableMessage("Test Environment", "Game type filters are ignored in the test environment.\r\nDorbeRex determines that from HEM and isn't possible with\r\na pasted hand");
                    msg.ShowDialog();
                    bool? ignore = msg.cbDoNotShow.IsChecked;
                    if (ignore == true && ignore != null)
                    {
                        model.Settings.IsShowTestEnvironmentGameTypeMessage = false;
                        model.Settings.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                // The full stack trace goes to the log, and the log is flushed before the blocking
                // message box so the entry is written even if the application is then closed.
                Logger.WriteLog("Error: " + ex.Message + " " + ex.StackTrace, false);
                Logger.FlushLogs();
                // The box shows lastLine. In the line-by-line path this is the last line handed to
                // ProcessLine, which is the failing line when ProcessLine itself threw.
                System.Windows.MessageBox.Show(ex.Message + "\r\n" + "line: " + lastLine, "Error");
            }
            finally
            {
                // Culture and the IsLogging flag go back to their values from the start of the
                // click. Verbose logging is set to false rather than to its earlier value.
                Thread.CurrentThread.CurrentCulture = originalCulture;
                GlobalController.IsVerboseLogging = false;
                GlobalController.IsLogging = originalLogging;
            }
        }

        /// <summary>
        /// Clears the placeholder on click so the user can paste into an empty box. A value that
        /// only equals the placeholder text is cleared in the same way.
        /// </summary>
        private void txtHand_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (txtHand.Text == "Paste a test hand history here")
                txtHand.Text = "";
        }

        /// <summary>
        /// Hovering also removes the placeholder, so the box is already empty when a paste follows.
        /// </summary>
        private void txtHand_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (txtHand.Text == "Paste a test hand history here")
                txtHand.Text = "";
        }

        /// <summary>
        /// Puts the placeholder back when the pointer leaves an empty box. Text the user entered is
        /// left untouched.
        /// </summary>
        private void txtHand_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (txtHand.Text == "")
                txtHand.Text = "Paste a test hand history here";
        }

        /// <summary>
        /// Parses the whole history in one call and opens a non-modal replayer on the resulting
        /// hand. It does not touch the logging flags or the culture, and any error is shown in a
        /// plain message box.
        /// </summary>
        private void btnReplay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MineTable table = MineTable.GetTableFromHandText(txtHand.Text, false);
                table.ProcessEntireHandHistory(txtHand.Text);

                PopupReplayer replayer = new PopupReplayer(table.CurrentHand);
                replayer.Show();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Starts a process with a web address as its file name so the shell opens it in the
        /// default browser. Any failure to start is ignored and nothing is shown to the user.
        /// </summary>
        private void imgHelp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process myProcess = new Process();
                myProcess.StartInfo.FileName = "http://www.help-videos.example/videos/test-environment/test-environment.html";
                myProcess.Start();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Empties both the input and the results. The placeholder text comes back only when the
        /// pointer next leaves the box.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            txtHand.Text = "";
            tvResults.Items.Clear();
        }
    }
}

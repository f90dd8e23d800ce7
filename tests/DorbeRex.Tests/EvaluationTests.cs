/*
 * Checks note definitions against parsed hand histories. Three short hand texts are turned into
 * Hand objects, and small definitions are built with one criterion each. The failure reason from
 * GetReadFromHand is then compared with the expected wording. Fail turns a successful read into an
 * empty string, so one assertion shows both the verdict and its cause. Further tests cover several
 * other paths: GetNoteFromHand's counting of instances and opportunities, and composite
 * expressions that NoteCache evaluates over existing notes. They also cover the display limits in
 * IsFitToBeShown and how NoteFormatter and NoteDetails.ToString turn merged notes into text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorbeRex.Business.NoteDefinitions;
using RennoRio.Business;
using RennoRio.Business.Tables;
using Xunit;
using PF = RennoRio.Business.PreflopActions;
using PO = RennoRio.Business.PostflopActions;

namespace DorbeRex.Tests
{
    /// <summary>
    /// Definitions evaluated on pasted hands (job 14), composite notes (job 9), the criterion
    /// families, opportunities, the display limits and the note formatting.
    /// </summary>
    public class EvaluationTests
    {
        // H1: 4 players, 100 bb each. Dan (button) steals, Bob (hero, big blind, Kh Qh) calls, check-calls a medium flop bet, wins on the river.
        internal const string H1 = @"PokerStars Hand #3001: Hold'em No Limit ($0.05/$0.10 USD) - 2010/05/03 10:00:00 ET
Table 'Gamma' 6-max Seat #4 is the button
Seat 1: Ann ($10 in chips)
Seat 2: Bob ($10 in chips)
Seat 3: Cid ($10 in chips)
Seat 4: Dan ($10 in chips)
Ann: posts small blind $0.05
Bob: posts big blind $0.10
*** HOLE CARDS ***
Dealt to Bob [Kh Qh]
Cid: folds
Dan: raises $0.20 to $0.30
Ann: folds
Bob: calls $0.20
*** FLOP *** [Qs 7d 2c]
Bob: checks
Dan: bets $0.40
Bob: calls $0.40
*** TURN *** [Qs 7d 2c] [5h]
Bob: checks
Dan: checks
*** RIVER *** [Qs 7d 2c 5h] [Jc]
Bob: bets $1
Dan: folds
Uncalled bet ($1) returned to Bob
Bob collected $1.45 from pot";

        // H2: Dan (UTG) opens, Ann (button) calls, Bob (hero, small blind, Ac Ad) 3-bets, Ann calls; flop Bob bets, Ann shoves, Bob calls; Ann's flush wins.
        internal const string H2 = @"PokerStars Hand #3002: Hold'em No Limit ($0.05/$0.10 USD) - 2010/05/03 10:05:00 ET
Table 'Gamma' 6-max Seat #1 is the button
Seat 1: Ann ($10 in chips)
Seat 2: Bob ($10 in chips)
Seat 3: Cid ($4 in chips)
Seat 4: Dan ($10 in chips)
Bob: posts small blind $0.05
Cid: posts big blind $0.10
*** HOLE CARDS ***
Dealt to Bob [Ac Ad]
Dan: raises $0.20 to $0.30
Ann: calls $0.30
Bob: raises $0.90 to $1.20
Cid: folds
Dan: folds
Ann: calls $0.90
*** FLOP *** [Ah 9h 4c]
Bob: bets $1.50
Ann: raises $7.30 to $8.80 and is all-in
Bob: calls $7.30
*** TURN *** [Ah 9h 4c] [2h]
*** RIVER *** [Ah 9h 4c 2h] [Kh]
*** SHOW DOWN ***
Bob: shows [Ac Ad] (three of a kind, Aces)
Ann: shows [Jh Th] (a flush, Ace high)
Ann collected $20.40 from pot";

        /// <summary>
        /// A pot-limit Omaha hand in which the hero, on the button with As Ah Kd Qd, raises and
        /// takes the blinds. It is used for the game-type and Omaha filter checks.
        /// </summary>
        const string H3 = @"PokerStars Hand #3003: Omaha Pot Limit ($0.05/$0.10 USD) - 2010/05/03 10:10:00 ET
Table 'Delta' 6-max Seat #2 is the button
Seat 1: Ann ($10 in chips)
Seat 2: Bob ($10 in chips)
Seat 3: Cid ($10 in chips)
Cid: posts small blind $0.05
Ann: posts big blind $0.10
*** HOLE CARDS ***
Dealt to Bob [As Ah Kd Qd]
Bob: raises $0.25 to $0.35
Cid: folds
Ann: folds
Bob collected $0.20 from pot";

        /// <summary>
        /// Reads a hand as the test environment does.
        /// </summary>
        static Hand Parse(string text)
        {
            // The table is created from the text, then every line is fed to it in order, as if the
            // lines arrived one at a time.
            MineTable table = MineTable.GetTableFromHandText(text, false);
            // Lines are trimmed because the verbatim strings can carry a carriage return at each
            // line end, and blank lines are skipped.
            foreach (string line in text.Split('\n'))
                if (line.Trim() != "")
                    table.ProcessLine(line.Trim(), false);
            // FinalizeHand runs once every line has been processed, before any player hand is
            // read.
            table.CurrentHand.FinalizeHand();
            return table.CurrentHand;
        }

        /// <summary>
        /// Each definition built here starts named Test with the output note, and that text shows
        /// up later in GetNoteFromHand results such as note (51-150bb).
        /// </summary>
        static ReadDescription Def(Action<ReadDescription> set)
        {
            ReadDescription d = new ReadDescription { Name = "Test", Output = "note" };
            set(d);
            return d;
        }

        /// <summary>
        /// "" when the player's hand earns the note, else the reason.
        /// </summary>
        static string Fail(ReadDescription d, Hand hand, string player, List<ColorDefinition> colors = null)
        {
            string reason, candidate;
            bool isStrengthRead;
            // Colours default to an empty list. The strength flag and candidate outputs are
            // discarded, leaving only the verdict and its reason.
            return d.GetReadFromHand(hand.PlayersByName[player].CurrentHand, colors ?? new List<ColorDefinition>(), null, false, out reason, out isStrengthRead, out candidate) ? "" : reason;
        }

        /// <summary>
        /// Several tests share this definition, so none of them may change it. It accepts a cutoff
        /// or button open raise made after everyone before has folded.
        /// </summary>
        static readonly ReadDescription Steal = Def(d =>
        {
            d.Output = "steals from $pfposition";
            d.Positions = new List<ExactPreflopPosition> { ExactPreflopPosition.Cutoff, ExactPreflopPosition.Button };
            d.Preflopactions = new List<PF> { PF.OpenRaise };
            d.IsFoldedToPlayerPreflop = true;
        });

        [Fact]
        public void Job14_DefinitionOnPastedHand_SucceedsForTheStealerAndTellsWhyNotForAnother()
        {
            Hand hand = Parse(H1);
            string reason, candidate;
            bool isStrengthRead;
            PlayerHand dan = hand.PlayersByName["Dan"].CurrentHand;
            // The button player open-raised after the folds, so the read succeeds with an empty
            // reason.
            Assert.True(Steal.GetReadFromHand(dan, new List<ColorDefinition>(), null, true, out reason, out isStrengthRead, out candidate));
            Assert.Equal("", reason);
            // $pfposition is replaced with the player's seat, giving steals from Button.
            Assert.Equal("steals from Button", new NoteFormatter().GetFormattedOutput(new NoteDetails { Text = Steal.Output, Instances = 1, Definition = Steal }, dan));
            Assert.False(Steal.GetReadFromHand(hand.PlayersByName["Bob"].CurrentHand, new List<ColorDefinition>(), null, true, out reason, out isStrengthRead, out candidate));
            // The hero sat in the big blind, so the position check fails and the reason lists the
            // allowed positions.
            Assert.StartsWith("FAIL: not in positions Cutoff, Button", reason);
            // A position failure is not a hand-strength failure, so isStrengthRead stays false.
            // Contrast the Overpair range failure in the cards test.
            Assert.False(isStrengthRead);
        }

        /// <summary>
        /// The definition's name and output are both the given name. A composite refers to the note
        /// as NC.name, and quotes names that contain spaces.
        /// </summary>
        static NoteDetails Note(string name, int instances, int opportunities)
        {
            return new NoteDetails { Definition = new ReadDescription { Name = name, Output = name }, Instances = instances, Opportunities = opportunities };
        }

        [Fact]
        public void Job9_CompositeExpressionCombinesTheNotesOfItsParts()
        {
            Player player = new Player(null) { Id = 7, Name = "Dan" };
            List<NoteDetails> notes = new List<NoteDetails> { Note("Steal", 3, 10), Note("Fold to 3bet", 6, 10) };
            ReadDescription composite = new ReadDescription { Name = "Exploitable", Output = "steals and gives up", IsComposite = true,
                CompositeExpression = "NC.Steal + NC.\"Fold to 3bet\" >= 90" };
            string debug;
            // 3 of 10 gives NC.Steal = 30 and 6 of 10 gives 60. Since 30 + 60 = 90 meets >= 90,
            // the result is 1 and a composite note carrying the player's name is added to the
            // list.
            NoteCache.SetCompositeNotes(player, notes, null, out debug, "Exploitable", composite);
            NoteDetails note = notes.Single(n => n.Definition == composite);
            Assert.Equal("steals and gives up", note.Text);
            Assert.Equal("Dan", note.PlayerName);
            Assert.Contains("NC.Steal = 30", debug);
            Assert.Contains("Result: 1: note earned", debug);
        }

        [Fact]
        public void Composite_MissingNotesStatisticsAndZeroResultsGiveNoNote()
        {
            Player player = new Player(null) { Name = "Dan" };
            // NC.Steal is 30, so the left side of the or is already true. Even so, the missing
            // name means no note is given, and the composite note placed in the list beforehand is
            // removed.
            ReadDescription composite = new ReadDescription { Name = "C", Output = "c", IsComposite = true, CompositeExpression = "NC.Steal > 20 or NC.Missing > 50" };
            List<NoteDetails> notes = new List<NoteDetails> { Note("Steal", 3, 10), new NoteDetails { Definition = composite } };
            string debug;
            NoteCache.SetCompositeNotes(player, notes, null, out debug, "C", composite);
            Assert.DoesNotContain(notes, n => n.Definition == composite);
            Assert.Contains("NC.Missing: Dan has no note of it", debug);
            // With zeros used for missing notes, NC.Missing counts as 0. The or is true through
            // NC.Steal, so the note is added.
            composite.IsUseZeroForNotFound = true;
            NoteCache.SetCompositeNotes(player, notes, null, out debug, "C", composite);
            Assert.Contains(notes, n => n.Definition == composite);
            Assert.Contains(", 0 used", debug);
            // 30 - 30 = 0, and a zero result gives no note, which removes the note just added.
            composite.CompositeExpression = "NC.Steal - 30";
            NoteCache.SetCompositeNotes(player, notes, null, out debug, "C", composite);
            Assert.DoesNotContain(notes, n => n.Definition == composite);
            // Statistics with the HEM prefix cannot be read here, so the debug text explains why
            // and no note is given.
            composite.CompositeExpression = "HEM.VPIP_Preflop > 20";
            NoteCache.SetCompositeNotes(player, notes, null, out debug, "C", composite);
            Assert.Contains("HEM.VPIP Preflop: host statistics exist only when DorbeRex runs inside Holdem Manager", debug);
            Assert.DoesNotContain(notes, n => n.Definition == composite);
        }

        [Fact]
        public void GeneralCriteria_GameLimitTableResultShowdownHeroAndBystander()
        {
            Hand h1 = Parse(H1), h2 = Parse(H2), h3 = Parse(H3);
            // A definition with no criteria still refuses an Omaha hand until IsOmaha is set.
            Assert.Contains("an Omaha hand", Fail(Def(d => { }), h3, "Bob"));
            Assert.Equal("", Fail(Def(d => d.IsOmaha = true), h3, "Bob"));
            Assert.Contains("limit No Limit is not Fixed Limit", Fail(Def(d => d.GameLimits.Add(LimitTypes.FixedLimit)), h1, "Bob"));
            ReadDescription tourney = Def(d => d.TableTypes.Add(TableTypes.StandardTournament));
            Assert.Contains("table type Ring", Fail(tourney, h1, "Bob"));
            Assert.Equal("", Fail(Def(d => d.TableTypes.Add(TableTypes.CashGame)), h1, "Bob"));
            Assert.Contains("game type Cash game is not Sit and go", Fail(Def(d => d.GameTypes.Add("Sit and go")), h1, "Bob"));
            // After the hand's table type is changed to ChipAssault, the StandardTournament
            // definition that refused the ring hand accepts it.
            h1.TableType = TableTypes.ChipAssault;
            Assert.Equal("", Fail(tourney, h1, "Bob"));
            ReadDescription won = Def(d => d.IsWonHand = true);
            Assert.Equal("", Fail(won, h1, "Bob"));
            // The button player folded on the river, so a won-hand definition refuses that player.
            Assert.Contains("did not win", Fail(won, h1, "Dan"));
            ReadDescription showdown = Def(d => d.IsMustShowdown = true);
            // H1 ended with a fold and never reached showdown, while H2 did.
            Assert.Contains("did not go to showdown", Fail(showdown, h1, "Bob"));
            Assert.Equal("", Fail(showdown, h2, "Bob"));
            Assert.Contains("Dan is not the hero", Fail(Def(d => d.IsOnlyForHero = true), h1, "Dan"));
            // The button player played against the hero, so a versus-hero definition accepts that
            // player.
            Assert.Equal("", Fail(Def(d => d.IsOnlyVersusHero = true), h1, "Dan"));
            ReadDescription bystander = Def(d => d.IsBystanderNote = true);
            // The player who folded first counts as a bystander. The button player, who played the
            // pot, does not.
            Assert.Equal("", Fail(bystander, h1, "Cid"));
            Assert.Contains("no bystander", Fail(bystander, h1, "Dan"));
        }

        [Fact]
        public void SizesPositionsAndStacks_AcceptAndRefuse()
        {
            Hand h1 = Parse(H1), h2 = Parse(H2);
            // Four players at a 6-max table count as Short, so Full is refused and SH accepted.
            Assert.Contains("game size Short is not Full", Fail(Def(d => d.Gamesizes.Add(GameSizes.Full)), h1, "Bob"));
            Assert.Equal("", Fail(Def(d => d.Gamesizes.Add(GameSizes.SH)), h1, "Bob"));
            // Setting only the minimum leaves the maximum at 10, as the 5-10 in the reason shows.
            Assert.Contains("4 players dealt, not 5-10", Fail(Def(d => d.MinimumPlayersDealt = 5), h1, "Bob"));
            Assert.Contains("big blind 0.1 is not within 0.25", Fail(Def(d => d.MinimumBigBlind = 0.25m), h1, "Bob"));
            // The pot holds 0.05 from the folded small blind, 0.30 from each preflop player and
            // 0.40 each on the flop, for $1.45. At a $0.10 blind that is 14.5 bb, below 20.
            Assert.Contains("pot 14.5 bb is not within 20", Fail(Def(d => d.MinimumPotSize = 20), h1, "Bob"));
            // The big blind sits two seats after the button, which is outside 0-1.
            Assert.Contains("distance from the button 2 is not within 0-1", Fail(Def(d => d.MaximumDistanceFromButton = 1), h1, "Bob"));
            Assert.Equal("", Fail(Def(d => d.Positions.Add(ExactPreflopPosition.BigBlind)), h1, "Bob"));
            Assert.Contains("stack class Full Stack is not Deep Stack", Fail(Def(d => d.StackSizes.Add(StackSizes.DeepStack)), h1, "Bob"));
            // The short stack holds $4 at a $0.10 blind, which is 40 bb, below 50. The same 40
            // passes a 40 bb cap on effective preflop stack, while the hero's 100 bb fails it.
            Assert.Contains("stack 40 bb is not within 50", Fail(Def(d => d.MinimumStackSize = 50), h2, "Cid"));
            Assert.Equal("", Fail(Def(d => d.MaximumEffectivePreflopStack = 40), h2, "Cid"));
            Assert.Contains("preflop effective stack 100 bb", Fail(Def(d => d.MaximumEffectivePreflopStack = 40), h2, "Bob"));
        }

        [Fact]
        public void PlayerTypes_NeedStatisticsThatMeetAColourDefinition()
        {
            Hand h1 = Parse(H1);
            // Loose matches short-handed statistics with a Vpip of at least 30.
            ColorDefinition loose = new ColorDefinition { Description = "Loose", GameSizes = { GameSizes.Short }, ColorStatRanges = { new ColorStatRange { Stat = "Vpip", Minimum = 30 } } };
            List<ColorDefinition> colors = new List<ColorDefinition> { loose };
            ReadDescription d = Def(x => x.HeroColors.Add("Loose"));
            Assert.Contains("no statistics of Dan", Fail(d, h1, "Dan", colors));
            // With no statistics attached, the player type cannot be judged. Attaching 50 hands at
            // Vpip 40 makes the player Loose.
            PlayerStats stats = new PlayerStats { GameType = GameTypes.Holdem, GameSize = GameSizes.Short, Hands = 50, Vpip = 40 };
            h1.PlayersByName["Dan"].Player = new Player(null) { Name = "Dan", HoldemCashStats = { new KeyValuePair<GameSizes, PlayerStats>(GameSizes.Short, stats) } };
            Assert.Equal("", Fail(d, h1, "Dan", colors));
            // The player holds this same stats object, so changing its Vpip to 20 takes effect on
            // the next read.
            stats.Vpip = 20;
            Assert.Contains("Dan is none of the player types Loose", Fail(d, h1, "Dan", colors));
            // A type name absent from the colour list is reported as unknown, with wording
            // distinct from a non-match.
            Assert.Contains("are not known colour definitions", Fail(Def(x => x.HeroColors.Add("Nit")), h1, "Dan", colors));
            stats.Vpip = 40;
            // EnemyColorDefinitions judges the opponents, so the hero passes once the button
            // player's stats meet Loose again.
            Assert.Equal("", Fail(Def(x => x.EnemyColorDefinitions.Add(loose)), h1, "Bob"));
        }

        [Fact]
        public void PreflopActionsAndPreviousActions_AcceptAndRefuse()
        {
            Hand h2 = Parse(H2);
            ReadDescription threeBet = Def(d => d.Preflopactions.Add(PF.ThreeBet));
            Assert.Equal("", Fail(threeBet, h2, "Bob"));
            // The button player called the open and then called the 3-bet, so the listed actions
            // hold no Three Bet.
            Assert.Contains("preflop actions Cold Call Raise, Cold Call Cold Call are not Three Bet", Fail(threeBet, h2, "Ann"));
            ReadDescription coldCall = Def(d => d.Preflopactions.Add(PF.ColdCallRaise));
            Assert.Equal("", Fail(coldCall, h2, "Ann"));
            // With exclusivity on, every preflop action must be in the list, and the later Cold
            // Call Cold Call is not.
            coldCall.IsPreflopActionsExclusive = true;
            Assert.Contains("are not all Cold Call Raise", Fail(coldCall, h2, "Ann"));
            // The open to $0.30 is 3 bb, which falls inside 2.5-3.5 and below 3.5-5.
            Assert.Equal("", Fail(Def(d => { d.IsManualOpenRaise = true; d.MinimumManualOpenRaise = 2.5m; d.MaximumManualOpenRaise = 3.5m; }), h2, "Dan"));
            Assert.Contains("open raise 3 bb is not within 3.5-5", Fail(Def(d => { d.IsManualOpenRaise = true; d.MinimumManualOpenRaise = 3.5m; d.MaximumManualOpenRaise = 5; }), h2, "Dan"));
            // The 3-bet to $1.20 over a $0.30 raise is a ratio of 4, within 3.5-4.5.
            Assert.Equal("", Fail(Def(d => { d.IsManualReraise = true; d.MinimumPreflopRaiseRatio = 3.5m; d.MaximumPreflopRaiseRatio = 4.5m; }), h2, "Bob"));
            // The hero faced an open, so the action was not folded to the hero, and the hero did
            // not go all in preflop.
            Assert.Contains("was not folded to", Fail(Def(d => d.IsFoldedToPlayerPreflop = true), h2, "Bob"));
            Assert.Contains("not all-in preflop", Fail(Def(d => d.IsMustAIPF = true), h2, "Bob"));
            // Matches an open raise from under the gun, which H2 has and H1 does not.
            PreviousPreflopAction open = new PreviousPreflopAction { Description = "UTG open", Preflopactions = { PF.OpenRaise }, Positions = { ExactPreflopPosition.UnderTheGun } };
            ReadDescription versusOpen = Def(d => d.PreviousPreflopactions.Add(open));
            Assert.Equal("", Fail(versusOpen, h2, "Bob"));
            Assert.Contains("previous preflop action UTG open did not happen", Fail(versusOpen, Parse(H1), "Bob"));
            // Requiring the hero to be the recipient of that open makes H2 fail as well.
            open.IsPlayerHadToBeRecipient = true;
            Assert.Contains("did not happen", Fail(versusOpen, h2, "Bob"));
            open.IsPlayerHadToBeRecipient = false;
            // Inverting the rule makes the open's presence the cause of failure.
            open.IsActionHadToNotHappen = true;
            Assert.Contains("previous preflop action UTG open happened", Fail(versusOpen, h2, "Bob"));
        }

        [Fact]
        public void PostflopStreets_ActionsSituationBoardAndPreviousActions()
        {
            Hand h1 = Parse(H1), h2 = Parse(H2);
            ReadDescription bet = Def(d => d.FlopActions.Add(PO.MediumBet));
            Assert.Equal("", Fail(bet, h2, "Bob"));
            // In H1 the hero checked and called, so Medium Bet is missing from the flop actions.
            Assert.Contains("flop actions Check, Check Call Medium Bet are not Medium Bet", Fail(bet, h1, "Bob"));
            bet.IsFlopActionsExclusive = true;
            // Exclusivity refuses H2 too, because not all of the hero's flop actions are Medium
            // Bet.
            Assert.Contains("are not all Medium Bet", Fail(bet, h2, "Bob"));
            // Before the flop bet the pot holds 1.20 each from the hero and the caller, plus 0.30
            // and 0.10 from the folders, for $2.80. A $1.50 bet is therefore about 0.54 of the
            // pot, inside 0.5-0.6 and outside 0.7-1.
            Assert.Equal("", Fail(Def(d => { d.IsManualFlopBet = true; d.MinimumManualFlopBet = 0.5m; d.MaximumManualFlopBet = 0.6m; }), h2, "Bob"));
            Assert.Contains("flop bet 0.54 pot is not within 0.7-1", Fail(Def(d => { d.IsManualFlopBet = true; d.MinimumManualFlopBet = 0.7m; d.MaximumManualFlopBet = 1; }), h2, "Bob"));
            ReadDescription allIn = Def(d => d.IsMustAIFlop = true), passive = Def(d => d.IsPassiveFlop = true);
            Assert.Equal("", Fail(allIn, h2, "Bob"));
            Assert.Contains("not all-in on the flop", Fail(allIn, h1, "Bob"));
            Assert.Equal("", Fail(passive, h1, "Bob"));
            // The hero bet and then called a shove in H2, but only checked and called in H1. So H2
            // passes the all-in rule and H1 passes the passive one.
            Assert.Contains("was not passive", Fail(passive, h2, "Bob"));
            // Both remaining players were all in before the turn in H2, so the hero never acted
            // there. The short stack folded preflop and never saw a flop.
            Assert.Contains("did not act on the turn", Fail(Def(d => d.IsMustActTurn = true), h2, "Bob"));
            Assert.Contains("did not see the flop", Fail(bet, h2, "Cid"));
            ReadDescription inPosition = Def(d => d.FlopInPosition.Add(true));
            // The button caller acts after the hero on the flop, so that player is in position and
            // the hero is not. With only two players, the flop is heads up.
            Assert.Equal("", Fail(inPosition, h2, "Ann"));
            Assert.Contains("out of position on the flop", Fail(inPosition, h2, "Bob"));
            Assert.Contains("heads up on the flop", Fail(Def(d => d.FlopMultiway.Add(true)), h2, "Bob"));
            Assert.Contains("flop pairing None is not Paired", Fail(Def(d => d.FlopBoardPairing.Add(FlopBoardPairings.Paired)), h2, "Bob"));
            // A flop of Ah 9h 4c has two hearts and an ace, so it meets both criteria.
            Assert.Equal("", Fail(Def(d => { d.FlopFlushDraws.Add(FlushDraws.Two); d.FlopHighCard.Add(HighCard.Ace); }), h2, "Bob"));
            ReadDescription alpha = Def(d => d.IsTurnAlpha = true);
            // The caller's all-in raise made that player the last aggressor before the turn.
            Assert.Equal("", Fail(alpha, h2, "Ann"));
            Assert.Contains("was not the last aggressor before the turn", Fail(alpha, h2, "Bob"));
            // The c-bet step needs a medium bet from the last preflop raiser before the player
            // acts. The H2 caller and the H1 hero both faced one, while the H1 raiser made the bet
            // and faced none.
            ReadDescription facingBet = Def(d => d.PreviousFlopActions.Add(new PreviousPostflopAction { Description = "c-bet", Postflopactions = { PO.MediumBet }, IsPlayerHadToBeLastPreflopRaiser = true }));
            Assert.Equal("", Fail(facingBet, h2, "Ann"));
            Assert.Equal("", Fail(facingBet, h1, "Bob"));
            Assert.Contains("previous flop action c-bet did not happen", Fail(facingBet, h1, "Dan"));
        }

        /// <summary>
        /// Wraps the steps as an ordered sequence under a description, which failure reasons quote.
        /// </summary>
        static PlayerActionFilterCollection Sequence(string name, params PlayerActionFilter[] steps)
        {
            return new PlayerActionFilterCollection { Description = name, ActionSequence = steps.ToList() };
        }

        [Fact]
        public void ActionSequences_InOrderAlternativesAbsentStepsAndRecipient()
        {
            Hand h2 = Parse(H2);
            // Step one is a raise that the player does not make. Step two is the player's own
            // raise of at least three times the last bet, and the 3-bet to $1.20 over $0.30 (four
            // times) meets it.
            PlayerActionFilterCollection squeeze = Sequence("3-bet an open", new PlayerActionFilter { ActionType = TableActions.Raise, IsPlayerHadToNOTBeRecipient = true },
                new PlayerActionFilter { ActionType = TableActions.Raise, IsPlayerHadToBeRecipient = true, MinimumLastBetRatio = 3 });
            ReadDescription d = Def(x => x.PreflopActionFilters.Add(squeeze));
            Assert.Equal("", Fail(d, h2, "Bob"));
            Assert.Contains("no preflop action sequence matched (3-bet an open)", Fail(d, h2, "Ann"));
            // A second sequence acts as an alternative: the button caller's final call now
            // matches, while the opener matches neither sequence.
            d.PreflopActionFilters.Add(Sequence("calls last", new PlayerActionFilter { ActionType = TableActions.Call, IsPlayerHadToBeRecipient = true, IsFinalAction = true, Positions = { ExactPreflopPosition.Button } }));
            Assert.Equal("", Fail(d, h2, "Ann"));
            Assert.Contains("no preflop action sequence matched", Fail(d, h2, "Dan"));
            // The middle step forbids a call between the raise and the player's reraise. The
            // button's call in H2 sits there, so no sequence matches.
            ReadDescription noCaller = Def(x => x.PreflopActionFilters.Add(Sequence("no caller", new PlayerActionFilter { ActionType = TableActions.Raise },
                new PlayerActionFilter { ActionType = TableActions.Call, IsActionHadToNotHappen = true }, new PlayerActionFilter { ActionType = TableActions.Raise, IsPlayerHadToBeRecipient = true })));
            Assert.Contains("no preflop action sequence matched", Fail(noCaller, h2, "Bob"));
            ReadDescription shove = Def(x => x.FlopActionFilters.Add(Sequence("shove", new PlayerActionFilter { ActionType = TableActions.Raise, IsActionAllin = true, IsPlayerHadToBeRecipient = true })));
            Assert.Equal("", Fail(shove, h2, "Ann"));
            // The hero made no all-in raise on the flop, yet GetNoteFromHand still counts one
            // opportunity with no instance.
            NoteDetails missed = shove.GetNoteFromHand(h2.PlayersByName["Bob"].CurrentHand, null, null);
            Assert.Equal(0, missed.Instances);
            Assert.Equal(1, missed.Opportunities);
        }

        [Fact]
        public void RangesAndCards_MadeHandsImplicitsStrengthOutsHoleCardsAndOmahaFilters()
        {
            Hand h1 = Parse(H1), h2 = Parse(H2), h3 = Parse(H3);
            Assert.Equal("", Fail(Def(d => d.FlopHands.Add(HandClassifications.TopSet)), h2, "Bob"));
            ReadDescription overpair = Def(d => d.FlopHands.Add(HandClassifications.Overpair));
            string reason, candidate;
            bool isStrengthRead;
            // The hero's top set is outside an Overpair range. The reason names the hand class,
            // and isStrengthRead is true because the range itself failed.
            Assert.False(overpair.GetReadFromHand(h2.PlayersByName["Bob"].CurrentHand, null, null, false, out reason, out isStrengthRead, out candidate));
            Assert.Equal("FAIL: Top Set on the flop is not in the range", reason);
            Assert.True(isStrengthRead);
            // The button player's cards were never shown in H1, so a hand-range criterion refuses.
            Assert.Contains("cards unknown on the flop", Fail(overpair, h1, "Dan"));
            Assert.Contains("no implicit strength or weakness on the flop", Fail(Def(d => d.FlopImplicitStrength = true), h1, "Dan"));
            Assert.Equal("", Fail(Def(d => d.TurnImplicitWeakness = true), h1, "Dan"));
            // Top set here passes a minimum strength of 95, so a maximum of 50 refuses it.
            Assert.Equal("", Fail(Def(d => d.FlopMinimumStrength = 95), h2, "Bob"));
            Assert.Contains("flop strength", Fail(Def(d => d.FlopMaximumStrength = 50), h2, "Bob"));
            Assert.Contains("flop straight outs 0 are not within 4-20", Fail(Def(d => d.MinimumFlopStraightOuts = 4), h2, "Ann"));
            ReadDescription aces = Def(d => d.HoleCards.Add("AA"));
            Assert.Equal("", Fail(aces, h2, "Bob"));
            // Shown cards are written as ranks with s for suited, so Jh Th appears as JTs. The
            // opener's cards were never shown.
            Assert.Contains("JTs is not in the hole cards", Fail(aces, h2, "Ann"));
            Assert.Contains("hole cards unknown", Fail(aces, h2, "Dan"));
            // Each call builds a fresh Omaha definition with one filter group and reads the hero's
            // As Ah Kd Qd.
            Func<string, string> omaha = filter => Fail(Def(d => { d.IsOmaha = true; d.OmahaFilterGroups.Add(filter); }), h3, "Bob");
            Assert.Equal("", omaha("AAxx"));
            Assert.Equal("", omaha("KQs"));
            // Lowercase filters match as well.
            Assert.Equal("", omaha("aakqss"));
            // The reason gives the hero's cards in filter notation next to the filter that failed.
            Assert.Contains("AAKQss is not in the Omaha filters KKxx", omaha("KKxx"));
            // No ace and king in As Ah Kd Qd share a suit, so both AKds and AKs refuse.
            Assert.NotEqual("", omaha("AKds"));
            Assert.NotEqual("", omaha("AKs"));
        }

        [Fact]
        public void NoteFromHand_CountsOpportunitiesAndFillsTheNote()
        {
            Hand h1 = Parse(H1), h2 = Parse(H2);
            // An ID is set so that GuiltyHands can be checked for this hand.
            h1.ID = 42;
            NoteDetails steal = Steal.GetNoteFromHand(h1.PlayersByName["Dan"].CurrentHand, null, null);
            // The raiser put in $0.30 preflop and $0.40 on the flop, then folded the river. That
            // is $0.70 at a $0.10 blind, giving -7 bb.
            Assert.Equal(new object[] { 1, 1, -7m, "steals from Button", "Dan", "NL Holdem", "Short" },
                new object[] { steal.Instances, steal.Opportunities, steal.NetBigBlinds, steal.Text, steal.PlayerName, steal.GameType, steal.GameSize });
            Assert.Equal(new[] { 42 }, steal.GuiltyHands);
            // The folding player gets no opportunity, so null comes back instead of a note.
            Assert.Null(Steal.GetNoteFromHand(h1.PlayersByName["Cid"].CurrentHand, null, null));
            // The button caller's hand counts as an opportunity with 0 instances and keeps the
            // failing reason in ErrorDescription.
            NoteDetails missed = Def(d => { d.Positions.Add(ExactPreflopPosition.Button); d.Preflopactions.Add(PF.OpenRaise); }).GetNoteFromHand(h2.PlayersByName["Ann"].CurrentHand, null, null);
            Assert.Equal(0, missed.Instances);
            Assert.StartsWith("preflop actions", missed.ErrorDescription);
            // A won-hand criterion that the raiser misses yields 0 instances rather than null.
            Assert.Equal(0, Def(d => d.IsWonHand = true).GetNoteFromHand(h1.PlayersByName["Dan"].CurrentHand, null, null).Instances);
            // With opportunity judged by range, top set outside the Overpair range still gives a
            // note with 0 instances. Without the flag, the same hand gives null.
            ReadDescription byRange = Def(d => { d.FlopHands.Add(HandClassifications.Overpair); d.FlopActions.Add(PO.MediumBet); d.IsPostFlopOpportunityDeterminedByRange = true; });
            Assert.Equal(0, byRange.GetNoteFromHand(h2.PlayersByName["Bob"].CurrentHand, null, null).Instances);
            byRange.IsPostFlopOpportunityDeterminedByRange = false;
            Assert.Null(byRange.GetNoteFromHand(h2.PlayersByName["Bob"].CurrentHand, null, null));
            NoteDetails strong = Def(d => d.FlopHands.Add(HandClassifications.TopSet)).GetNoteFromHand(h2.PlayersByName["Bob"].CurrentHand, null, null);
            // SparkRange records the earning hand's flop strength as an int.
            Assert.Equal(new[] { (int)h2.PlayersByName["Bob"].CurrentHand.FlopHandStrength }, strong.SparkRange);
            // IsGiveNoteToEnemy moves the note from the hero's hand to the opponent.
            Assert.Equal("Dan", Def(d => d.IsGiveNoteToEnemy = true).GetNoteFromHand(h1.PlayersByName["Bob"].CurrentHand, null, null).PlayerName);
            PreviousPreflopAction open = new PreviousPreflopAction { Preflopactions = { PF.OpenRaise }, IsGiveNoteToThisPlayer = true };
            // A previous action marked IsGiveNoteToThisPlayer hands the note to the opener.
            Assert.Equal("Dan", Def(d => d.PreviousPreflopactions.Add(open)).GetNoteFromHand(h2.PlayersByName["Bob"].CurrentHand, null, null).PlayerName);
            // The matching stack partition is added to the text: the 100 bb stacks fall in 51-150.
            NoteDetails split = Def(d => { d.AverageStackPartitionRanges.Add(new PartitionRange { Minimum = 0, Maximum = 50 }); d.AverageStackPartitionRanges.Add(new PartitionRange { Minimum = 51, Maximum = 150 }); })
                .GetNoteFromHand(h1.PlayersByName["Bob"].CurrentHand, null, null);
            Assert.Equal("note (51-150bb)", split.Text);
        }

        [Fact]
        public void IsFitToBeShown_TellsTheFirstLimitThatFails()
        {
            // The first limit that fails is the one reported in ReasonNotShown.
            ReadDescription d = Def(x => { x.MinimumOccurrences = 3; x.MaximumOpportunities = 20; x.MinimumSuccessPercent = 20; x.OccurrenceSampleFloor = 8; x.MinimumBigBlindsPerHand = -1; });
            Func<int, int, decimal, string> reason = (i, o, bb) =>
            {
                NoteDetails n = new NoteDetails { Definition = d, Instances = i, Opportunities = o, NetBigBlinds = bb };
                return n.IsFitToBeShown() ? "" : n.ReasonNotShown;
            };
            Assert.Equal("", reason(4, 10, 0));
            // 2 instances is below the minimum of 3.
            Assert.Equal("2 occurrences, fewer than 3", reason(2, 10, 0));
            Assert.Equal("30 opportunities, more than 20", reason(4, 30, 0));
            // 3 of 20 is 15%, below 20%.
            Assert.Equal("success 15% is not within 20-100%", reason(3, 20, 0));
            // 3 of 6 passes the success limit, but the sample of 6 is below the floor of 8.
            Assert.Equal("sample of 6 is not within 8-9999", reason(3, 6, 0));
            // -8 bb over 4 instances is -2 bb per hand, below the -1 minimum.
            Assert.Equal("-2 bb per hand is not within -1-9999", reason(4, 10, -8));
            // Totals of 100 of 200 give a 50% average. 4 of 10 is 40%, which is 10 away and more
            // than the allowed 5.
            d.TotalInstances = 100; d.TotalOpportunities = 200; d.MaxDifferenceSuccess = 5;
            Assert.Equal("success differs by 10 from the average 50%", reason(4, 10, 0));
        }

        [Fact]
        public void Formatting_VariablesWordMappingsCountsAndRanges()
        {
            Hand h2 = Parse(H2);
            PlayerHand bob = h2.PlayersByName["Bob"].CurrentHand;
            WordMappings words = new WordMappings();
            words.Words["SmallBlind"] = "SB";
            NoteFormatter formatter = new NoteFormatter(words);
            ReadDescription d = Def(x => { x.Output = "$pfaction from $pfposition with $cardrange, $flophand on $flopboardrange"; x.Category = "PF"; });
            // Each variable is taken from the hero's hand, and the word mapping turns SmallBlind
            // into SB.
            Assert.Equal("Three Bet from SB with {AA}, Top Set on {A94ss}", formatter.GetFormattedOutput(new NoteDetails { Definition = d, Instances = 1 }, bob));
            NoteDetails note = new NoteDetails { Definition = d, Text = "3-bets {AA}", Instances = 1, Opportunities = 4 };
            note.Add(new NoteDetails { Definition = d, Text = "3-bets {KK}", Instances = 1, Opportunities = 1, NetBigBlinds = 5 });
            note.Add(new NoteDetails { Definition = d, Text = "3-bets {AA}", Instances = 1, Opportunities = 1 });
            note.Add(new NoteDetails { Definition = d, Text = "3-bets {72o}", Instances = 0, Opportunities = 4 });
            string context;
            // The merged counts are 1+1+1+0 of 4+1+1+4, giving 3/10 (30%). With a limit of 1, only
            // AA x2 is shown and KK is counted as +1 more. 72o, with no instance, appears in
            // neither the text nor the context.
            Assert.Equal("3-bets {AA x2, +1 more} 3/10 (30%)", note.ToString(true, 1, out context));
            Assert.Equal("AA x2, KK", context);
            note.ShowPrefix = true;
            // ShowPrefix adds the category. Passing false omits the percentage, and 0 shows every
            // group.
            Assert.Equal("PF: 3-bets {AA x2, KK} 3/10", note.ToString(false, 0, out context));
            note.Text = note.ToString(true, 5, out context);
            // The static flag adds net big blinds, the +5 from the KK note. It is reset in finally
            // so later tests see it off.
            GlobalController.IsPrintNetBigBlinds = true;
            try
            {
                Assert.Equal("PF: 3-bets {AA x2, KK} 3/10 (30%) +5 bb", note.ToString(true, 5, out context));
            }
            finally
            {
                GlobalController.IsPrintNetBigBlinds = false;
            }
            // With opportunities hidden, only the instance count (3) follows the text.
            d.IsShowOpportunities = false;
            Assert.Equal("3-bets {AA x2, KK} (3)", new NoteDetails { Definition = d, Text = note.Text, Instances = 3, Opportunities = 10 }.ToString(true, 5, out context));
        }
    }
}

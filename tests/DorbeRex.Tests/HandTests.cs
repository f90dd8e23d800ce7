/*
 * Checks that hand histories in seven site formats, all describing one hand, parse into the same
 * hand model, and that the evaluator, board texture and error paths give fixed answers. Each test
 * builds its table through Read, which picks the site table from the text alone. Read then feeds
 * that table either a parsed action sequence or trimmed lines, and finalizes the hand. Every
 * assertion reads only the finalized hand. The hand texts sit in one static dictionary keyed by
 * site name, and those keys double as the names of Sites enum values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoRio.Business;
using RennoRio.Business.Tables;
using Xunit;
using PF = RennoRio.Business.PreflopActions;
using PO = RennoRio.Business.PostflopActions;

namespace DorbeRex.Tests
{
    /// <summary>
    /// One hand (Ann SB, Bob BB and hero with Ah Jd, Cid UTG with 7s 7c, Dan on the button; $0.05/$0.10) written in
    /// each site's format, and the rules of the hand model.
    /// </summary>
    public class HandTests
    {
        /// <summary>
        /// Keys must equal Sites member names because the theory parses them into the expected
        /// site. The texts differ in what they spell out: one lists a sitting-out player, only one
        /// states the uncalled bet, and the XML formats name actions by numeric codes or seat
        /// numbers; the test expects all of them to end up identical.
        /// </summary>
        static readonly Dictionary<string, string> Hands = new Dictionary<string, string>
        {
            ["PokerStars"] = @"PokerStars Hand #1001: Hold'em No Limit ($0.05/$0.10 USD) - 2010/05/01 12:00:00 ET
Table 'Alpha' 6-max Seat #6 is the button
Seat 1: Ann ($10 in chips)
Seat 2: Bob ($6 in chips)
Seat 4: Cid ($8 in chips)
Seat 5: Eve ($5 in chips) is sitting out
Seat 6: Dan ($10 in chips)
Ann: posts small blind $0.05
Bob: posts big blind $0.10
*** HOLE CARDS ***
Dealt to Bob [Ah Jd]
Cid: raises $0.20 to $0.30
Dan: folds
Ann: folds
Bob: calls $0.20
*** FLOP *** [2c 7d Jh]
Bob: checks
Cid: bets $0.40
Bob: raises $0.80 to $1.20
Cid: calls $0.80
*** TURN *** [2c 7d Jh] [Qs]
Bob: bets $2
Cid: calls $2
*** RIVER *** [2c 7d Jh Qs] [3c]
Bob: checks
Cid: bets $4.50 and is all-in
Bob: calls $2.50 and is all-in
Uncalled bet ($2) returned to Cid
*** SHOW DOWN ***
Bob: shows [Ah Jd] (a pair of Jacks)
Cid: shows [7s 7c] (three of a kind, Sevens)
Cid collected $12.05 from pot
*** SUMMARY ***
Seat 4: Cid showed [7s 7c] and won ($12.05) with three of a kind, Sevens",
            ["FullTilt"] = @"Full Tilt Poker Game #1001: Table Beta (6 max) - $0.05/$0.10 - No Limit Hold'em - 12:00:00 ET - 2010/05/01
Seat 1: Ann ($10)
Seat 2: Bob ($6)
Seat 4: Cid ($8)
Seat 6: Dan ($10)
Ann posts the small blind of $0.05
Bob posts the big blind of $0.10
The button is in seat #6
*** HOLE CARDS ***
Dealt to Bob [Ah Jd]
Cid raises to $0.30
Dan folds
Ann folds
Bob calls $0.20
*** FLOP *** [2c 7d Jh]
Bob checks
Cid bets $0.40
Bob raises to $1.20
Cid calls $0.80
*** TURN *** [2c 7d Jh] [Qs]
Bob bets $2
Cid calls $2
*** RIVER *** [2c 7d Jh Qs] [3c]
Bob checks
Cid bets $4.50, and is all in
Bob calls $2.50, and is all in
*** SHOW DOWN ***
Bob shows [Ah Jd] a pair of Jacks
Cid shows [7s 7c] three of a kind, Sevens
Cid wins the pot ($12.05) with three of a kind, Sevens",
            ["iPoker"] = @"<session sessioncode='1'><general><nickname>Bob</nickname></general>
<game gamecode='1001'><general><startdate>2010-05-01 12:00:00</startdate><tablename>Gamma</tablename><gametype>Holdem NL $0.05/$0.10</gametype>
<players><player seat='1' name='Ann' chips='$10' dealer='0' win='$0'/><player seat='2' name='Bob' chips='$6' dealer='0' win='$0'/>
<player seat='4' name='Cid' chips='$8' dealer='0' win='$12.05'/><player seat='6' name='Dan' chips='$10' dealer='1' win='$0'/></players></general>
<round no='0'><action player='Ann' sum='$0.05' type='1'/><action player='Bob' sum='$0.10' type='2'/></round>
<round no='1'><cards type='Pocket' player='Bob'>HA DJ</cards><cards type='Pocket' player='Cid'>S7 C7</cards><cards type='Pocket' player='Dan'>X X</cards>
<action player='Cid' sum='$0.30' type='23'/><action player='Dan' sum='$0' type='0'/><action player='Ann' sum='$0' type='0'/><action player='Bob' sum='$0.20' type='3'/></round>
<round no='2'><cards type='Flop'>C2 D7 HJ</cards><action player='Bob' sum='$0' type='4'/><action player='Cid' sum='$0.40' type='5'/>
<action player='Bob' sum='$1.20' type='23'/><action player='Cid' sum='$0.80' type='3'/></round>
<round no='3'><cards type='Turn'>SQ</cards><action player='Bob' sum='$2' type='5'/><action player='Cid' sum='$2' type='3'/></round>
<round no='4'><cards type='River'>C3</cards><action player='Bob' sum='$0' type='4'/><action player='Cid' sum='$4.50' type='7'/><action player='Bob' sum='$2.50' type='7'/></round>
</game></session>",
            ["Merge"] = @"<game id='1001' starttime='2010-05-01T12:00:00' tablename='Epsilon'><description type='Holdem' stakes='No Limit ($0.05/$0.10)'/>
<players dealer='6'><player seat='1' nickname='Ann' balance='10'/><player seat='2' nickname='Bob' balance='6'/><player seat='4' nickname='Cid' balance='8'/><player seat='6' nickname='Dan' balance='10'/></players>
<event type='SMALL_BLIND' player='1' amount='0.05'/><event type='BIG_BLIND' player='2' amount='0.10'/><cards type='HOLE' player='2' cards='Ah,Jd'/>
<event type='RAISE' player='4' amount='0.30'/><event type='FOLD' player='6'/><event type='FOLD' player='1'/><event type='CALL' player='2' amount='0.20'/>
<cards type='COMMUNITY' cards='2c,7d,Jh'/><event type='CHECK' player='2'/><event type='BET' player='4' amount='0.40'/><event type='RAISE' player='2' amount='1.20'/><event type='CALL' player='4' amount='0.80'/>
<cards type='COMMUNITY' cards='Qs'/><event type='BET' player='2' amount='2'/><event type='CALL' player='4' amount='2'/>
<cards type='COMMUNITY' cards='3c'/><event type='CHECK' player='2'/><event type='ALL_IN' player='4' amount='4.50'/><event type='ALL_IN' player='2' amount='2.50'/>
<cards type='SHOWN' player='2' cards='Ah,Jd'/><cards type='SHOWN' player='4' cards='7s,7c'/><winner player='4' amount='12.05'/></game>",
            ["Microgaming"] = @"<Game id='1001' date='2010-05-01 12:00:00' tablename='Delta' stakes='0.05/0.10' type='NLHoldem' hero='Bob'>
<Seat num='1' name='Ann' balance='10'/><Seat num='2' name='Bob' balance='6' cards='Ah Jd'/><Seat num='4' name='Cid' balance='8'/><Seat num='6' name='Dan' balance='10' dealer='true'/>
<Street name='Preflop'><Action seat='1' type='SmallBlind' value='0.05'/><Action seat='2' type='BigBlind' value='0.10'/><Action seat='4' type='Raise' value='0.30'/>
<Action seat='6' type='Fold'/><Action seat='1' type='Fold'/><Action seat='2' type='Call' value='0.20'/></Street>
<Street name='Flop' cards='2c 7d Jh'><Action seat='2' type='Check'/><Action seat='4' type='Bet' value='0.40'/><Action seat='2' type='Raise' value='1.20'/><Action seat='4' type='Call' value='0.80'/></Street>
<Street name='Turn' cards='Qs'><Action seat='2' type='Bet' value='2'/><Action seat='4' type='Call' value='2'/></Street>
<Street name='River' cards='3c'><Action seat='2' type='Check'/><Action seat='4' type='AllIn' value='4.50'/><Action seat='2' type='AllIn' value='2.50'/></Street>
<Showdown><Seat num='2' cards='Ah Jd'/><Seat num='4' cards='7s 7c' won='12.05'/></Showdown></Game>",
            ["Everest"] = @"<hand id='1001' time='2010-05-01 12:00:00' table='Eta' game='holdem no limit' blinds='0.05/0.10' hero='Bob'>
<seat position='1' name='Ann' chips='10'/><seat position='2' name='Bob' chips='6'/><seat position='4' name='Cid' chips='8'/><seat position='6' name='Dan' chips='10'/><button position='6'/>
<event type='smallblind' position='1' amount='0.05'/><event type='bigblind' position='2' amount='0.10'/><hole position='2' cards='Ah Jd'/>
<event type='raise' position='4' amount='0.30'/><event type='fold' position='6'/><event type='fold' position='1'/><event type='call' position='2' amount='0.20'/>
<board cards='2c 7d Jh'/><event type='check' position='2'/><event type='bet' position='4' amount='0.40'/><event type='raise' position='2' amount='1.20'/><event type='call' position='4' amount='0.80'/>
<board cards='Qs'/><event type='bet' position='2' amount='2'/><event type='call' position='4' amount='2'/>
<board cards='3c'/><event type='check' position='2'/><event type='allin' position='4' amount='4.50'/><event type='allin' position='2' amount='2.50'/>
<show position='2' cards='Ah Jd'/><show position='4' cards='7s 7c'/><win position='4' amount='12.05'/></hand>",
            ["Boss"] = @"Boss Poker Game #1001: Hold'em NL 0.05/0.10 - Table Zeta - 2010-05-01 12:00:00
Seat 1: Ann 10
Seat 2: Bob 6
Seat 4: Cid 8
Seat 6: Dan 10 (dealer)
Ann - small blind 0.05
Bob - big blind 0.10
Bob - dealt Ah Jd
Cid - raise 0.30
Dan - fold
Ann - fold
Bob - call 0.20
FLOP: 2c 7d Jh
Bob - check
Cid - bet 0.40
Bob - raise 1.20
Cid - call 0.80
TURN: Qs
Bob - bet 2
Cid - call 2
RIVER: 3c
Bob - check
Cid - allin 4.50
Bob - allin 2.50
Bob - shows Ah Jd
Cid - shows 7s 7c
Cid - wins 12.05"
        };

        /// <summary>
        /// Compares as lists (Mono enumerates enum arrays as their numbers).
        /// </summary>
        static void Eq<T>(IEnumerable<T> expected, IEnumerable<T> actual)
        {
            // ToList on both sides makes xUnit compare element by element in order, so a reordered
            // or shorter sequence fails.
            Assert.Equal(expected.ToList(), actual.ToList());
        }

        /// <summary>
        /// Reads a hand the way pnlTestEnvironment's Run does.
        /// </summary>
        static MineTable Read(string text)
        {
            // The table type comes from the text alone; the last theory expects Read to throw
            // NonFatalException for text that is no hand.
            MineTable table = MineTable.GetTableFromHandText(text, false);
            // The five XML-based table types are fed the actions GetActionSequence builds from the
            // whole text. The text formats go line by line, with blank lines skipped and each line
            // trimmed so a trailing carriage return from CRLF text is dropped.
            if (table.GetType().In(new Type[] { typeof(IPokerMineTable), typeof(MicroGamingMineTable), typeof(MergeMineTable), typeof(BossMineTable), typeof(EverestMineTable) }))
                foreach (TableAction action in table.GetActionSequence(text))
                    table.ProcessAction(action, false);
            else
                foreach (string line in text.Split('\n').Where(l => l.Trim() != ""))
                    table.ProcessLine(line.Trim(), false);
            // Positions, classes, net amounts and the other derived values are asserted after this
            // call, so it has to come after the last action.
            table.CurrentHand.FinalizeHand();
            return table;
        }

        /// <summary>
        /// Runs once per site and checks the same expected values each time, from seat order and
        /// stacks through every street's action classes to hand strength.
        /// </summary>
        [Theory]
        [InlineData("PokerStars"), InlineData("FullTilt"), InlineData("iPoker"), InlineData("Merge"), InlineData("Microgaming"), InlineData("Everest"), InlineData("Boss")]
        public void EachSiteFormatGivesTheSameHand(string site)
        {
            MineTable table = Read(Hands[site]);
            Hand hand = table.CurrentHand;
            // Shorthand for a player's record for this hand, looked up by name.
            Func<string, PlayerHand> p = name => hand.PlayersByName[name].CurrentHand;
            Assert.Equal((Sites)Enum.Parse(typeof(Sites), site), table.Site);
            Assert.Equal(1001, hand.HandNumber);
            Assert.Equal(new DateTime(2010, 5, 1, 12, 0, 0), hand.Date);
            Eq(new[] { 0.05m, 0.10m }, new[] { hand.SmallBlind, hand.BigBlind });
            // Players come out in seat order 1, 2, 4, 6; the sitting-out seat 5 of one format is
            // not among them.
            Eq(new[] { "Ann", "Bob", "Cid", "Dan" }, hand.Players.Select(x => x.Name));
            Eq(new[] { ExactPreflopPosition.SmallBlind, ExactPreflopPosition.BigBlind, ExactPreflopPosition.UnderTheGun, ExactPreflopPosition.Button },
                hand.Players.Select(x => x.CurrentHand.ExactPosition));
            // Distance counts occupied seats back from the button: button 0, UTG 1, big blind 2,
            // small blind 3.
            Eq(new[] { 3, 2, 1, 0 }, hand.Players.Select(x => x.CurrentHand.DistanceFromButton));
            Eq(new[] { 10m, 6m, 8m, 10m }, hand.Players.Select(x => x.Stack));
            // The UTG player's cards are asserted for every format, though most formats give them
            // only at showdown.
            Eq(new[] { "Bob", "Ah Jd", "7s 7c" }, new[] { hand.HeroName, hand.HeroCards, hand.PlayersByName["Cid"].MyHoleCards });
            Eq(new[] { "2c 7d Jh", "Qs", "3c" }, new[] { hand.FlopBoard, hand.TurnBoard, hand.RiverBoard });
            // Pot: the dead small blind 0.05, plus 6 from each of hero and the UTG player once the
            // returned 2 is taken off the 4.50 shove, gives 12.05.
            Assert.Equal(12.05m, hand.PotSize);
            // Hero puts in 0.10 + 0.20, then 1.20, 2 and 2.50, which is 6 in all, and loses it.
            // The UTG player puts in the same 6 and collects 12.05, so nets +6.05. The small blind
            // loses only its blind.
            Eq(new[] { -0.05m, -6m, 6.05m, 0m }, hand.Players.Select(x => x.CurrentHand.Stats.NetAmount));
            // Two players reached each of the flop, turn and river.
            Eq(new[] { 2, 2, 2 }, new[] { hand.PlayersSawFlop, hand.PlayersSawTurn, hand.PlayersSawRiver });
            // The small blind's preflop fold comes out as None.
            Eq(new[] { PF.PostSmall, PF.None }, p("Ann").PreFlopActions.Select(a => a.MyAction));
            // Hero called a raise after posting the big blind; this model classes that as
            // ColdCallRaise.
            Eq(new[] { PF.PostBig, PF.ColdCallRaise }, p("Bob").PreFlopActions.Select(a => a.MyAction));
            Eq(new[] { PF.OpenRaise }, p("Cid").PreFlopActions.Select(a => a.MyAction));
            // Flop: the 0.40 bet goes into a 0.65 pot (0.30 + 0.30 + 0.05) and is classed
            // MediumBet; hero's raise to 1.20 after checking is CheckPotRaise.
            Eq(new[] { PO.Check, PO.CheckPotRaise }, p("Bob").FlopActions.Select(a => a.MyAction));
            Eq(new[] { PO.MediumBet, PO.MediumBetCall }, p("Cid").FlopActions.Select(a => a.MyAction));
            // Turn: 2 into a pot of 3.05 is again MediumBet, and calling it gives CallMediumBet.
            Eq(new[] { PO.MediumBet }, p("Bob").TurnActions.Select(a => a.MyAction));
            Eq(new[] { PO.CallMediumBet }, p("Cid").TurnActions.Select(a => a.MyAction));
            // On the river hero checks and then calls the shove, classed CheckCallMediumBet. The
            // raiser's shove is checked only through MyReaction, which is Bet.
            Eq(new[] { PO.Check, PO.CheckCallMediumBet }, p("Bob").RiverActions.Select(a => a.MyAction));
            Eq(new[] { TableActions.Bet }, p("Cid").RiverActions.Select(a => a.MyReaction));
            // IsAllIn is indexed by street, with 3 the river; the UTG player acts after hero on
            // the flop and so is in position.
            Assert.True(p("Cid").IsAllIn[3] && p("Bob").IsAllIn[3] && p("Cid").IsLastPreflopRaiser && p("Cid").FlopActions[0].IsInPosition);
            // ShowedDown counts 1 for each player who showed; the small blind folded preflop and
            // counts 0.
            Eq(new[] { 1, 1, 0 }, new[] { p("Bob").Stats.ShowedDown, p("Cid").Stats.ShowedDown, p("Ann").Stats.ShowedDown });
            // AJ on 2c 7d Jh is top pair with the best kicker and 77 there is the middle set. Once
            // the Qs comes, hero's jacks are the middle pair on the river board.
            Eq(new[] { HandClassifications.TopPairTopKicker, HandClassifications.MidSet, HandClassifications.MiddlePair },
                new[] { p("Bob").FlopHandClassification, p("Cid").FlopHandClassification, p("Bob").RiverHandClassification });
            // The enemy is the one opponent hero met after the flop.
            Assert.Equal("Cid", p("Bob").EnemyPlayer.Name);
            // Effective stacks are in big blinds. The smaller stack, 6 over 0.10, gives 60
            // preflop; the 5.70 left after 0.30 each preflop gives 57 on the flop.
            Eq(new[] { 60m, 57m, 57m }, new[] { p("Bob").EffectiveStack[0], p("Bob").EffectiveStack[1], hand.FlopEffectiveStack });
            // Hero's check-raise counts as implicit strength, yet the set still rates above top
            // pair.
            Assert.True(p("Bob").IsFlopImplicitStrength && p("Cid").FlopHandStrength > p("Bob").FlopHandStrength);
        }

        /// <summary>
        /// The replayer path processes the whole text in one call, and the hand is then finalized a
        /// second time; pot, net and action classes must come out as in the line-by-line path, not
        /// counted twice.
        /// </summary>
        [Fact]
        public void ReplayerPathAndASecondFinalizeGiveTheSameHand()
        {
            MineTable table = MineTable.GetTableFromHandText(Hands["iPoker"], false);
            table.ProcessEntireHandHistory(Hands["iPoker"]);
            table.CurrentHand.FinalizeHand();
            PlayerHand bob = table.CurrentHand.PlayersByName["Bob"].CurrentHand;
            Assert.Equal(12.05m, table.CurrentHand.PotSize);
            Assert.Equal(-6m, bob.Stats.NetAmount);
            Eq(new[] { PF.PostBig, PF.ColdCallRaise }, bob.PreFlopActions.Select(a => a.MyAction));
            // River amounts stay as written: the full 4.50 shove, not the 2.50 left after the
            // uncalled 2 is returned. The filter drops the check's zero.
            Eq(new[] { 4.50m, 2.50m }, table.CurrentHand.GetActions(ActionStreets.River).Where(a => a.Amount > 0).Select(a => a.Amount));
        }

        /// <summary>
        /// A six-handed hand with a limp, an open raise, a 3-bet and a cold call, then a flop bet
        /// that nobody calls.
        /// </summary>
        [Fact]
        public void SixHandedPreflopClassesPositionsAndUncalledBet()
        {
            // The button is seat 3, so P4 and P5 post the blinds and P6 acts first.
            string text = @"PokerStars Hand #2002: Hold'em No Limit ($0.05/$0.10 USD) - 2010/05/02 10:00:00 ET
Table 'Beta' 6-max Seat #3 is the button
Seat 1: P1 ($10 in chips)
Seat 2: P2 ($10 in chips)
Seat 3: P3 ($10 in chips)
Seat 4: P4 ($10 in chips)
Seat 5: P5 ($10 in chips)
Seat 6: P6 ($10 in chips)
P4: posts small blind $0.05
P5: posts big blind $0.10
*** HOLE CARDS ***
P6: calls $0.10
P1: raises $0.30 to $0.40
P2: raises $0.80 to $1.20
P3: calls $1.20
P4: folds
P5: folds
P6: calls $1.10
P1: calls $0.80
*** FLOP *** [Kd 8s 3c]
P6: checks
P1: checks
P2: bets $2
P3: folds
P6: folds
P1: folds
Uncalled bet ($2) returned to P2
P2 collected $4.95 from pot";
            Hand hand = Read(text).CurrentHand;
            Func<string, PlayerHand> p = name => hand.PlayersByName[name].CurrentHand;
            // Counting from the button: P6 is UTG, P1 MiddlePositionThree, P2 cutoff, P3 button
            // and P4 small blind.
            Eq(new[] { ExactPreflopPosition.UnderTheGun, ExactPreflopPosition.MiddlePositionThree, ExactPreflopPosition.Cutoff, ExactPreflopPosition.Button, ExactPreflopPosition.SmallBlind },
                new[] { "P6", "P1", "P2", "P3", "P4" }.Select(n => p(n).ExactPosition));
            // P6 limps first in and later calls the 3-bet, classed OpenLimp then LimpCall.
            Eq(new[] { PF.OpenLimp, PF.LimpCall }, p("P6").PreFlopActions.Select(a => a.MyAction));
            // P1 opens to 0.40 and later calls the 3-bet.
            Eq(new[] { PF.OpenRaise, PF.OpenRaiseCall }, p("P1").PreFlopActions.Select(a => a.MyAction));
            // P2's re-raise over P1's open is the 3-bet, which P3 then calls cold.
            Eq(new[] { PF.ThreeBet }, p("P2").PreFlopActions.Select(a => a.MyAction));
            Eq(new[] { PF.ColdCallThreeBet }, p("P3").PreFlopActions.Select(a => a.MyAction));
            // Nobody acted before P6, so the action was folded to it; P1 faced the limp, so it was
            // not.
            Assert.True(p("P6").IsFoldedToPreflop && !p("P1").IsFoldedToPreflop && p("P2").IsLastPreflopRaiser);
            // P1 raised to 0.40, which is 4 big blinds and 4 times the 0.10 it faced; P2 raised to
            // 1.20, which is 3 times 0.40.
            Eq(new[] { 4m, 4m, 3m }, new[] { p("P1").OpenRaiseSize, p("P1").PreflopRaiseRatio, p("P2").PreflopRaiseRatio });
            Eq(new[] { PO.SmallBet }, p("P2").FlopActions.Select(a => a.MyAction));
            Eq(new[] { PO.None }, p("P3").FlopActions.Select(a => a.MyAction));
            // The 2 flop bet equals 20 big blinds.
            Assert.Equal(20m, p("P2").BetSize[1]);
            // The uncalled 2 goes back, leaving 1.20 from each of four players plus the 0.05 and
            // 0.10 blinds, 4.95. P2 nets 4.95 minus its own 1.20, which is 3.75.
            Eq(new[] { 4.95m, 3.75m }, new[] { hand.PotSize, p("P2").Stats.NetAmount });
            Assert.Equal("Short", hand.GameSize);
            // Four players saw the flop, so it is multiway; nobody showed, so the hand has no
            // showdown.
            Assert.True(p("P2").IsMultiway[1] && p("P6").IsFlopImplicitWeakness && !hand.IsShowdown);
            // Without shown cards the flop class comes from the actions. P1 checked and folded and
            // is classed ImplicitWeakness, while P2's bet leaves Unknown.
            Eq(new[] { HandClassifications.ImplicitWeakness, HandClassifications.Unknown }, new[] { p("P1").FlopHandClassification, p("P2").FlopHandClassification });
        }

        /// <summary>
        /// Classify takes hole cards and a board of three to five cards, and also returns straight
        /// outs through its out parameter; the outs column is checked on every row.
        /// </summary>
        [Theory]
        [InlineData("Ah Jd", "2c 7d Jh", HandClassifications.TopPairTopKicker, 0)]
        [InlineData("Ah 9c", "9d 9s 4h", HandClassifications.TripsTopKicker, 0)]
        [InlineData("As Ad", "Kh 7c 2d", HandClassifications.AA_Overpair, 0)]
        [InlineData("Ks Kd", "Ac 8d 3s", HandClassifications.KK_Underpair, 0)]
        [InlineData("Kd 7s", "Ks 7c 2d", HandClassifications.TopTwoPair, 0)]
        [InlineData("8s 8d", "Kh Kd 8c", HandClassifications.FullHouse, 0)]
        [InlineData("Js Jd", "Jh 7c 7d 2s", HandClassifications.NutFullHouse, 0)]
        [InlineData("Qh 3h", "Ah 9h 4h 2s", HandClassifications.HighFlush, 0)]
        [InlineData("6c 4c", "5d 7h 8s Kc 2d", HandClassifications.LowStraight, 0)]
        [InlineData("Ad Kc", "Qs 8h 3d Jc 4s", HandClassifications.AHighTwoOvers, 0)]
        [InlineData("9h 8h", "Th 7h 2c", HandClassifications.ComboDraw, 8)]
        [InlineData("Kc Qd", "Jh Ts 2c", HandClassifications.TwoOversAndStraightDraw, 8)]
        [InlineData("Ah 5h", "Kh 9h 2c", HandClassifications.NutFlushDraw, 0)]
        [InlineData("Ah 7h", "As 9h 2h", HandClassifications.TopPairAndFlushDraw, 0)]
        [InlineData("Tc 8d", "Qs Jh 2c 5d", HandClassifications.InsideStraightDraw, 4)]
        public void MadeHandsAndDrawsAreClassified(string hole, string board, HandClassifications expected, int outs)
        {
            int straightOuts;
            Assert.Equal(expected, HandEvaluator.Classify(hole, board, out straightOuts));
            // Open-ended draws count 8 outs: 9h8h on Th7h2c needs a 6 or J, and KQ on JT2 needs an
            // A or 9. The gutshot Tc8d on QsJh2c5d needs a 9, giving 4. Rows without a straight
            // draw give 0.
            Assert.Equal(outs, straightOuts);
        }

        /// <summary>
        /// Fixed values for hand strength, short hole-card names, hole-card classes and stack size
        /// classes.
        /// </summary>
        [Fact]
        public void StrengthAndHoleCardClassesFollowTheirRules()
        {
            // AA on K72: beaten by 3 sets and 3 two pairs (36 holdings), ties the other aces (1), of 1081.
            Assert.Equal(97m, HandEvaluator.GetStrength("As Ad", "Kh 7c 2d"));
            // ToShortString writes the rank letters, then s for suited or o for offsuit, with no
            // letter for a pair. Four cards in two suited pairs end in ds.
            Eq(new[] { "AKs", "QQ", "72o", "AKQJds" }, new[] { "Ah Kh", "Qs Qd", "7c 2d", "Ah Kh Qd Jd" }.Select(c => new Cards(c).ToShortString()));
            // HoleCardsClass takes the short form, as produced above.
            Eq(new[] { HolecardClassifications.Premium, HolecardClassifications.Speculative, HolecardClassifications.Weak },
                new[] { "AKo", "65s", "72o" }.Select(HandEvaluator.HoleCardsClass));
            // GetStackSize maps 4, 100 and 200 to Micro, FullStack and DeepStack.
            Eq(new[] { StackSizes.Micro, StackSizes.FullStack, StackSizes.DeepStack }, new[] { 4m, 100m, 200m }.Select(HandEvaluator.GetStackSize));
        }

        /// <summary>
        /// One BoardTextures object is created from the flop and then updated with the turn and
        /// river boards in order; creating one from a five-card board, as below, fills every street
        /// at once.
        /// </summary>
        [Fact]
        public void BoardTexturesPerStreetAsTheTextureTestBuildsThem()
        {
            BoardTextures bt = BoardTexture.CreateBoardTexture("Ah Kd Kc");
            bt.UpdateTexture("Ah Kd Kc Qd");
            bt.UpdateTexture("Ah Kd Kc Qd Jd");
            // Sorted high, the flop is A K K, and the river board's third card is still K.
            Eq(new[] { HighCard.Ace, HighCard.King, HighCard.King, HighCard.King }, new[] { bt.flopHighCard, bt.flopSecondHighCard, bt.flopThirdHighCard, bt.riverThirdHighCard });
            // Flop suits h, d and c give no flush draw; Qd makes two diamonds on the turn and Jd
            // three on the river.
            Eq(new object[] { FlopBoardPairings.Paired, BoardPairings.OnePair, FlushDraws.None, FlushDraws.Two, FlushDraws.Three },
                new object[] { bt.FlopBoardPairing, bt.DetailTurnBoardPairing, bt.flopflushDraw, bt.TurnflushDraw, bt.RiverflushDraw });
            // Distinct straight cards grow from A K to A K Q to A K Q J.
            Eq(new[] { StraightDraws.Two, StraightDraws.Three, StraightDraws.Four }, new[] { bt.DetailFlopStraightDraw, bt.DetailTurnStraightDraw, bt.DetailRiverStraightDraw });
            bt = BoardTexture.CreateBoardTexture("9s 9h 9d 2s 2c");
            // Trip nines on the flop stay trips on the turn and become a full house with the
            // second deuce.
            Eq(new object[] { FlopBoardPairings.Trips, BoardPairings.Trips, BoardPairings.FullHouse, HighCard.None, StraightDraws.None },
                new object[] { bt.FlopBoardPairing, bt.DetailTurnBoardPairing, bt.DetailRiverBoardPairing, bt.flopHighCard, bt.DetailFlopStraightDraw });
            bt = BoardTexture.CreateBoardTexture("5h 6h 7h 8h 9c");
            // 5 6 7 of hearts, then 8h, then 9c give three, four and five connected cards, and
            // four hearts on the river.
            Eq(new object[] { StraightDraws.Three, StraightDraws.Four, StraightDraws.Five, FlushDraws.Four },
                new object[] { bt.DetailFlopStraightDraw, bt.DetailTurnStraightDraw, bt.DetailRiverStraightDraw, bt.RiverflushDraw });
        }

        /// <summary>
        /// Each text must be refused with a NonFatalException whose message holds the given phrase;
        /// the third text is XML cut off before its closing tag.
        /// </summary>
        [Theory]
        [InlineData("", "no hand history")]
        [InlineData("Hello, this is a shopping list", "no hand history of a known site")]
        [InlineData("<hand id='1'><seat position='1' name='A' chips='1'/>", "not well-formed XML")]
        public void TextThatIsNoHandIsRefusedWithAClearMessage(string text, string message)
        {
            // Assert.Throws covers the whole Read call, so the refusal may come from any of its
            // steps.
            NonFatalException ex = Assert.Throws<NonFatalException>(() => Read(text));
            Assert.Contains(message, ex.Message);
        }
    }
}

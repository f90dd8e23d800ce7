using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using TA = RennoRio.Business.TableActions;

namespace RennoRio.Business.Tables
{
    /// <summary>
    /// iPoker, XML: &lt;session&gt;&lt;general&gt;&lt;nickname&gt;hero&lt;/nickname&gt;&lt;/general&gt;&lt;game gamecode="n"&gt;
    /// &lt;general&gt; with &lt;startdate&gt;yyyy-mm-dd hh:mm:ss, &lt;tablename&gt;, &lt;gametype&gt;Holdem NL $sb/$bb and
    /// &lt;players&gt;&lt;player seat="" name="" chips="$x" dealer="1|0" win="$x"/&gt;; then &lt;round no="0..4"&gt;
    /// (blinds, preflop, flop, turn, river) holding &lt;cards type="Pocket" player=""&gt;HA DK&lt;/cards&gt; (suit first;
    /// "X X" hidden), &lt;cards type="Flop|Turn|River"&gt;, and &lt;action player="" type="" sum="$x"/&gt; with sum the
    /// chips put in and type 0 fold, 1 small blind, 2 big blind, 3 call, 4 check, 5 bet, 7 all-in, 15 ante, 23 raise.
    /// </summary>
    public class IPokerMineTable : MineTable
    {
        static readonly Dictionary<string, TA> Types = new Dictionary<string, TA>
        { { "0", TA.Fold }, { "1", TA.PostSmallBlind }, { "2", TA.PostBigBlind }, { "3", TA.Call }, { "4", TA.Check }, { "5", TA.Bet }, { "7", TA.AllInRaise }, { "15", TA.StartHand }, { "23", TA.Raise } };

        public IPokerMineTable() { Site = Sites.iPoker; }

        protected override bool IsSequence { get { return true; } }

        public override List<TableAction> GetActionSequence(string text)
        {
            NewHand(text);
            XElement root = Xml(text), game = root.Element("game"), general = game.Element("general");
            string hero = (string)root.Element("general")?.Element("nickname") ?? "";
            string type = (string)general.Element("gametype") ?? "";
            ReadHeader(A(game, "gamecode"), type, (string)general.Element("startdate") ?? "", type);
            CurrentHand.Table.Name = (string)general.Element("tablename");
            foreach (XElement p in general.Element("players").Elements("player"))
            {
                TablePlayer player = AddSeat(int.Parse(A(p, "seat")), A(p, "name"), Money(A(p, "chips")));
                if (A(p, "dealer") == "1") CurrentHand.ButtonSeat = player.Seat;
                AddWin(player, Money(A(p, "win")));
            }
            List<TableAction> actions = new List<TableAction>();
            foreach (XElement e in game.Elements("round").Elements())
            {
                TablePlayer player = PlayersByName.ContainsKey(A(e, "player")) ? PlayersByName[A(e, "player")] : null;
                if (e.Name == "cards" && A(e, "type") == "Pocket") SetCards(player, e.Value, player != null && player.Name == hero);
                else if (e.Name == "cards") AddBoard(e.Value);
                else if (e.Name == "action") actions.Add(NewAction(player, Types, A(e, "type"), A(e, "sum"), e.ToString()));
            }
            return actions.Where(a => a != null).ToList();
        }
    }

    /// <summary>
    /// Merge, XML: &lt;game id="n" starttime="yyyy-mm-ddThh:mm:ss" tablename=""&gt;&lt;description type="Holdem"
    /// stakes="No Limit ($sb/$bb)"/&gt;&lt;players dealer="seat"&gt;&lt;player seat="" nickname="" balance=""/&gt;...
    /// then in order: &lt;event type="SMALL_BLIND|BIG_BLIND|ANTE|FOLD|CHECK|CALL|BET|RAISE|ALL_IN" player="seat"
    /// amount="chips put in"/&gt;, &lt;cards type="HOLE" (the hero's) | "SHOWN" player="seat" cards="Ah,Kd"/&gt;,
    /// &lt;cards type="COMMUNITY" cards="new board cards"/&gt; (starts the next street), &lt;winner player="seat" amount=""/&gt;.
    /// </summary>
    public class MergeMineTable : MineTable
    {
        static readonly Dictionary<string, TA> Types = new Dictionary<string, TA>
        { { "SMALL_BLIND", TA.PostSmallBlind }, { "BIG_BLIND", TA.PostBigBlind }, { "ANTE", TA.StartHand }, { "FOLD", TA.Fold }, { "CHECK", TA.Check },
          { "CALL", TA.Call }, { "BET", TA.Bet }, { "RAISE", TA.Raise }, { "ALL_IN", TA.AllInRaise } };

        public MergeMineTable() { Site = Sites.Merge; }

        protected override bool IsSequence { get { return true; } }

        public override List<TableAction> GetActionSequence(string text)
        {
            NewHand(text);
            XElement game = Xml(text), description = game.Element("description"), players = game.Element("players");
            ReadHeader(A(game, "id"), A(description, "stakes"), A(game, "starttime"), A(description, "type") + " " + A(description, "stakes"));
            CurrentHand.Table.Name = A(game, "tablename");
            CurrentHand.ButtonSeat = int.Parse(A(players, "dealer"));
            foreach (XElement p in players.Elements("player"))
                AddSeat(int.Parse(A(p, "seat")), A(p, "nickname"), Money(A(p, "balance")));
            List<TableAction> actions = new List<TableAction>();
            foreach (XElement e in game.Elements())
            {
                TablePlayer player = BySeat(A(e, "player"));
                if (e.Name == "event") actions.Add(NewAction(player, Types, A(e, "type"), A(e, "amount"), e.ToString()));
                else if (e.Name == "cards" && A(e, "type") == "COMMUNITY") AddBoard(A(e, "cards"));
                else if (e.Name == "cards") SetCards(player, A(e, "cards"), A(e, "type") == "HOLE");
                else if (e.Name == "winner") AddWin(player, Money(A(e, "amount")));
            }
            return actions.Where(a => a != null).ToList();
        }
    }

    /// <summary>
    /// MicroGaming, XML: &lt;Game id="n" date="yyyy-mm-dd hh:mm:ss" tablename="" stakes="sb/bb" type="NLHoldem" hero=""&gt;,
    /// &lt;Seat num="" name="" balance="" dealer="true" cards="hero's cards"/&gt;..., &lt;Street name="Preflop|Flop|Turn|River"
    /// cards="new board cards"&gt;&lt;Action seat="" type="SmallBlind|BigBlind|Ante|Fold|Check|Call|Bet|Raise|AllIn"
    /// value="chips put in"/&gt;...&lt;/Street&gt;, &lt;Showdown&gt;&lt;Seat num="" cards="" won=""/&gt;&lt;/Showdown&gt;.
    /// </summary>
    public class MicroGamingMineTable : MineTable
    {
        static readonly Dictionary<string, TA> Types = new Dictionary<string, TA>
        { { "SmallBlind", TA.PostSmallBlind }, { "BigBlind", TA.PostBigBlind }, { "Ante", TA.StartHand }, { "Fold", TA.Fold }, { "Check", TA.Check },
          { "Call", TA.Call }, { "Bet", TA.Bet }, { "Raise", TA.Raise }, { "AllIn", TA.AllInRaise } };

        public MicroGamingMineTable() { Site = Sites.Microgaming; }

        protected override bool IsSequence { get { return true; } }

        public override List<TableAction> GetActionSequence(string text)
        {
            NewHand(text);
            XElement game = Xml(text);
            ReadHeader(A(game, "id"), A(game, "stakes"), A(game, "date"), A(game, "type"));
            CurrentHand.Table.Name = A(game, "tablename");
            foreach (XElement s in game.Elements("Seat"))
            {
                TablePlayer player = AddSeat(int.Parse(A(s, "num")), A(s, "name"), Money(A(s, "balance")));
                if (A(s, "dealer") == "true") CurrentHand.ButtonSeat = player.Seat;
                SetCards(player, A(s, "cards"), player.Name == A(game, "hero"));
            }
            List<TableAction> actions = new List<TableAction>();
            foreach (XElement street in game.Elements("Street"))
            {
                if (A(street, "cards") != "") AddBoard(A(street, "cards"));
                actions.AddRange(street.Elements("Action").Select(a => NewAction(BySeat(A(a, "seat")), Types, A(a, "type"), A(a, "value"), a.ToString())));
            }
            foreach (XElement s in game.Elements("Showdown").Elements("Seat"))
            {
                SetCards(BySeat(A(s, "num")), A(s, "cards"), false);
                AddWin(BySeat(A(s, "num")), Money(A(s, "won")));
            }
            return actions.Where(a => a != null).ToList();
        }
    }

    /// <summary>
    /// Everest, XML: &lt;hand id="n" time="yyyy-mm-dd hh:mm:ss" table="" game="holdem no limit" blinds="sb/bb" hero=""&gt;
    /// with, in order, &lt;seat position="" name="" chips=""/&gt;, &lt;button position=""/&gt;, &lt;event type="smallblind|bigblind|
    /// ante|fold|check|call|bet|raise|allin" position="" amount="chips put in"/&gt;, &lt;hole position="" cards=""/&gt;,
    /// &lt;board cards="new board cards"/&gt; (starts the next street), &lt;show position="" cards=""/&gt;, &lt;win position="" amount=""/&gt;.
    /// </summary>
    public class EverestMineTable : MineTable
    {
        static readonly Dictionary<string, TA> Types = new Dictionary<string, TA>
        { { "smallblind", TA.PostSmallBlind }, { "bigblind", TA.PostBigBlind }, { "ante", TA.StartHand }, { "fold", TA.Fold }, { "check", TA.Check },
          { "call", TA.Call }, { "bet", TA.Bet }, { "raise", TA.Raise }, { "allin", TA.AllInRaise } };

        public EverestMineTable() { Site = Sites.Everest; }

        protected override bool IsSequence { get { return true; } }

        public override List<TableAction> GetActionSequence(string text)
        {
            NewHand(text);
            XElement hand = Xml(text);
            ReadHeader(A(hand, "id"), A(hand, "blinds"), A(hand, "time"), A(hand, "game"));
            CurrentHand.Table.Name = A(hand, "table");
            List<TableAction> actions = new List<TableAction>();
            foreach (XElement e in hand.Elements())
            {
                TablePlayer player = BySeat(A(e, "position"));
                switch (e.Name.LocalName)
                {
                    case "seat": AddSeat(int.Parse(A(e, "position")), A(e, "name"), Money(A(e, "chips"))); break;
                    case "button": CurrentHand.ButtonSeat = int.Parse(A(e, "position")); break;
                    case "event": actions.Add(NewAction(player, Types, A(e, "type"), A(e, "amount"), e.ToString())); break;
                    case "hole": SetCards(player, A(e, "cards"), player != null && player.Name == A(hand, "hero")); break;
                    case "board": AddBoard(A(e, "cards")); break;
                    case "show": SetCards(player, A(e, "cards"), false); break;
                    case "win": AddWin(player, Money(A(e, "amount"))); break;
                }
            }
            return actions.Where(a => a != null).ToList();
        }
    }

    /// <summary>
    /// Boss, text, one item a line: "Boss Poker Game #n: Hold'em NL sb/bb - Table name - yyyy-mm-dd hh:mm:ss",
    /// "Seat n: name stack" (" (dealer)" for the button), "FLOP: cards" / "TURN: card" / "RIVER: card", and
    /// "name - verb [amount|cards]" with verbs small blind, big blind, ante, fold, check, call, bet, raise, allin
    /// (amount = chips put in), dealt (the hero's cards), shows, wins.
    /// </summary>
    public class BossMineTable : MineTable
    {
        static readonly Dictionary<string, TA> Types = new Dictionary<string, TA>
        { { "small blind", TA.PostSmallBlind }, { "big blind", TA.PostBigBlind }, { "ante", TA.StartHand }, { "fold", TA.Fold }, { "check", TA.Check },
          { "call", TA.Call }, { "bet", TA.Bet }, { "raise", TA.Raise }, { "allin", TA.AllInRaise } };

        public BossMineTable() { Site = Sites.Boss; }

        protected override bool IsSequence { get { return true; } }

        public override List<TableAction> GetActionSequence(string text)
        {
            NewHand(text);
            List<TableAction> actions = new List<TableAction>();
            foreach (string line in text.Split('\n').Select(l => l.Trim()))
            {
                Match m;
                if (line.StartsWith("Boss Poker Game #"))
                {
                    ReadHeader(line, line, line, line);
                    CurrentHand.Table.Name = Regex.Match(line, @" - Table (.+?) - ").Groups[1].Value;
                }
                else if ((m = Regex.Match(line, @"^Seat (\d+): (.+) ([\d.,]+)( \(dealer\))?$")).Success)
                {
                    AddSeat(int.Parse(m.Groups[1].Value), m.Groups[2].Value, Money(m.Groups[3].Value));
                    if (m.Groups[4].Success) CurrentHand.ButtonSeat = int.Parse(m.Groups[1].Value);
                }
                else if ((m = Regex.Match(line, @"^(FLOP|TURN|RIVER): (.+)$")).Success)
                    AddBoard(m.Groups[2].Value);
                else if ((m = Regex.Match(line, @"^(.+?) - (small blind|big blind|[a-z]+) ?(.*)$")).Success && PlayersByName.ContainsKey(m.Groups[1].Value))
                {
                    TablePlayer player = PlayersByName[m.Groups[1].Value];
                    string verb = m.Groups[2].Value, rest = m.Groups[3].Value;
                    if (verb == "dealt" || verb == "shows") SetCards(player, rest, verb == "dealt");
                    else if (verb == "wins") AddWin(player, Money(rest));
                    else actions.Add(NewAction(player, Types, verb, rest, line));
                }
            }
            return actions.Where(a => a != null).ToList();
        }
    }
}

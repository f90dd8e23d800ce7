using System;
using System.Collections.Generic;
using System.Linq;
using RennoRio.Business.Tables;
using TA = RennoRio.Business.TableActions;
using TT = RennoRio.Business.TableTypes;
using GT = RennoRio.Business.GameTypes;

namespace RennoRio.Business
{
    /// <summary>
    /// The criterion families of a definition (see ReadDescription.Evaluation.cs for how their
    /// failures are weighed).
    /// </summary>
    public partial class ReadDescription
    {
        /// <summary>
        /// The criteria of one postflop street, gathered from the street's own properties.
        /// </summary>
        private sealed class StreetRules
        {
            public List<PostflopActions> Actions;
            public bool Exclusive, Manual, MustAct, MustNotAct, MustAI, Passive, Alpha, ImplicitStrength, ImplicitWeakness;
            public decimal MinBet, MaxBet, MinStrength, MaxStrength, MinEffective, MaxEffective;
            public int MinOuts, MaxOuts = 20;
            public List<bool> InPosition, Multiway;
            public List<HandClassifications> Hands;
            public List<PreviousPostflopAction> Previous;
            public List<PlayerActionFilterCollection> Filters;

            /// <summary>
            /// Board pairing, flush draws, high, second and third card, straight draws: the allowed names.
            /// </summary>
            public List<string>[] Board;

            public bool IsActionSet { get { return Actions.Count > 0 && !Actions.Contains(PostflopActions.All); } }
            public bool IsEffectiveSet { get { return MinEffective > 0 || MaxEffective < 9999; } }
            public bool IsStrengthSet { get { return MinStrength > 0 || MaxStrength < 100; } }
            public bool IsOutsSet { get { return MinOuts > 0 || MaxOuts < 20; } }
            public bool IsBoardSet { get { return Board.Any(b => b.Count > 0); } }

            /// <summary>
            /// Criteria on the player's own actions, on his cards, on anything.
            /// </summary>
            public bool IsOwnActionSet { get { return IsActionSet || Manual || MustAct || MustNotAct || MustAI || Passive || Filters.Count > 0; } }
            public bool IsCardsSet { get { return IsRangeSet || IsStrengthSet || IsOutsSet; } }
            public bool IsAnySet
            {
                get { return IsOwnActionSet || IsCardsSet || Alpha || InPosition.Count > 0 || Multiway.Count > 0 || IsEffectiveSet || Previous.Count > 0 || IsBoardSet; }
            }

            /// <summary>
            /// A range is set unless it is empty without implicit flags, or holds every class the editor offers.
            /// </summary>
            public bool IsRangeSet
            {
                get { return (Hands.Count > 0 || ImplicitStrength || ImplicitWeakness) && !AllClasses.All(Hands.Contains); }
            }
        }

        private static readonly HandClassifications[] AllClasses = ((HandClassifications[])Enum.GetValues(typeof(HandClassifications)))
            .Where(c => c != HandClassifications.Unknown && c != HandClassifications.ImplicitStrength && c != HandClassifications.ImplicitWeakness).ToArray();

        private static List<string> Names<T>(IEnumerable<T> values)
        {
            return values.Select(v => v.ToString()).ToList();
        }

        private StreetRules RulesOf(int s)
        {
            return s == 1 ? new StreetRules
            {
                Actions = FlopActions, Exclusive = IsFlopActionsExclusive, Manual = IsManualFlopBet, MinBet = MinimumManualFlopBet, MaxBet = MaximumManualFlopBet,
                MustAct = IsMustActFlop, MustNotAct = IsMustNotActFlop, MustAI = IsMustAIFlop, Passive = IsPassiveFlop, InPosition = FlopInPosition, Multiway = FlopMultiway,
                Hands = FlopHands, ImplicitStrength = FlopImplicitStrength, ImplicitWeakness = FlopImplicitWeakness, MinStrength = FlopMinimumStrength, MaxStrength = FlopMaximumStrength,
                MinOuts = MinimumFlopStraightOuts, MaxOuts = MaximumFlopStraightOuts, MinEffective = MinimumEffectiveFlopStack, MaxEffective = MaximumEffectiveFlopStack,
                Previous = PreviousFlopActions, Filters = FlopActionFilters,
                Board = new[] { Names(FlopBoardPairing), Names(FlopFlushDraws), Names(FlopHighCard), Names(FlopSecondHighCard), Names(FlopThirdHighCard), Names(FlopStraightDraws) }
            } : s == 2 ? new StreetRules
            {
                Actions = TurnActions, Exclusive = IsTurnActionsExclusive, Manual = IsManualTurnBet, MinBet = MinimumManualTurnBet, MaxBet = MaximumManualTurnBet,
                MustAct = IsMustActTurn, MustNotAct = IsMustNotActTurn, MustAI = IsMustAITurn, Passive = IsPassiveTurn, Alpha = IsTurnAlpha, InPosition = TurnInPosition, Multiway = TurnMultiway,
                Hands = TurnHands, ImplicitStrength = TurnImplicitStrength, ImplicitWeakness = TurnImplicitWeakness, MinStrength = TurnMinimumStrength, MaxStrength = TurnMaximumStrength,
                MinOuts = MinimumTurnStraightOuts, MaxOuts = MaximumTurnStraightOuts, MinEffective = MinimumEffectiveTurnStack, MaxEffective = MaximumEffectiveTurnStack,
                Previous = PreviousTurnActions, Filters = TurnActionFilters,
                Board = new[] { Names(TurnBoardPairing), Names(TurnFlushDraws), Names(TurnHighCard), Names(TurnSecondHighCard), Names(TurnThirdHighCard), Names(TurnStraightDraws) }
            } : new StreetRules
            {
                Actions = RiverActions, Exclusive = IsRiverActionsExclusive, Manual = IsManualRiverBet, MinBet = MinimumManualRiverBet, MaxBet = MaximumManualRiverBet,
                MustAct = IsMustActRiver, MustNotAct = IsMustNotActRiver, MustAI = IsMustAIRiver, Passive = IsPassiveRiver, Alpha = IsRiverAlpha, InPosition = RiverInPosition, Multiway = RiverMultiway,
                Hands = RiverHands, ImplicitStrength = RiverImplicitStrength, ImplicitWeakness = RiverImplicitWeakness, MinStrength = RiverMinimumStrength, MaxStrength = RiverMaximumStrength,
                MinEffective = MinimumEffectiveRiverStack, MaxEffective = MaximumEffectiveRiverStack, Previous = PreviousRiverActions, Filters = RiverActionFilters,
                Board = new[] { Names(RiverBoardPairing), Names(RiverFlushDraws), Names(RiverHighCard), Names(RiverSecondHighCard), Names(RiverThirdHighCard), Names(RiverStraightDraws) }
            };
        }

        #region Helpers

        private static bool In(decimal value, decimal minimum, decimal maximum)
        {
            return value >= minimum && value <= maximum;
        }

        private static string Join<T>(IEnumerable<T> values)
        {
            return string.Join(", ", values.Select(v => DorbeRex.Business.NoteDefinitions.NoteFormatter.SplitName(v.ToString())));
        }

        private static string Num(decimal value)
        {
            return value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when the player's hole cards are known.
        /// </summary>
        private static bool IsKnown(PlayerHand p)
        {
            string cards = p.TablePlayer?.MyHoleCards;
            return !string.IsNullOrWhiteSpace(cards) && !cards.Contains("X");
        }

        private static bool IsPost(PreflopActions a)
        {
            return a == PreflopActions.PostSmall || a == PreflopActions.PostBig || a == PreflopActions.PostDead;
        }

        private static bool IsRaise(TableAction a)
        {
            return a.Action == TA.Bet || a.Action == TA.Raise || a.Action == TA.AllInRaise;
        }

        /// <summary>
        /// A player's table actions on a street (antes and dead money left out) with their classes.
        /// </summary>
        private static List<Tuple<TableAction, T>> Paired<T>(PlayerHand o, ActionStreets street, List<T> classes)
        {
            return o.GetTableActions(street).Where(a => a.Action != TA.StartHand).Zip(classes, Tuple.Create).ToList();
        }

        /// <summary>
        /// The player who made the last bet or raise on the street before the action at index;
        /// null when nobody did.
        /// </summary>
        private static TablePlayer Aggressor(Hand h, int index, ActionStreets street)
        {
            return h.Actions.LastOrDefault(a => a.Index < index && a.Street == street && IsRaise(a))?.Player;
        }

        /// <summary>
        /// True when the player meets one of the colour definitions: the embedded ones when given,
        /// else those of the model named in classes. fail tells why not ("" when he does).
        /// </summary>
        private static bool MeetsTypes(Evaluation e, List<string> classes, List<ColorDefinition> embedded, TablePlayer who, out string fail)
        {
            fail = "";
            if (classes.Count == 0 && embedded.Count == 0)
                return true;
            List<ColorDefinition> types = embedded.Count > 0 ? embedded : e.Colors.Where(c => classes.Contains(c.Description)).ToList();
            Player player = who?.Player;
            if (types.Count == 0)
                fail = "player types " + string.Join(", ", classes) + " are not known colour definitions";
            else if (player == null || player.HoldemCashStats.Count + player.HoldemTournamentStats.Count + player.OmahaCashStats.Count + player.OmahaTournamentStats.Count == 0)
                fail = "no statistics of " + (who?.Name ?? "the enemy") + " to test player types " + string.Join(", ", types);
            else if (!types.Any(t => t.IsStatsMeetCriteria(player)))
                fail = who.Name + " is none of the player types " + string.Join(", ", types);
            return fail == "";
        }

        #endregion

        #region Families

        /// <summary>
        /// Game (hold'em/Omaha; neither ticked = both), limit, table type and HEM game type (both
        /// ignored for TableTypes.ChipAssault, which the test environment sets for pasted hands),
        /// won/lost (Result), showdown, hero only / versus hero (the enemy is the hero), bystander
        /// (the player put no chips in voluntarily and did not see the flop) and give-to-enemy
        /// (there must be an enemy).
        /// </summary>
        private void CheckGeneral(Evaluation e)
        {
            Hand h = e.H;
            PlayerHand p = e.P;
            bool omaha = h.GameType == GT.Omaha;
            e.Need(!IsHoldem && !IsOmaha || (omaha ? IsOmaha : IsHoldem), Part.Base, 0, omaha ? "an Omaha hand, the definition is not for Omaha" : "a hold'em hand, the definition is not for hold'em");
            e.Need(GameLimits.Count == 0 || GameLimits.Contains(h.LimitType), Part.Base, 0, "limit " + Join(new[] { h.LimitType }) + " is not " + Join(GameLimits));
            if (h.TableType != TT.ChipAssault)
            {
                bool cash = h.TableType == TT.Ring || h.TableType == TT.CashGame;
                bool tableOk = TableTypes.Count == 0 || (cash ? TableTypes.Any(t => t == TT.Ring || t == TT.CashGame)
                    : h.TableType == TT.Tournament ? TableTypes.Any(t => t != TT.Ring && t != TT.CashGame)
                    : TableTypes.Contains(h.TableType) || TableTypes.Contains(TT.Tournament));
                e.Need(tableOk, Part.Base, 0, "table type " + h.TableType + " is not " + Join(TableTypes));
                // HEM game type names (HEMGameTypes): a hand tells cash, zoom and tournament apart, not sit and go from multi-table.
                bool zoom = h.Site == Sites.StarsZoom || h.Site == Sites.FullTiltZoom;
                string[] names = zoom ? new[] { "Zoom/fast fold" } : cash ? new[] { "Cash game" } : new[] { "Sit and go", "Multi-table tournament" };
                e.Need(GameTypes.Count == 0 || names.Any(GameTypes.Contains), Part.Base, 0, "game type " + names[0] + " is not " + string.Join(", ", GameTypes));
            }
            if (IsWonHand != IsLostHand)
                e.Need(IsWonHand ? p.Stats.NetAmount > 0 : p.Stats.NetAmount < 0, Part.Result, 3, IsWonHand ? "did not win the hand" : "did not lose the hand");
            if (IsMustShowdown || IsMustNotShowdown)
                e.Need((p.Stats.ShowedDown == 1) == IsMustShowdown, Part.Base, 3, IsMustShowdown ? "did not go to showdown" : "went to showdown");
            e.Need(!IsOnlyForHero || p.IsHero, Part.Base, 0, p.TablePlayer.Name + " is not the hero");
            e.Need(!IsOnlyVersusHero || p.EnemyPlayer != null && p.EnemyPlayer.Name == h.HeroName, Part.Base, 0, "the enemy is not the hero");
            e.Need(!IsBystanderNote || !p.SawStreet[1] && !p.PreFlopActions.Any(a => a.MyReaction == TA.Call || a.MyReaction == TA.Bet || a.MyReaction == TA.Raise || a.MyReaction == TA.AllInRaise),
                Part.Base, 0, "took part in the hand, no bystander");
            e.Need(!IsGiveNoteToEnemy || p.EnemyPlayer != null, Part.Base, 0, "there is no enemy to give the note to");
        }

        /// <summary>
        /// Game size (the hand model's classes: heads up 2, short 3-6, medium 7-8, full 9-10
        /// players; HU/SH/FR read as HeadsUp/Short/Full), players dealt, big blind (money), pot
        /// (in big blinds, at the end of the hand). The tourney buy-in is not in the hand model,
        /// so Minimum/MaximumTourneyBuyin are not checked.
        /// </summary>
        private void CheckSizes(Evaluation e)
        {
            Hand h = e.H;
            List<GameSizes> sizes = Gamesizes.Select(g => g == GameSizes.HU ? GameSizes.HeadsUp : g == GameSizes.SH ? GameSizes.Short : g == GameSizes.FR ? GameSizes.Full : g).ToList();
            e.Need(sizes.Count == 0 || sizes.Contains(h.GameSizeClass), Part.Base, 0, "game size " + h.GameSizeClass + " is not " + Join(Gamesizes));
            e.Need(e.P.PlayersDealt >= MinimumPlayersDealt && e.P.PlayersDealt <= MaximumPlayersDealt, Part.Base, 0,
                e.P.PlayersDealt + " players dealt, not " + MinimumPlayersDealt + "-" + MaximumPlayersDealt);
            e.Need(In(h.BigBlind, MinimumBigBlind, MaximumBigBlind), Part.Base, 0, "big blind " + Num(h.BigBlind) + " is not within " + Num(MinimumBigBlind) + "-" + Num(MaximumBigBlind));
            decimal pot = h.BigBlind > 0 ? h.PotSize / h.BigBlind : 0;
            e.Need(In(pot, MinimumPotSize, MaximumPotSize), Part.Base, 0, "pot " + Num(pot) + " bb is not within " + Num(MinimumPotSize) + "-" + Num(MaximumPotSize));
        }

        /// <summary>
        /// Positions, distance from the button, stack classes, stack (bb) and preflop effective stack (bb).
        /// </summary>
        private void CheckPositionsAndStacks(Evaluation e)
        {
            PlayerHand p = e.P;
            e.Need(Positions.Count == 0 || Positions.Contains(p.ExactPosition), Part.Base, 0, "not in positions " + Join(Positions));
            e.Need(p.DistanceFromButton >= MinimumDistanceFromButton && p.DistanceFromButton <= MaximumDistanceFromButton, Part.Base, 0,
                "distance from the button " + p.DistanceFromButton + " is not within " + MinimumDistanceFromButton + "-" + MaximumDistanceFromButton);
            e.Need(StackSizes.Count == 0 || StackSizes.Contains(p.StackSize), Part.Base, 0, "stack class " + Join(new[] { p.StackSize }) + " is not " + Join(StackSizes));
            e.Need(In(p.StackSizeInBigBlinds, MinimumStackSize, MaximumStackSize), Part.Base, 0,
                "stack " + Num(p.StackSizeInBigBlinds) + " bb is not within " + MinimumStackSize + "-" + MaximumStackSize);
            e.Need(In(p.EffectiveStack[0], MinimumEffectivePreflopStack, MaximumEffectivePreflopStack), Part.Base, 0,
                "preflop effective stack " + Num(p.EffectiveStack[0]) + " bb is not within " + Num(MinimumEffectivePreflopStack) + "-" + Num(MaximumEffectivePreflopStack));
        }

        /// <summary>
        /// Player types: the player meets one of the hero colour definitions, his enemy one of
        /// the enemy colour definitions (embedded copies first, else the model's by description).
        /// </summary>
        private void CheckPlayerTypes(Evaluation e)
        {
            string fail;
            e.Need(MeetsTypes(e, HeroColors, HeroColorDefinitions, e.P.TablePlayer, out fail), Part.Base, 0, fail);
            if (EnemyColors.Count > 0 || EnemyColorDefinitions.Count > 0)
                e.Need(MeetsTypes(e, EnemyColors, EnemyColorDefinitions, e.P.EnemyPlayer, out fail), Part.Base, 0, fail);
        }

        /// <summary>
        /// Folded to the player (Base); his own preflop actions, blind posts left out: non-exclusive
        /// one of them is selected, exclusive all of them are (None = fold); manual open raise
        /// (raise-to in bb) and manual reraise (his first 3-bet or more: raise-to over the bet it
        /// raised, MinimumPreflopRaiseRatio..Maximum); all-in or not all-in preflop.
        /// </summary>
        private void CheckPreflop(Evaluation e)
        {
            PlayerHand p = e.P;
            e.Need(!IsFoldedToPlayerPreflop || p.IsFoldedToPreflop, Part.Base, 0, "it was not folded to the player");
            List<PreflopActions> mine = p.PreFlopActions.Select(a => a.MyAction).Where(a => !IsPost(a)).ToList();
            if (Preflopactions.Count > 0)
                e.Need(IsPreflopActionsExclusive ? mine.Count > 0 && mine.All(Preflopactions.Contains) : mine.Any(Preflopactions.Contains), Part.Action, 0,
                    "preflop actions " + (mine.Count == 0 ? "none" : Join(mine)) + (IsPreflopActionsExclusive ? " are not all " : " are not ") + Join(Preflopactions));
            if (IsManualOpenRaise)
                e.Need(p.OpenRaiseSize > 0 && In(p.OpenRaiseSize, MinimumManualOpenRaise, MaximumManualOpenRaise), Part.Action, 0,
                    "open raise " + Num(p.OpenRaiseSize) + " bb is not within " + Num(MinimumManualOpenRaise) + "-" + Num(MaximumManualOpenRaise));
            if (IsManualReraise)
            {
                decimal ratio = p.GetTableActions(ActionStreets.PreFlop).Where(a => IsRaise(a) && a.BetLevel >= 2).Select(a => a.LastBetRatio).FirstOrDefault();
                e.Need(ratio > 0 && In(ratio, MinimumPreflopRaiseRatio, MaximumPreflopRaiseRatio), Part.Action, 0,
                    "reraise ratio " + Num(ratio) + " is not within " + Num(MinimumPreflopRaiseRatio) + "-" + Num(MaximumPreflopRaiseRatio));
            }
            e.Need(!IsMustAIPF || p.IsAllIn[0], Part.Action, 0, "not all-in preflop");
            e.Need(!IsMustNotAIPF || !p.IsAllIn[0], Part.Action, 0, "all-in preflop");
        }

        /// <summary>
        /// Each previous preflop action: another player took one of its actions (exclusive: took
        /// only such actions) before the player's last preflop action, and meets its position,
        /// distance, stack class and size (bb), player types, open raise size (bb) and raise ratio;
        /// versus hero = the hero was still in and is not that player; folded to player = it was
        /// folded to that player; recipient = the player made the last bet or raise before it
        /// (NOT recipient: he did not). IsActionHadToNotHappen: no such action. All must hold.
        /// </summary>
        private void CheckPreviousPreflop(Evaluation e)
        {
            PlayerHand p = e.P;
            TableAction myLast = p.GetTableActions(ActionStreets.PreFlop).LastOrDefault(a => a.Action != TA.StartHand && a.Action != TA.PostSmallBlind && a.Action != TA.PostBigBlind);
            int cutoff = myLast?.Index ?? int.MaxValue;
            foreach (PreviousPreflopAction pa in PreviousPreflopactions)
            {
                TablePlayer found = null;
                foreach (PlayerHand o in e.H.Players.Select(t => t.CurrentHand).Where(o => o != null && o.TablePlayer != p.TablePlayer))
                {
                    List<Tuple<TableAction, PreflopAction>> before = Paired(o, ActionStreets.PreFlop, o.PreFlopActions).Where(x => x.Item1.Index < cutoff).ToList();
                    if (pa.IsActionsExclusive && !before.Where(x => !IsPost(x.Item2.MyAction)).All(x => pa.Preflopactions.Contains(x.Item2.MyAction)))
                        continue;
                    string fail;
                    bool typesOk = MeetsTypes(e, pa.PlayerClasses, pa.PlayerColorDefinitions, o.TablePlayer, out fail);
                    if (typesOk && before.Any(x => PreviousFits(e, pa, o, x.Item1, x.Item2)))
                    {
                        found = o.TablePlayer;
                        break;
                    }
                }
                if (e.Need((found != null) != pa.IsActionHadToNotHappen, Part.Base, 0,
                    "previous preflop action " + pa.Description + (pa.IsActionHadToNotHappen ? " happened" : " did not happen")) && found != null && pa.IsGiveNoteToThisPlayer)
                    e.Recipient = found;
            }
        }

        private static bool PreviousFits(Evaluation e, PreviousPreflopAction pa, PlayerHand o, TableAction a, PreflopAction c)
        {
            PlayerHand hero = e.H.Players.FirstOrDefault(t => t.Name == e.H.HeroName)?.CurrentHand;
            TablePlayer aggressor = Aggressor(e.H, a.Index, ActionStreets.PreFlop);
            return (pa.Preflopactions.Count == 0 || pa.Preflopactions.Contains(c.MyAction))
                && (pa.Positions.Count == 0 || pa.Positions.Contains(o.ExactPosition)) && (pa.StackSizes.Count == 0 || pa.StackSizes.Contains(o.StackSize))
                && o.DistanceFromButton >= pa.MinimumDistanceFromButton && o.DistanceFromButton <= pa.MaximumDistanceFromButton
                && In(o.StackSizeInBigBlinds, pa.MinimumStackSize, pa.MaximumStackSize) && In(a.LastBetRatio, pa.MinimumPreflopRaiseRatio, pa.MaximumPreflopRaiseRatio)
                && (pa.MinimumOpenRaise <= 0 && pa.MaximumOpenRaise >= 9999 || In(o.OpenRaiseSize, pa.MinimumOpenRaise, pa.MaximumOpenRaise))
                && (!pa.IsVersusHero || hero != null && hero != o && !hero.GetTableActions(ActionStreets.PreFlop).Any(x => x.Action == TA.Fold && x.Index < a.Index))
                && (!pa.IsFoldedToPlayer || o.IsFoldedToPreflop)
                && (!pa.IsPlayerHadToBeRecipient || aggressor == e.P.TablePlayer) && (!pa.IsPlayerHadToNOTBeRecipient || aggressor != e.P.TablePlayer);
        }

        /// <summary>
        /// One postflop street. Base: the player saw the street (when any criterion about him is
        /// set), the board was dealt (board textures), in position / multiway values allowed,
        /// effective stack (bb), alpha (he made the last bet or raise before the street), board
        /// textures, previous actions (as preflop, with last preflop raiser and bet size as pot
        /// fraction). Action: his actions (non-exclusive: one selected; exclusive: all; None = he
        /// folded or did not act; All or empty = any), manual bet size (his first bet or raise as
        /// a fraction of the pot, 0.5 = half pot), must act (took an action), must not act (took
        /// none), all-in, passive (acted but never bet or raised).
        /// </summary>
        private void CheckStreet(Evaluation e, int s)
        {
            StreetRules r = e.Rules[s];
            PlayerHand p = e.P;
            Hand h = e.H;
            string name = StreetNames[s];
            bool aboutPlayer = r.IsActionSet || r.Manual || r.MustAct || r.MustAI || r.Passive || r.Alpha || r.InPosition.Count > 0 || r.Multiway.Count > 0
                || r.IsEffectiveSet || r.IsRangeSet || r.IsStrengthSet || r.IsOutsSet || r.Previous.Count > 0;
            if (!e.Need(!aboutPlayer || p.SawStreet[s], Part.Base, s, "did not see the " + name)
                || !e.Need(!r.IsBoardSet || !string.IsNullOrEmpty(new[] { "", h.FlopBoard, h.TurnBoard, h.RiverBoard }[s]), Part.Base, s, "no " + name + " was dealt"))
                return;
            e.Need(r.InPosition.Count == 0 || r.InPosition.Contains(p.IsInPosition[s]), Part.Base, s, (p.IsInPosition[s] ? "in" : "out of") + " position on the " + name);
            e.Need(r.Multiway.Count == 0 || r.Multiway.Contains(p.IsMultiway[s]), Part.Base, s, (p.IsMultiway[s] ? "multiway" : "heads up") + " on the " + name);
            e.Need(!r.IsEffectiveSet || In(p.EffectiveStack[s], r.MinEffective, r.MaxEffective), Part.Base, s,
                name + " effective stack " + Num(p.EffectiveStack[s]) + " bb is not within " + Num(r.MinEffective) + "-" + Num(r.MaxEffective));
            e.Need(!r.Alpha || h.Actions.LastOrDefault(a => (int)a.Street < s && IsRaise(a))?.Player == p.TablePlayer, Part.Base, s, "was not the last aggressor before the " + name);
            BoardTextures t = h.BoardTexture ?? new BoardTextures();
            string[] board = s == 1 ? new object[] { t.FlopBoardPairing, t.flopflushDraw, t.flopHighCard, t.flopSecondHighCard, t.flopThirdHighCard, t.DetailFlopStraightDraw }.Select(o => o.ToString()).ToArray()
                : s == 2 ? new object[] { t.DetailTurnBoardPairing, t.TurnflushDraw, t.turnHighCard, t.turnSecondHighCard, t.turnThirdHighCard, t.DetailTurnStraightDraw }.Select(o => o.ToString()).ToArray()
                : new object[] { t.DetailRiverBoardPairing, t.RiverflushDraw, t.riverHighCard, t.riverSecondHighCard, t.riverThirdHighCard, t.DetailRiverStraightDraw }.Select(o => o.ToString()).ToArray();
            string[] kinds = { "pairing", "flush draw", "high card", "second high card", "third high card", "straight draw" };
            for (int i = 0; i < 6; i++)
                e.Need(r.Board[i].Count == 0 || r.Board[i].Contains(board[i]), Part.Base, s, name + " " + kinds[i] + " " + board[i] + " is not " + Join(r.Board[i]));
            foreach (PreviousPostflopAction pa in r.Previous)
                e.Need(PreviousPostflopHappened(e, pa, s) != pa.IsActionHadToNotHappen, Part.Base, s,
                    "previous " + name + " action " + pa.Description + (pa.IsActionHadToNotHappen ? " happened" : " did not happen"));

            List<Tuple<TableAction, PostflopAction>> mine = Paired(p, (ActionStreets)s, new[] { null, p.FlopActions, p.TurnActions, p.RiverActions }[s]);
            List<PostflopActions> classes = mine.Select(x => x.Item2.MyAction).DefaultIfEmpty(PostflopActions.None).ToList();
            if (r.IsActionSet)
                e.Need(r.Exclusive ? classes.All(r.Actions.Contains) : classes.Any(r.Actions.Contains), Part.Action, s,
                    name + " actions " + Join(classes) + (r.Exclusive ? " are not all " : " are not ") + Join(r.Actions));
            TableAction bet = mine.Select(x => x.Item1).FirstOrDefault(IsRaise);
            e.Need(!r.Manual || bet != null && In(bet.PotRatio, r.MinBet, r.MaxBet), Part.Action, s,
                name + " bet " + (bet == null ? "none" : Num(bet.PotRatio) + " pot") + " is not within " + Num(r.MinBet) + "-" + Num(r.MaxBet) + " pot");
            e.Need(!r.MustAct || mine.Count > 0, Part.Action, s, "did not act on the " + name);
            e.Need(!r.MustNotAct || mine.Count == 0, Part.Action, s, "acted on the " + name);
            e.Need(!r.MustAI || p.IsAllIn[s], Part.Action, s, "not all-in on the " + name);
            e.Need(!r.Passive || mine.Count > 0 && !mine.Any(x => IsRaise(x.Item1)), Part.Action, s, "was not passive on the " + name);
        }

        private static bool PreviousPostflopHappened(Evaluation e, PreviousPostflopAction pa, int s)
        {
            ActionStreets street = (ActionStreets)s;
            int cutoff = e.P.GetTableActions(street).Select(a => a.Index).DefaultIfEmpty(int.MaxValue).Max();
            PlayerHand hero = e.H.Players.FirstOrDefault(t => t.Name == e.H.HeroName)?.CurrentHand;
            bool sized = pa.MinimumManualBet > 0 || pa.MaximumManualBet < 9999;
            foreach (PlayerHand o in e.H.Players.Select(t => t.CurrentHand).Where(o => o != null && o.TablePlayer != e.P.TablePlayer))
            {
                string fail;
                if (!MeetsTypes(e, pa.PlayerClasses, pa.PlayerColorDefinitions, o.TablePlayer, out fail) || pa.StackSizes.Count > 0 && !pa.StackSizes.Contains(o.StackSize)
                    || !In(o.StackSizeInBigBlinds, pa.MinimumStackSize, pa.MaximumStackSize) || pa.IsPlayerHadToBeLastPreflopRaiser && !o.IsLastPreflopRaiser
                    || pa.IsVersusHero && (hero == null || hero == o || !hero.SawStreet[s]))
                    continue;
                List<Tuple<TableAction, PostflopAction>> acts = Paired(o, street, new[] { null, o.FlopActions, o.TurnActions, o.RiverActions }[s]);
                if (acts.Any(x => x.Item1.Index < cutoff
                    && (pa.Postflopactions.Count == 0 || pa.Postflopactions.Contains(PostflopActions.All) || pa.Postflopactions.Contains(x.Item2.MyAction))
                    && (!sized || IsRaise(x.Item1) && In(x.Item1.PotRatio, pa.MinimumManualBet, pa.MaximumManualBet))
                    && (!pa.IsPlayerHadToBeRecipient || Aggressor(e.H, x.Item1.Index, street) == e.P.TablePlayer)
                    && (!pa.IsPlayerHadToNOTBeRecipient || Aggressor(e.H, x.Item1.Index, street) != e.P.TablePlayer)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Action sequences: on each street with sequences, one of them (they are alternatives)
        /// must be found in the street's actions in order, other actions may come between. A step
        /// matches an action by type (Raise also takes all-in raises), all-in or not, pot ratio,
        /// last-bet ratio, SPR, stack percent, raise-to in bb, the actor's distance, position,
        /// stack (bb), player types, hero, last preflop raiser, recipient (the actor is the
        /// player) or not, final action (the actor acts no more on the street). A "had to not
        /// happen" step: no matching action between the steps around it. When no sequence
        /// matches but one matches up to its first step the player must take, the failure is
        /// his own action (Action), else the situation (Base).
        /// </summary>
        private void CheckActionFilters(Evaluation e)
        {
            for (int s = 0; s < 4; s++)
            {
                List<PlayerActionFilterCollection> filters = new[] { PreflopActionFilters, FlopActionFilters, TurnActionFilters, RiverActionFilters }[s];
                if (filters.Count == 0)
                    continue;
                List<TableAction> acts = e.H.GetActions((ActionStreets)s).Where(a => a.Action != TA.StartHand).ToList();
                if (filters.Any(f => Sequence(e, f.ActionSequence, 0, acts, 0, new List<PlayerActionFilter>())))
                    continue;
                bool prefix = filters.Any(f => Sequence(e, f.ActionSequence.TakeWhile(x => !x.IsPlayerHadToBeRecipient).ToList(), 0, acts, 0, new List<PlayerActionFilter>()));
                e.Need(false, prefix ? Part.Action : Part.Base, s, "no " + StreetNames[s] + " action sequence matched (" + string.Join(", ", filters.Select(f => f.Description)) + ")");
            }
        }

        private static bool Sequence(Evaluation e, List<PlayerActionFilter> steps, int i, List<TableAction> acts, int from, List<PlayerActionFilter> absent)
        {
            Func<int, bool> clear = to => !acts.Skip(from).Take(to - from).Any(a => absent.Any(n => StepFits(e, n, a, acts)));
            if (i == steps.Count)
                return clear(acts.Count);
            if (steps[i].IsActionHadToNotHappen)
                return Sequence(e, steps, i + 1, acts, from, absent.Concat(new[] { steps[i] }).ToList());
            for (int j = from; j < acts.Count; j++)
                if (StepFits(e, steps[i], acts[j], acts) && clear(j) && Sequence(e, steps, i + 1, acts, j + 1, new List<PlayerActionFilter>()))
                    return true;
            return false;
        }

        private static bool StepFits(Evaluation e, PlayerActionFilter f, TableAction a, List<TableAction> acts)
        {
            PlayerHand o = a.Player?.CurrentHand;
            string fail;
            return o != null && (f.ActionType == a.Action || f.ActionType == TA.Raise && a.Action == TA.AllInRaise)
                && (!f.IsActionAllin || a.IsAllIn) && (!f.IsActionNotAllin || !a.IsAllIn)
                && In(a.PotRatio, f.MinimumPotRatio, f.MaximumPotRatio) && In(a.LastBetRatio, f.MinimumLastBetRatio, f.MaximumLastBetRatio)
                && In(a.SPR, f.MinimumSPR, f.MaximumSPR) && In(a.StackPercent, f.MinimumStackPercent, f.MaximumStackPercent) && In(a.InBigBlinds, f.MinimumInBigBlinds, f.MaximumInBigBlinds)
                && o.DistanceFromButton >= f.MinimumDistanceFromButton && o.DistanceFromButton <= f.MaximumDistanceFromButton
                && (f.Positions.Count == 0 || f.Positions.Contains(o.ExactPosition)) && In(o.StackSizeInBigBlinds, f.MinimumStackSize, f.MaximumStackSize)
                && (!f.IsMustBeHero || o.IsHero) && (!f.IsPlayerHadToBeLastPreflopRaiser || o.IsLastPreflopRaiser)
                && (!f.IsPlayerHadToBeRecipient || a.Player == e.P.TablePlayer) && (!f.IsPlayerHadToNOTBeRecipient || a.Player != e.P.TablePlayer)
                && (!f.IsFinalAction || !acts.Any(x => x.Index > a.Index && x.Player == a.Player))
                && MeetsTypes(e, f.PlayerClasses, new List<ColorDefinition>(), a.Player, out fail);
        }

        /// <summary>
        /// Hole cards: hold'em hands by the 169 names (HoleCards), Omaha hands by the filter
        /// groups (OmahaFilterGroups, see OmahaFits); unknown cards fail as Base.
        /// </summary>
        private void CheckHoleCards(Evaluation e)
        {
            bool omaha = e.H.GameType == GT.Omaha;
            if (omaha ? OmahaFilterGroups.Count == 0 : HoleCards.Count == 0)
                return;
            if (!e.Need(IsKnown(e.P), Part.Base, 0, "hole cards unknown"))
                return;
            string cards = omaha ? new Cards(e.P.TablePlayer.MyHoleCards).ToShortString() : e.P.HoleCardsName;
            e.Need(omaha ? OmahaFilterGroups.Any(g => OmahaFits(g, e.P.TablePlayer.MyHoleCards)) : HoleCards.Contains(cards), Part.Range, 0,
                cards + " is not in the " + (omaha ? "Omaha filters " + string.Join(", ", OmahaFilterGroups) : "hole cards"));
        }

        /// <summary>
        /// An Omaha filter (case free): rank letters (A K Q J T 9..2) and x (any card), each taken
        /// by a different hole card (fewer letters than cards leave the rest free), then optionally
        /// "ds" (two suits twice), "ss" (exactly one suit twice or more), "r" (four suits) or "s"
        /// (the named ranks share one suit). E.g. "AAxx", "AKds", "KQJT", "AKs".
        /// </summary>
        internal static bool OmahaFits(string pattern, string holeCards)
        {
            const string ranks = "23456789TJQKA";
            string p = pattern.Trim().ToLower(), suit = p.EndsWith("ds") ? "ds" : p.EndsWith("ss") ? "ss" : p.EndsWith("r") ? "r" : p.EndsWith("s") ? "s" : "";
            string need = p.Substring(0, p.Length - suit.Length).ToUpper();
            int[] cards = new Cards(holeCards).Codes;
            int[] suited = cards.GroupBy(c => c & 3).Select(g => g.Count()).ToArray();
            if (suit == "ds" && suited.Count(n => n >= 2) < 2 || suit == "ss" && suited.Count(n => n >= 2) != 1 || suit == "r" && suited.Length < cards.Length)
                return false;
            if (need.Length > cards.Length)
                return false;
            List<int> left = cards.ToList(), named = new List<int>();
            foreach (char c in need.Where(c => c != 'X'))
            {
                int i = left.FindIndex(x => ranks[x >> 2] == c);
                if (i < 0)
                    return false;
                named.Add(left[i]);
                left.RemoveAt(i);
            }
            return (suit != "s" || named.Select(c => c & 3).Distinct().Count() <= 1);
        }

        /// <summary>
        /// Made hands and draws per street (Range): the class is selected, or implicit strength /
        /// weakness is ticked and the player showed it; cards unknown without implicit flags fail
        /// as Base. Hand strength (0-100) and straight outs likewise need known cards.
        /// </summary>
        private void CheckRanges(Evaluation e)
        {
            PlayerHand p = e.P;
            bool known = IsKnown(p);
            for (int s = 1; s <= 3; s++)
            {
                StreetRules r = e.Rules[s];
                string name = StreetNames[s];
                if (r.IsRangeSet)
                {
                    HandClassifications c = new[] { HandClassifications.Unknown, p.FlopHandClassification, p.TurnHandClassification, p.RiverHandClassification }[s];
                    bool strong = new[] { false, p.IsFlopImplicitStrength, p.IsTurnImplicitStrength, p.IsRiverImplicitStrength }[s];
                    bool weak = new[] { false, p.IsFlopImplicitWeakness, p.IsTurnImplicitWeakness, p.IsRiverImplicitWeakness }[s];
                    bool fits = r.Hands.Contains(c) || r.ImplicitStrength && strong || r.ImplicitWeakness && weak;
                    if (e.Need(fits || known || r.ImplicitStrength || r.ImplicitWeakness, Part.Base, s, "cards unknown on the " + name))
                        e.Need(fits, Part.Range, s, (known ? Join(new[] { c }) : strong ? "implicit strength" : weak ? "implicit weakness" : "no implicit strength or weakness")
                            + " on the " + name + " is not in the range");
                }
                if (r.IsStrengthSet && e.Need(known, Part.Base, s, name + " strength unknown"))
                {
                    decimal strength = new[] { 0, p.FlopHandStrength, p.TurnHandStrength, p.RiverHandStrength }[s];
                    e.Need(In(strength, r.MinStrength, r.MaxStrength), Part.Range, s, name + " strength " + Num(strength) + " is not within " + Num(r.MinStrength) + "-" + Num(r.MaxStrength));
                }
                if (s < 3 && r.IsOutsSet && e.Need(known, Part.Base, s, name + " straight outs unknown"))
                {
                    int outs = s == 1 ? p.FlopStraightOuts : p.TurnStraightOuts;
                    e.Need(outs >= r.MinOuts && outs <= r.MaxOuts, Part.Range, s, name + " straight outs " + outs + " are not within " + r.MinOuts + "-" + r.MaxOuts);
                }
            }
        }

        #endregion
    }
}

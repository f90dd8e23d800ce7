/*
 * Serializable criteria that a definition holds for its action-sequence and previous-action
 * checks. A PlayerActionFilterCollection orders PlayerActionFilter steps, which Sequence in
 * ReadDescription matches in order against one street's actions. PreviousPreflopAction and
 * PreviousPostflopAction describe another player's earlier action, read by CheckPreviousPreflop
 * and PreviousPostflopHappened. Every property is publicly settable and the classes have public
 * parameterless constructors, so XmlSerializer can read and write them. Minima default to zero and
 * maxima to wide values, so an untouched range admits anything from 0 up to its default maximum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace RennoRio.Business
{
    /// <summary>
    /// One action of an action sequence that a hand must hold, with the conditions on the player
    /// who takes it.
    /// </summary>
    [Serializable]
    public class PlayerActionFilter
    {
        public string Description { get; set; } = "";
        /// <summary>
        /// Matched by equality in StepFits, except that Raise also accepts an AllInRaise action.
        /// </summary>
        public TableActions ActionType { get; set; }
        /// <summary>
        /// Both flags false admits either kind of action; both true can never be met by a single
        /// action.
        /// </summary>
        public bool IsActionAllin { get; set; }
        public bool IsActionNotAllin { get; set; }
        /// <summary>
        /// Such a step is never matched itself: Sequence requires that no action fitting it lies
        /// between the neighbouring matched steps.
        /// </summary>
        public bool IsActionHadToNotHappen { get; set; }
        /// <summary>
        /// True when the actor has no later action on the street, compared by Index.
        /// </summary>
        public bool IsFinalAction { get; set; }
        public bool IsMustBeHero { get; set; }
        public bool IsPlayerHadToBeLastPreflopRaiser { get; set; }
        /// <summary>
        /// CheckActionFilters matches each sequence up to the first step with this flag, to decide
        /// whether a failure counts as the player's own action (Part.Action) or the situation
        /// (Part.Base).
        /// </summary>
        public bool IsPlayerHadToBeRecipient { get; set; }
        public bool IsPlayerHadToNOTBeRecipient { get; set; }
        /// <summary>
        /// Compared inclusively with the actor's DistanceFromButton; the default 0-9 is the widest
        /// setting.
        /// </summary>
        public int MinimumDistanceFromButton { get; set; }
        public int MaximumDistanceFromButton { get; set; } = 9;
        public decimal MinimumInBigBlinds { get; set; }
        /// <summary>
        /// StepFits always applies these ranges inclusively, so the 9999 defaults act as a wide
        /// upper bound rather than a switch.
        /// </summary>
        public decimal MaximumInBigBlinds { get; set; } = 9999m;
        public decimal MinimumLastBetRatio { get; set; }
        public decimal MaximumLastBetRatio { get; set; } = 9999m;
        public decimal MinimumPotRatio { get; set; }
        public decimal MaximumPotRatio { get; set; } = 9999m;
        public decimal MinimumSPR { get; set; }
        public decimal MaximumSPR { get; set; } = 9999m;
        public decimal MinimumStackPercent { get; set; }
        public decimal MaximumStackPercent { get; set; } = 100m;
        public int MinimumStackSize { get; set; }
        public int MaximumStackSize { get; set; } = 9999;
        /// <summary>
        /// Colour definition descriptions, looked up in the model since StepFits passes no embedded
        /// copies; empty admits any player.
        /// </summary>
        public List<string> PlayerClasses { get; set; } = new List<string>();
        public List<ExactPreflopPosition> Positions { get; set; } = new List<ExactPreflopPosition>();
    }

    /// <summary>
    /// A named sequence of actions on one street.
    /// </summary>
    [Serializable]
    public class PlayerActionFilterCollection
    {
        public string Description { get; set; } = "";
        /// <summary>
        /// Steps in the order they must occur; other actions may fall between them.
        /// </summary>
        public List<PlayerActionFilter> ActionSequence { get; set; } = new List<PlayerActionFilter>();

        /// <summary>
        /// A deep copy.
        /// </summary>
        public object Clone()
        {
            // A round trip through XmlSerializer builds new objects, so the copy shares no lists
            // with the original.
            XmlSerializer serializer = new XmlSerializer(typeof(PlayerActionFilterCollection));
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, this);
                // Rewind so Deserialize reads from the start of what was just written.
                stream.Position = 0;
                return serializer.Deserialize(stream);
            }
        }

        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>
    /// An action that another player took preflop before the player's own action.
    /// </summary>
    [Serializable]
    public class PreviousPreflopAction
    {
        public string Description { get; set; } = "";
        /// <summary>
        /// Empty admits any action; with IsActionsExclusive, every non-post action the other player
        /// took before the cutoff must be in this list.
        /// </summary>
        public List<PreflopActions> Preflopactions { get; set; } = new List<PreflopActions>();
        public List<ExactPreflopPosition> Positions { get; set; } = new List<ExactPreflopPosition>();
        public List<StackSizes> StackSizes { get; set; } = new List<StackSizes>();
        public List<string> PlayerClasses { get; set; } = new List<string>();
        /// <summary>
        /// When not empty, MeetsTypes uses these embedded definitions instead of looking up
        /// PlayerClasses by name.
        /// </summary>
        public List<ColorDefinition> PlayerColorDefinitions { get; set; } = new List<ColorDefinition>();
        public bool IsActionHadToNotHappen { get; set; }
        public bool IsActionsExclusive { get; set; }
        public bool IsFoldedToPlayer { get; set; }
        /// <summary>
        /// When the action is found and required, CheckPreviousPreflop makes its actor the note's
        /// recipient.
        /// </summary>
        public bool IsGiveNoteToThisPlayer { get; set; }
        public bool IsPlayerHadToBeRecipient { get; set; }
        public bool IsPlayerHadToNOTBeRecipient { get; set; }
        public bool IsVersusHero { get; set; }
        public int MinimumDistanceFromButton { get; set; }
        public int MaximumDistanceFromButton { get; set; } = 9;
        /// <summary>
        /// Tested against the actor's OpenRaiseSize only when narrowed from the 0-9999 default.
        /// </summary>
        public decimal MinimumOpenRaise { get; set; }
        public decimal MaximumOpenRaise { get; set; } = 9999m;
        public decimal MinimumPreflopRaiseRatio { get; set; }
        public decimal MaximumPreflopRaiseRatio { get; set; } = 9999m;
        public int MinimumStackSize { get; set; }
        public int MaximumStackSize { get; set; } = 9999;
    }

    /// <summary>
    /// An action that another player took on a postflop street before the player's own action.
    /// </summary>
    [Serializable]
    public class PreviousPostflopAction
    {
        public string Description { get; set; } = "";
        /// <summary>
        /// Empty, or containing All, admits any postflop action.
        /// </summary>
        public List<PostflopActions> Postflopactions { get; set; } = new List<PostflopActions>();
        public List<StackSizes> StackSizes { get; set; } = new List<StackSizes>();
        public List<string> PlayerClasses { get; set; } = new List<string>();
        public List<ColorDefinition> PlayerColorDefinitions { get; set; } = new List<ColorDefinition>();
        public bool IsActionHadToNotHappen { get; set; }
        public bool IsPlayerHadToBeLastPreflopRaiser { get; set; }
        public bool IsPlayerHadToBeRecipient { get; set; }
        public bool IsPlayerHadToNOTBeRecipient { get; set; }
        public bool IsVersusHero { get; set; }
        /// <summary>
        /// A bet or raise as a fraction of the pot; once narrowed from 0-9999, only bets and raises
        /// can match.
        /// </summary>
        public decimal MinimumManualBet { get; set; }
        public decimal MaximumManualBet { get; set; } = 9999m;
        public int MinimumStackSize { get; set; }
        public int MaximumStackSize { get; set; } = 9999;
    }

    /// <summary>
    /// A range of stack sizes (in big blinds) that notes are split by.
    /// </summary>
    [Serializable]
    public class PartitionRange
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; }

        /// <summary>
        /// For example, Minimum 20 and Maximum 40 show as "20 - 40".
        /// </summary>
        public override string ToString()
        {
            return Minimum + " - " + Maximum;
        }
    }
}

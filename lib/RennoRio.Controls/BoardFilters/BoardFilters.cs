using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;

namespace RennoRio.Controls.BoardFilters
{
    /// <summary>
    /// Board texture filters of one street: pairing, flush draws, the three highest face cards and
    /// straight draws, each a group of check boxes. An empty group means "any".
    /// </summary>
    /// <typeparam name="TPairing">The pairing enum of the street.</typeparam>
    public abstract class BoardFilterBase<TPairing> : UserControl
    {
        private readonly CheckList<TPairing> pairings;
        private readonly CheckList<FlushDraws> flushDraws;
        private readonly CheckList<HighCard> highCards, secondHighCards, thirdHighCards;
        private readonly CheckList<StraightDraws> straightDraws;

        /// <summary>Raised when the user ticks or unticks any filter.</summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        /// <summary>Lays out the six groups.</summary>
        protected BoardFilterBase()
        {
            pairings = Group<TPairing>("Board pairing");
            flushDraws = Group<FlushDraws>("Cards of one suit");
            straightDraws = Group<StraightDraws>("Straight draws");
            highCards = Group<HighCard>("Highest face card");
            secondHighCards = Group<HighCard>("Second face card");
            thirdHighCards = Group<HighCard>("Third face card");
            WrapPanel panel = new WrapPanel { Children = { pairings, flushDraws, straightDraws, highCards, secondHighCards, thirdHighCards } };
            Content = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = panel };
        }

        /// <summary>The ticked board pairings.</summary>
        public List<TPairing> SelectedBoardPairings { get { return pairings.Selected; } set { pairings.Selected = value; } }

        /// <summary>The ticked numbers of cards of one suit.</summary>
        public List<FlushDraws> SelectedFlushDraws { get { return flushDraws.Selected; } set { flushDraws.Selected = value; } }

        /// <summary>The ticked highest face cards.</summary>
        public List<HighCard> SelectedHighCards { get { return highCards.Selected; } set { highCards.Selected = value; } }

        /// <summary>The ticked second-highest face cards.</summary>
        public List<HighCard> SelectedSecondHighCards { get { return secondHighCards.Selected; } set { secondHighCards.Selected = value; } }

        /// <summary>The ticked third-highest face cards.</summary>
        public List<HighCard> SelectedThirdHighCards { get { return thirdHighCards.Selected; } set { thirdHighCards.Selected = value; } }

        /// <summary>The ticked straight draws.</summary>
        public List<StraightDraws> SelectedStraightDraws { get { return straightDraws.Selected; } set { straightDraws.Selected = value; } }

        private CheckList<T> Group<T>(string header)
        {
            CheckList<T> group = new CheckList<T>(header, (T[])Enum.GetValues(typeof(T))) { Width = 230 };
            group.Changed += (s, e) => anyChange?.Invoke(this, new RoutedEventArgs());
            return group;
        }
    }

    /// <summary>Board texture filters of the flop.</summary>
    public class FlopFilters : BoardFilterBase<FlopBoardPairings>
    {
    }

    /// <summary>Board texture filters of the turn.</summary>
    public class TurnFilters : BoardFilterBase<BoardPairings>
    {
    }

    /// <summary>Board texture filters of the river.</summary>
    public class RiverFilters : BoardFilterBase<BoardPairings>
    {
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RennoRio.Business;

namespace RennoRio.Controls
{
    /// <summary>
    /// Check boxes of the ten preflop positions, from the small blind to the button.
    /// </summary>
    public class PreflopPositions : UserControl
    {
        private readonly CheckList<ExactPreflopPosition> positions =
            new CheckList<ExactPreflopPosition>("Positions", (ExactPreflopPosition[])Enum.GetValues(typeof(ExactPreflopPosition)));

        /// <summary>Raised when the user ticks or unticks a position.</summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        /// <summary>Shows the position boxes.</summary>
        public PreflopPositions()
        {
            positions.Changed += (s, e) => anyChange?.Invoke(this, e);
            Content = positions;
        }

        /// <summary>The ticked positions (a new list on each get).</summary>
        public List<ExactPreflopPosition> SelectedPositions
        {
            get { return positions.Selected; }
            set { positions.Selected = value; }
        }
    }
}

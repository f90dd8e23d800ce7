using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RennoRio.Controls
{
    /// <summary>
    /// The 13x13 grid of the 169 Hold'em starting-hand classes: pairs on the diagonal, suited
    /// hands ("AKs") above it and offsuit hands ("AKo") below it. Clicking a hand toggles it.
    /// </summary>
    public class HoldemCards : UserControl
    {
        private const string Ranks = "AKQJT98765432";
        private readonly List<ToggleButton> hands = new List<ToggleButton>();
        private bool loading;

        /// <summary>Raised when the user toggles a hand.</summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        /// <summary>Builds the grid, strongest hands at the top left.</summary>
        public HoldemCards()
        {
            UniformGrid grid = new UniformGrid { Rows = 13, Columns = 13 };
            for (int row = 0; row < 13; row++)
                for (int column = 0; column < 13; column++)
                {
                    string hand = row == column ? new string(Ranks[row], 2)
                        : string.Concat(Ranks[Math.Min(row, column)], Ranks[Math.Max(row, column)], row < column ? "s" : "o");
                    ToggleButton button = new ToggleButton { Content = hand, Tag = hand, FontSize = 10, Width = 30, Height = 22, Padding = new Thickness(0) };
                    button.Checked += OnToggled;
                    button.Unchecked += OnToggled;
                    hands.Add(button);
                    grid.Children.Add(button);
                }
            Content = grid;
        }

        /// <summary>The selected hand classes in grid order, e.g. "AA", "AKs", "72o".</summary>
        public List<string> SelectedCards
        {
            get { return hands.Where(h => h.IsChecked == true).Select(h => (string)h.Tag).ToList(); }
            set
            {
                loading = true;
                foreach (ToggleButton hand in hands)
                    hand.IsChecked = value != null && value.Contains((string)hand.Tag);
                loading = false;
            }
        }

        private void OnToggled(object sender, RoutedEventArgs e)
        {
            if (!loading && anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace RennoRio.Controls
{
    /// <summary>
    /// Check boxes of the game types a note definition applies to. An empty list means every
    /// game type: it shows all boxes ticked, and all boxes ticked gives an empty list.
    /// </summary>
    public class HEMGameTypes : UserControl
    {
        private static readonly string[] Names = { "Cash game", "Sit and go", "Multi-table tournament", "Zoom/fast fold" };
        private readonly CheckList<string> types = new CheckList<string>("Game types", Names, n => n);

        /// <summary>Raised when the user ticks or unticks a game type.</summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        /// <summary>Shows the game type boxes.</summary>
        public HEMGameTypes()
        {
            types.Changed += (s, e) => anyChange?.Invoke(this, e);
            Content = types;
        }

        /// <summary>The ticked game type names; empty when all are ticked.</summary>
        public List<string> SelectedGameTypes
        {
            get { return types.AllSelected ? new List<string>() : types.Selected; }
            set { types.Selected = value == null || value.Count == 0 ? new List<string>(Names) : value; }
        }
    }
}

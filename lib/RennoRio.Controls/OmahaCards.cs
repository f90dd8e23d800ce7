using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RennoRio.Controls
{
    /// <summary>
    /// Editor of Omaha hand filter groups: one pattern per line, such as "AAxx" or "AKds".
    /// </summary>
    public class OmahaCards : UserControl
    {
        private readonly TextBox filters = new TextBox
        {
            AcceptsReturn = true,
            MinHeight = 100,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            ToolTip = "One hand filter per line, e.g. AAxx, AKds"
        };
        private bool loading;

        /// <summary>Raised when the user edits the filters.</summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        /// <summary>Shows the caption and the filter box.</summary>
        public OmahaCards()
        {
            filters.TextChanged += (s, e) => { if (!loading) anyChange?.Invoke(this, new RoutedEventArgs()); };
            Label caption = new Label { Content = "Omaha hand filters (one per line):" };
            DockPanel.SetDock(caption, Dock.Top);
            Content = new DockPanel { Children = { caption, filters } };
        }

        /// <summary>The non-empty, trimmed lines of the filter box.</summary>
        public List<string> SelectedFilters
        {
            get { return filters.Text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToList(); }
            set
            {
                loading = true;
                filters.Text = value == null ? "" : string.Join(Environment.NewLine, value);
                loading = false;
            }
        }
    }
}

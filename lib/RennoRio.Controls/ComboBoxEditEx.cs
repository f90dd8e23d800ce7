using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Editors;

namespace RennoRio.Controls
{
    /// <summary>
    /// A multi-select drop-down: a button showing the selection that opens a list of check boxes,
    /// one per item. An item is selected when it is in <see cref="SelectedItems"/>, which also
    /// keeps its <c>IsSelected</c> in step.
    /// </summary>
    public class ComboBoxEditEx : UserControl
    {
        private static readonly ComboBoxEditItem[] None = new ComboBoxEditItem[0];
        private readonly TextBlock summary = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly StackPanel list = new StackPanel { Margin = new Thickness(4) };
        private bool toggling;

        /// <summary>Raised when the user ticks or unticks an item.</summary>
        public event EventHandler<RoutedEventArgs> anyChange;

        /// <summary>Builds the drop-down button and its list.</summary>
        public ComboBoxEditEx()
        {
            ToggleButton button = new ToggleButton { Content = summary, HorizontalContentAlignment = HorizontalAlignment.Left, Padding = new Thickness(4, 1, 4, 1) };
            Popup popup = new Popup
            {
                PlacementTarget = button,
                StaysOpen = false,
                MinWidth = 150,
                Child = new Border
                {
                    Background = SystemColors.WindowBrush,
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(1),
                    Child = new ScrollViewer { MaxHeight = 300, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = list }
                }
            };
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = button, Mode = BindingMode.TwoWay });
            popup.SetBinding(FrameworkElement.MinWidthProperty, new Binding("ActualWidth") { Source = button });
            Content = new Grid { Children = { button, popup } };

            Items.CollectionChanged += OnItemsChanged;
            SelectedItems.CollectionChanged += OnSelectedItemsChanged;
            Refresh();
        }

        /// <summary>The items offered, in display order.</summary>
        public ObservableCollection<ComboBoxEditItem> Items { get; } = new ObservableCollection<ComboBoxEditItem>();

        /// <summary>The selected items; adding one selects it (each item is held once).</summary>
        public ObservableCollection<ComboBoxEditItem> SelectedItems { get; } = new DistinctCollection();

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
                SelectedItems.Clear();
            foreach (ComboBoxEditItem item in e.OldItems ?? None)
                SelectedItems.Remove(item);
            foreach (ComboBoxEditItem item in e.NewItems ?? None)
                if (item.IsSelected)
                    SelectedItems.Add(item);
            Refresh();
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
                foreach (ComboBoxEditItem item in Items)
                    item.IsSelected = false;
            foreach (ComboBoxEditItem item in e.OldItems ?? None)
                item.IsSelected = false;
            foreach (ComboBoxEditItem item in e.NewItems ?? None)
                item.IsSelected = true;
            if (!toggling)
                Refresh();
        }

        /// <summary>Rebuilds the check boxes from the items and updates the button text.</summary>
        private void Refresh()
        {
            list.Children.Clear();
            foreach (ComboBoxEditItem item in Items)
            {
                CheckBox box = new CheckBox { Content = Convert.ToString(item.Content), IsChecked = SelectedItems.Contains(item), Tag = item, Margin = new Thickness(2) };
                box.Checked += OnToggled;
                box.Unchecked += OnToggled;
                list.Children.Add(box);
            }
            UpdateSummary();
        }

        private void UpdateSummary()
        {
            if (SelectedItems.Count == 0)
                summary.Text = "(none)";
            else if (Items.All(SelectedItems.Contains))
                summary.Text = "(all)";
            else
                summary.Text = string.Join(", ", Items.Where(SelectedItems.Contains).Select(i => Convert.ToString(i.Content)));
        }

        private void OnToggled(object sender, RoutedEventArgs e)
        {
            CheckBox box = (CheckBox)sender;
            ComboBoxEditItem item = (ComboBoxEditItem)box.Tag;
            toggling = true;
            if (box.IsChecked == true)
                SelectedItems.Add(item);
            else
                SelectedItems.Remove(item);
            toggling = false;
            UpdateSummary();
            if (anyChange != null)
                anyChange(this, new RoutedEventArgs());
        }

        /// <summary>An observable collection that ignores an item it already holds.</summary>
        private sealed class DistinctCollection : ObservableCollection<ComboBoxEditItem>
        {
            protected override void InsertItem(int index, ComboBoxEditItem item)
            {
                if (!Contains(item))
                    base.InsertItem(index, item);
            }
        }
    }
}

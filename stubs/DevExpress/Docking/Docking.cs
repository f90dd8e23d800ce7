// Stand-in for DevExpress WPF v10.1 (not served by any registry): only what DorbeRex uses, built on plain WPF controls.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking
{
    using Grid = System.Windows.Controls.Grid;

    /// <summary>An item of a dock layout: content with a caption, shown by the group that holds it.</summary>
    public class BaseLayoutItem : ContentControl
    {
        /// <summary>Identifies <see cref="Caption"/>.</summary>
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(
            nameof(Caption), typeof(string), typeof(BaseLayoutItem), new PropertyMetadata(string.Empty));

        /// <summary>Identifies <see cref="AllowClose"/>.</summary>
        public static readonly DependencyProperty AllowCloseProperty = DependencyProperty.Register(
            nameof(AllowClose), typeof(bool), typeof(BaseLayoutItem), new PropertyMetadata(true));

        /// <summary>Gets or sets the text shown on the item's tab or title bar.</summary>
        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        /// <summary>Gets or sets whether the item's tab offers a close button.</summary>
        public bool AllowClose
        {
            get => (bool)GetValue(AllowCloseProperty);
            set => SetValue(AllowCloseProperty, value);
        }

        /// <summary>The group whose <see cref="LayoutGroup.Items"/> hold this item, found up the logical tree.</summary>
        internal LayoutGroup Group
        {
            get
            {
                for (var node = LogicalTreeHelper.GetParent(this); node != null; node = LogicalTreeHelper.GetParent(node))
                {
                    if (node is LayoutGroup group)
                        return group.Items.Contains(this) ? group : null;
                }
                return null;
            }
        }

        /// <summary>Marks the item closed (hidden, tab included) or open again; it stays in its group's items.</summary>
        public void SetClosed(bool closed)
        {
            Visibility = closed ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    /// <summary>A layout item that carries user content.</summary>
    public class ContentItem : BaseLayoutItem
    {
    }

    /// <summary>A dockable panel; in a plain group it is shown under a title bar holding its caption.</summary>
    public class LayoutPanel : ContentItem
    {
    }

    /// <summary>A document, shown as a closable tab of a <see cref="DocumentGroup"/>.</summary>
    public class DocumentPanel : LayoutPanel
    {
    }

    /// <summary>
    /// A group of layout items. A plain group lays its items side by side (per <see cref="Orientation"/>) with splitters
    /// between them; tabbed groups (<see cref="TabbedGroup"/>, <see cref="DocumentGroup"/>) show one tab per item.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class LayoutGroup : BaseLayoutItem
    {
        /// <summary>Identifies <see cref="Orientation"/>.</summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            nameof(Orientation), typeof(Orientation), typeof(LayoutGroup),
            new PropertyMetadata(Orientation.Horizontal, (d, e) => ((LayoutGroup)d).ShowItems()));

        private static readonly IValueConverter VisibleIfTrue = new BooleanToVisibilityConverter();
        private readonly TabControl tabs;
        private readonly Grid grid;
        private bool wasEmpty = true;

        /// <summary>Creates an empty group.</summary>
        public LayoutGroup()
        {
            Items = new ObservableCollection<BaseLayoutItem>();
            Items.CollectionChanged += (s, e) =>
            {
                ShowItems();
                if (wasEmpty != (Items.Count == 0))
                {
                    // An empty group takes no room in its parent's layout: let the parent re-lay out.
                    wasEmpty = Items.Count == 0;
                    Group?.ShowItems();
                }
            };
            if (TabPlacement is Dock placement)
                Content = tabs = new TabControl { TabStripPlacement = placement, Visibility = Visibility.Collapsed };
            else
                Content = grid = new Grid();
        }

        /// <summary>Gets the items of the group, in display order.</summary>
        public ObservableCollection<BaseLayoutItem> Items { get; }

        /// <summary>Gets or sets whether a plain group lays its items out in columns (Horizontal) or rows (Vertical).</summary>
        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>Gets or sets the index of the selected tab (-1 when none, or for a plain group).</summary>
        public int SelectedTabIndex
        {
            get => tabs?.SelectedIndex ?? -1;
            set
            {
                if (tabs != null)
                    tabs.SelectedIndex = value;
            }
        }

        /// <summary>Gets the item of the selected tab.</summary>
        public BaseLayoutItem SelectedItem => (tabs?.SelectedItem as TabItem)?.Content as BaseLayoutItem;

        /// <summary>Where a tabbed group puts its tab strip; null for a plain group.</summary>
        internal virtual Dock? TabPlacement => null;

        private void ShowItems()
        {
            if (tabs != null)
                ShowTabs();
            else
                ShowGrid();
        }

        private void ShowTabs()
        {
            foreach (var stale in tabs.Items.Cast<TabItem>().Where(t => !Items.Contains(t.Content as BaseLayoutItem)).ToList())
            {
                tabs.Items.Remove(stale);
                stale.Content = null;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                var tab = tabs.Items.Cast<TabItem>().FirstOrDefault(t => t.Content == Items[i]) ?? CreateTab(Items[i]);
                int at = tabs.Items.IndexOf(tab);
                if (at == i)
                    continue;
                if (at >= 0)
                    tabs.Items.RemoveAt(at);
                tabs.Items.Insert(i, tab);
            }
            tabs.Visibility = Items.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            if (tabs.SelectedIndex < 0 && Items.Count > 0)
                tabs.SelectedIndex = 0;
        }

        private TabItem CreateTab(BaseLayoutItem item)
        {
            var caption = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            caption.SetBinding(TextBlock.TextProperty, new Binding(nameof(Caption)) { Source = item });
            var close = new Button
            {
                Content = "\u00D7", Padding = new Thickness(3, 0, 3, 0), Margin = new Thickness(6, 0, 0, 0),
                Background = Brushes.Transparent, BorderThickness = new Thickness(0), Focusable = false, ToolTip = "Close",
            };
            close.SetBinding(VisibilityProperty, new Binding(nameof(AllowClose)) { Source = item, Converter = VisibleIfTrue });
            close.Click += (s, e) => Close(item);
            var tab = new TabItem { Header = new StackPanel { Orientation = Orientation.Horizontal, Children = { caption, close } }, Content = item };
            tab.SetBinding(VisibilityProperty, new Binding(nameof(Visibility)) { Source = item });
            return tab;
        }

        /// <summary>Closes an item through the enclosing <see cref="DockLayoutManager"/> (which may cancel), else directly.</summary>
        private void Close(BaseLayoutItem item)
        {
            DependencyObject node = this;
            while (node != null && !(node is DockLayoutManager))
                node = VisualTreeHelper.GetParent(node) ?? LogicalTreeHelper.GetParent(node);
            if (node is DockLayoutManager manager)
                manager.CloseItem(item);
            else
                Items.Remove(item);
        }

        private void ShowGrid()
        {
            foreach (var wrapper in grid.Children.OfType<DockPanel>())
                wrapper.Children.Clear();
            grid.Children.Clear();
            grid.RowDefinitions.Clear();
            grid.ColumnDefinitions.Clear();
            bool horizontal = Orientation == Orientation.Horizontal;
            for (int i = 0; i < Items.Count; i++)
            {
                if (i > 0)
                {
                    AddCell(new GridSplitter
                    {
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                        ResizeDirection = horizontal ? GridResizeDirection.Columns : GridResizeDirection.Rows,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                    }, new GridLength(4), horizontal);
                }
                var item = Items[i];
                UIElement element = item;
                if (!(item is LayoutGroup))
                {
                    var title = new TextBlock { Margin = new Thickness(4, 2, 4, 2), FontWeight = FontWeights.SemiBold };
                    title.SetBinding(TextBlock.TextProperty, new Binding(nameof(Caption)) { Source = item });
                    var header = new Border
                    {
                        Background = SystemColors.ControlBrush, BorderBrush = SystemColors.ControlDarkBrush,
                        BorderThickness = new Thickness(0, 0, 0, 1), Child = title,
                    };
                    DockPanel.SetDock(header, Dock.Top);
                    element = new DockPanel { Children = { header, item } };
                }
                bool empty = item is LayoutGroup group && group.Items.Count == 0;
                AddCell(element, empty ? GridLength.Auto : new GridLength(1, GridUnitType.Star), horizontal);
            }
        }

        private void AddCell(UIElement element, GridLength size, bool horizontal)
        {
            if (horizontal)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = size });
                Grid.SetColumn(element, grid.ColumnDefinitions.Count - 1);
            }
            else
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = size });
                Grid.SetRow(element, grid.RowDefinitions.Count - 1);
            }
            grid.Children.Add(element);
        }
    }

    /// <summary>A group showing its panels as tabs along its bottom edge.</summary>
    public class TabbedGroup : LayoutGroup
    {
        internal override Dock? TabPlacement => Dock.Bottom;
    }

    /// <summary>A group showing its documents as closable tabs along its top edge.</summary>
    public class DocumentGroup : LayoutGroup
    {
        internal override Dock? TabPlacement => Dock.Top;
    }

    /// <summary>Removes panels from their groups.</summary>
    public class DockController
    {
        internal DockController()
        {
        }

        /// <summary>Removes a panel from the group holding it; returns false if it was in none.</summary>
        public bool RemovePanel(LayoutPanel panel)
        {
            var group = panel?.Group;
            return group != null && group.Items.Remove(panel);
        }
    }

    /// <summary>
    /// Hosts a dock layout (its <see cref="LayoutRoot"/> group), asks <see cref="DockItemClosing"/> before closing an
    /// item, and saves or restores the layout's groups (orientation, selected tab) as a small XML file.
    /// </summary>
    [ContentProperty(nameof(LayoutRoot))]
    public class DockLayoutManager : ContentControl
    {
        /// <summary>Creates an empty manager.</summary>
        public DockLayoutManager()
        {
            DockController = new DockController();
        }

        /// <summary>Raised before an item is closed from its tab; cancel to keep it, otherwise it is removed from its group.</summary>
        public event EventHandler<ItemCancelEventArgs> DockItemClosing;

        /// <summary>Gets or sets the root group of the layout.</summary>
        public LayoutGroup LayoutRoot
        {
            get => Content as LayoutGroup;
            set => Content = value;
        }

        /// <summary>Gets the object that removes panels from the layout.</summary>
        public DockController DockController { get; }

        /// <summary>Writes every group (name, caption, orientation, selected tab, item captions) to an XML file.</summary>
        public void SaveLayoutToXml(string path)
        {
            new XDocument(new XElement("DockLayout", LayoutRoot == null ? null : Save(LayoutRoot))).Save(path);
        }

        /// <summary>Reads a file written by <see cref="SaveLayoutToXml"/> and re-applies orientation and selected tab to the groups of the same name.</summary>
        public void RestoreLayoutFromXml(string path)
        {
            foreach (var saved in XDocument.Load(path).Descendants("Group"))
            {
                var group = Find(LayoutRoot, (string)saved.Attribute("Name"));
                if (group == null)
                    continue;
                if (Enum.TryParse((string)saved.Attribute("Orientation"), out Orientation orientation))
                    group.Orientation = orientation;
                int index = (int?)saved.Attribute("SelectedTabIndex") ?? -1;
                if (index >= 0 && index < group.Items.Count)
                    group.SelectedTabIndex = index;
            }
        }

        internal void CloseItem(BaseLayoutItem item)
        {
            var args = new ItemCancelEventArgs(item);
            DockItemClosing?.Invoke(this, args);
            if (!args.Cancel)
                item.Group?.Items.Remove(item);
        }

        private static XElement Save(BaseLayoutItem item)
        {
            var element = new XElement(item is LayoutGroup ? "Group" : "Panel",
                new XAttribute("Name", item.Name ?? string.Empty), new XAttribute("Caption", item.Caption ?? string.Empty));
            if (item is LayoutGroup group)
            {
                element.Add(new XAttribute("Orientation", group.Orientation), new XAttribute("SelectedTabIndex", group.SelectedTabIndex));
                element.Add(group.Items.Select(Save));
            }
            return element;
        }

        private static LayoutGroup Find(LayoutGroup group, string name)
        {
            if (group == null || string.IsNullOrEmpty(name))
                return null;
            if (group.Name == name)
                return group;
            return group.Items.OfType<LayoutGroup>().Select(g => Find(g, name)).FirstOrDefault(g => g != null);
        }
    }
}

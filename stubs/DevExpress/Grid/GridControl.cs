// Stand-in for DevExpress WPF v10.1 (not served by any registry): only what DorbeRex uses, built on plain WPF controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using DevExpress.Xpf.Core;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// Shows the rows of <see cref="DataSource"/> (any objects) in <see cref="Columns"/>, through its <see cref="View"/>.
    /// </summary>
    public class GridControl : ContentControl
    {
        private TableView view;
        private object dataSource;
        private bool autoPopulateColumns = true;

        /// <summary>Creates a grid with a default table view.</summary>
        public GridControl()
        {
            Columns = new ObservableCollection<GridColumn>();
            Columns.CollectionChanged += (s, e) => SyncColumns();
            View = new TableView();
        }

        /// <summary>Raised to compare two rows when a column whose SortMode is Custom is sorted.</summary>
        public event CustomColumnSortEventHandler CustomColumnSort;

        /// <summary>Gets the grid columns, in display order.</summary>
        public ObservableCollection<GridColumn> Columns { get; }

        /// <summary>Gets or sets whether a grid without columns makes one column per row property.</summary>
        public bool AutoPopulateColumns
        {
            get => autoPopulateColumns;
            set
            {
                autoPopulateColumns = value;
                SyncColumns();
            }
        }

        /// <summary>Gets or sets the rows: an <see cref="IEnumerable"/> of objects (a list, for custom sorting).</summary>
        public object DataSource
        {
            get => dataSource;
            set => OnOwnThread(() =>
            {
                dataSource = value;
                view.SetSource(value as IEnumerable);
            });
        }

        /// <summary>Gets or sets the view that draws the rows.</summary>
        public TableView View
        {
            get => view;
            set
            {
                if (view != null)
                {
                    view.Table.Columns.Clear();
                    view.SetSource(null);
                    view.Owner = null;
                }
                view = value ?? new TableView();
                view.Owner = this;
                Content = view;
                SyncColumns();
                view.SetSource(dataSource as IEnumerable);
            }
        }

        /// <summary>Gets the row shown at a position (row handle) of the view, or null.</summary>
        public object GetRow(int rowHandle) =>
            rowHandle >= 0 && rowHandle < view.Table.Items.Count ? view.Table.Items[rowHandle] : null;

        /// <summary>Gets the focused row, or null.</summary>
        public object GetFocusedRow() => GetRow(view.FocusedRowHandle);

        /// <summary>Re-reads the rows from <see cref="DataSource"/>, re-sorting and redrawing them.</summary>
        public void RefreshData() => OnOwnThread(() =>
        {
            view.Table.CommitEdit(DataGridEditingUnit.Row, true);
            view.Table.Items.Refresh();
        });

        /// <summary>Writes the columns (field name, width) to an XML file.</summary>
        public void SaveLayoutToXml(string path)
        {
            new XDocument(new XElement("GridLayout", Columns.Select(c => new XElement("Column",
                new XAttribute("FieldName", c.FieldName ?? string.Empty), new XAttribute("Width", c.ActualWidth))))).Save(path);
        }

        /// <summary>Reads a file written by <see cref="SaveLayoutToXml"/> and re-applies the widths of matching columns.</summary>
        public void RestoreLayoutFromXml(string path)
        {
            var saved = XDocument.Load(path).Root.Elements("Column").ToList();
            for (int i = 0; i < Math.Min(saved.Count, Columns.Count); i++)
            {
                double width = (double?)saved[i].Attribute("Width") ?? 0;
                if ((string)saved[i].Attribute("FieldName") == (Columns[i].FieldName ?? string.Empty) && width > 0)
                    Columns[i].Width = width;
            }
        }

        /// <summary>Sorts by a Custom column through <see cref="CustomColumnSort"/>; other columns sort by value.</summary>
        internal void Sort(DataGridSortingEventArgs e)
        {
            var column = Columns.FirstOrDefault(c => c.Column == e.Column);
            if (column?.SortMode != ColumnSortMode.Custom || !(CollectionViewSource.GetDefaultView(view.Table.ItemsSource) is ListCollectionView rows))
                return;
            e.Handled = true;
            var direction = e.Column.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            foreach (var other in view.Table.Columns)
                other.SortDirection = null;
            e.Column.SortDirection = direction;
            rows.CustomSort = Comparer<object>.Create((x, y) =>
            {
                var list = dataSource as IList;
                var args = new CustomColumnSortEventArgs(column, list?.IndexOf(x) ?? -1, list?.IndexOf(y) ?? -1);
                CustomColumnSort?.Invoke(this, args);
                int result = args.Handled ? args.Result : CompareValues(GridCellData.ReadField(x, column.FieldName), GridCellData.ReadField(y, column.FieldName));
                return direction == ListSortDirection.Ascending ? result : -result;
            });
        }

        private static int CompareValues(object a, object b) =>
            a is IComparable && b != null && a.GetType() == b.GetType()
                ? Comparer.Default.Compare(a, b)
                : string.Compare(a?.ToString(), b?.ToString(), StringComparison.CurrentCulture);

        private void SyncColumns()
        {
            if (view == null)
                return;
            view.Table.Columns.Clear();
            foreach (var column in Columns)
                view.Table.Columns.Add(column.Column);
            view.Table.AutoGenerateColumns = AutoPopulateColumns && Columns.Count == 0;
        }

        /// <summary>Runs a data call on the grid's thread: marshalled there if threading checks are disabled, else refused.</summary>
        private void OnOwnThread(Action action)
        {
            if (Dispatcher.CheckAccess())
                action();
            else if (DXGridDataController.DisableThreadingProblemsDetection)
                Dispatcher.Invoke(action);
            else
                throw new InvalidOperationException("The grid's data was used from another thread; set DXGridDataController.DisableThreadingProblemsDetection to marshal such calls.");
        }
    }

    /// <summary>
    /// Draws a <see cref="GridControl"/>'s rows as a table (a plain data grid), with an optional "group by" panel above it.
    /// </summary>
    public class TableView : ContentControl
    {
        private static readonly DataTemplate GroupHeader = CreateGroupHeader();
        private readonly StackPanel groupPanel;
        private readonly ComboBox groupBy;
        private GridViewNavigationStyle navigationStyle;
        private GridControl owner;

        /// <summary>Creates a view.</summary>
        public TableView()
        {
            Table = new DataGrid
            {
                AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false,
                HeadersVisibility = DataGridHeadersVisibility.Column, ColumnWidth = DataGridLength.Auto,
            };
            Table.GroupStyle.Add(new GroupStyle { HeaderTemplate = GroupHeader });
            Table.Sorting += (s, e) => owner?.Sort(e);
            Table.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource != Table)
                    return;
                e.Handled = true;
                if (Table.SelectionUnit == DataGridSelectionUnit.FullRow)
                    SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs());
            };
            Table.SelectedCellsChanged += (s, e) =>
            {
                if (Table.SelectionUnit != DataGridSelectionUnit.FullRow)
                    SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs());
            };
            NavigationStyle = GridViewNavigationStyle.Cell;

            groupBy = new ComboBox { MinWidth = 120, DisplayMemberPath = nameof(GridColumn.Header) };
            groupBy.SelectionChanged += (s, e) =>
            {
                e.Handled = true;
                Regroup();
            };
            var ungroup = new Button { Content = "\u00D7", Padding = new Thickness(4, 0, 4, 0), Margin = new Thickness(2, 0, 0, 0), ToolTip = "Ungroup" };
            ungroup.Click += (s, e) => groupBy.SelectedItem = null;
            groupPanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            groupPanel.Children.Add(new TextBlock { Text = "Group by:", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 6, 0) });
            groupPanel.Children.Add(groupBy);
            groupPanel.Children.Add(ungroup);
            DockPanel.SetDock(groupPanel, Dock.Top);
            Content = new DockPanel { Children = { groupPanel, Table } };
        }

        /// <summary>Raised when the selected rows (or cells) change.</summary>
        public event EventHandler<GridSelectionChangedEventArgs> SelectionChanged;

        /// <summary>Gets the position of the focused row in the view, or -1.</summary>
        public int FocusedRowHandle => Table.Items.IndexOf(Table.CurrentItem ?? Table.SelectedItem);

        /// <summary>Gets or sets whether rows (Row) or cells (Cell, None) are selected.</summary>
        public GridViewNavigationStyle NavigationStyle
        {
            get => navigationStyle;
            set
            {
                navigationStyle = value;
                Table.SelectionUnit = value == GridViewNavigationStyle.Row ? DataGridSelectionUnit.FullRow : DataGridSelectionUnit.Cell;
            }
        }

        /// <summary>Gets the selected rows (the rows of the selected cells when cells are selected).</summary>
        public IList<object> SelectedRows =>
            Table.SelectedItems.Count > 0 ? Table.SelectedItems.Cast<object>().ToList() : Table.SelectedCells.Select(c => c.Item).Distinct().ToList();

        /// <summary>Gets or sets whether the "group by" panel is shown above the rows.</summary>
        public bool ShowGroupPanel
        {
            get => groupPanel.Visibility == Visibility.Visible;
            set => groupPanel.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>Gets or sets whether columns without a set width share the view's width.</summary>
        public bool AutoWidth
        {
            get => Table.ColumnWidth.IsStar;
            set => Table.ColumnWidth = value ? new DataGridLength(1, DataGridLengthUnitType.Star) : DataGridLength.Auto;
        }

        /// <summary>Gets or sets whether cells of writable fields can be edited.</summary>
        public bool AllowEditing
        {
            get => !Table.IsReadOnly;
            set => Table.IsReadOnly = !value;
        }

        /// <summary>The data grid drawing the rows.</summary>
        internal DataGrid Table { get; }

        /// <summary>The grid whose rows and columns the view draws.</summary>
        internal GridControl Owner
        {
            get => owner;
            set
            {
                owner = value;
                groupBy.ItemsSource = value?.Columns;
            }
        }

        internal void SetSource(IEnumerable source)
        {
            Table.ItemsSource = source;
            Regroup();
        }

        private void Regroup()
        {
            if (!Table.Items.CanGroup)
                return;
            Table.Items.GroupDescriptions.Clear();
            if (groupBy.SelectedItem is GridColumn column && !string.IsNullOrEmpty(column.FieldName))
                Table.Items.GroupDescriptions.Add(new PropertyGroupDescription(column.FieldName));
        }

        private static DataTemplate CreateGroupHeader()
        {
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            text.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
            text.SetValue(MarginProperty, new Thickness(4, 4, 0, 2));
            var template = new DataTemplate { VisualTree = text };
            template.Seal();
            return template;
        }
    }
}

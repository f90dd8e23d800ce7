// Stand-in for DevExpress WPF v10.1 (not served by any registry): only what DorbeRex uses, built on plain WPF controls.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace DevExpress.Xpf.Grid
{
    /// <summary>How a grid view moves the focus: not at all, by row, or by cell.</summary>
    public enum GridViewNavigationStyle
    {
        /// <summary>No focus navigation; cells are not selected as rows.</summary>
        None,

        /// <summary>Whole rows are focused and selected.</summary>
        Row,

        /// <summary>Single cells are focused and selected.</summary>
        Cell,
    }

    /// <summary>How a column sorts its rows.</summary>
    public enum ColumnSortMode
    {
        /// <summary>By the values of the column's field.</summary>
        Default,

        /// <summary>Through <see cref="GridControl.CustomColumnSort"/>.</summary>
        Custom,
    }

    /// <summary>A column of a <see cref="GridControl"/>, showing one field of each row (or its <see cref="CellTemplate"/>).</summary>
    [RuntimeNameProperty(nameof(Name))]
    public class GridColumn : DependencyObject
    {
        private string fieldName;

        /// <summary>Creates a column.</summary>
        public GridColumn()
        {
            Column = new CellColumn(this);
        }

        /// <summary>Gets or sets the column's name (its x:Name in XAML).</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the name of the row property the column shows and sorts by.</summary>
        public string FieldName
        {
            get => fieldName;
            set
            {
                fieldName = value;
                Column.SortMemberPath = value;
            }
        }

        /// <summary>Gets or sets the column header.</summary>
        public object Header
        {
            get => Column.Header;
            set => Column.Header = value;
        }

        /// <summary>Gets or sets the template of the column's cells; its data context is a <see cref="GridCellData"/>.</summary>
        public DataTemplate CellTemplate { get; set; }

        /// <summary>Gets or sets how the column sorts its rows.</summary>
        public ColumnSortMode SortMode { get; set; }

        /// <summary>Gets or sets the column width in pixels.</summary>
        public double Width
        {
            get => Column.Width.DisplayValue;
            set => Column.Width = new DataGridLength(value);
        }

        /// <summary>Gets the width the column is drawn with.</summary>
        public double ActualWidth => Column.ActualWidth;

        /// <summary>The data grid column drawing this column.</summary>
        internal CellColumn Column { get; }
    }

    /// <summary>What a <see cref="GridColumn.CellTemplate"/> binds to: the cell value and its row.</summary>
    public class GridCellData
    {
        internal GridCellData(object row, string fieldName)
        {
            Data = row;
            RowData = new RowData(row);
            Value = ReadField(row, fieldName);
        }

        /// <summary>Gets the value of the column's field in this row.</summary>
        public object Value { get; }

        /// <summary>Gets the row object.</summary>
        public object Data { get; }

        /// <summary>Gets the row holder (<c>RowData.Row</c> is the row object).</summary>
        public RowData RowData { get; }

        internal static object ReadField(object row, string fieldName) =>
            row == null || string.IsNullOrEmpty(fieldName) ? null : TypeDescriptor.GetProperties(row).Find(fieldName, false)?.GetValue(row);
    }

    /// <summary>Holds the row object a cell belongs to.</summary>
    public class RowData
    {
        internal RowData(object row)
        {
            Row = row;
        }

        /// <summary>Gets the row object.</summary>
        public object Row { get; }
    }

    /// <summary>The data grid column behind a <see cref="GridColumn"/>: shows the field as text, or the cell template.</summary>
    internal sealed class CellColumn : DataGridColumn
    {
        private readonly GridColumn owner;

        internal CellColumn(GridColumn owner)
        {
            this.owner = owner;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem) => Generate(dataItem, false);

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem) => Generate(dataItem, true);

        private FrameworkElement Generate(object row, bool editing)
        {
            if (owner.CellTemplate != null)
                return new ContentPresenter { Content = new GridCellData(row, owner.FieldName), ContentTemplate = owner.CellTemplate };
            if (string.IsNullOrEmpty(owner.FieldName) || row == null)
                return new TextBlock();
            var binding = new Binding(owner.FieldName) { Mode = BindingMode.OneWay };
            if (editing && TypeDescriptor.GetProperties(row).Find(owner.FieldName, false)?.IsReadOnly == false)
            {
                binding.Mode = BindingMode.TwoWay;
                var box = new TextBox { BorderThickness = new Thickness(0) };
                box.SetBinding(TextBox.TextProperty, binding);
                return box;
            }
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center };
            text.SetBinding(TextBlock.TextProperty, binding);
            return text;
        }
    }

    /// <summary>Handles <see cref="GridControl.CustomColumnSort"/>.</summary>
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);

    /// <summary>Asks how two rows compare in a column whose <see cref="GridColumn.SortMode"/> is Custom.</summary>
    public class CustomColumnSortEventArgs : EventArgs
    {
        internal CustomColumnSortEventArgs(GridColumn column, int listSourceRowIndex1, int listSourceRowIndex2)
        {
            Column = column;
            ListSourceRowIndex1 = listSourceRowIndex1;
            ListSourceRowIndex2 = listSourceRowIndex2;
        }

        /// <summary>Gets the column being sorted.</summary>
        public GridColumn Column { get; }

        /// <summary>Gets the index of the first row in the grid's DataSource list.</summary>
        public int ListSourceRowIndex1 { get; }

        /// <summary>Gets the index of the second row in the grid's DataSource list.</summary>
        public int ListSourceRowIndex2 { get; }

        /// <summary>Gets or sets the comparison result (negative, zero, positive), used when <see cref="Handled"/> is set.</summary>
        public int Result { get; set; }

        /// <summary>Gets or sets whether <see cref="Result"/> holds the comparison; otherwise the field values are compared.</summary>
        public bool Handled { get; set; }
    }

    /// <summary>Data of <see cref="TableView.SelectionChanged"/>.</summary>
    public class GridSelectionChangedEventArgs : RoutedEventArgs
    {
        internal GridSelectionChangedEventArgs()
        {
        }
    }
}

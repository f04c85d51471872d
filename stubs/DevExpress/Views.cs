// Stand-in for DevExpress.XtraGrid.Views (the grid vendor's library is not served): GridView
// keeps the grid's columns, options and events and works through the DataGridView of its
// GridControl. Group rows are not drawn: grouping sorts the rows by the group column.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component, ISupportInitialize
    {
        private GridControl gridControl;

        public string Name { get; set; }

        public GridControl GridControl
        {
            get { return gridControl; }
            set
            {
                gridControl = value;
                OnGridControlChanged();
            }
        }

        protected virtual void OnGridControlChanged() { }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class CustomColumnSortEventArgs : EventArgs
    {
        public CustomColumnSortEventArgs(GridColumn column, object value1, object value2)
        {
            Column = column;
            Value1 = value1;
            Value2 = value2;
        }

        public GridColumn Column { get; }
        public object Value1 { get; }
        public object Value2 { get; }
        public int Result { get; set; }
        public bool Handled { get; set; }
    }

    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance)
        {
            RowHandle = rowHandle;
            Column = column;
            Appearance = appearance;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }

    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    using DevExpress.XtraGrid.Views.Base;

    public class RowCellStyleEventArgs : EventArgs
    {
        public RowCellStyleEventArgs(int rowHandle, GridColumn column, AppearanceObject appearance)
        {
            RowHandle = rowHandle;
            Column = column;
            Appearance = appearance;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public AppearanceObject Appearance { get; }
    }

    public delegate void RowCellStyleEventHandler(object sender, RowCellStyleEventArgs e);

    public class OptionsBehavior
    {
        private readonly GridView view;
        internal OptionsBehavior(GridView view) { this.view = view; }

        public bool Editable
        {
            // With no grid attached this returns true whatever was set, unlike DevExpress, where
            // Editable reads back the value last set.
            get { return view.Grid == null || !view.Grid.ReadOnly; }
            set { view.editable = value; if (view.Grid != null) view.Grid.ReadOnly = !value; }
        }
    }

    public class OptionsSelection
    {
        private readonly GridView view;
        internal OptionsSelection(GridView view) { this.view = view; }

        public bool MultiSelect
        {
            get { return view.multiSelect; }
            set { view.multiSelect = value; if (view.Grid != null) view.Grid.MultiSelect = value; }
        }
    }

    public class GridGroupSummaryItem
    {
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
    }

    public class GridGroupSummaryItemCollection : List<GridGroupSummaryItem>
    {
        public GridGroupSummaryItem Add(SummaryItemType summaryType, string fieldName)
        {
            var item = new GridGroupSummaryItem { SummaryType = summaryType, FieldName = fieldName };
            Add(item);
            return item;
        }
    }

    public class GridView : BaseView
    {
        internal bool editable = true;
        internal bool multiSelect = false;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
            OptionsBehavior = new OptionsBehavior(this);
            OptionsSelection = new OptionsSelection(this);
        }

        internal DataGridView Grid { get { return GridControl?.Grid; } }

        public GridColumnCollection Columns { get; }

        public OptionsBehavior OptionsBehavior { get; }

        public OptionsSelection OptionsSelection { get; }

        /// <summary>
        /// Items are only stored; no group rows are drawn, so the sums DevExpress shows in group
        /// rows never appear.
        /// </summary>
        public GridGroupSummaryItemCollection GroupSummary { get; } = new GridGroupSummaryItemCollection();

        /// <summary>
        /// Stored only; DevExpress uses it as the height of group rows.
        /// </summary>
        public int GroupRowHeight { get; set; }

        public event RowCellStyleEventHandler RowCellStyle;

        public event RowCellCustomDrawEventHandler CustomDrawCell;

        public event CustomColumnSortEventHandler CustomColumnSort;

        /// <summary>The bound source as the grid sees it: a table is seen through its DataView.</summary>
        public object DataSource
        {
            get
            {
                var source = GridControl?.DataSource;
                if (source is DataTable table)
                    return table.DefaultView;
                return source;
            }
        }

        public int RowCount { get { return Grid == null ? 0 : Grid.Rows.Count; } }

        protected override void OnGridControlChanged()
        {
            var grid = Grid;
            if (grid == null)
                return;
            grid.ReadOnly = !editable;
            grid.MultiSelect = multiSelect;
            grid.DataBindingComplete += (s, e) => SyncColumns();
            grid.CellFormatting += Grid_CellFormatting;
            grid.SortCompare += Grid_SortCompare;
        }

        /// <summary>Matches the grid's columns to GridColumns by field name, keeping the settings of known ones.</summary>
        internal void SyncColumns()
        {
            var grid = Grid;
            var old = Columns.ToList();
            Columns.Clear();
            foreach (DataGridViewColumn dc in grid.Columns)
            {
                var key = string.IsNullOrEmpty(dc.DataPropertyName) ? dc.Name : dc.DataPropertyName;
                var column = old.FirstOrDefault(c => c.FieldName == key) ?? new GridColumn { FieldName = key, Name = key };
                column.Attach(dc);
                Columns.AddAttached(column);
            }
        }

        internal void AddGridColumn(GridColumn column)
        {
            if (Grid == null)
                return;
            var dc = new DataGridViewTextBoxColumn { DataPropertyName = column.FieldName, Name = column.FieldName };
            Grid.Columns.Add(dc);
            column.Attach(dc);
        }

        internal void ApplyGrouping(GridColumn column)
        {
            if (Grid == null || column.Column == null || column.GroupIndex < 0)
                return;
            if (Grid.DataSource == null || (Grid.DataSource is IBindingList list && list.SupportsSorting) || Grid.DataSource is DataTable)
                Grid.Sort(column.Column, ListSortDirection.Ascending);
        }

        private GridColumn FindColumn(DataGridViewColumn dc)
        {
            return Columns.FirstOrDefault(c => c.Column == dc);
        }

        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            var column = FindColumn(Grid.Columns[e.ColumnIndex]);
            if (column == null)
                return;
            var text = column.DisplayFormat.GetDisplayText(e.Value);
            if (text != null)
            {
                e.Value = text;
                e.FormattingApplied = true;
            }
            switch (column.AppearanceCell.TextOptions.HAlignment)
            {
                case HorzAlignment.Center: e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter; break;
                case HorzAlignment.Far: e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleRight; break;
                case HorzAlignment.Near: e.CellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft; break;
            }
            var appearance = new AppearanceObject();
            RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(e.RowIndex, column, appearance));
            // CustomDrawCell is raised while formatting, with no Graphics, bounds or Handled.
            // DevExpress raises it while painting, so that handlers can draw the cell themselves.
            CustomDrawCell?.Invoke(this, new RowCellCustomDrawEventArgs(e.RowIndex, column, appearance));
            // Only the back and fore colours set by handlers take effect; DevExpress also applies
            // the font and the other settings of e.Appearance.
            if (!appearance.BackColor.IsEmpty)
                e.CellStyle.BackColor = appearance.BackColor;
            if (!appearance.ForeColor.IsEmpty)
                e.CellStyle.ForeColor = appearance.ForeColor;
        }

        /// <summary>
        /// DataGridView raises SortCompare only for a grid with no DataSource, and a header click
        /// does not sort a Custom column, whose sort mode is Programmatic. So CustomColumnSort
        /// fires far less often than in DevExpress, where clicking a Custom column's header sorts
        /// it through the handler.
        /// </summary>
        private void Grid_SortCompare(object sender, DataGridViewSortCompareEventArgs e)
        {
            var column = FindColumn(e.Column);
            if (column == null || column.SortMode != ColumnSortMode.Custom)
                return;
            var args = new CustomColumnSortEventArgs(column, e.CellValue1, e.CellValue2);
            CustomColumnSort?.Invoke(this, args);
            if (args.Handled)
            {
                e.SortResult = args.Result;
                e.Handled = true;
            }
        }

        /// <summary>The data item of the row; null for a handle the grid does not hold.</summary>
        public object GetRow(int rowHandle)
        {
            if (Grid == null || rowHandle < 0 || rowHandle >= Grid.Rows.Count)
                return null;
            return Grid.Rows[rowHandle].DataBoundItem;
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            var column = Columns[fieldName];
            if (Grid == null || column?.Column == null || rowHandle < 0 || rowHandle >= Grid.Rows.Count)
                return null;
            return Grid.Rows[rowHandle].Cells[column.Column.Index].Value;
        }

        /// <summary>Commits the value being edited in the current cell.</summary>
        public bool PostEditor()
        {
            return Grid == null || Grid.EndEdit();
        }

        /// <summary>Handles of the rows that are selected or hold a selected cell, in row order.</summary>
        public int[] GetSelectedRows()
        {
            if (Grid == null)
                return new int[0];
            return Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index)
                .Concat(Grid.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex))
                .Distinct().OrderBy(i => i).ToArray();
        }
    }
}

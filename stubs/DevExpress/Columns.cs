// Stand-in for DevExpress.XtraGrid.Columns: a grid column over one DataGridView column.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        internal DataGridViewColumn Column { get; private set; }
        internal Views.Grid.GridView View { get; set; }

        private string fieldName;
        private string caption;
        /// <summary>
        /// A column starts visible here; in DevExpress a GridColumn made in code starts hidden,
        /// with VisibleIndex -1, until Visible or VisibleIndex is set.
        /// </summary>
        private bool visible = true;
        private int visibleIndex = -1;
        private int groupIndex = -1;
        private ColumnSortMode sortMode = ColumnSortMode.Default;

        public string Name { get; set; }

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; if (Column != null) Column.DataPropertyName = value; }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; if (Column != null) Column.HeaderText = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; if (Column != null) Column.Visible = value; }
        }

        /// <summary>Position among the visible columns; negative when hidden.</summary>
        public int VisibleIndex
        {
            get { return visible ? visibleIndex : -1; }
            set
            {
                visibleIndex = value;
                visible = value >= 0;
                if (Column != null)
                {
                    Column.Visible = visible;
                    if (visible && Column.DataGridView != null)
                        Column.DisplayIndex = Math.Min(value, Column.DataGridView.Columns.Count - 1);
                }
            }
        }

        /// <summary>Grouping is shown as sorting by the column, so the rows of a group stand together.</summary>
        public int GroupIndex
        {
            get { return groupIndex; }
            set { groupIndex = value; View?.ApplyGrouping(this); }
        }

        public ColumnSortMode SortMode
        {
            get { return sortMode; }
            set
            {
                sortMode = value;
                if (Column != null)
                    Column.SortMode = value == ColumnSortMode.Custom ? DataGridViewColumnSortMode.Programmatic : DataGridViewColumnSortMode.Automatic;
            }
        }

        public StringAlignment ImageAlignment { get; set; } = StringAlignment.Near;

        public Type ColumnType { get { return Column?.ValueType ?? typeof(object); } }

        /// <summary>
        /// Only TextOptions.HAlignment of this is used here; DevExpress also paints the column's
        /// cells with its colours and font.
        /// </summary>
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();

        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        internal void Attach(DataGridViewColumn column)
        {
            Column = column;
            if (fieldName == null) fieldName = column.DataPropertyName;
            if (Name == null) Name = fieldName;
            if (caption == null) caption = column.HeaderText; else column.HeaderText = caption;
            column.Visible = visible;
        }
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> columns = new List<GridColumn>();
        private readonly Views.Grid.GridView view;

        internal GridColumnCollection(Views.Grid.GridView view)
        {
            this.view = view;
        }

        public int Count { get { return columns.Count; } }

        public GridColumn this[int index] { get { return columns[index]; } }

        /// <summary>The column of that field name (or name); null when the grid has none.</summary>
        public GridColumn this[string fieldName]
        {
            get { return columns.FirstOrDefault(c => c.FieldName == fieldName) ?? columns.FirstOrDefault(c => c.Name == fieldName); }
        }

        public void Add(GridColumn column)
        {
            column.View = view;
            columns.Add(column);
            view.AddGridColumn(column);
        }

        internal void Clear() { columns.Clear(); }

        internal void AddAttached(GridColumn column)
        {
            column.View = view;
            columns.Add(column);
        }

        public IEnumerator<GridColumn> GetEnumerator() { return columns.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return columns.GetEnumerator(); }
    }
}

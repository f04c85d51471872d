/*
 * A borderless form that fills itself with a DevExpress grid and shows either a typed list or a
 * DataTable in it. Public methods that change the grid pass their work to Invoke, so callers on
 * other threads are marshalled onto the form's UI thread. Highlight conditions are collected in
 * highLightConditions and read by the CustomDrawCell handler on every redraw. Integer sorting uses
 * a two-step hand-off: sortByInt sets the column's sort mode and stores a comparison delegate in
 * sort, and the CustomColumnSort handler forwards each comparison to that delegate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using MyUiLibrary.WINFORM;

namespace TMOS_DATA.Ctrl
{
    /// <summary>
    /// Pairs a column name and a value with a fore colour. A row is highlighted when its cell in
    /// that column matches the value by lower-cased text.
    /// </summary>
    public class HighLightCondition
    {
        public string Column { get; set; }

        public string ValueStr { get; set; }

        private object value;

        /// <summary>
        /// The setter caches the lower-cased text in ValueStr so that drawing doesn't convert it
        /// again. For example, Value = true gives ValueStr "true". Setting null keeps the previous
        /// ValueStr.
        /// </summary>
        public object Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                if(value!=null)
                {
                    ValueStr = value.ToString().ToLower();
                }
            }
        }

        public HighLightCondition(Color foreColor)
        {
            ForeColor = foreColor;
        }

        /// <summary>
        /// Returns this so that setup can be chained, as in new
        /// HighLightCondition(Color.Red).SetCondition("State", true).
        /// </summary>
        public HighLightCondition SetCondition(string column, object value)
        {
            Column = column;
            Value = value;
            return this;
        }

        public Color ForeColor { get; set; }
    }


    public class DevGridView : Form
    {
        /// <summary>
        /// Checked in registration order on each cell draw. When several conditions match, the last
        /// one's colour wins because each match overwrites ForeColor.
        /// </summary>
        List<HighLightCondition> highLightConditions { get; } = new List<HighLightCondition>();

        public DevGridView()
        {
            InitializeComponent();
            this.SizeChanged += new EventHandler(DevGridView_SizeChanged);
            // Multi-select is what lets GetSelectedDataRows return more than one row.
            GridView.OptionsSelection.MultiSelect = true;
            GridView.CustomColumnSort += GridView_CustomColumnSort;
            GridView.CustomDrawCell += GridView_CustomDrawCell;
        }

        /// <summary>
        /// Appends without checking for duplicates. A new condition takes effect at the next
        /// redraw.
        /// </summary>
        public void RegistHeightLightRowColditions(HighLightCondition condition)
        {
            this.highLightConditions.Add(condition);
        }

        public void GroupByColumn(string group)
        {
            this.Invoke(
                new EventHandler(
                    delegate (object e, EventArgs y)
                    {

                        if (GridView.Columns[group] == null)
                        {
                            return;
                        }

                        GridView.GroupSummary.Add(DevExpress.Data.SummaryItemType.None, group);
                        // GroupIndex 0 makes this the outermost grouping level. A column name the
                        // view doesn't have is ignored by the check above.
                        GridView.Columns[group].GroupIndex = 0;
                    }));
        }


        /// <summary>
        /// Each condition reads the row's value in the condition's own column, not in the column
        /// being drawn. Every cell of a matching row therefore gets the colour, which highlights
        /// the whole row.
        /// </summary>
        private void GridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // Rows with no data object behind them are drawn unchanged.
            if (gridView.GetRow(e.RowHandle) == null)
            {
                return;
            }

            if (highLightConditions.Count < 1)
            {
                return;
            }

            foreach (var item in this.highLightConditions)
            {
                if (gridView.Columns[item.Column] == null)
                {
                    continue;
                }
                // A null cell converts to an empty string, so it matches only a condition whose
                // ValueStr is empty.
                string val = Convert.ToString(gridView.GetRowCellValue(e.RowHandle, item.Column)).ToLower();

                // Booleans also match numeric flags. A condition with Value true matches a cell
                // holding 1, and false matches 0.
                if (val == item.ValueStr || (item.ValueStr == "true" && val == "1") || (item.ValueStr == "false" && val == "0"))
                {
                    e.Appearance.ForeColor = item.ForeColor;
                }

            }

        }


        private void DevGridView_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the grid the same size as the form, together with the anchors set in
            // InitializeComponent.
            GridControl.Size = this.Size;
        }

        public void RefreshDataSource()
        {
            this.GridControl.RefreshDataSource();
        }

        /// <summary>
        /// Rebinds the list, hides every generated column not named in displayColumns, and takes
        /// captions from columnsAlias. Each displayed field must be a key in columnsAlias,
        /// otherwise the dictionary indexer throws.
        /// </summary>
        public void DisplayList<T>(List<T> list, Dictionary<string, string> columnsAlias, List<string> displayColumns)
        {
            this.Invoke(
                new EventHandler(
                    delegate (object e, EventArgs y)
                    {
                        int count = displayColumns.Count;

                        // Both display methods take the same lock, so a rebind and its column
                        // setup are not interleaved with another display call.
                        lock (GridControl)
                        {
                            GridControl.DataSource = null;
                            GridControl.DataSource = list;
                            GridControl.RefreshDataSource();

                            for (int i = 0; i < gridView.Columns.Count; i++)
                            {

                                if (!displayColumns.Contains(gridView.Columns[i].FieldName))
                                {
                                    GridView.Columns[i].Visible = false;
                                    continue;
                                }

                                GridView.Columns[i].Caption = columnsAlias[gridView.Columns[i].FieldName];

                                GridView.Columns[i].ImageAlignment = StringAlignment.Center;

                                // A visible column's position is its index in displayColumns. For
                                // example, ["Name", "Id"] puts Name first and Id second.
                                GridView.Columns[i].VisibleIndex = displayColumns.IndexOf(gridView.Columns[i].FieldName);

                                if (GridView.Columns[i].VisibleIndex < 0)
                                {
                                    GridView.Columns[i].VisibleIndex = count++;
                                }
                            }
                        }
                    }));
        }

        /// <summary>
        /// A null table returns without touching the grid. A table with fewer than two columns or
        /// no rows clears the grid instead of binding.
        /// </summary>
        public void DisplayDt(DataTable dt, string groupGolumn, List<string> displayColumns)
        {
            if (dt == null)
            {
                return;
            }

            this.Invoke(
                new EventHandler(
                    delegate (object e, EventArgs y)
                    {

                        lock (GridControl)
                        {
                            if (dt.Columns.Count < 2 || dt.Rows.Count < 1)
                            {
                                GridControl.DataSource = null;
                                GridControl.RefreshDataSource();
                                return;
                            }
                            GridControl.DataSource = null;
                            GridControl.DataSource = dt;
                            GridControl.RefreshDataSource();

                            if (!string.IsNullOrEmpty(groupGolumn))
                            {
                                DevExpressStyle.SetGroupColumnsAndDateTypeColumnDisplay(GridView, groupGolumn);
                            }
                            // Positions are set before the hiding loop. Listed columns that the
                            // view lacks can then be added from the table first.
                            SetColumnOrdinal(displayColumns);

                            for (int i = 0; i < gridView.Columns.Count; i++)
                            {
                                if (!displayColumns.Contains(gridView.Columns[i].FieldName))
                                {
                                    GridView.Columns[i].Visible = false;
                                }
                            }

                            if (!string.IsNullOrEmpty(groupGolumn))
                            {
                                // The grouping column also gets integer sorting; values that are
                                // not whole numbers keep the grid's own order.
                                this.sortByInt(groupGolumn);
                            }
                        }
                    }));
        }

        /// <summary>
        /// Public entry point to the integer sort. The same work is done after DisplayDt when a
        /// grouping column is given.
        /// </summary>
        public void SortByInt(string column)
        {
            this.sortByInt(column);
        }


        /// <summary>
        /// Holds one delegate only, so each sortByInt call replaces the last. Earlier columns keep
        /// SortMode Custom, but only the most recently given column is compared as integers.
        /// </summary>
        Action<CustomColumnSortEventArgs> sort;

        private void sortByInt(string column)
        {
            this.Invoke(
                new EventHandler(
                    delegate (object e, EventArgs y)
                    {

                        if (GridView.Columns.Count == 0)
                        {
                            return;
                        }

                        if (GridView.Columns[column] == null)
                        {
                            return;
                        }

                        // Custom sort mode makes the grid raise CustomColumnSort for this column,
                        // which reaches the sort delegate.
                        GridView.Columns[column].SortMode = ColumnSortMode.Custom;

                        sort = (z) =>
                        {
                            if (z.Column != null && z.Column.FieldName == column)
                            {
                                if (z.Value1 != null && z.Value2 != null)
                                {
                                    string left = z.Value1.ToString();
                                    string right = z.Value2.ToString();
                                    // The values are compared as whole numbers, not as text. For
                                    // example, 9 sorts before 10, where text order would put "10"
                                    // first. A pair that is not two whole numbers is left to the
                                    // grid's own comparison.
                                    if (!int.TryParse(left, out int leftInt) || !int.TryParse(right, out int rightInt))
                                        return;
                                    // The sign gives the order: comparing 9 with 10 yields a
                                    // negative result. Setting Handled makes the grid use this
                                    // result instead of its own comparison.
                                    int result = Comparer<int>.Default.Compare(leftInt, rightInt);
                                    z.Result = result;
                                    z.Handled = true;
                                }
                            }
                        };



                    }));
        }

        private void GridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            // Null until sortByInt has run, and then the grid sorts normally.
            sort?.Invoke(e);
        }

        /// <summary>
        /// Not wrapped in Invoke, so callers must already be on the UI thread. DisplayDt calls it
        /// inside its own Invoke. A listed name missing from both the view and the table is
        /// skipped, but it still uses up its index. For example, ["A", "X", "B"] with X unknown
        /// puts A at 0 and B at 2.
        /// </summary>
        public void SetColumnOrdinal(List<string> displayColumns)
        {
            // Columns can be added only when the view's data source is a DataView. Otherwise the
            // names the view lacks are skipped.
            DataView dv = gridView.DataSource as DataView;

            for (int i = 0; i < displayColumns.Count; i++)
            {
                if (GridView.Columns[displayColumns[i]] == null)
                {
                    if (dv != null && dv.Table != null && dv.Table.Columns.Contains(displayColumns[i]))
                    {
                        GridView.Columns.Add(new GridColumn
                        {
                            FieldName = displayColumns[i],
                            Caption = dv.Table.Columns[displayColumns[i]].Caption,
                            ImageAlignment = StringAlignment.Center
                        });
                    }
                    else
                    {
                        continue;
                    }
                }

                GridView.Columns[displayColumns[i]].VisibleIndex = i;
            }
        }

        /// <summary>
        /// With no second argument the column is hidden. An unknown column name does nothing.
        /// </summary>
        public void SetColumnVisibilty(string Column, bool visiable = false)
        {
            this.Invoke(
                new EventHandler(
                    delegate (object e, EventArgs y)
                    {
                        if (GridView.Columns[Column] != null)
                        {
                            GridView.Columns[Column].Visible = visiable;
                        }
                    }));
        }

        /// <summary>
        /// Formats any cell value as a number with a fixed count of decimals taken from dic. With
        /// dic 3, the value 2.5 is shown as "2.500" using the current culture's decimal separator.
        /// A null value converts to 0.
        /// </summary>
        class NumFomat : IFormatProvider, ICustomFormatter
        {
            int dic = 3;

            public NumFomat(int dic)
            {
                this.dic = dic;
            }
            public string Format(string format, object arg, IFormatProvider formatProvider)
            {
                return Convert.ToDouble(arg).ToString("F" + dic.ToString());
            }


            /// <summary>
            /// Returns itself only when asked for an ICustomFormatter, which is how formatting
            /// finds the Format method above.
            /// </summary>
            public object GetFormat(Type formatType)
            {
                if (formatType == typeof(ICustomFormatter))
                {
                    return this;
                }
                return null;
            }
        }

        public void SetNumericalColumnFormat(string clmname, int digitsNum = 3)
        {
            this.Invoke(
                new EventHandler(
                    delegate (object e, EventArgs y)
                    {
                        if (GridView.Columns[clmname] != null)
                        {
                            // The Custom format type together with the provider makes the grid
                            // send each cell's display text through NumFomat.Format.
                            GridView.Columns[clmname].DisplayFormat.FormatType = FormatType.Custom;
                            GridView.Columns[clmname].DisplayFormat.Format = new NumFomat(digitsNum);
                        }
                    }));
        }


        public void SetEditable(bool editable = true)
        {
            this.Invoke(
                new EventHandler(
                    delegate (object e, EventArgs y)
                    {
                        GridView.OptionsBehavior.Editable = editable;
                    }));
        }

        public void FinishEdit()
        {
            this.Invoke(
                new EventHandler(
                    delegate (object e, EventArgs y)
                    {
                        // PostEditor writes the value in the active cell editor to the data
                        // source. The returned flag is not used.
                        bool ss = GridView.PostEditor();
                    }));
        }


        /// <summary>
        /// Reads selection directly without Invoke, so it must be called on the UI thread. Only
        /// rows backed by a DataRowView are returned, which is the case after DisplayDt. After
        /// DisplayList the result is empty.
        /// </summary>
        public List<DataRow> GetSelectedDataRows()
        {
            List<DataRow> rows = new List<DataRow>();

            int[] selectedRows = gridView.GetSelectedRows();

            for (int index = 0; index < selectedRows.Length; index++)
            {
                DataRowView dataRow = gridView.GetRow(selectedRows[index]) as DataRowView;

                if (dataRow != null && dataRow.Row != null)
                {
                    rows.Add(dataRow.Row);
                }
            }

            return rows;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid's initial size is copied from the form's size at this point, and later changes
        /// come through SizeChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(8.0F, 15.0F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1028, 613);
            this.FormBorderStyle = FormBorderStyle.None;
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.GridControl = new DevExpress.XtraGrid.GridControl();
            this.Name = "DevGridView";
            ((System.ComponentModel.ISupportInitialize)(this.GridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.SuspendLayout();
            //
            //GridControl
            //
            this.GridControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.GridControl.Location = new Point(0, 0);
            this.GridControl.MainView = this.gridView;
            this.GridControl.Name = "GridControl";
            this.GridControl.Size = new Size(this.Size.Width, this.Size.Height);
            this.GridControl.TabIndex = 0;
            this.GridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            this.Controls.Add(this.GridControl);

            //
            // gridView
            //
            this.gridView.GridControl = this.GridControl;
            this.gridView.Name = "GridControlTable";

            ((System.ComponentModel.ISupportInitialize)(this.GridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The setter replaces only the field. The handlers attached in the constructor stay on the
        /// view that was current then, and GridControl.MainView is not changed.
        /// </summary>
        public DevExpress.XtraGrid.Views.Grid.GridView GridView
        {
            get => this.gridView;
            set => this.gridView = value;
        }


        private DevExpress.XtraGrid.GridControl GridControl;

        private DevExpress.XtraGrid.Views.Grid.GridView gridView;

        private IContainer components = null;
    }
}

/*
 * Builds a window with one grid row per RowSelections entry and 24 hour columns, lets the user
 * pick hour cells under a chosen selection mode, and closes with a true or false dialog result.
 * The constructor creates the header text blocks and one cell per row and hour, with selectability
 * taken from each entry's SelectableHours, and wires the mouse handlers. In the extended modes, a
 * mouse-down anchors a range, and mouse-enter marks the hour span between the anchor and the
 * pointer in every row. A mouse-up or a second mouse-down then commits the marked cells. The
 * shared textBlocks list feeds header highlighting, range marking and the Selections collection
 * raised through OnSelectionsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using QuariLor;
using MyUiLibrary.WPF;

namespace MyUiLibrary
{
    /// <summary>
    /// Frm_SelectHour.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SelectHour : Window
    {
        private RowValue selection;
        public event Action<object, RowValue> OnSelectionChanged;
        public event Action<object, IEnumerable<RowValue>> OnSelectionsChanged;
        /// <summary>
        /// Only non-null values that differ by != from the current one are stored and announced, so
        /// assigning null never clears the selection.
        /// </summary>
        public RowValue Selection
        {
            get
            {
                return selection;
            }
            set
            {
                if (selection == null && value != null)
                {
                    selection = value;
                    OnSelectionChanged?.Invoke(this, value);
                }
                else if (selection != null && value != null && selection != value)
                {
                    selection = value;
                    OnSelectionChanged?.Invoke(this, value);
                }
            }
        }
        /// <summary>
        /// These lists are searched by text when the mouse enters or leaves a cell, and Find
        /// returns the first match. Row header texts should therefore be distinct, and column texts
        /// must keep the "H:00" form.
        /// </summary>
        List<TextBlock> rowHeaderTextBlocks { get; } = new List<TextBlock>();
        List<TextBlock> columnHeaderTextBlocks { get; } = new List<TextBlock>();
        /// <summary>
        /// Holds every hour cell, ordered by row and then by hour. This order is the order of
        /// Selections.
        /// </summary>
        List<DateTextBlock<RowValue>> textBlocks { get; } = new List<DateTextBlock<RowValue>>();
        List<RowSelections> RowSelections { get; } = new List<RowSelections>();
        public ObservableCollection<RowValue> Selections { get; } = new ObservableCollection<RowValue>();
        public MySelectionMode SelectionMode { get; set; } = MySelectionMode.Extended;
        /// <summary>
        /// Holds the cell where an extended-mode drag started. Null means no drag is in progress,
        /// and Cell_MouseEnter then skips range marking.
        /// </summary>
        DateTextBlock<RowValue> rangeAnchor { get; set; } = null;
        public Frm_SelectHour(List<RowSelections> rowSelections)
        {
            RowSelections.AddRange(rowSelections);
            InitializeComponent();
            SetColumnHeader();
            foreach (var rs in rowSelections)
            {
                grid.RowDefinitions.Add(new RowDefinition());
                TextBlock txtRowHeader = new TextBlock()
                {
                    Text = rs.RowHeader,
                    Margin = new Thickness(2, 5, 2, 1),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    TextAlignment = TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                };
                // Row 0 carries the hour headers and column 0 the row headers, so entries start at
                // grid row 1.
                int rowIndex = rowSelections.IndexOf(rs) + 1;
                txtRowHeader.SetValue(Grid.RowProperty, rowIndex);
                grid.Children.Add(txtRowHeader);
                rowHeaderTextBlocks.Add(txtRowHeader);
                List<DateTextBlock<RowValue>> rowCells = new List<DateTextBlock<RowValue>>();
                for (int i = 1; i <= 24; i++)
                {
                    // Column i shows hour i - 1, so columns 1 to 24 hold hours 0 to 23. A cell is
                    // selectable only if its hour is in SelectableHours.
                    DateTextBlock<RowValue> cell
                        = new DateTextBlock<RowValue>(new RowValue()
                        { RowHeader = rs.RowHeader, Hour = i - 1 }, rs.SelectableHours.Contains(i - 1));
                    cell.SetValue(Grid.ColumnProperty, i);
                    cell.SetValue(Grid.RowProperty, rowIndex);
                    rowCells.Add(cell);
                    textBlocks.Add(cell);
                    grid.Children.Add(cell);
                }
                txtRowHeader.MouseEnter += (ss, ee) =>
                {
                    txtRowHeader.Foreground = Brushes.White;
                    txtRowHeader.Background = Brushes.LightGreen;
                    rowCells.ForEach(s => s.IsChoosing = true);
                };
                txtRowHeader.MouseLeave += (ss, ee) =>
                {
                    txtRowHeader.Foreground = Brushes.Black;
                    txtRowHeader.Background = Brushes.White;
                    rowCells.ForEach(s => s.IsChoosing = false);
                };
                // A click on a row header replaces the whole selection with that row's selectable
                // cells and raises the list once. In Single mode the click is ignored.
                txtRowHeader.MouseDown += (ss, ee) =>
                {
                    if (SelectionMode == MySelectionMode.Single)
                    {
                        return;
                    }
                    else
                    {
                        textBlocks.ForEach(s => s.IsSelected = false);
                        rowCells.ForEach(s =>
                        {
                            s.IsSelected = s.IsSelectable;
                        });
                        risOnSelectionsChanged();
                    }
                };
            }
            foreach (DateTextBlock<RowValue> cell in textBlocks)
            {
                cell.MouseEnter += Cell_MouseEnter;
                cell.MouseLeave += Cell_MouseLeave;
                cell.MouseDown += Cell_MouseDown;
                // Each cell that raises OnSelected becomes Selection. Outside the two extended
                // modes the full list is raised on every change; the extended modes raise it once,
                // in FinishExtendSelect.
                cell.OnSelected += (s) =>
                {
                    Selection = s.Value;
                    if (SelectionMode != MySelectionMode.Extended && SelectionMode != MySelectionMode.ExtendedColumn)
                    {
                        risOnSelectionsChanged();
                    }
                };
                cell.OnUnSelected += (s) =>
                {
                    if (SelectionMode != MySelectionMode.Extended && SelectionMode != MySelectionMode.ExtendedColumn)
                    {
                        risOnSelectionsChanged();
                    }
                };
            }
        }
        private void SetColumnHeader()
        {
            for (int i = 1; i <= 24; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                TextBlock cell = new TextBlock()
                {
                    Text = (i - 1).ToString() + ":00",
                    HorizontalAlignment = HorizontalAlignment.Left
                };
                cell.SetValue(Grid.ColumnProperty, i);
                grid.Children.Add(cell);
                columnHeaderTextBlocks.Add(cell);
            }
        }
        /// <summary>
        /// Refills Selections from the cells whose IsSelected is set, in textBlocks order, and
        /// passes that same collection instance to listeners.
        /// </summary>
        private void risOnSelectionsChanged()
        {
            Selections.Clear();
            Selections.AddRange(textBlocks.Where(c => c.IsSelected).Select(c => c.Value));
            OnSelectionsChanged?.Invoke(this, Selections);
        }
        private void Cell_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DateTextBlock<RowValue> cell = sender as DateTextBlock<RowValue>;
            // Only the other cells are changed here, so at most the clicked cell keeps a
            // selection.
            if (SelectionMode == MySelectionMode.Single)
            {
                foreach (var c in textBlocks)
                {
                    if (c != cell)
                    {
                        c.IsSelected = false;
                    }
                }
            }
            else if (SelectionMode == MySelectionMode.Multiple)
            {
                // Multiple mode changes no other cell, so earlier selections stay as they are.
                return;
            }
            else if (SelectionMode == MySelectionMode.Extended || SelectionMode == MySelectionMode.ExtendedColumn)
            {
                // A press while a drag is anchored commits the pending range. Otherwise the press
                // clears every selection and anchors a new range at this cell.
                if (rangeAnchor != null)
                {
                    FinishExtendSelect();
                }
                else
                {
                    textBlocks.ForEach(t => t.IsSelected = false);
                    rangeAnchor = cell;
                    rangeAnchor.IsChoosing = true;
                }
                // ExtendedColumn also selects at once every cell in the clicked hour, across all
                // rows.
                if (SelectionMode == MySelectionMode.ExtendedColumn)
                {
                    foreach (var c in textBlocks)
                    {
                        c.IsSelected = c.Value.Hour == cell.Value.Hour;
                    }
                }
            }
            else if (SelectionMode == MySelectionMode.SingleColumn)
            {
                // Selects exactly the cells of the clicked hour in every row and deselects all the
                // others.
                foreach (var c in textBlocks)
                {
                    c.IsSelected = c.Value.Hour == cell.Value.Hour;
                }
            }
        }
        private void Cell_MouseLeave(object sender, MouseEventArgs e)
        {
            DateTextBlock<RowValue> txt = sender as DateTextBlock<RowValue>;
            var rowHeader = rowHeaderTextBlocks.Find(t => t.Text == txt.Value.RowHeader);
            // Headers are matched by text, so hour 7 looks for "7:00", the format that
            // SetColumnHeader writes.
            var columnHeader = columnHeaderTextBlocks.Find(t => t.Text == txt.Value.Hour.ToString() + ":00");
            rowHeader.Foreground = Brushes.Black;
            rowHeader.Background = Brushes.White;
            columnHeader.Foreground = Brushes.Black;
            columnHeader.Background = Brushes.White;
        }
        private void Cell_MouseEnter(object sender, MouseEventArgs e)
        {
            DateTextBlock<RowValue> txt = sender as DateTextBlock<RowValue>;
            var rowHeader = rowHeaderTextBlocks.Find(t => t.Text == txt.Value.RowHeader);
            var columnHeader = columnHeaderTextBlocks.Find(t => t.Text == txt.Value.Hour.ToString() + ":00");
            rowHeader.Foreground = Brushes.White;
            rowHeader.Background = Brushes.LightGreen;
            columnHeader.Foreground = Brushes.White;
            columnHeader.Background = Brushes.LightGreen;
            if (SelectionMode == MySelectionMode.Extended || SelectionMode == MySelectionMode.ExtendedColumn)
            {
                if (rangeAnchor == null)
                {
                    return;
                }
                txt.IsChoosing = true;
                if (SelectionMode == MySelectionMode.ExtendedColumn)
                {
                    foreach (var c in textBlocks)
                    {
                        c.IsChoosing = c.Value.Hour == txt.Value.Hour;
                    }
                }
                // The range is based on hours only and covers all rows. With the anchor at hour 9
                // and the pointer at hour 5, menor is 5 and mayor is 9. All choosing marks are
                // then reset, and cells from 5:00 to 9:00 in every row are marked.
                int menor = rangeAnchor.Value.Hour > txt.Value.Hour ? txt.Value.Hour : rangeAnchor.Value.Hour;
                int mayor = rangeAnchor.Value.Hour < txt.Value.Hour ? txt.Value.Hour : rangeAnchor.Value.Hour;
                textBlocks.ForEach(s => s.IsChoosing = false);
                textBlocks.Where(s => s.Value.Hour >= menor && s.Value.Hour <= mayor)
                    .ForEach(s => s.IsChoosing = true);
            }
        }
        private void FinishExtendSelect()
        {
            if (SelectionMode == MySelectionMode.Extended || SelectionMode == MySelectionMode.ExtendedColumn)
            {
                if (rangeAnchor == null) { return; }
                // Only cells that are both choosing and selectable become selected, so unavailable
                // hours inside a range stay unselected. The list is raised before the marks and
                // the anchor are cleared.
                var choosing = textBlocks.Where(s => s.IsChoosing && s.IsSelectable);
                choosing.ForEach(s => s.IsSelected = true);
                risOnSelectionsChanged();
                textBlocks.ForEach(t => t.IsChoosing = false);
                rangeAnchor = null;
            }
        }
        /// <summary>
        /// Releasing the button ends a drag. With no anchor, or outside the extended modes,
        /// FinishExtendSelect does nothing.
        /// </summary>
        private void TS_MouseUp(object sender, MouseButtonEventArgs e)
        {
            FinishExtendSelect();
        }

        private void Btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and hands the value to
            // the caller: false here, true for OK.
            DialogResult = false;
        }

        private void Btn_ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

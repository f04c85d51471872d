/*
 * Builds a year calendar on a grid supplied by a derived window: twelve month rows by up to 31 day
 * columns, with day and month headers in row 0 and column 0. Each day is a DateTextBlock marked
 * selectable when its date is in SelectableDates. Mouse handlers light up the hovered day's
 * headers and, by SelectionMode, keep one selected day, toggle several, or drag a range from
 * MouseDown to MouseUp. Results go out through OnSelectionChanged, OnSelectionsChanged and
 * OnSelectUnSelectableDates. The grid is built on Loaded and rebuilt when TearsSelectionChanged
 * fires after load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QuariLor;
using System.ComponentModel;

namespace MyUiLibrary.WPF
{
    /// <summary>
    /// 日期选择窗口的基类
    /// </summary>
    public class BaseSelectDayWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Day cells of the current build in date order; clear empties it and Initial refills it.
        /// </summary>
        private List<DateTextBlock<DateTime>> textBlocks { get; } = new List<DateTextBlock<DateTime>>();

        /// <summary>
        /// Index i holds the header for month i + 1, so a date's Month - 1 finds its row header.
        /// </summary>
        private List<TextBlock> rowHeaderTextBlocks { get; } = new List<TextBlock>();

        /// <summary>
        /// Index i holds the header for day i + 1, found by Day - 1.
        /// </summary>
        private List<TextBlock> columnHeaderTextBlocks { get; } = new List<TextBlock>();

        private int selectYear;

        /// <summary>
        /// Cells are built at midnight and matched with Contains, so only entries with no time of
        /// day mark a cell selectable.
        /// </summary>
        private List<DateTime> SelectableDates = new List<DateTime>();

        public List<int> SelectableYears { get; } =
            new List<int>();

        public int SelectYear
        {
            get
            {
                return selectYear;
            }
            set
            {
                selectYear = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectYear"));
                // Fills the year list only on the first assignment: year Y gives the ten years Y-5
                // through Y+4, and later changes leave the list alone.
                if (SelectableYears.Count < 1)
                {
                    SelectableYears.AddRange(Enumerable.Range(value - 5, 10));
                }
            }
        }

        public Brush TitleForeGround { get; set; } = Brushes.Black;

        /// <summary>
        /// 是否允许多选
        /// </summary>
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Extended;

        /// <summary>
        /// The derived window must assign this before Loaded, because Initial and clear use it
        /// without a check; its first row and column are kept for headers.
        /// </summary>
        protected Grid MianGrid { get; set; }

        /// <summary>
        /// The day where an Extended drag began; it is non-null only between that MouseDown and
        /// FinishExtendSelect.
        /// </summary>
        private DateTextBlock<DateTime> rangeAnchor { get; set; } = null;

        /// <summary>
        /// 标题悬浮时的背景颜色
        /// </summary>
        public Brush HeaderEnterBackGround { get; set; } = Brushes.LightGreen;

        /// <summary>
        /// 标题悬浮时的前景颜色
        /// </summary>
        public Brush HeaderEnterForeGround { get; set; } = Brushes.White;

        /// <summary>
        /// 标题正常时的背景颜色
        /// </summary>
        public Brush HeaderNormalBackGround { get; set; } = Brushes.White;

        /// <summary>
        /// 标题正常时的前景颜色
        /// </summary>
        public Brush HeaderNormalForeGround { get; set; } = Brushes.Black;

        /// <summary>
        /// 选择的日期之背景色
        /// </summary>
        public Brush DaySelectedBackground { get; set; } = Brushes.Orange;

        /// <summary>
        /// 可选的的日期之背景色
        /// </summary>
        public Brush DaySelectableBackground { get; set; } = Brushes.Blue;

        /// <summary>
        /// 当前正在选择中的日期背景色
        /// </summary>
        public Brush DayChoosingBackground { get; set; } = Brushes.LightGreen;

        /// <summary>
        /// 默认时的日期背景色
        /// </summary>
        public Brush DayDefaultBackground { get; set; } = Brushes.LightBlue;

        public BaseSelectDayWindow(int year, DateTime minDate, DateTime maxDate)
        {
            this.SelectYear = year;

            // Drops the time of day so the generated dates are midnights that match the cells
            // built in Initial.
            var max = new DateTime(maxDate.Year, maxDate.Month, maxDate.Day);
            var min = new DateTime(minDate.Year, minDate.Month, minDate.Day);
            var len = (int)(max - min).TotalDays;

            for (int i = 0; i < len; i++)
            {
                this.SelectableDates.Add(min.AddDays(i));
            }

            //在window加载完成之后初始化UI
            this.Loaded += BaseSelectDayWindow_Loaded;
        }

        private void BaseSelectDayWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //初始化Ui
            Initial(SelectYear);
        }

        public BaseSelectDayWindow(int year, List<DateTime> selectableDates)
        {
            this.SelectYear = year;
            // Distinct drops duplicate dates before they are copied into SelectableDates.
            this.SelectableDates.AddRange(selectableDates.Distinct());
            //在window加载完成后初始化Ui
            this.Loaded += BaseSelectDayWindow_Loaded;
        }

        private void Initial(int year)
        {
            // Removes the previous build first, so a rebuild never stacks cells, headers or
            // definitions.
            clear();
            //初始化行
            for (int i = 0; i < 12; i++)
            {
                // Row 0 is kept for the day headers, so month i sits in row i + 1.
                MianGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                var month = new TextBlock
                {
                    Foreground = TitleForeGround,
                    Text = $"{i + 1}月",
                    Margin = new Thickness(1),
                    TextAlignment = TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                month.SetValue(Grid.RowProperty, i + 1);
                MianGrid.Children.Add(month);
                rowHeaderTextBlocks.Add(month);
                var dt = new DateTime(year, 1 + i, 1);
                var dt2 = dt.AddMonths(1);
                // Day count of the month, 28 to 31, taken from the gap to the next month's first
                // day.
                var len = (int)(dt2 - dt).TotalDays;

                // Adds columns only when this month needs more than exist past column 0: with one
                // column, January's 31 days add 31 columns, and shorter months later add none,
                // leaving 32.
                int l = len - (MianGrid.ColumnDefinitions.Count - 1);
                while (l-- > 0)
                {
                    MianGrid.ColumnDefinitions.Add(new ColumnDefinition());
                }

                for (int j = 0; j < len; j++)
                {
                    var date = dt.AddDays(j);
                    var tb = new DateTextBlock<DateTime>(date, SelectableDates.Contains(date))
                    {
                        SelectedBackground = DaySelectedBackground,
                        SelectableBackground = DaySelectableBackground,
                        ChoosingBackground = DayChoosingBackground,
                        UnChoosingBackground = DayDefaultBackground
                    };

                    // Repaints with the window's brushes, since the constructor painted with the
                    // cell's default brushes.
                    tb.SetBackGround();

                    tb.SetValue(Grid.RowProperty, i + 1);
                    tb.SetValue(Grid.ColumnProperty, j + 1);
                    MianGrid.Children.Add(tb);
                    textBlocks.Add(tb);
                }
            }
            //初始化列

            for (int i = 1; i < MianGrid.ColumnDefinitions.Count; i++)
            {
                // The ",2" alignment pads days 1 to 9 to two characters so they line up with
                // two-digit days.
                var day = new TextBlock
                {
                    Foreground = TitleForeGround,
                    Text = $"{i,2}",
                    Margin = new Thickness(1)
                };
                day.SetValue(Grid.ColumnProperty, i);
                MianGrid.Children.Add(day);
                columnHeaderTextBlocks.Add(day);
            }



            //为控件添加事件
            foreach (var t in textBlocks)
            {
                t.MouseEnter += DayTextBlock_MouseEnter;
                t.MouseLeave += DayTextBlock_MouseLeave;
                // The cell's own MouseDown handler was added in its constructor and runs first, so
                // the cell has already toggled when DayTextBlock_MouseDown runs.
                t.MouseDown += DayTextBlock_MouseDown;
                t.MouseUp += DayTextBlock_MouseUp;
                t.OnSelected += s =>
                {
                    // Every selection updates SelectedDateTime; in Extended mode
                    // FinishExtendSelect sends the list event once per drag instead of once per
                    // cell.
                    this.SelectedDateTime = s.Value;

                    if (SelectionMode != SelectionMode.Extended)
                    {
                        this.OnSelectionsChanged?.Invoke(this, textBlocks.Where(c => c.IsSelected).Select(c => c.Value));
                    }
                };


                t.OnUnSelected += s =>
                {
                    if (SelectionMode != SelectionMode.Extended)
                    {
                        this.OnSelectionsChanged?.Invoke(this, textBlocks.Where(c => c.IsSelected).Select(c => c.Value));
                    }
                };

            }
        }

        private void clear()
        {
            // Removes only the children this class added and leaves anything else the derived
            // window put in the grid.
            textBlocks.ForEach(t => MianGrid.Children.Remove(t));
            rowHeaderTextBlocks.ForEach(t => MianGrid.Children.Remove(t));
            columnHeaderTextBlocks.ForEach(t => MianGrid.Children.Remove(t));
            textBlocks.Clear();
            rowHeaderTextBlocks.Clear();
            columnHeaderTextBlocks.Clear();

            //清除上次选择
            rangeAnchor = null;
            //清楚上次列行表格数据
            if (MianGrid.RowDefinitions.Count > 1)
            {
                // Keeps the first row and column, which hold the headers, and drops the rest.
                MianGrid.RowDefinitions.RemoveRange(1, MianGrid.RowDefinitions.Count - 1);
            }

            if (MianGrid.ColumnDefinitions.Count > 1)
            {
                MianGrid.ColumnDefinitions.RemoveRange(1, MianGrid.ColumnDefinitions.Count - 1);
            }
        }

        private DateTime? selectedDateTime; 

        /// <summary>
        /// 选择的日期
        /// </summary>
        public DateTime? SelectedDateTime
        {
            get => selectedDateTime;
            set
            {
                // Raises OnSelectionChanged only when the value becomes non-null or changes;
                // assigning null is ignored and keeps the old date.
                if (selectedDateTime == null && value != null)
                {
                    selectedDateTime = value;
                    OnSelectionChanged?.Invoke(this, value.Value);
                }
                else if (selectedDateTime != null && value != null && selectedDateTime.Value != value.Value)
                {
                    selectedDateTime = value;
                    OnSelectionChanged?.Invoke(this, value.Value);
                }
            }
        }

        /// <summary>
        /// 选择日期改变的事件
        /// </summary>
        public event Action<object, DateTime> OnSelectionChanged;

        /// <summary>
        /// 选择多个日期改变的事件
        /// </summary>
        public event Action<object, IEnumerable<DateTime>> OnSelectionsChanged;

        /// <summary>
        /// 选择不可选日期改变的事件
        /// </summary>
        public event Action<object, IEnumerable<DateTime>> OnSelectUnSelectableDates;

        private void DayTextBlock_MouseUp(object sender, MouseButtonEventArgs e)
        {
            FinishExtendSelect();
        }

        /// <summary>
        /// 完成Extended的选择
        /// </summary>
        protected void FinishExtendSelect()
        {
            if (SelectionMode == SelectionMode.Extended)
            {
                if (rangeAnchor == null) return;

                // A deferred query, walked once by ForEach and again by Select while IsChoosing is
                // still set, so both passes see the same dragged, selectable cells.
                var doneChoose = textBlocks.Where(s => s.IsChoosing && s.IsSelectable);
                doneChoose.ForEach(s => s.IsSelected = true);
                var dateTimes = doneChoose.Select(s => s.Value).ToList();
                if (dateTimes.Count > 0)
                {//如果选中了日期,立即发送选择了多个日期的事件
                    // Only the dates from this drag are reported, because the MouseDown that
                    // started it cleared every earlier selection.
                    this.OnSelectionsChanged?.Invoke(this, dateTimes);
                }

                /****发送选择不可选日期的事件****/
                var unselectableDates = textBlocks.Where(s => s.IsChoosing && !s.IsSelectable).Select(s => s.Value).ToList();
                if (unselectableDates.Count > 0)
                {
                    this.OnSelectUnSelectableDates?.Invoke(this, unselectableDates);
                }

                // Cleared only after both queries, because both filter on IsChoosing.
                textBlocks.ForEach(t => t.IsChoosing = false);
                rangeAnchor = null;
            }
        }

        private void DayTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as DateTextBlock<DateTime>;

            // Single: the clicked cell has already toggled itself, so unselecting every other cell
            // leaves at most one selected.
            if (SelectionMode == SelectionMode.Single)
            {
                foreach (var t in textBlocks)
                {
                    if(t != tb)
                    {
                        t.IsSelected = false;
                    }
                }
                return;
            }
            else if(SelectionMode == SelectionMode.Multiple)
            {
                // Multiple: the cell's own toggle is the whole action.
                return;
            }

            // A drag still open, for example when the button was released outside any cell, is
            // finished by this click instead of starting a new one.
            if (rangeAnchor != null)
            {
                FinishExtendSelect();
                return;
            }

            // Extended: a new drag discards all earlier selections, including the toggle the
            // clicked cell just made.
            textBlocks.ForEach(t => t.IsSelected = false);

            rangeAnchor = tb;
            rangeAnchor.IsChoosing = true;
        }

        /// <summary>
        /// 处理鼠标离开的事件，离开后要把显示给还原
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DayTextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            var s = sender as DateTextBlock<DateTime>;
            var row = rowHeaderTextBlocks[s.Value.Month - 1];
            // Column headers run from 1 to the longest month, so Day - 1 is always in range.
            var col = columnHeaderTextBlocks[s.Value.Day - 1];
            row.Foreground = HeaderNormalForeGround;
            row.Background = HeaderNormalBackGround;
            col.Foreground = HeaderNormalForeGround;
            col.Background = HeaderNormalBackGround;
        }

        /// <summary>
        /// 鼠标进入日期文本时的事件
        /// </summary>
        /// <param name="sender">触发此事件的对象</param>
        /// <param name="e">事件参数</param>
        private void DayTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            var s = sender as DateTextBlock<DateTime>;
            var row = rowHeaderTextBlocks[s.Value.Month - 1];
            var col = columnHeaderTextBlocks[s.Value.Day - 1];
            row.Foreground = HeaderEnterForeGround;
            row.Background = HeaderEnterBackGround;

            col.Foreground = HeaderEnterForeGround;
            col.Background = HeaderEnterBackGround;

            if (SelectionMode == SelectionMode.Extended)
            {//选择多个日期时
                if (rangeAnchor == null) return;
                s.IsChoosing = true;
                // Orders the anchor and hovered dates so the span works forward or backward, and
                // across months.
                var dt1 = rangeAnchor.Value > s.Value ? s.Value : rangeAnchor.Value;
                var dt2 = rangeAnchor.Value < s.Value ? s.Value : rangeAnchor.Value;

                // Clearing first lets the span shrink when the pointer moves back toward the
                // anchor.
                textBlocks.ForEach(s2 => s2.IsChoosing = false);

                textBlocks.Where(s2 => s2.Value >= dt1 && s2.Value <= dt2).
                    ForEach(s2 => s2.IsChoosing = true);
            }
        }


        protected void TearsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Before load the Loaded handler builds the grid, so only later changes rebuild here,
            // using the current SelectYear.
            if (!this.IsLoaded) return;
            this.Initial(SelectYear);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

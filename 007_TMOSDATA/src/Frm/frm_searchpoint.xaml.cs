/*
 * Dialog for picking items from a list with text filtering. The caller supplies the items, a
 * display path and a FiltFunction that decides whether an item matches the typed text. Each text
 * change rebuilds SearchResults from the full Selections list, and OK passes a copy of the chosen
 * items to OnConfirmSelection. Min and max cycle values and a flag that shows the cycle panel are
 * exposed with change notification for binding.
 */
using AlveTix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Frm_SearchPoint.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SearchPoint : System.Windows.Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Selections and SearchResults both start with every given item, so the list shows
        /// everything before any text is typed; displayMemberPath picks the member displayed for
        /// each item.
        /// </summary>
        public Frm_SearchPoint(IEnumerable<object> selections, string displayMemberPath, int maxCyc = 0)
        {
            TheMaxCyc = maxCyc;
            Selections.AddRange(selections);
            this.SearchResults.AddRange(selections);
            InitializeComponent();
            this.SetRenderMode();
            list.DisplayMemberPath = displayMemberPath;
        }

        public Frm_SearchPoint()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 检索过滤方式
        /// </summary>
        public Func<string, object, bool> FiltFunction { get; set; }
        /// <summary>
        /// The collection the list shows; it is refilled from Selections on each filter pass.
        /// </summary>
        public ObservableRangeCollection<object> SearchResults { get; } = new ObservableRangeCollection<object>();

        /// <summary>
        /// The full unfiltered item set each filter pass starts from; replacing it does not refresh
        /// SearchResults until the text changes again.
        /// </summary>
        public List<object> Selections { get => selections; set => selections = value; }
        public Action<List<object>> OnConfirmSelection { get; set; }
        public int TheMaxCyc { get; set; }


        /// <summary>
        /// 初始化的时候将
        /// </summary>
        private List<object> selections = new List<object>();


        private int selectMinCyc;


        private int selectMaxCyc;




        private bool isCycSelectable = false;
        public event PropertyChangedEventHandler PropertyChanged;

        public int SelectMinCyc
        {
            get
            {
                return selectMinCyc;
            }
            set
            {
                selectMinCyc = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectMinCyc"));
            }
        }
        public int SelectMaxCyc
        {
            get
            {
                return selectMaxCyc;
            }
            set
            {
                selectMaxCyc = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectMaxCyc"));
            }
        }

        public bool IsCycSelectable
        {
            get => isCycSelectable;
            // Besides notifying, the setter collapses or shows the sp_selectCyc panel at once.
            set
            {
                isCycSelectable = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsCycSelectable"));
                sp_selectCyc.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void txt_input_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Without a FiltFunction, typing leaves the results as they are.
            if (FiltFunction is null)
            {
                return;
            }

            //检索方式
            this.SearchResults.Clear();
            // Filtering always starts from the full Selections list rather than the current
            // results, so deleting characters brings items back.
            this.SearchResults.AddRange(this.Selections.Where(t => FiltFunction(txt_input.Text, t)));
        }

        /// <summary>
        /// Setting the text raises TextChanged, so the filter runs as if the user had typed it.
        /// </summary>
        public void SetSearchText(string text)
        {
            this.txt_input.Text = text;
        }

        /// <summary>
        /// Read live from the list, so it reflects the current selection only while the dialog is
        /// open.
        /// </summary>
        public int SelectionCount => list.SelectedItems.Count;

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            //插入到SelectedItems中
            List<object> SelectedItems = new List<object>(this.list.SelectedItems.Count);
            // The selected items are copied into a separate list, so the callback does not hold
            // the list control's own SelectedItems collection.
            foreach (var str in this.list.SelectedItems)
            {
                SelectedItems.Add(str);
            }
            this.DialogResult = true;
            // OK gives a true DialogResult even with nothing selected, but the callback only runs
            // for one or more items.
            if (SelectedItems.Count > 0)
            {
                OnConfirmSelection?.Invoke(SelectedItems);
            }
        }
    }
}

/*
 * Code-behind for a report page that shows a tree of groups from the business layer, lets the user
 * mark points through that tree, a select-all toggle and two dialogs, and pushes the chosen series
 * chart type into the selected chart view. The constructor that takes a ReportBLL sets DataContext
 * and subscribes to its property changes, so the tree is rebound whenever Groups changes. The
 * parameterless constructor does neither. Most selection actions end by calling
 * btn_UpdateReportViewer_Click so that the selected chart redraws.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using TMOS_BLL.DataBrowseBLL;
using AlveTix.OtherModel;
using System.Windows;
using TMOS_DATA.Page.ReportView;
using HelixToolkit.Wpf;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using TMOS_BLL;
using System.Windows.Threading;
using TsControlor;
using System.Windows.Media.TextFormatting;

namespace TMOS_DATA.Page.MulPointViews
{
    public partial class MulPointMainView:BaseReportMainView,INotifyPropertyChanged
    {
        protected override string AppName { get; } = $"{TSCSTR.APPNAME}-DATA.exe";
        /// <summary>
        /// Select-all toggle state. Each click flips it and passes the new value, so the first
        /// click passes true and the next passes false.
        /// </summary>
        bool isChoosed;
        public MulPointMainView(ReportBLL reportBLL):base(reportBLL)
        {
            InitializeComponent();
            this.DataContext = this;
            BLL.PropertyChanged += BLL_PropertyChanged;
        }

        public MulPointMainView():base(null)
        {
            InitializeComponent();
        }

        private void BLL_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BLL.Groups))
            {
                // The change may be raised off the UI thread, so the rebind goes through the
                // Dispatcher. Clearing ItemsSource first makes the tree rebuild even when the same
                // collection instance is assigned again.
                this.Dispatcher.Invoke(() =>
                {
                    treeView.ItemsSource = null;
                    treeView.ItemsSource = BLL.Groups;
                });
            }
        }

        protected override System.Windows.Controls.Grid ChartGrid => grid_ChartView;

        private void btn_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            BLL.SelecteAll(isChoosed = !isChoosed);
        }
        private void btn_UpdateReportViewer_Click(object sender, RoutedEventArgs e)
        {
           // Does nothing when no chart view is selected.
           if(SelectedChartView!=null)
           {
                SelectedChartView.SeriesChartType = SeriesChartType;
                SelectedChartView.UpdateDisplay();

           }
        }
        private async void cmb_CalMethod_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.IsVisible)
                await BLL.Refresh();
        }
        private void Btn_selectCps_Click(object sender, RoutedEventArgs e)
        {
            BLL.SelecteCps();
            btn_UpdateReportViewer_Click(sender,e);
        }
        private async void TS_Loaded(object sender, RoutedEventArgs e)
        {
            {
                await BLL.RefreshAsync();
            }
        }

        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only tree items that are StationTreeNode with a model ID of 1 or more update
            // SelectPoint; all other items are ignored.
            if (e.NewValue is not StationTreeNode node)
                return;
            if (node.Model.ID < 1)
                return;
            BLL.SelectPoint = node.Model;
        }

        private async void btn_Filter_Click(object sender, RoutedEventArgs e)
        {
            Frm_FiltPoint frm = new Frm_FiltPoint(BLL);
            // ShowDialog returns true, false or null, and anything but true counts as a cancel, so
            // the filter is not applied.
            if (!(frm.ShowDialog() ?? false)) return;
            await BLL.FiltPoint();
            btn_UpdateReportViewer_Click(sender, e);
        }

        /// <summary>
        /// 测点选择功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_FiltPoint_Click(object sender, RoutedEventArgs e)
        {
            Frm.Frm_SearchPoint frm_FiltPoint = new Frm.Frm_SearchPoint(BLL.SelectPoints, nameof(PointId.POINT_NAME), BLL.TheMaxCYC);
            frm_FiltPoint.SelectMaxCyc = BLL.SelectMaxCyc;
            frm_FiltPoint.SelectMinCyc = BLL.SelectMinCyc;
            // Search matches a substring of POINT_NAME, and string.Contains with one string
            // argument is case-sensitive.
            frm_FiltPoint.FiltFunction = (str, obj) => (obj as SelectedPoint).POINT_NAME.Contains(str);
            frm_FiltPoint.OnConfirmSelection = (selections) =>
            {
                // Clears every point first, so only the points confirmed in the dialog stay
                // chosen.
                BLL.SelectPoints.ForEach(t => t.IsChoosed = false);
                foreach (var t in selections.Select(t => t as SelectedPoint))
                {
                    t.IsChoosed = true;
                }
                btn_UpdateReportViewer_Click(sender, e);
            };
            frm_FiltPoint.ShowDialog();
        }

    }
}

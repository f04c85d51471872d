using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using QuariLor;
using TMOS_BLL;
using System.Threading.Tasks;
using MyUiLibrary;

namespace TMOS_DATA.Page.MulPointViews
{
    /// <summary>
    /// SinglePointMulCyc.xaml 的交互逻辑
    /// </summary>
    public partial class SinglePointMulCyc : BaseChartView, IChartViews
    {
        /// <summary>
        /// Shows or hides the data grid's columns of movement against the previous period; they
        /// start hidden.
        /// </summary>
        public bool ShowThisVer
        {
            get { return showThisVer; }
            set
            {
                showThisVer = value;
                // Hidden keeps the column's width in the layout, unlike Collapsed.
                cl_ThisdN.Visibility = cl_ThisdE.Visibility = cl_ThisdZ.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }
        /// <summary>
        /// Shows or hides the columns of movement against the first period; they start shown.
        /// </summary>
        public bool ShowAcVer
        {
            get { return showAcVer; }
            set
            {
                showAcVer = value;
                cl_AcdN.Visibility= cl_AcdE.Visibility = cl_AcdZ.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private bool showThisVer = false;
        private bool showAcVer = true;

        private bool haveListen = false;

        /// <summary>
        /// View of one point's history across a range of periods, charted and listed in a grid.
        /// </summary>
        public SinglePointMulCyc()
        {
            NeedSelectMulPoint = false;
            NeedSelectRangeCyc = true;
            NeedSelectSingleCyc = false;
            NeedSelectSinglePoint = true;
            ChartViewName = FormatHelper.GetWord("SinglePointMulCycChart");
            CanSetChartType = true;
            this.InitializeComponent();
            // The event subscription waits for Loaded, where BLL is used.
            this.Loaded += SinglePointMulCyc_Loaded;
            this_Var_chartViewer = new MyUiLibrary.MicrosoftChartViewer();
            this_Var_chartViewer.TopLevel = false;
            This_Ver.Child = this_Var_chartViewer;

            ac_Var_chartViewer = new MyUiLibrary.MicrosoftChartViewer();
            ac_Var_chartViewer.TopLevel = false;
            Ac_Ver.Child = ac_Var_chartViewer;
        }

        private void btn_excelPreview_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SinglePointMulCyc_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again each time the view is re-added to the tree; the flag keeps the
            // handler from being attached twice.
            if (!haveListen)
            {
                BLL.PropertyChanged += BLL_PropertyChanged;
                haveListen = true;
            }
        }

        private void BLL_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectPoint":
                    // Only a visible view refreshes on a point change; a hidden one keeps stale
                    // data until UpdateDisplay is next called.
                    if (this.IsVisible)
                    {
                        // The returned task is not awaited; the work runs synchronously inside
                        // UpdateDisplay.
                        UpdateDisplay();
                    }
                    break;
            }
        }

        private MyUiLibrary.MicrosoftChartViewer this_Var_chartViewer;
        private MyUiLibrary.MicrosoftChartViewer ac_Var_chartViewer;

        /// <summary>
        /// Runs synchronously and returns a finished task to satisfy the interface.
        /// </summary>
        public Task UpdateDisplay()
        {
            DataTable dt = BLL.FiltOnePoint();
            if (dt == null)
                return Task.CompletedTask;
            // Setting null first makes the grid rebuild its rows even when the new view has the
            // same shape.
            dg_onePoint.ItemsSource = null;
            dg_onePoint.ItemsSource = dt.AsDataView();
            // The cast assumes SelectPoint holds a PointId; anything else throws an
            // InvalidCastException.
            QuariLor.FmosChartHelper.SetOnePointVerChart(this_Var_chartViewer, ac_Var_chartViewer, dt, ((PointId)BLL.SelectPoint).POINT_NAME);
            return Task.CompletedTask;
        }
    }
}

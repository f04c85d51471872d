/*
 * Shows three column charts, 2C, index error and two-face Sd difference, with one column per point
 * from the BLL's selected station channels. The BLL constructor refreshes the selected points and
 * subscribes to the window's Loaded event and the BLL's update event. Loaded builds the three
 * chart viewers inside their WindowsFormsHost elements, selects the BLL's maximum cycle and draws
 * once. After that, the search button asks the BLL to update the selection, and each update event
 * redraws all three charts from the same list.
 */
using MyUiLibrary;
using MyUiLibrary.WPF;
using QuariLor;
using System.Linq;
using System.Windows;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms.Integration;
using TMOS_BLL.DataBrowseBLL;
using static TMOS_BLL.DataBrowseBLL.CHViewBLL;

namespace TMOS_DATA.Page.ChView
{
    /// <summary>
    /// Frm_2CIndexError.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_2CIndexError : Window
    {
        /// <summary>
        /// Shared with the caller; the update event subscribed on it drives every redraw after the
        /// first.
        /// </summary>
        public CHViewBLL BLL { get; set; }
        /// <summary>
        /// The chart fields stay null until Loaded runs, so Display can only work after the window
        /// has loaded.
        /// </summary>
        MicrosoftChartViewer doubleCChart;
        MicrosoftChartViewer indexErrorChart;
        MicrosoftChartViewer dSdChart;
        public Frm_2CIndexError(CHViewBLL bLL)
        {
            BLL = bLL;
            InitializeComponent();
            this.SetRenderMode();
            BLL.UpdateSelectPoints();

            this.Loaded += Frm_2CIndexError_Loaded;

            BLL.OnSelectedStationChsUpdate += BLL_OnSelectedStationChsUpdate;
        }

        /// <summary>
        /// Leaves BLL null and subscribes no handlers, so the charts are never built and nothing is
        /// drawn.
        /// </summary>
        public Frm_2CIndexError()
        {
            InitializeComponent();
        }

        private void BLL_OnSelectedStationChsUpdate()
        {
            Display();
        }

        private void Frm_2CIndexError_Loaded(object sender, RoutedEventArgs e)
        {
            #region 2C
            doubleCChart = new MicrosoftChartViewer();
            // TopLevel is set to false before the viewer becomes the child of the host.
            this.doubleCChart.TopLevel = false;
            this.wfh_2c.Child = this.doubleCChart;
            this.doubleCChart.ClearALL();
            this.doubleCChart.AddCharArea("2C", FormatHelper.GetWord("PointName"), "″", false);
            // The series name passed here must match the name used by ClearPoints and AddPoint in
            // Display; for the other two charts both sides use the same localized word.
            this.doubleCChart.AddSeries("2C", "2C", SeriesChartType.StackedColumn);
            #endregion

            #region IndexError
            indexErrorChart = new MicrosoftChartViewer();
            this.indexErrorChart.TopLevel = false;
            this.wfh_indexError.Child = this.indexErrorChart;
            this.indexErrorChart.ClearALL();
            this.indexErrorChart.AddCharArea(FormatHelper.GetWord("IndexError"), FormatHelper.GetWord("PointName"), "″", false);
            this.indexErrorChart.AddSeries(FormatHelper.GetWord("IndexError"), FormatHelper.GetWord("IndexError"), SeriesChartType.StackedColumn);
            #endregion

            #region dSd
            dSdChart = new MicrosoftChartViewer();
            this.dSdChart.TopLevel = false;
            this.wfh_dsd.Child = this.dSdChart;
            this.dSdChart.ClearALL();
            this.dSdChart.AddCharArea(FormatHelper.GetWord("TwoFaceSdDiff"), FormatHelper.GetWord("PointName"), "mm", false);
            this.dSdChart.AddSeries(FormatHelper.GetWord("TwoFaceSdDiff"), FormatHelper.GetWord("TwoFaceSdDiff"), SeriesChartType.StackedColumn);
            #endregion

            // Browsing starts at the BLL's largest cycle before the first draw.
            BLL.SelectBrowseCyc = BLL.TheMaxCYC;

            Display();
        }

        private void btn_Search_Click(object sender, RoutedEventArgs e)
        {
            // No redraw happens here; it comes through the BLL's update event if that event is
            // raised.
            BLL.UpdateSelectedStationChs();
        }

        private void Display()
        {
            // The old points are cleared first, so each call replaces the charts rather than
            // adding to them.
            doubleCChart.ClearPoints("2C");
            indexErrorChart.ClearPoints(FormatHelper.GetWord("IndexError"));
            dSdChart.ClearPoints(FormatHelper.GetWord("TwoFaceSdDiff"));
            // All three charts use one ordering, ascending by dAvgHar, so a point name falls at
            // the same position in each chart; an empty selection leaves all three charts blank.
            foreach (var t in BLL.SelectedStationChs.OrderBy(t => t.dAvgHar))
            {
                doubleCChart.AddPoint(t.POINT_NAME, t.DoubleC, "2C");
                indexErrorChart.AddPoint(t.POINT_NAME, t.IndexError, FormatHelper.GetWord("IndexError"));
                dSdChart.AddPoint(t.POINT_NAME, t.dSD, FormatHelper.GetWord("TwoFaceSdDiff"));
            }
        }
    }
}

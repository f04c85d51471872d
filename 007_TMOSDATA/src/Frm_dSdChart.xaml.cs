/*
 * A WPF window that charts MoveRank records one station at a time. The constructor groups the
 * records by StationName into Stations, computing each station's accuracy with
 * BaseAdjustor.GetPointAcc, and collects point names that occur at more than one station. When the
 * window loads, the displayed station's records are listed in SelectedStationPoints, every one is
 * marked chosen, and the pie and overflow-percent charts are drawn. Pie slice clicks, sort changes
 * and the search button then redraw the two difference charts from the records whose IsChoosed
 * flag is set. Handlers share displayStation and the IsChoosed flags on the records in Points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MyUiLibrary;
using TMOS_DAL.MODEL;

using AlveTix;

using QuariLor;

using QuariLor.TraverseNet.Adjust;
using TMOS_DAL;

namespace TMOS_DATA
{
    /// <summary>
    /// Interaction logic for Frm_dSdChart.xaml
    /// </summary>
    public partial class Frm_dSdChart : Window
    {
        /// <summary>
        /// Holds the records of every station; each handler filters them by
        /// displayStation.StationName and sets IsChoosed on these same objects.
        /// </summary>
        List<MoveRank> Points = new List<MoveRank>();
        private readonly List<StudyPoint> studyPoints;
        List<PointDvd> PointDvds = new List<PointDvd>();
        public ObservableRangeCollection<StationInfo> Stations { get; } =new ObservableRangeCollection<StationInfo>();
        /// <summary>
        /// One entry per distinct station name, built in the constructor.
        /// </summary>
        public class StationInfo
        {
            public string StationName { get; set; }
            public double PositionAcc { get; set; }
            /// <summary>
            /// The accuracy is cast to int, which drops the fraction: StationName "S1" with
            /// PositionAcc 2.7 gives "S1 2".
            /// </summary>
            public string Description
            {
                get { return $"{StationName} {(int)PositionAcc}"; }
            }
        }
        /// <summary>
        /// Starts as Stations[0] in the constructor and is replaced whenever cmb_stations selects a
        /// different StationInfo.
        /// </summary>
        StationInfo displayStation
        {
            get; set;
        }

        /// <summary>
        /// Names recorded under at least two different stations, each name added once.
        /// </summary>
        List<string> publicPoints = new List<string>();
        bool haveDisplayOnce = false;

        MyUiLibrary.MicrosoftChartViewer ddZDiffChart;
        MyUiLibrary.MicrosoftChartViewer dhdDiffChart;
        /// <summary>
        /// Must run before Loaded, because the Loaded handler draws into the chart fields created
        /// here. Each chart viewer has TopLevel cleared before it is set as a host's Child. The
        /// second pie chart goes in column 1 of gridGroupChart.
        /// </summary>
        void InitialCharts()
        {
            ddZDiffChart = new MyUiLibrary.MicrosoftChartViewer();
            ddZDiffChart.TopLevel = false;
            wfh_ddZ.Child = ddZDiffChart;

            dhdDiffChart = new MyUiLibrary.MicrosoftChartViewer();
            dhdDiffChart.TopLevel = false;
            wfh_dHd.Child = dhdDiffChart;

            ddZGroupChart = new MyUiLibrary.Chart.PieChart();
            ddZGroupChart.OnSelectedClass += DdZGroupChart_OnSelectedClass;
            ddZGroupChart.Title = QuariLor.FormatHelper.GetWord("ddZGroupChartAreaName");
            gridGroupChart.Children.Add(ddZGroupChart);

            dHdGroupChart = new MyUiLibrary.Chart.PieChart();
            dHdGroupChart.Title = QuariLor.FormatHelper.GetWord("dhdGroupChartAreaName");
            dHdGroupChart.SetValue(Grid.ColumnProperty, 1);
            dHdGroupChart.OnSelectedClass += DHdGroupChart_OnSelectedClass;
            gridGroupChart.Children.Add(dHdGroupChart);

            dHdOverFlowChart = new MyUiLibrary.MicrosoftChartViewer();
            dHdOverFlowChart.TopLevel = false;
            wfh_dHdOverFlowPrecent.Child = dHdOverFlowChart;

            ddZOverFlowChart = new MyUiLibrary.MicrosoftChartViewer();
            ddZOverFlowChart.TopLevel = false;
            wfh_ddZOverFlowPrecent.Child = ddZOverFlowChart;
        }

        /// <summary>
        /// The slice value is converted to an int group number. IsChoosed is cleared on all
        /// stations' records, then set only on displayed-station records whose HorGroup matches.
        /// Clicking group 2 leaves only that station's HorGroup 2 records in the difference charts.
        /// </summary>
        private void DHdGroupChart_OnSelectedClass(object obj)
        {
            var p = Convert.ToInt32(obj);
            foreach (var item in Points)
            {
                item.IsChoosed = false;
            }
            foreach (var item in Points.Where(t=>t.StationName == displayStation.StationName&& t.HorGroup == p))
            {
                item.IsChoosed = true;
            }
            var newPoints = Points.Where(s => s.StationName == displayStation.StationName);
            setdSdChart(newPoints);
        }

        /// <summary>
        /// Same as the dHd handler, but it matches records on VerGroup instead of HorGroup.
        /// </summary>
        private void DdZGroupChart_OnSelectedClass(object obj)
        {
            var p = Convert.ToInt32(obj);
            foreach (var item in Points)
            {
                item.IsChoosed = false;
            }
            foreach (var item in Points.Where(t => t.StationName == displayStation.StationName && t.VerGroup == p))
            {
                item.IsChoosed = true;
            }
            var newPoints = Points.Where(s => s.StationName == displayStation.StationName);
            setdSdChart(newPoints);
        }

        public Frm_dSdChart(List<MoveRank> points, List<StudyPoint> studyPoints, IEnumerable<PointDvd> pointDvds)
        {
            InitializeComponent();
            this.studyPoints = studyPoints;
            this.MouseMove += (s, e) => {
                e.Handled = true;
            };
            InitialCharts();
            Points.AddRange(points);
            PointDvds.AddRange(pointDvds);
            // Stations come out in the order each name first appears in points. Accuracy is
            // computed from the N and E values of every record's thisCycPoint at that station.
            foreach (var item in points.GroupBy(s=>s.StationName))
            {
                Stations.Add(new StationInfo()
                {
                    StationName = item.Key,
                    PositionAcc = BaseAdjustor.GetPointAcc(item.Select(t=>t.thisCycPoint.N).ToArray(), item.Select(t => t.thisCycPoint.E).ToArray())
                });
            }
            displayStation = Stations[0];
            // For each record this scans the whole list for a same-named record at another
            // station, so the cost grows with the square of the record count.
            foreach (var item in points)
            {
                if(points.Exists(t=>t.POINT_NAME==item.POINT_NAME&&t.StationName != item.StationName))
                {
                    if (!publicPoints.Contains(item.POINT_NAME))
                    {
                        publicPoints.Add(item.POINT_NAME);
                    }
                }
            }
            // Only this constructor subscribes Loaded; the parameterless one creates no charts and
            // draws nothing.
            Loaded += Frm_dSdChart_Loaded;
        }
        public Frm_dSdChart()
        {
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        public ObservableRangeCollection<MoveRank> SelectedStationPoints { get; } = new ObservableRangeCollection<MoveRank>();


        /// <summary>
        /// Setting haveDisplayOnce lets later sort changes take effect. Charts are redrawn only
        /// when the selected item differs from displayStation, so re-selecting the current station
        /// does nothing.
        /// </summary>
        private void cmb_stations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            haveDisplayOnce = true;
            if (!(cmb_stations.SelectedItem is StationInfo info))
            {
                return;
            }

            var isChanged = displayStation != info;
            displayStation = info;

            if (isChanged)
            {
                // Marks every record of the new station chosen and refills the list. The
                // difference charts are not redrawn here; that waits for search, a pie click or a
                // sort change.
                this.SetSelectablePoints(true);
                var sprPoints = Points.Where(t => t.StationName == displayStation.StationName);
                this.setGroupChart(sprPoints);
                FmosChartHelper.DisplayOverFlowPrecentChart(ddZOverFlowChart, sprPoints, true,
                    FormatHelper.GetWord("DdZOverFlowPrecentAreaName"));
                FmosChartHelper.DisplayOverFlowPrecentChart(dHdOverFlowChart, sprPoints, false,
                    FormatHelper.GetWord("DHdOverFlowPrecentAreaName"));
            }
        }
        /// <summary>
        /// 通过当前选择的点设置图形
        /// </summary>
        /// <param name="oneStPoints"></param>
        void setdSdChart(IEnumerable<MoveRank> oneStPoints)
        {
            FmosChartHelper.DisplayRanks(ddZDiffChart, oneStPoints.Where(t => t.IsChoosed), true, QuariLor.FormatHelper.GetWord("DdZChartAreaName"));
            FmosChartHelper.DisplayRanks(dhdDiffChart, oneStPoints.Where(t => t.IsChoosed), false, QuariLor.FormatHelper.GetWord("DHdChartAreaName"));
        }

        void setGroupChart(IEnumerable<MoveRank> oneStPoints)
        {
            FmosChartHelper.DisplayDdZGroupPieChart(this.ddZGroupChart, oneStPoints);
            FmosChartHelper.DisplayDHdroupPieChart(this.dHdGroupChart, oneStPoints);
        }

        /// <summary>
        /// 设置待选点
        /// </summary>
        /// <param name="isAutoChoosed">是否自动选择</param>
        private void SetSelectablePoints(bool isAutoChoosed)
        {
            var displayStest = displayStation.StationName;
            if (displayStest == null)
            {
                return;
            }

            // The query is lazy, so OrderBy below sees the flags just assigned.
            IEnumerable<MoveRank> current = Points.Where(s => s.StationName == displayStest.ToString());
            foreach (var item in current)
            {
                item.IsChoosed = isAutoChoosed;
            }

            this.SelectedStationPoints.Clear();
            // Index 0 orders the list by point name; any other index orders it by AvgSd ascending.
            if (this.cmb_sort.SelectedIndex == 0)
            {
                SelectedStationPoints.AddRange(current.OrderBy(s => s.POINT_NAME));
            }
            else
            {
                SelectedStationPoints.AddRange(current.OrderBy(s => s.AvgSd));
            }
        }

        //筛选方式变化
        private void Cmb_sort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Sort changes are ignored before the window loads and until the station combo has
            // raised a selection event.
            if (!IsLoaded)
            {
                return;
            }
            if (!haveDisplayOnce)
            {
                return;
            }
            haveDisplayOnce = true;
            // Clearing the flags first means the redraw draws no records until the user chooses
            // some again.
            this.SetSelectablePoints(false);
            setdSdChart(SelectedStationPoints);
        }

        MicrosoftChartViewer ddZOverFlowChart, dHdOverFlowChart;

         /// <summary>
         /// Selecting index 0 may not redraw through the combo handler when that item is already
         /// displayStation, so the station is also prepared and drawn here.
         /// </summary>
         private void Frm_dSdChart_Loaded(object sender, RoutedEventArgs e)
        {
            if (cmb_stations.Items.Count > 0)
            {
                cmb_stations.SelectedIndex = 0;
            }
            this.SetSelectablePoints(true);
            var sprPoints = Points.Where(t => t.StationName == displayStation.StationName);
            this.setGroupChart(sprPoints);
            FmosChartHelper.DisplayOverFlowPrecentChart(ddZOverFlowChart, sprPoints, true, FormatHelper.GetWord("DdZOverFlowPrecentAreaName"));
            FmosChartHelper.DisplayOverFlowPrecentChart(dHdOverFlowChart, sprPoints, false, FormatHelper.GetWord("DHdOverFlowPrecentAreaName"));
        }

        private void TS_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        /// <summary>
        /// Toggled by each click of btn_selectAll. Its first click selects every listed record.
        /// </summary>
        bool isSelectAll = false;
        MyUiLibrary.Chart.PieChart dHdGroupChart;
        MyUiLibrary.Chart.PieChart ddZGroupChart;

        /// <summary>
        /// Only the listed records change. The charts update at the next search.
        /// </summary>
        private void btn_selectAll_Click(object sender, RoutedEventArgs e)
        {
            isSelectAll = !isSelectAll;
            foreach (var item in SelectedStationPoints)
            {
                item.IsChoosed = isSelectAll;
            }
        }

        /// <summary>
        /// Returns if the combo has no StationInfo selected. Otherwise it redraws the difference
        /// charts from the chosen records of displayStation.
        /// </summary>
        private void btn_search_Click(object sender, RoutedEventArgs e)
        {
            if (!(cmb_stations.SelectedItem is StationInfo info))
            {
                return ;
            }
            var displayStest = displayStation;
            var current = Points.Where(s => s.StationName == displayStest.StationName);
            setdSdChart(current);
        }

        /// <summary>
        /// Opens a separate, non-modal map window for the displayed station's records, together
        /// with the studyPoints given to the constructor.
        /// </summary>
        private void btn_map_Click(object sender, RoutedEventArgs e)
        {
            var showPoints = Points.Where(t => t.StationName == displayStation.StationName);

            Page.ChView.Frm_RankMoveMap frm = new Page.ChView.Frm_RankMoveMap(showPoints, studyPoints);
            frm.Show();
        }
    }
}

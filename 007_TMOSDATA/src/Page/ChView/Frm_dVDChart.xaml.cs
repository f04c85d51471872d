/*
 * Compares two cycles of a task (BaseCyc against ThisCyc) one station at a time, using WinForms
 * charts and a grid hosted inside a WPF window. The constructor stores every point, collects the
 * distinct station names, builds the hosted dVd chart, ICP radius chart and grid, and lists
 * suspected-move points. On Loaded the first station is selected, and the station selection
 * handler redraws the dVd chart, the ICP radius chart and one zero-angle chart for each distance
 * group, replacing the hosts created for the previous station. The sort combo redraws only the
 * first two charts, and the two bool properties switch grid columns. One button toggles whether
 * chosen suspect points take part in the calculation, and another exports all points to an Excel
 * file.
 */
namespace TMOS_DATA.Page.ChView
{
    using MyUiLibrary;
    using MyUiLibrary.WPF;
    using AlveTix;
    using AlveTix.OtherModel;
    using QuariLor;
    using QuariLor.TraverseNet.Adjust;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Linq;
    using System.Windows.Forms.Integration;
    using System.IO;
    using TMOS_BLL;
    using TMOS_BLL.ExcelReport;
    using TMOS_BLL.Model;
    using TMOS_DAL;
    using TMOS_DAL.MODEL;
    using TMOS_DATA.Ctrl;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Interaction logic for Frm_dVDChart.xaml
    /// </summary>
    public partial class Frm_dVDChart : Window
    {
        /// <summary>
        /// Hosted in wfh_dVd and redrawn for the selected station on each station or sort change.
        /// </summary>
        private MicrosoftChartViewer dVdChart { get; set; }
        private MicrosoftChartViewer icpRadiusChart { get; set; }
        private readonly int BaseCyc;
        private readonly int ThisCyc;
        private readonly TMOSTask Task;
        /// <summary>
        /// Shows the points of every station, not only the selected one, and colours rows by the
        /// rules registered in the constructor.
        /// </summary>
        private DevGridView datagrid { get; set; }
        /// <summary>
        /// The setter reapplies column visibility at once, so toggling it shows or hides the
        /// ThisVd, BaseVd, dVD and dVDMean columns.
        /// </summary>
        public bool IsShowdVd
        {
            get { return isShowdVd; }
            set {
                isShowdVd = value;
                SetDataGridColumnVisibility();
            }
        }
        public bool IsShowdAngle
        {
            get { return isShowdAngle; }
            set
            {
                isShowdAngle = value;
                SetDataGridColumnVisibility();
            }
        }

        /// <summary>
        /// Holds all points of all stations; the charts filter them by StationName, while the grid
        /// and the export use the whole list.
        /// </summary>
        private List<PointdOrgld> Points { get; } = new List<PointdOrgld>();
        /// <summary>
        /// Distinct station names, kept in the order each first appears in the points list.
        /// </summary>
        public ObservableRangeCollection<string> Stations { get; } = new ObservableRangeCollection<string>();

        /// <summary>
        /// Hosts of the zero-angle charts for the current station; the next station change removes
        /// them from sp_host and disposes them.
        /// </summary>
        List<WindowsFormsHost> dzeroAngleWindowsFormsHosts = new List<WindowsFormsHost>();

        /// <summary>
        /// Defaults: difference columns visible, angle DMS columns hidden.
        /// </summary>
        bool isShowdVd = true;
        bool isShowdAngle = false;

        public Frm_dVDChart()
        {
            InitializeComponent();
            this.SetRenderMode();
        }
        public Frm_dVDChart(List<PointdOrgld> points, int baseCyc, int thisCyc, TMOSTask task)
        {
            InitializeComponent();
            BaseCyc = baseCyc;
            ThisCyc = thisCyc;
            Task = task;
            //获取是否存在移动的方向点
            btn_SetAsNoAdjust.Visibility = points.Exists(s => s.IsSuspectedMove) ? Visibility.Visible : Visibility.Collapsed;
            Points.AddRange(points);

            Stations.AddRange(points.Select(s => s.StationName).Distinct());

            dVdChart = new MicrosoftChartViewer();
            // With TopLevel off, the viewer can be placed as a child of the WindowsFormsHost
            // instead of opening as its own window.
            dVdChart.TopLevel = false;
            wfh_dVd.Child = dVdChart;

            icpRadiusChart = new MicrosoftChartViewer();
            icpRadiusChart.TopLevel = false;
            wfh_ICPRadius.Child = icpRadiusChart;

            datagrid = new DevGridView();
            datagrid.TopLevel = false;
            datagrid.RegistHeightLightRowColditions(new HighLightCondition(System.Drawing.Color.Blue).SetCondition("IsPublicPoint", true));
            datagrid.RegistHeightLightRowColditions(new HighLightCondition(System.Drawing.Color.Red).SetCondition("IsSuspectedMove", true));

                        wfh_dvdList.Child = datagrid;

            this.Loaded += Frm_dVDChart_Loaded;

            // The listbox gets only suspected-move points; descending order on the bool puts
            // control points first.
            foreach (var item in Points.Where(s => s.IsSuspectedMove).OrderByDescending(s => s.IsControlPoint))
            {
                listbox.Items.Add(item);
            }
            ColumnString.RegistColumns<PointdOrgld>();
            // The string list fixes which registered columns are shown and in what order.
            datagrid.DisplayList(points,
              ColumnString.Columns,
              new List<string>() {
                  "StationName","POINT_NAME", "ThisVd", "BaseVd", "dVD", "dVDMean", "dVdSubAvgdVd", "HorizontalMovement",
                  "ThisHarDMS","ThisCycBaseDirAngleDMS","BaseHarDMS","BaseCycBaseDirAngleDMS","dZeroAngle","ICPRadius","Remark"
              }
              );
            datagrid.SetEditable(false);
            // Raw VD values keep four decimals, while the differences, movement, angle and radius
            // columns keep two.
            datagrid.SetNumericalColumnFormat(nameof(PointdOrgld.ThisVd), 4);
            datagrid.SetNumericalColumnFormat(nameof(PointdOrgld.BaseVd), 4);
            datagrid.SetNumericalColumnFormat(nameof(PointdOrgld.dVD), 2);
            datagrid.SetNumericalColumnFormat(nameof(PointdOrgld.dVDMean), 2);
            datagrid.SetNumericalColumnFormat(nameof(PointdOrgld.HorizontalMovement), 2);
            datagrid.SetNumericalColumnFormat(nameof(PointdOrgld.dVdSubAvgdVd), 2);
            datagrid.SetNumericalColumnFormat(nameof(PointdOrgld.dZeroAngle), 2);
            datagrid.SetNumericalColumnFormat(nameof(PointdOrgld.ICPRadius), 2);

            // Applies the default visibility before the window is shown.
            SetDataGridColumnVisibility();
        }

        /// <summary>
        /// 设置显示的列
        /// </summary>
        private void SetDataGridColumnVisibility()
        {
            datagrid.SetColumnVisibilty(nameof(PointdOrgld.ThisVd), isShowdVd);
            datagrid.SetColumnVisibilty(nameof(PointdOrgld.BaseVd), isShowdVd);
            datagrid.SetColumnVisibilty(nameof(PointdOrgld.dVD), isShowdVd);
            datagrid.SetColumnVisibilty(nameof(PointdOrgld.dVDMean), isShowdVd);
            datagrid.SetColumnVisibilty(nameof(PointdOrgld.ThisHarDMS), isShowdAngle);
            datagrid.SetColumnVisibilty(nameof(PointdOrgld.ThisCycBaseDirAngleDMS), isShowdAngle);
            datagrid.SetColumnVisibilty(nameof(PointdOrgld.BaseHarDMS), isShowdAngle);
            datagrid.SetColumnVisibilty(nameof(PointdOrgld.BaseCycBaseDirAngleDMS), isShowdAngle);
        }

        private void Frm_dVDChart_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting the index raises cmb_stations_SelectionChanged, which draws the first
            // station.
            if (cmb_stations.Items.Count > 0)
            {
                cmb_stations.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// 标记为已经显示过一次
        /// </summary>
        bool haveDisplayOnce = false;
        private void cmb_stations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The flag is set before the null check, so later sort changes are allowed to redraw.
            haveDisplayOnce = true;
            var st = cmb_stations.SelectedItem;
            if (st == null)
            {
                return;
            }
            // Old zero-angle hosts must be taken out of sp_host and disposed first, or charts from
            // earlier stations would pile up in the panel.
            if (dzeroAngleWindowsFormsHosts.Count > 0)
            {
                dzeroAngleWindowsFormsHosts.ForEach(w => sp_host.Children.Remove(w));
                dzeroAngleWindowsFormsHosts.ForEach(w => w.Dispose());
                dzeroAngleWindowsFormsHosts.Clear();
            }
            //单测站的所有数据
            var oneStPoints=Points.Where(s => s.StationName == st.ToString());
            setdVdChart(oneStPoints);
            //设置ICP半径拟合图表
            setIcpRadiusChart(oneStPoints);
            //设置各单测站归心后的ZeroDiff
            setdZeroAngChart(oneStPoints);
        }

        void setdVdChart(IEnumerable<PointdOrgld> oneStPoints)
        {
            //排序
            IEnumerable<PointdOrgld> points;
            // Index 0 sorts by point name; any other index sorts by AvgSd ascending.
            if (cmb_sort.SelectedIndex == 0)
            {
                points = from p in oneStPoints
                         orderby p.POINT_NAME
                         select p;
            }
            else
            {
                points = from p in oneStPoints
                         orderby p.AvgSd
                         select p;
            }
            // The label shows the base direction of the first sorted point; the selected station
            // comes from Points, so that station has at least one point.
            lab_baseDir.Text = FormatHelper.GetWord("BaseDirection") + ": " + points.First().BaseDirName;
            FmosChartHelper.DisplayDvd(dVdChart, points, FormatHelper.GetWord("DVdChartAreaName"));
        }
        void setIcpRadiusChart(IEnumerable<PointdOrgld> oneStPoints)
        {
            //排序
            IEnumerable<PointdOrgld> points;
            if (cmb_sort.SelectedIndex == 0)
            {
                points = from p in oneStPoints
                         orderby p.POINT_NAME
                         select p;
            }
            else
            {
                points = from p in oneStPoints
                         orderby p.AvgSd
                         select p;
            }
            FmosChartHelper.DisplayIPCRadius(icpRadiusChart, points, FormatHelper.GetWord("ICPCnvtRadiusChart"));
        }
        void setdZeroAngChart(IEnumerable<PointdOrgld> oneStPoints)
        {
            // Only points with a group index above zero are charted, one chart per index, with
            // groups ordered by their mean AvgSd ascending.
            var sdGroups = from p in oneStPoints
                           where p.CroupBySdIndex > 0
                           group p by p.CroupBySdIndex into g
                           orderby g.Average(s => s.AvgSd)
                           select g;
            //根据零角方向的归堆索引值进行切片显示
            foreach (var sdGroup in sdGroups)
            {
                // Each group gets a new host and chart, appended to sp_host and tracked so the
                // next station change can remove it.
                WindowsFormsHost wfh = new WindowsFormsHost();
                MicrosoftChartViewer chart = new MicrosoftChartViewer();
                chart.TopLevel = false;
                wfh.Child = chart;
                chart.ClearALL();
                dzeroAngleWindowsFormsHosts.Add(wfh);
                sp_host.Children.Add(wfh);
                chart.SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline;
                // The area title carries the group's AvgSd range to one decimal; values 12.34 and
                // 56.78 give "12.3" and "56.8".
                string areaName = FormatHelper.GetFormatString("ToZeroAngleDiffBetweenSdSegmentationFormat", sdGroup.Min(s => s.AvgSd).ToString("F1"), sdGroup.Max(s => s.AvgSd).ToString("F1"));
                chart.AddCharArea(areaName, FormatHelper.GetWord("PointName"), "sec", false);
                string[] names = sdGroup.Select(t => t.POINT_NAME).ToArray();

                List<double> dZeroAng = new List<double>(sdGroup.Count());
                List<double> dZeroAngMean = new List<double>(sdGroup.Count());
                List<double> mEmean = new List<double>(sdGroup.Count());
                List<double> _mEmean = new List<double>(sdGroup.Count());
                foreach (var item in sdGroup)
                {
                    dZeroAng.Add(item.dZeroAngle);
                    dZeroAngMean.Add(item.dZeroAngleMean);
                    // The band lines sit at mean ± 2 × mean error; a mean of 1.5 with an error of
                    // 0.4 gives 2.3 and 0.7.
                    mEmean.Add(item.dZeroAngleMean + item.dZeroAngleMeanError * 2);
                    _mEmean.Add(item.dZeroAngleMean - 1 * item.dZeroAngleMeanError * 2);
                }
                chart.AddPoints(names, dZeroAng.ToArray(), FormatHelper.GetWord("ZeroAngleDiff"), areaName);
                chart.AddPoints(names, dZeroAngMean.ToArray(), FormatHelper.GetWord("Average"), areaName);
                chart.AddPoints(names, mEmean.ToArray(), FormatHelper.GetFormatString("TimesOfMeanErrorFormat", 2), areaName);
                chart.AddPoints(names, _mEmean.ToArray(), FormatHelper.GetFormatString("TimesOfMeanErrorFormat", -2), areaName);

                // Each series is picked by the same localized name used when it was added, so
                // those names must stay identical.
                chart.Bold(areaName, FormatHelper.GetWord("ZeroAngleDiff"), Color.Blue, 2);
                chart.Bold(areaName, FormatHelper.GetWord("Average"), Color.Orange, 2);
                chart.Bold(areaName, FormatHelper.GetFormatString("TimesOfMeanErrorFormat", 2), Color.Red, 2);
                chart.Bold(areaName, FormatHelper.GetFormatString("TimesOfMeanErrorFormat", -2), Color.Red, 2);
            }
        }
        /// <summary>
        /// Flips IsNotAddToCul on points that are both chosen and suspected-move, then clears their
        /// choice, so running it twice on the same points restores them. Charts and grid are not
        /// redrawn here.
        /// </summary>
        private void btn_SetAsNoAdjust_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in Points)
            {
                if (item.IsChoosed && item.IsSuspectedMove)
                {
                    item.IsNotAddToCul = !item.IsNotAddToCul;
                    item.IsChoosed = false;
                }
            }
        }

        /// <summary>
        /// Each zero-angle host is sized to 75% of the window's actual height (800 gives 600);
        /// hosts added later keep their default height until the next resize.
        /// </summary>
        private void TS_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Height > 0)
                dzeroAngleWindowsFormsHosts.ForEach(f => f.Height = (this.ActualHeight * 0.75));
        }

        private void Cmb_sort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised before load, or before any station has been shown, are
            // ignored.
            if (!this.IsLoaded)
            {
                return;
            }
            if (!haveDisplayOnce)
            {
                return;
            }
            haveDisplayOnce = true;
            var st = cmb_stations.SelectedItem;
            if (st == null)
            {
                return;
            }
            //单测站的所有数据
            var oneStPoints = Points.Where(s => s.StationName == st.ToString());
            //单测站的dVd
            setdVdChart(oneStPoints);
            //设置ICP半径拟合图表
            setIcpRadiusChart(oneStPoints);
        }

        private void Btn_Output_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = "*|*.xlsx";
            // The default name goes on the Desktop, built as task name, base cycle, "-", this
            // cycle and a localized word; task "T1" with cycles 1 and 3 gives "T1_1-3" followed by
            // that word and ".xlsx".
            dlg.FileName = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), string.Format("{0}_{1}-{2}{3}.xlsx", Task.TaskName, BaseCyc, ThisCyc, FormatHelper.GetWord("VDDiffChart")));
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                PointdOrgldReport report = new PointdOrgldReport();
                report.FileName = dlg.FileName;
                // The export covers every point of every station and follows the current sort
                // index.
                report.OrderBy = cmb_sort.SelectedIndex;
                var res = report.Save(Points);
                if (res.IsSuccess)
                {
                    try
                    {
                        // Opens Explorer with the saved file selected; any failure in launching it
                        // is swallowed, so a successful save still counts as done.
                        if (File.Exists(dlg.FileName))
                        {
                            //在资源管理器中选中文件
                            System.Diagnostics.Process.Start("explorer", "/select,\"" + dlg.FileName + "\"");
                        }
                    }
                    catch { }
                }
                else
                {
                    // A failed save shows the report's own error text.
                    System.Windows.MessageBox.Show(res.ErrorMessage);
                }
            }
        }
    }
}

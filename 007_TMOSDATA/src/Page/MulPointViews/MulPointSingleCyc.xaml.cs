/*
 * Draws six charts that compare many monitoring points within one selected cycle. The constructor
 * declares which selections the view needs and embeds one chart viewer per host. Three viewers
 * show the change since the last period and three show the change since the first period, one each
 * for N, E and Z. UpdateDisplay fetches the filtered table, resets all six viewers with the chosen
 * series type, then plots each point's value against its point name.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using TMOS_BLL;
using MyUiLibrary;
using QuariLor;

namespace TMOS_DATA.Page.MulPointViews
{
    /// <summary>
    /// MulPointSingleCyc.xaml 的交互逻辑
    /// </summary>
    public partial class MulPointSingleCyc : BaseChartView, IChartViews
    {
        public MulPointSingleCyc()
        {
            // Declares the selection this view works with: several points and a single cycle, not
            // a cycle range or a single point.
            NeedSelectMulPoint = true;
            NeedSelectRangeCyc = false;
            NeedSelectSingleCyc = true;
            NeedSelectSinglePoint = false;
            ChartViewName = FormatHelper.GetWord("MulPointSingleCycChart");
            CanSetChartType = true;
            this.InitializeComponent();
            this_dN_chartViewer = new MyUiLibrary.MicrosoftChartViewer();
            // A Windows Forms top-level window cannot be parented, so TopLevel is turned off
            // before the viewer becomes the host's child. The same steps repeat for each of the
            // six viewers.
            this_dN_chartViewer.TopLevel = false;
            This_dN_ChartView.Child = this_dN_chartViewer;

            this_dE_chartViewer = new MyUiLibrary.MicrosoftChartViewer();
            this_dE_chartViewer.TopLevel = false;
            This_dE_ChartView.Child = this_dE_chartViewer;
            this_dZ_chartViewer = new MyUiLibrary.MicrosoftChartViewer();
            this_dZ_chartViewer.TopLevel = false;
            This_dZ_ChartView.Child = this_dZ_chartViewer;

            ac_dN_chartViewer = new MyUiLibrary.MicrosoftChartViewer();
            ac_dN_chartViewer.TopLevel = false;
            Ac_dN_ChartView.Child = ac_dN_chartViewer;

            ac_dE_chartViewer = new MyUiLibrary.MicrosoftChartViewer();
            ac_dE_chartViewer.TopLevel = false;
            Ac_dE_ChartView.Child = ac_dE_chartViewer;
            ac_dZ_chartViewer = new MyUiLibrary.MicrosoftChartViewer();
            ac_dZ_chartViewer.TopLevel = false;
            Ac_dZ_ChartView.Child = ac_dZ_chartViewer;
        }
        private MyUiLibrary.MicrosoftChartViewer this_dN_chartViewer;
        private MyUiLibrary.MicrosoftChartViewer this_dE_chartViewer;
        private MyUiLibrary.MicrosoftChartViewer this_dZ_chartViewer;

        private MyUiLibrary.MicrosoftChartViewer ac_dN_chartViewer;
        private MyUiLibrary.MicrosoftChartViewer ac_dE_chartViewer;
        private MyUiLibrary.MicrosoftChartViewer ac_dZ_chartViewer;

        public async System.Threading.Tasks.Task UpdateDisplay()
        {
            // When the query gives no table, the method returns before clearing anything, so the
            // charts keep their previous content.
            DataTable dt = await BLL.FiltMulPointOneCyc();
            if (dt == null)
                return;
            // The series type is read once and applied to all six viewers, so they draw alike.
            System.Windows.Forms.DataVisualization.Charting.SeriesChartType sct = this.SeriesChartType;
            this_dN_chartViewer.ClearALL();
            this_dN_chartViewer.SeriesChartType = sct;
            // Each viewer is cleared and typed, then given an area titled by its word key, with
            // Period on the x axis and mm as the unit.
            this_dN_chartViewer.AddCharArea(FormatHelper.GetWord("DNToLastPeriod"), FormatHelper.GetWord("Period"), "mm", false);
            this_dE_chartViewer.ClearALL();
            this_dE_chartViewer.SeriesChartType = sct;
            this_dE_chartViewer.AddCharArea(FormatHelper.GetWord("DEToLastPeriod"), FormatHelper.GetWord("Period"), "mm", false);
            this_dZ_chartViewer.ClearALL();
            this_dZ_chartViewer.SeriesChartType = sct;
            this_dZ_chartViewer.AddCharArea(FormatHelper.GetWord("DZToLastPeriod"), FormatHelper.GetWord("Period"), "mm", false);

            ac_dN_chartViewer.ClearALL();
            ac_dN_chartViewer.SeriesChartType = sct;
            ac_dN_chartViewer.AddCharArea(FormatHelper.GetWord("DNToFirstPeriod"), FormatHelper.GetWord("Period"), "mm", false);
            ac_dE_chartViewer.ClearALL();
            ac_dE_chartViewer.SeriesChartType = sct;
            ac_dE_chartViewer.AddCharArea(FormatHelper.GetWord("DEToFirstPeriod"), FormatHelper.GetWord("Period"), "mm", false);
            ac_dZ_chartViewer.ClearALL();
            ac_dZ_chartViewer.SeriesChartType = sct;
            ac_dZ_chartViewer.AddCharArea(FormatHelper.GetWord("DZToFirstPeriod"), FormatHelper.GetWord("Period"), "mm", false);
            EnumerableRowCollection<DataRow> dtt = dt.AsEnumerable();
            // Point names become the shared x labels, in row order. With rows for P1, P2 and P3,
            // every chart gets three points labelled P1, P2 and P3, and each point's height is
            // that row's value from the chart's column.
            string[] pns = dtt.Select(t => t["POINT_NAME"].ToString()).ToArray();
            // Each pair of calls fills the last-period chart and the first-period chart for one
            // axis. The column values must convert to double.
            this_dN_chartViewer.AddSeries(pns, dtt.Select(t => Convert.ToDouble(t["This_dN"])).ToArray(), FormatHelper.GetWord("DNToLastPeriod"), FormatHelper.GetWord("DNToLastPeriod"));
            ac_dN_chartViewer.AddSeries(pns, dtt.Select(t => Convert.ToDouble(t["Ac_dN"])).ToArray(), FormatHelper.GetWord("DNToFirstPeriod"), FormatHelper.GetWord("DNToFirstPeriod"));

            this_dE_chartViewer.AddSeries(pns, dtt.Select(t => Convert.ToDouble(t["This_dE"])).ToArray(), FormatHelper.GetWord("DEToLastPeriod"), FormatHelper.GetWord("DEToLastPeriod"));
            ac_dE_chartViewer.AddSeries(pns, dtt.Select(t => Convert.ToDouble(t["Ac_dE"])).ToArray(), FormatHelper.GetWord("DEToFirstPeriod"), FormatHelper.GetWord("DEToFirstPeriod"));
            this_dZ_chartViewer.AddSeries(pns, dtt.Select(t => Convert.ToDouble(t["This_dZ"])).ToArray(), FormatHelper.GetWord("DZToLastPeriod"), FormatHelper.GetWord("DZToLastPeriod"));
            ac_dZ_chartViewer.AddSeries(pns, dtt.Select(t => Convert.ToDouble(t["Ac_dZ"])).ToArray(), FormatHelper.GetWord("DZToFirstPeriod"), FormatHelper.GetWord("DZToFirstPeriod"));
        }
    }
}

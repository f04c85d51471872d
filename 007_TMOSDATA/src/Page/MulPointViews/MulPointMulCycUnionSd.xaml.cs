/*
 * Draws six charts for several selected points over a range of cycles. The charts cover north,
 * east and vertical displacement (dN, dE, dZ), each once for the This_* columns and once for the
 * Ac_* columns, with slope-distance change overlaid on each. The constructor sets the selection
 * flags and places one chart viewer in each of six layout hosts. UpdateDisplay awaits the filtered
 * table from BLL.FiltMulPoint, resets every viewer, then fills the charts in three passes: one
 * displacement series per point, one slope-distance series per point, and one bolded per-cycle
 * average across all points.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MyUiLibrary;
using QuariLor;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace TMOS_DATA.Page.MulPointViews
{
    /// <summary>
    /// MulPointMulCycUnionSd.xaml 的交互逻辑
    /// </summary>
    public partial class MulPointMulCycUnionSd : BaseChartView, IChartViews
    {
        /// <summary>
        /// The this_ viewers plot the This_* columns under the ToLastPeriod title keys, and the ac_
        /// viewers below plot the Ac_* columns under the ToFirstPeriod keys.
        /// </summary>
        MicrosoftChartViewer this_dN_chartViewer;
        MicrosoftChartViewer this_dE_chartViewer;
        MicrosoftChartViewer this_dZ_chartViewer;

        MicrosoftChartViewer ac_dN_chartViewer;
        MicrosoftChartViewer ac_dE_chartViewer;
        MicrosoftChartViewer ac_dZ_chartViewer;

        /// <summary>
        /// The flags ask the base view for several points and a range of cycles rather than a
        /// single point or cycle. CanSetChartType lets SeriesChartType vary, and UpdateDisplay
        /// copies that value to each viewer on every refresh.
        /// </summary>
        public MulPointMulCycUnionSd()
        {
            InitializeComponent();

            this.NeedSelectMulPoint = true;
            this.NeedSelectRangeCyc = true;
            this.NeedSelectSingleCyc = false;
            this.NeedSelectSinglePoint = false;
            this.ChartViewName = FormatHelper.GetWord("MulPointMulCycUnionSdChart");
            this.CanSetChartType = true;

            this_dN_chartViewer = new MicrosoftChartViewer();
            // A top-level window cannot be parented inside another control, so TopLevel is cleared
            // before the viewer is assigned as the host's Child. The same two steps repeat for the
            // other five viewers.
            this_dN_chartViewer.TopLevel = false;
            this.This_dN_ChartView.Child = this_dN_chartViewer;

            this_dE_chartViewer = new MicrosoftChartViewer();
            this_dE_chartViewer.TopLevel = false;
            this.This_dE_ChartView.Child = this_dE_chartViewer;

            this_dZ_chartViewer = new MicrosoftChartViewer();
            this_dZ_chartViewer.TopLevel = false;
            this.This_dZ_ChartView.Child = this_dZ_chartViewer;

            ac_dN_chartViewer = new MicrosoftChartViewer();
            ac_dN_chartViewer.TopLevel = false;
            this.Ac_dN_ChartView.Child = ac_dN_chartViewer;

            ac_dE_chartViewer = new MicrosoftChartViewer();
            ac_dE_chartViewer.TopLevel = false;
            this.Ac_dE_ChartView.Child = ac_dE_chartViewer;

            ac_dZ_chartViewer = new MicrosoftChartViewer();
            ac_dZ_chartViewer.TopLevel = false;
            this.Ac_dZ_ChartView.Child = ac_dZ_chartViewer;
        }

        /// <summary>
        /// Every call resets all six viewers first, so calling it again redraws from the current
        /// filter rather than adding to the old series.
        /// </summary>
        public async Task UpdateDisplay()
        {
            //过滤出的数据
            DataTable dt = await BLL.FiltMulPoint();

            #region 刷新图表

            // Each viewer is reset, takes the current chart type, and gets an area with Period on
            // the x axis and mm units. The area's localized key is passed again as the last
            // argument of every AddSeries, AddPoint and Bold call on that viewer, so these strings
            // must stay in step when one is renamed.
            this_dN_chartViewer.ClearALL();
            this_dN_chartViewer.SeriesChartType = this.SeriesChartType;
            this_dN_chartViewer.AddCharArea(FormatHelper.GetWord("DNAndSdToLastPeriod"), FormatHelper.GetWord("Period"), "mm", true);

            ac_dN_chartViewer.ClearALL();
            ac_dN_chartViewer.SeriesChartType = this.SeriesChartType;
            ac_dN_chartViewer.AddCharArea(FormatHelper.GetWord("DNAndSdToFirstPeriod"), FormatHelper.GetWord("Period"), "mm", true);

            this_dE_chartViewer.ClearALL();
            this_dE_chartViewer.SeriesChartType = this.SeriesChartType;
            this_dE_chartViewer.AddCharArea(FormatHelper.GetWord("DEAndSdToLastPeriod"), FormatHelper.GetWord("Period"), "mm", true);

            ac_dE_chartViewer.ClearALL();
            ac_dE_chartViewer.SeriesChartType = this.SeriesChartType;
            ac_dE_chartViewer.AddCharArea(FormatHelper.GetWord("DEAndSdToFirstPeriod"), FormatHelper.GetWord("Period"), "mm", true);

            this_dZ_chartViewer.ClearALL();
            this_dZ_chartViewer.SeriesChartType = this.SeriesChartType;
            this_dZ_chartViewer.AddCharArea(FormatHelper.GetWord("DZAndSdToLastPeriod"), FormatHelper.GetWord("Period"), "mm", true);

            ac_dZ_chartViewer.ClearALL();
            ac_dZ_chartViewer.SeriesChartType = this.SeriesChartType;
            ac_dZ_chartViewer.AddCharArea(FormatHelper.GetWord("DZAndSdToFirstPeriod"), FormatHelper.GetWord("Period"), "mm", true);

            //所有点数据
            var groupByPointName = dt.AsEnumerable().GroupBy(t => t.Field<object>("POINT_NAME")).Select(M => M).ToList();
            // For each point, rows are sorted by cycle number, and the single cycs array is reused
            // as the x values of all six series, so each y array lines up with cycs index by
            // index. For example, rows for point P1 with CYC 3, 1, 2 give cycs [1, 2, 3], and
            // This_dN is read in that same order. The series is named after the point alone.
            foreach (var ps in groupByPointName)
            {
                // CYC is compared as an integer, so cycle 10 sorts after 9 rather than after 1.
                var orderByCyc = ps.OrderBy(t => Convert.ToInt32(t.Field<object>("CYC")));
                var cycs = orderByCyc.Select(t => Convert.ToInt32(t["CYC"])).ToArray();
                this_dN_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["This_dN"])).ToArray(), ps.Key.ToString(), FormatHelper.GetWord("DNAndSdToLastPeriod"));
                ac_dN_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["Ac_dN"])).ToArray(), ps.Key.ToString(), FormatHelper.GetWord("DNAndSdToFirstPeriod"));
                this_dE_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["This_dE"])).ToArray(), ps.Key.ToString(), FormatHelper.GetWord("DEAndSdToLastPeriod"));
                ac_dE_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["Ac_dE"])).ToArray(), ps.Key.ToString(), FormatHelper.GetWord("DEAndSdToFirstPeriod"));
                this_dZ_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["This_dZ"])).ToArray(), ps.Key.ToString(), FormatHelper.GetWord("DZAndSdToLastPeriod"));
                ac_dZ_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["Ac_dZ"])).ToArray(), ps.Key.ToString(), FormatHelper.GetWord("DZAndSdToFirstPeriod"));
            }

            //添加点平均斜距
            foreach (var ps in groupByPointName)
            {
                // This pass repeats the per-point sort and adds slope-distance series named
                // "<point>-<SlopeDistance word>", which keeps them distinct from the displacement
                // series named by the point alone. The same This_dAvgSd line goes on all three
                // this_ charts, and the same Ac_dAvgSd line goes on all three ac_ charts.
                var orderByCyc = ps.OrderBy(t => Convert.ToInt32(t.Field<object>("CYC")));
                var cycs = orderByCyc.Select(t => Convert.ToInt32(t["CYC"])).ToArray();

                this_dN_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["This_dAvgSd"])).ToArray(),
                    ps.Key.ToString() +"-"+ FormatHelper.GetWord("SlopeDistance"), FormatHelper.GetWord("DNAndSdToLastPeriod"));

                ac_dN_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["Ac_dAvgSd"])).ToArray(),
                    ps.Key.ToString() + "-" + FormatHelper.GetWord("SlopeDistance"), FormatHelper.GetWord("DNAndSdToFirstPeriod"));

                this_dE_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["This_dAvgSd"])).ToArray(),
                    ps.Key.ToString() + "-" + FormatHelper.GetWord("SlopeDistance"), FormatHelper.GetWord("DEAndSdToLastPeriod"));

                ac_dE_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["Ac_dAvgSd"])).ToArray(),
                    ps.Key.ToString() + "-" + FormatHelper.GetWord("SlopeDistance"), FormatHelper.GetWord("DEAndSdToFirstPeriod"));

                this_dZ_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["This_dAvgSd"])).ToArray(),
                    ps.Key.ToString() + "-" + FormatHelper.GetWord("SlopeDistance"), FormatHelper.GetWord("DZAndSdToLastPeriod"));

                ac_dZ_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["Ac_dAvgSd"])).ToArray(),
                    ps.Key.ToString() + "-" + FormatHelper.GetWord("SlopeDistance"), FormatHelper.GetWord("DZAndSdToFirstPeriod"));
            }

            //平均-周期
            var groupByCyc = dt.AsEnumerable().GroupBy(t => t.Field<object>("CYC")).Select(M => M).OrderBy(g => Convert.ToInt32(g.Key)).ToList();
            // Rows are grouped by cycle across all points, so each cycle's average mixes every
            // selected point. For example, if at cycle 2 This_dAvgSd is 1.0 for P1 and 3.0 for P2,
            // the point added is (2, 2.0). An empty table yields no groups, which leaves the areas
            // without series.
            foreach (var oneCyc in groupByCyc)
            {
                int x = Convert.ToInt32(oneCyc.Key);

                var This_dAvgSd = oneCyc.Average(m => Convert.ToDouble(m.Field<object>("This_dAvgSd")));
                var Ac_dAvgSd = oneCyc.Average(m => Convert.ToDouble(m.Field<object>("Ac_dAvgSd")));

                // Each cycle adds one point to a single "Average" series per chart. That series
                // gets its points in the group order of groupByCyc, which is sorted numerically
                // by cycle.
                this_dN_chartViewer.AddPoint(x, This_dAvgSd, FormatHelper.GetWord("Average"), FormatHelper.GetWord("DNAndSdToLastPeriod"));
                // Bold is called after AddPoint in every cycle, naming the same area and Average
                // series each time.
                this_dN_chartViewer.Bold(FormatHelper.GetWord("DNAndSdToLastPeriod"), FormatHelper.GetWord("Average"));

                // The ac_ charts average Ac_dAvgSd, while the this_ charts average This_dAvgSd.
                // The same pair of averages is shared by the N, E and Z charts.
                ac_dN_chartViewer.AddPoint(x, Ac_dAvgSd, FormatHelper.GetWord("Average"), FormatHelper.GetWord("DNAndSdToFirstPeriod"));
                ac_dN_chartViewer.Bold(FormatHelper.GetWord("DNAndSdToFirstPeriod"), FormatHelper.GetWord("Average"));

                this_dE_chartViewer.AddPoint(x, This_dAvgSd, FormatHelper.GetWord("Average"), FormatHelper.GetWord("DEAndSdToLastPeriod"));
                this_dE_chartViewer.Bold(FormatHelper.GetWord("DEAndSdToLastPeriod"), FormatHelper.GetWord("Average"));

                ac_dE_chartViewer.AddPoint(x, Ac_dAvgSd, FormatHelper.GetWord("Average"), FormatHelper.GetWord("DEAndSdToFirstPeriod"));
                ac_dE_chartViewer.Bold(FormatHelper.GetWord("DEAndSdToFirstPeriod"), FormatHelper.GetWord("Average"));

                this_dZ_chartViewer.AddPoint(x, This_dAvgSd, FormatHelper.GetWord("Average"), FormatHelper.GetWord("DZAndSdToLastPeriod"));
                this_dZ_chartViewer.Bold(FormatHelper.GetWord("DZAndSdToLastPeriod"), FormatHelper.GetWord("Average"));

                // The vertical first-period chart is handled last, with the same AddPoint then
                // Bold order as the other five.
                ac_dZ_chartViewer.AddPoint(x, Ac_dAvgSd, FormatHelper.GetWord("Average"), FormatHelper.GetWord("DZAndSdToFirstPeriod"));
                ac_dZ_chartViewer.Bold(FormatHelper.GetWord("DZAndSdToFirstPeriod"), FormatHelper.GetWord("Average"));
            }

            #endregion
        }
    }
}

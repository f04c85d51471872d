/*
 * Draws six charts for several points over a range of cycles, two per quantity (Har, Var, Sd): one
 * against the previous period, one against the first. The constructor sets the selection flags and
 * the default spline type and creates the six viewers once. UpdateDisplay reuses them: it fetches
 * a filtered table from BLL, then clears and re-titles every chart. It then adds one series per
 * point and station, and finally an Average series per chart with one point per cycle.
 */
using MyUiLibrary;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms.DataVisualization.Charting;

namespace TMOS_DATA.Page.MulPointViews
{
    public class BaseMulPointMulCycOrglData : BaseChartView
    {
        /// <summary>
        /// The this_ viewers plot the This_dAvg columns under the "to last period" titles; the ac_
        /// viewers plot the Ac_dAvg columns under the "to first period" titles.
        /// </summary>
        protected MicrosoftChartViewer this_dHar_chartViewer;

        protected MicrosoftChartViewer this_dVar_chartViewer;

        protected MicrosoftChartViewer this_dSd_chartViewer;

        protected MicrosoftChartViewer ac_dHar_chartViewer;

        protected MicrosoftChartViewer ac_dVar_chartViewer;

        protected MicrosoftChartViewer ac_dSd_chartViewer;

        /// <summary>
        /// Multi-point and cycle-range selection are on and the single choices off; CanSetChartType
        /// lets the user change SeriesChartType, which UpdateDisplay applies to every chart on each
        /// call.
        /// </summary>
        public BaseMulPointMulCycOrglData()
        {
            NeedSelectMulPoint = true;
            NeedSelectRangeCyc = true;
            NeedSelectSingleCyc = false;
            NeedSelectSinglePoint = false;
            SeriesChartType = SeriesChartType.Spline;
            ChartViewName = QuariLor.FormatHelper.GetWord("MultiPointMultiPeriodReadingDiff");
            CanSetChartType = true;

            this_dHar_chartViewer = new MicrosoftChartViewer()
            {
                TopLevel = false
            };
            this_dVar_chartViewer = new MicrosoftChartViewer()
            {
                TopLevel = false
            };
            this_dSd_chartViewer = new MicrosoftChartViewer()
            {
                TopLevel = false
            };

            ac_dHar_chartViewer = new MicrosoftChartViewer()
            {
                TopLevel = false
            };
            ac_dVar_chartViewer = new MicrosoftChartViewer()
            {
                TopLevel = false
            };
            ac_dSd_chartViewer = new MicrosoftChartViewer()
            {
                TopLevel = false
            };
        }

        /// <summary>
        /// 绘制数据
        /// </summary>
        /// <returns></returns>
        public async Task UpdateDisplay()
        {
            // A null table returns before any ClearALL, so the charts keep whatever the previous
            // call drew.
            var dt = await BLL.FiltMulPoint();
            if (dt == null)
            {
                return;
            }

            // Har and Var charts use the unit string ″ and Sd charts use mm, with the Period word
            // as axis label; the title word passed here is the same last argument later given to
            // AddSeries, AddPoint and Bold for that chart.
            this_dHar_chartViewer.ClearALL();
            this_dHar_chartViewer.SeriesChartType = SeriesChartType;
            this_dHar_chartViewer.AddCharArea(QuariLor.FormatHelper.GetWord("HarToLastPeriod"), QuariLor.FormatHelper.GetWord("Period"), "″", false);

            ac_dHar_chartViewer.ClearALL();
            ac_dHar_chartViewer.SeriesChartType = SeriesChartType;
            ac_dHar_chartViewer.AddCharArea(QuariLor.FormatHelper.GetWord("HarToFirstPeriod"), QuariLor.FormatHelper.GetWord("Period"), "″", false);

            this_dVar_chartViewer.ClearALL();
            this_dVar_chartViewer.SeriesChartType = SeriesChartType;
            this_dVar_chartViewer.AddCharArea(QuariLor.FormatHelper.GetWord("VarToLastPeriod"), QuariLor.FormatHelper.GetWord("Period"), "″", false);
           
            ac_dVar_chartViewer.ClearALL();
            ac_dVar_chartViewer.SeriesChartType = SeriesChartType;
            ac_dVar_chartViewer.AddCharArea(QuariLor.FormatHelper.GetWord("VarToFirstPeriod"), QuariLor.FormatHelper.GetWord("Period"), "″", false);

            this_dSd_chartViewer.ClearALL();
            this_dSd_chartViewer.SeriesChartType = SeriesChartType;
            this_dSd_chartViewer.AddCharArea(QuariLor.FormatHelper.GetWord("SdToLastPeriod"), QuariLor.FormatHelper.GetWord("Period"), "mm", false);

            ac_dSd_chartViewer.ClearALL();
            ac_dSd_chartViewer.SeriesChartType = SeriesChartType;
            ac_dSd_chartViewer.AddCharArea(QuariLor.FormatHelper.GetWord("SdToFirstPeriod"), QuariLor.FormatHelper.GetWord("Period"), "mm", false);

            //分组每个点
            var groupByPointName = dt.AsEnumerable().GroupBy(t => t.Field<object>("POINT_NAME")).Select(M => M).ToList();

            foreach (var onePoints in groupByPointName)
            {
                // Within one point, rows are split again by StationId, so a point measured from
                // several stations yields one series per station.
                var onePointsOrderbySt = onePoints.GroupBy(t => t.Field<object>("StationId")).ToList();
                foreach (var onePointsOneSt in onePointsOrderbySt)
                {
                    // Rows with StationId -1 are left out here and from the per-cycle averages
                    // below, so both passes use the same rows.
                    if (onePointsOneSt.Key.ToString() == "-1")
                    {
                        continue;
                    }

                    //用于绘线
                    string stName = onePointsOneSt.Key.ToString();
                    foreach (var p in BLL.CycData.AsEnumerable())
                    {
                        if (p["PointId"].ToString() == stName)
                        {
                            stName = p["POINT_NAME"].ToString();
                            break;
                        }
                    }

                    // For example, point P1 with station id 5 whose CycData row is named S2 gives
                    // P1-S2, or P1-5 when no row matches.
                    var pn = onePoints.Key.ToString() + "-" + stName;

                    // CYC is sorted as an integer, so cycle 10 follows 9 rather than 1; cycs and
                    // every y array come from this ordering, so each index pairs one cycle with
                    // its value.
                    var orderByCyc = onePointsOneSt.OrderBy(t => Convert.ToInt32(t.Field<object>("CYC")));

                    var cycs = orderByCyc.Select(t => Convert.ToInt32(t["CYC"])).ToArray();

                    this_dHar_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["This_dAvgHar"])).ToArray(),
                      pn, QuariLor.FormatHelper.GetWord("HarToLastPeriod"));

                    ac_dHar_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["Ac_dAvgHar"])).ToArray(),
                      pn, QuariLor.FormatHelper.GetWord("HarToFirstPeriod"));

                    this_dVar_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["This_dAvgVar"])).ToArray(),
                      pn, QuariLor.FormatHelper.GetWord("VarToLastPeriod"));

                    ac_dVar_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["Ac_dAvgVar"])).ToArray(),
                      pn, QuariLor.FormatHelper.GetWord("VarToFirstPeriod"));

                    this_dSd_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["This_dAvgSd"])).ToArray(),
                      pn, QuariLor.FormatHelper.GetWord("SdToLastPeriod"));

                    ac_dSd_chartViewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t["Ac_dAvgSd"])).ToArray(),
                      pn, QuariLor.FormatHelper.GetWord("SdToFirstPeriod"));
                }
            }

            //分组每期
            var groupByCyc = dt.AsEnumerable().Where(t => t.Field<object>("StationId").ToString() != "-1").GroupBy(t => Convert.ToInt32(t.Field<object>("CYC"))).OrderBy(M => M.Key).ToList();

            // Cycles are taken in ascending order, each averaging over all points and stations
            // left in it; a cycle 3 with This_dAvgHar values 1.0 and 3.0 adds the point (3, 2.0)
            // to the Average series.
            foreach (var oneCyc in groupByCyc)
            {
                var x = Convert.ToInt32(oneCyc.Key);

                var This_dAvgHar = oneCyc.Average(m => Convert.ToDouble(m.Field<object>("This_dAvgHar")));
                this_dHar_chartViewer.AddPoint(x, This_dAvgHar, QuariLor.FormatHelper.GetWord("Average"), QuariLor.FormatHelper.GetWord("HarToLastPeriod"));

                var This_dAvgVar = oneCyc.Average(m => Convert.ToDouble(m.Field<object>("This_dAvgVar")));
                this_dVar_chartViewer.AddPoint(x, This_dAvgVar, QuariLor.FormatHelper.GetWord("Average"), QuariLor.FormatHelper.GetWord("VarToLastPeriod"));

                var This_dAvgSd = oneCyc.Average(m => Convert.ToDouble(m.Field<object>("This_dAvgSd")));
                this_dSd_chartViewer.AddPoint(x, This_dAvgSd, QuariLor.FormatHelper.GetWord("Average"), QuariLor.FormatHelper.GetWord("SdToLastPeriod"));

                var Ac_dAvgHar = oneCyc.Average(m => Convert.ToDouble(m.Field<object>("Ac_dAvgHar")));
                ac_dHar_chartViewer.AddPoint(x, Ac_dAvgHar, QuariLor.FormatHelper.GetWord("Average"), QuariLor.FormatHelper.GetWord("HarToFirstPeriod"));

                var Ac_dAvgVar = oneCyc.Average(m => Convert.ToDouble(m.Field<object>("Ac_dAvgVar")));
                ac_dVar_chartViewer.AddPoint(x, Ac_dAvgVar, QuariLor.FormatHelper.GetWord("Average"), QuariLor.FormatHelper.GetWord("VarToFirstPeriod"));

                var Ac_dAvgSd = oneCyc.Average(m => Convert.ToDouble(m.Field<object>("Ac_dAvgSd")));
                ac_dSd_chartViewer.AddPoint(x, Ac_dAvgSd, QuariLor.FormatHelper.GetWord("Average"), QuariLor.FormatHelper.GetWord("SdToFirstPeriod"));
            }

            // Bold is applied to the Average series of all six charts only after every cycle's
            // point has been added.
            this_dHar_chartViewer.Bold(QuariLor.FormatHelper.GetWord("HarToLastPeriod"), QuariLor.FormatHelper.GetWord("Average"), null, 3);
            this_dVar_chartViewer.Bold(QuariLor.FormatHelper.GetWord("VarToLastPeriod"), QuariLor.FormatHelper.GetWord("Average"), null, 3);
            this_dSd_chartViewer.Bold(QuariLor.FormatHelper.GetWord("SdToLastPeriod"), QuariLor.FormatHelper.GetWord("Average"), null, 3);
            ac_dHar_chartViewer.Bold(QuariLor.FormatHelper.GetWord("HarToFirstPeriod"), QuariLor.FormatHelper.GetWord("Average"), null, 3);
            ac_dVar_chartViewer.Bold(QuariLor.FormatHelper.GetWord("VarToFirstPeriod"), QuariLor.FormatHelper.GetWord("Average"), null, 3);
            ac_dSd_chartViewer.Bold(QuariLor.FormatHelper.GetWord("SdToFirstPeriod"), QuariLor.FormatHelper.GetWord("Average"), null, 3);
        }
    }
}

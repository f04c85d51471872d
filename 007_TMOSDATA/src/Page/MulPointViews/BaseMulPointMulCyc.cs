/*
 * Base chart page that declares its selection needs (several points and a cycle range).
 * UpdateDisplay turns the table from BLL.FiltMulPoint into six line charts, one per change column.
 * Rows are grouped by point and then by station, and each group becomes a series ordered by cycle.
 * A per-cycle average over all drawn rows is added as a bold series. The six viewer and column
 * pairs sit in one array, so the clear, series and average steps cover the same pairs in the same
 * order.
 */
using MyUiLibrary;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms.DataVisualization.Charting;

namespace TMOS_DATA.Page.MulPointViews
{
    /// <summary>
    /// 多点多期变化量图表页基类：six charts of the coordinate changes dN, dE, dZ of the chosen
    /// points over the chosen periods, against the previous period (this_) and the first (ac_),
    /// one line per point and station and a bold average line, drawn like
    /// BaseMulPointMulCycOrglData draws the readings.
    /// </summary>
    public class BaseMulPointMulCyc : BaseChartView
    {
        /// <summary>
        /// With TopLevel false these viewers act as child windows that can be embedded in the page.
        /// </summary>
        protected MicrosoftChartViewer this_dN_chartViewer = new MicrosoftChartViewer { TopLevel = false };
        protected MicrosoftChartViewer this_dE_chartViewer = new MicrosoftChartViewer { TopLevel = false };
        protected MicrosoftChartViewer this_dZ_chartViewer = new MicrosoftChartViewer { TopLevel = false };
        protected MicrosoftChartViewer ac_dN_chartViewer = new MicrosoftChartViewer { TopLevel = false };
        protected MicrosoftChartViewer ac_dE_chartViewer = new MicrosoftChartViewer { TopLevel = false };
        protected MicrosoftChartViewer ac_dZ_chartViewer = new MicrosoftChartViewer { TopLevel = false };

        public BaseMulPointMulCyc()
        {
            NeedSelectMulPoint = true;
            NeedSelectRangeCyc = true;
            NeedSelectSingleCyc = false;
            NeedSelectSinglePoint = false;
            SeriesChartType = SeriesChartType.Spline;
            ChartViewName = QuariLor.FormatHelper.GetWord("MultiPointMultiPeriodChange");
            CanSetChartType = true;
        }

        /// <summary>
        /// 绘制数据
        /// </summary>
        public async Task UpdateDisplay()
        {
            var dt = await BLL.FiltMulPoint();
            // A null table leaves the charts unchanged; nothing is cleared.
            if (dt == null)
            {
                return;
            }
            var charts = new (MicrosoftChartViewer viewer, string column)[]
            {
                (this_dN_chartViewer, "This_dN"), (this_dE_chartViewer, "This_dE"), (this_dZ_chartViewer, "This_dZ"),
                (ac_dN_chartViewer, "Ac_dN"), (ac_dE_chartViewer, "Ac_dE"), (ac_dZ_chartViewer, "Ac_dZ"),
            };
            foreach (var (viewer, column) in charts)
            {
                // Each viewer gets one chart area named by title(column). Series and points later
                // pass the same title so they land in that area.
                viewer.ClearALL();
                viewer.SeriesChartType = SeriesChartType;
                viewer.AddCharArea(title(column), QuariLor.FormatHelper.GetWord("Period"), "mm", false);
            }

            // One line per point and station pair; rows of station "-1" are not drawn.
            foreach (var onePoints in dt.AsEnumerable().GroupBy(t => t.Field<object>("POINT_NAME")))
            {
                foreach (var onePointsOneSt in onePoints.GroupBy(t => t.Field<object>("StationId")))
                {
                    if (onePointsOneSt.Key.ToString() == "-1")
                    {
                        continue;
                    }
                    // The station key is a point ID. If a selected point has that ID, its name
                    // replaces the ID; otherwise the raw ID stays. For example, point P3 seen from
                    // station ID 12, whose point is named S1, gives the series "P3-S1".
                    string stName = onePointsOneSt.Key.ToString();
                    foreach (var p in BLL.SelectPoints)
                    {
                        if (p.ID.ToString() == stName)
                        {
                            stName = p.POINT_NAME;
                            break;
                        }
                    }
                    var pn = onePoints.Key.ToString() + "-" + stName;
                    // Sorting converts the cycle to an integer, so cycle 10 comes after 9 rather
                    // than after 1.
                    var orderByCyc = onePointsOneSt.OrderBy(t => Convert.ToInt32(t.Field<object>("CYC"))).ToList();
                    // The cycles are taken from the same sorted list as the values below, so each
                    // x lines up with its y.
                    var cycs = orderByCyc.Select(t => Convert.ToInt32(t["CYC"])).ToArray();
                    foreach (var (viewer, column) in charts)
                    {
                        viewer.AddSeries(cycs, orderByCyc.Select(t => Convert.ToDouble(t[column])).ToArray(), pn, title(column));
                    }
                }
            }

            // The average of every period over the drawn rows.
            foreach (var oneCyc in dt.AsEnumerable().Where(t => t.Field<object>("StationId").ToString() != "-1").GroupBy(t => Convert.ToInt32(t.Field<object>("CYC"))).OrderBy(M => M.Key))
            {
                foreach (var (viewer, column) in charts)
                {
                    viewer.AddPoint(oneCyc.Key, oneCyc.Average(m => Convert.ToDouble(m.Field<object>(column))), QuariLor.FormatHelper.GetWord("Average"), title(column));
                }
            }
            foreach (var (viewer, column) in charts)
            {
                // Bolding runs after all average points exist, so the Average series is present in
                // every chart; 3 is the width argument passed.
                viewer.Bold(title(column), QuariLor.FormatHelper.GetWord("Average"), null, 3);
            }
        }

        /// <summary>
        /// 图区标题：the word of the column's [Pro] display name ("Cyc_This_dN"…)
        /// </summary>
        private static string title(string column)
        {
            // Areas and series both use this key, so their names always match.
            return QuariLor.FormatHelper.GetWord("Cyc_" + column);
        }
    }
}

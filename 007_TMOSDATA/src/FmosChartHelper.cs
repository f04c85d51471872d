/*
 * Turns point-stability results into chart series. The drawing methods clear the chart they
 * receive before filling it. They set one series type and one chart area, then fill arrays from
 * PointDvd records, MoveRank records or a DataTable, and add each array as a named series. Styling
 * with Bold finds a series by its display text, so the labels given to AddPoints and Bold must
 * match exactly. The pie-chart methods label slices through GetDefaultGroupName and return the
 * brush given to each group; no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
#region 控件名行列表
using p_chartViewer = MyUiLibrary.MicrosoftChartViewer;
using p_chart = MyUiLibrary.Chart.PieChart;
using p_chartDvd = MyUiLibrary.MicrosoftChartViewer;
#endregion

#region 数据表名列表
using c_OneSt = TMOS_DAL.MODEL.PointDvd;
#endregion

namespace TMOS_DATA
{
    /// <summary>
    /// 基准分析绘图扩展方法类
    /// </summary>
    public static class FmosChartHelper
    {

        #region dVd
        /// <summary>
        /// Name of the raw dVD series, used both when adding it and when styling it, so the two
        /// calls stay in step.
        /// </summary>
        const string dVD = "dVD";

        /// <summary>
        /// Draws six spline series over the same x-axis of point names: raw dVD, its mean, the mean
        /// plus and minus two mean errors, and the horizontal and vertical movement. Every array
        /// has one slot per input point, in input order.
        /// </summary>
        [Description("显示VD较差")]
        public static void DisplayDvd(p_chartDvd chart, IEnumerable<c_OneSt> OneStPoints
            , string dVdChartAreaName)
        {
            chart.ClearALL();
            chart.SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline;
            chart.AddCharArea(dVdChartAreaName, QuariLor.FormatHelper.GetWord("PointName")
                , "mm", false);

            // Sets the length of every value array; slot i of each array belongs to ptsName[i].
            string[] ptsName = OneStPoints.Select(t => t.POINT_NAME).ToArray();
            double[] yi = new double[ptsName.Length];
            double[] mean = new double[ptsName.Length];
            double[] mean_p = new double[ptsName.Length];
            double[] mean_n = new double[ptsName.Length];
            double[] horiMove = new double[ptsName.Length];
            double[] vertMove = new double[ptsName.Length];
            for (int i = 0; i < ptsName.Length; i++)
            {
                var item = OneStPoints.ElementAt(i);
                yi[i] = item.dVD;
                mean[i] = item.dVDMean;
                // Upper band is the mean plus twice the mean error, for example a mean of 1.0 and
                // an error of 0.3 give 1.6.
                mean_p[i] = item.dVDMean + item.dVDMeanError * 2;
                // Lower band is the mean minus twice the mean error, 0.4 for the same example.
                mean_n[i] = item.dVDMean + -1 * item.dVDMeanError * 2;
                horiMove[i] = item.HorizontalMovement;
                vertMove[i] = item.VerticalMovement;
            }
            // Series are added before any Bold call, because Bold looks up a series that must
            // already exist under that name.
            chart.AddPoints(ptsName, yi, dVD, dVdChartAreaName);
            chart.AddPoints(ptsName, mean, QuariLor.FormatHelper.GetWord("Average"), dVdChartAreaName);
            chart.AddPoints(ptsName, mean_p, QuariLor.FormatHelper.GetFormatString("TimesOfMeanErrorFormat",2)
                , dVdChartAreaName);
            chart.AddPoints(ptsName, mean_n,QuariLor.FormatHelper.GetFormatString("TimesOfMeanErrorFormat", -2)
                , dVdChartAreaName);
            chart.AddPoints(ptsName, horiMove, QuariLor.FormatHelper.GetWord("HorizontalMovementChart")
                , dVdChartAreaName);
            chart.AddPoints(ptsName, vertMove, QuariLor.FormatHelper.GetWord("VerticalMovementChart")
                , dVdChartAreaName);

            // Band series share red and a width of 2, while the movement series are thinner so the
            // dVD curve and its limits stand out.
            chart.Bold(dVdChartAreaName, dVD, System.Drawing.Color.Blue, 2);
            chart.Bold(dVdChartAreaName, QuariLor.FormatHelper.GetWord("Average"), System.Drawing.Color.Orange, 2);
            chart.Bold(dVdChartAreaName, QuariLor.FormatHelper.GetFormatString("TimesOfMeanErrorFormat", 2)
                , System.Drawing.Color.Red, 2);
            chart.Bold(dVdChartAreaName, QuariLor.FormatHelper.GetFormatString("TimesOfMeanErrorFormat", -2)
                , System.Drawing.Color.Red, 2);
            chart.Bold(dVdChartAreaName, QuariLor.FormatHelper.GetWord("HorizontalMovementChart")
                , System.Drawing.Color.Black, 1);
            chart.Bold(dVdChartAreaName, QuariLor.FormatHelper.GetWord("VerticalMovementChart")
                , System.Drawing.Color.Purple, 1);
        }

        /// <summary>
        /// Draws the ICPRadius of each point against a flat mean line and mean ± 2σ bands. The mean
        /// and σ are computed over all input points rather than taken per point.
        /// </summary>
        [Description("显示IPC残差")]
        public static void DisplayIPCRadius(p_chartDvd chart, IEnumerable<c_OneSt> OneStPoints
          , string dVdChartAreaName)
        {
            chart.ClearALL();
            chart.SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline;
            chart.AddCharArea(dVdChartAreaName, QuariLor.FormatHelper.GetWord("PointName")
                , "mm", false);

            string[] ptsName = OneStPoints.Select(t => t.POINT_NAME).ToArray();
            double[] yi = new double[ptsName.Length];
            double[] mean = new double[ptsName.Length];
            double[] mean_p = new double[ptsName.Length];
            double[] mean_n = new double[ptsName.Length];
            // MathNet's Mean gives NaN for an empty sequence, and then every band slot is NaN.
            double mean_ = MathNet.Numerics.Statistics.Statistics.Mean(OneStPoints.Select(t => t.ICPRadius));
            // MathNet's StandardDeviation is the sample form with an N−1 divisor, so a single
            // point gives NaN. With radii 1, 2 and 3, the mean is 2 and σ is 1, which puts the
            // bands at 4 and 0.
            double me = MathNet.Numerics.Statistics.Statistics.StandardDeviation(OneStPoints.Select(t => t.ICPRadius));
            for (int i = 0; i < ptsName.Length; i++)
            {
                var item = OneStPoints.ElementAt(i);
                yi[i] = item.ICPRadius;
                mean[i] = mean_;
                // The same band value goes into every slot, which draws a horizontal line across
                // all points.
                mean_p[i] = mean_ + me * 2;
                mean_n[i] = mean_ - me * 2;
            }
            chart.AddPoints(ptsName, yi, QuariLor.FormatHelper.GetWord("ICPCnvtRadiusChart"), dVdChartAreaName);
            chart.AddPoints(ptsName, mean, QuariLor.FormatHelper.GetWord("Average"), dVdChartAreaName);
            chart.AddPoints(ptsName, mean_p, QuariLor.FormatHelper.GetFormatString("TimesOfMeanErrorFormat", 2)
                , dVdChartAreaName);
            chart.AddPoints(ptsName, mean_n, QuariLor.FormatHelper.GetFormatString("TimesOfMeanErrorFormat", -2)
                , dVdChartAreaName);

            chart.Bold(dVdChartAreaName, QuariLor.FormatHelper.GetWord("ICPCnvtRadiusChart")
                , System.Drawing.Color.Blue, 2);
            chart.Bold(dVdChartAreaName, QuariLor.FormatHelper.GetWord("Average")
                , System.Drawing.Color.Orange, 2);
            chart.Bold(dVdChartAreaName, QuariLor.FormatHelper.GetFormatString("TimesOfMeanErrorFormat", 2)
                , System.Drawing.Color.Red, 2);
            chart.Bold(dVdChartAreaName, QuariLor.FormatHelper.GetFormatString("TimesOfMeanErrorFormat", -2)
                , System.Drawing.Color.Red, 2);
        }

        /// <summary>
        /// Draws one stacked column per point, showing what percentage of that point's distance
        /// differences exceed the limit. isDisplayddz picks the dZ flag or the horizontal-distance
        /// flag.
        /// </summary>
        [Description("显示dZ较差或dHD较差超限条形图")]
        public static void DisplayOverFlowPrecentChart(p_chartDvd chart,
            IEnumerable<QuariLor.TraverseNet.Adjust.MoveRank> OneStPoints, bool isDisplayddz
                    , string chartAreaName)
        {
            var leg = new List<string>(3);
            chart.ClearALL();
            chart.SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.StackedColumn;
            chart.AddCharArea(chartAreaName, QuariLor.FormatHelper.GetWord("PointName")
                , QuariLor.FormatHelper.GetWord("Precentage"), false);

            // Both lists are filled in the same foreach, so names and percentages stay aligned by
            // index.
            var ptsName = new List<string>(OneStPoints.Count());
            var ps = new List<double>(OneStPoints.Count());
            foreach (var item in OneStPoints)
            {
                leg.Clear();
                string pn = item.POINT_NAME;
                double yi = 1;
                if (isDisplayddz)
                {
                    // Multiplying by 1.0 forces floating-point division, so 3 flagged out of 12
                    // gives 25 and not 0. An empty PointDisDiffs gives 0/0, which is NaN.
                    yi = item.PointDisDiffs.Count(t => t.IsDdzDiffOverFlow) * 1.0 / (item.PointDisDiffs.Count) * 100;
                }
                else
                {
                    yi = item.PointDisDiffs.Count(t => t.IsHdDiffOverFlow) * 1.0 / (item.PointDisDiffs.Count) * 100;
                }
                ptsName.Add(pn);
                ps.Add(yi);
            }
            chart.AddPoints(ptsName.ToArray(), ps.ToArray(), QuariLor.FormatHelper.GetWord("Precentage")
                , chartAreaName);
        }

        /// <summary>
        /// Adds one pie slice per vertical group (VerGroup). Each slice's size is the group's share
        /// of all points as a percentage, and the brush the chart assigns to each group key is
        /// returned.
        /// </summary>
        public static Dictionary<int, System.Windows.Media.Brush> DisplayDdZGroupPieChart(p_chart ddZGroupChart,
            IEnumerable<QuariLor.TraverseNet.Adjust.MoveRank> oneStPoints)
        {
            ddZGroupChart.ClearAll();
            var ddgColorDictionay = new Dictionary<int, System.Windows.Media.Brush>();
            // Groups are added in descending key order, so group -2 comes after every non-negative
            // group. GroupBy yields unique keys, so Dictionary.Add never meets a duplicate.
            foreach (var item in oneStPoints.GroupBy(t => t.VerGroup).OrderByDescending(t => t.Key))
            {
                // A group of 4 points out of 16 gives a 25 percent slice.
                var brush = ddZGroupChart.AddClass(item.Key, item.Count() * 1.0 / oneStPoints.Count() * 100,
                     GetDefaultGroupName(item.Key, item));
                ddgColorDictionay.Add(item.Key, brush);
            }
            return ddgColorDictionay;
        }

        /// <summary>
        /// Does the same as the vertical pie chart but groups by HorGroup.
        /// </summary>
        public static Dictionary<int, System.Windows.Media.Brush> DisplayDHdroupPieChart(p_chart dHdGroupChart,
            IEnumerable<QuariLor.TraverseNet.Adjust.MoveRank> oneStPoints)
        {
            dHdGroupChart.ClearAll();
            var dhdgColorDictionay = new Dictionary<int, System.Windows.Media.Brush>();
            foreach (var item in oneStPoints.GroupBy(t => t.HorGroup).OrderByDescending(t => t.Key))
            {
                var brush = dHdGroupChart.AddClass(item.Key, item.Count() * 1.0 / oneStPoints.Count() * 100,
                    GetDefaultGroupName(item.Key, item));

                dhdgColorDictionay.Add(item.Key, brush);
            }
            return dhdgColorDictionay;
        }

        /// <summary>
        /// Draws one spline series per point, named after that point, showing its absolute distance
        /// differences to every partner point. isVer picks dZ or horizontal distance values. When
        /// more than one point is chosen, average and weighted-mean series are added on top.
        /// </summary>
        [Description("水平方向或垂直方向变化分组图")]
        public static void DisplayRanks(p_chartDvd ddZDiffChart, IEnumerable<QuariLor.TraverseNet.Adjust.MoveRank> oneStPoints, bool isVer
                    , string chartAreaName)
        {
            // Returns before the chart is disabled or cleared, so an empty input leaves the
            // previous drawing in place.
            if (oneStPoints.Count() < 1)
                return;

            // The chart stays disabled while it is rebuilt and is enabled again only at the end.
            ddZDiffChart.Enabled = false;
            ddZDiffChart.ClearALL();
            ddZDiffChart.SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline;
            ddZDiffChart.AddCharArea(chartAreaName, QuariLor.FormatHelper.GetWord("PointName")
                , "mm", false);
            // The x-axis is the first point's partner names with its own name appended last, so
            // every point must share this partner set for the slots to line up.
            var ptsNameList = new List<string>(oneStPoints.First().PointDisDiffs.Count + 1);
            foreach (var item in oneStPoints.First().PointDisDiffs)
            {
                ptsNameList.Add(item.POINT_NAME);
            }
            ptsNameList.Add(oneStPoints.First().POINT_NAME);
            var ptsName = ptsNameList.ToArray();
            double[] yi = new double[ptsName.Length];
            foreach (var rank in oneStPoints)
            {
                var pname = rank.POINT_NAME;
                for (int j = 0; j < ptsName.Length; j++)
                {
                    string pn = ptsName[j];
                    // In a point's own slot, it has no difference to itself, so the slot shows the
                    // average of what the other points report for it.
                    if (pn==rank.POINT_NAME)
                    {
                        var otherPoints = oneStPoints.Where(s => s.POINT_NAME != rank.POINT_NAME);
                        double ac = 0;
                        foreach (var otherPoint in otherPoints)
                        {
                            var disDiff = otherPoint.PointDisDiffs.FirstOrDefault(t => t.POINT_NAME == rank.POINT_NAME);
                            if (disDiff == null)
                                continue;
                            if (isVer)
                            {
                                ac += disDiff.DdzDiffAbs;
                            }
                            else
                            {
                                ac += disDiff.HdDiffAbs;
                            }
                        }
                        // If only one point is given, otherPoints is empty, 0 is divided by 0, and the
                        // slot becomes NaN.
                        ac = ac / (otherPoints.Count());
                        yi[j] = ac;
                    }else
                    {
                        // When a partner is missing from this point's list, yi[j] is set to NaN,
                        // because the array is reused across points and would otherwise keep the
                        // value left by the previous series.
                        var disDiff = rank.PointDisDiffs.Find(t => t.POINT_NAME == pn);
                        if (disDiff == null)
                        {
                            yi[j] = double.NaN;
                            continue;
                        }
                        if (isVer)
                        {
                            yi[j] = disDiff.DdzDiffAbs;
                        }
                        else
                        {
                            yi[j] = disDiff.HdDiffAbs;
                        }
                    }
                }
                // yi is reused for every series, so the previous point's values are overwritten
                // slot by slot before each AddPoints.
                ddZDiffChart.AddPoints(ptsName, yi, pname, chartAreaName);
            }
            // The average series need at least two chosen points; with one or none, only the
            // per-point series are drawn.
            var chosenPoints = oneStPoints.Where(t => t.IsChoosed);
            if (chosenPoints.Count() > 1)
            {
                double h_mean = 0, h_meanw = 0, v_mean = 0, v_meanw = 0;
                double[] meansy = new double[ptsName.Length];
                double[] meanswy = new double[ptsName.Length];
                for (int i = 0; i < ptsName.Length; i++)
                {
                    // GetMean writes all four means through out, and only the vertical or
                    // horizontal pair is kept, depending on isVer.
                    QuariLor.TraverseNet.Adjust.RelativeVarAnalysor.GetMean(ptsName[i], chosenPoints,
                        out h_mean, out h_meanw, out v_mean, out v_meanw);
                    if (isVer)
                    {
                        meansy[i] = v_mean;
                        meanswy[i] = v_meanw;
                    }
                    else
                    {
                        meansy[i] = h_mean;
                        meanswy[i] = h_meanw;
                    }
                }
                ddZDiffChart.AddPoints(ptsName, meansy, QuariLor.FormatHelper.GetWord("Average"), chartAreaName);
                ddZDiffChart.AddPoints(ptsName, meanswy, QuariLor.FormatHelper.GetWord("WeightedMeanChart"), chartAreaName);
                ddZDiffChart.Bold(chartAreaName, QuariLor.FormatHelper.GetWord("Average"), System.Drawing.Color.Red, 2);
                ddZDiffChart.Bold(chartAreaName, QuariLor.FormatHelper.GetWord("WeightedMeanChart"), System.Drawing.Color.DarkBlue, 2);

            }
            ddZDiffChart.Enabled = true;
        }

        /// <summary>
        /// Builds a slice label from the group number, the number of points in the group and the
        /// value of GetPointAcc over their base-cycle N and E coordinates. The (int) cast truncates
        /// that value toward zero.
        /// </summary>
        public static string GetDefaultGroupName(int group, IEnumerable<QuariLor.TraverseNet.Adjust.MoveRank> ps)
        {
            var pg = (int)QuariLor.TraverseNet.Adjust.BaseAdjustor.GetPointAcc(
                ps.Select(t => t.BaseCycPoint.N),
                ps.Select(t => t.BaseCycPoint.E));
            // Group -2 gets a separate format string that carries no group number.
            if (group == -2)//差异点
            {
                return QuariLor.FormatHelper.GetWord("Dissimilar_groups_format",
                    ps.Count(), pg);
            }
            else
            {
                return QuariLor.FormatHelper.GetWord("Similar_groups_and_dispersion_format",
                    group, ps.Count(),
                   pg);
            }
        }

        #endregion

        #region 单点多周期数据变化图

        /// <summary>
        /// Plots one point's dN, dE and dZ against cycle number: the This_ columns go to the first
        /// viewer and the Ac_ columns to the second. Either viewer may be null and is then skipped.
        /// </summary>
        [Description("单点多周期变化量")] 
        public static void SetOnePointVerChart(p_chartViewer this_Var_chartViewer, p_chartViewer ac_Var_chartViewer
            , System.Data.DataTable dt, string pointName)
        {
            #region 筛选填充数据
            var dts = dt.AsEnumerable();
            // Rows are sorted by CYC as an integer so each series runs in cycle order. A null CYC
            // becomes 0 through Field<object> and Convert.
            var ddts = dts.OrderBy(t => Convert.ToInt32(t.Field<object>("CYC")));
            // cyc comes from the same sorted rows as every y-array, so x and y values pair up by
            // index.
            var cyc = ddts.Select(c => Convert.ToInt32(c.Field<object>("CYC"))).ToArray();
            #endregion


            // 变化量
            if (this_Var_chartViewer != null)
            {
                var per_This = QuariLor.FormatHelper.GetFormatString("PointThisVarFormat", pointName);
                this_Var_chartViewer.ClearALL();
                this_Var_chartViewer.SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline;
                this_Var_chartViewer.AddCharArea(per_This,
                    QuariLor.FormatHelper.GetWord("Period"), "mm", true);
                this_Var_chartViewer.AddSeries(cyc, ddts.Select(c => Convert.ToDouble(c.Field<object>("This_dN"))).ToArray(),
                        "dN", per_This);
                this_Var_chartViewer.AddSeries(cyc, ddts.Select(c => Convert.ToDouble(c.Field<object>("This_dE"))).ToArray(),
                        "dE", per_This);
                this_Var_chartViewer.AddSeries(cyc, ddts.Select(c => Convert.ToDouble(c.Field<object>("This_dZ"))).ToArray(),
                        "dZ", per_This);
            }

            if (ac_Var_chartViewer != null)
            {
                var per_Ac = QuariLor.FormatHelper.GetFormatString("PointAcVarFormat", pointName);
                ac_Var_chartViewer.ClearALL();
                ac_Var_chartViewer.SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline;
                ac_Var_chartViewer.AddCharArea(per_Ac,
                    QuariLor.FormatHelper.GetWord("Period"), "mm", true);
                ac_Var_chartViewer.AddSeries(cyc,
                    ddts.Select(c => Convert.ToDouble(c.Field<object>("Ac_dN"))).ToArray(),
                        "dN", per_Ac);
                ac_Var_chartViewer.AddSeries(cyc
                    , ddts.Select(c => Convert.ToDouble(c.Field<object>("Ac_dE"))).ToArray(),
                        "dE", per_Ac);
                ac_Var_chartViewer.AddSeries(cyc
                    , ddts.Select(c => Convert.ToDouble(c.Field<object>("Ac_dZ"))).ToArray(),
                        "dZ", per_Ac);
            }
        }

        #endregion

        #region 多点单周期数据变化图

        /// <summary>
        /// Plots dN, dE and dZ for several points within one cycle, with point names on the x-axis.
        /// This_ and Ac_ values go to separate viewers, and a null viewer is skipped.
        /// </summary>
        [Description("多点单周期变化量")]
        public static void SetMulPointOneCycChart(p_chartViewer this_Var_chartViewer, p_chartViewer ac_Var_chartViewer
            , System.Data.DataTable dt, IEnumerable<string> pointNames)
        {
            #region 筛选填充数据
            var dts = dt.AsEnumerable();
            var names = pointNames.ToArray();
            #endregion

            var dNs = new double[names.Length];
            var dEs = new double[names.Length];
            var dZs = new double[names.Length];
            var acdNs = new double[names.Length];
            var acdEs = new double[names.Length];
            var acdZs = new double[names.Length];
            int cyc = 0;
            // Each name is matched by a linear scan of the rows; the first matching row is used
            // because of the break.
            for (int i = 0; i < names.Length; i++)
            {
                string name = names[i];
                bool isHas = false;
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    // The cycle for the title is the first nonzero CYC met during the scans. It
                    // stays 0 if no names are given or every CYC is 0.
                    if (cyc == 0)
                    {
                        cyc = Convert.ToInt32(dt.Rows[j]["CYC"]);
                    }
                    if (dt.Rows[j]["POINT_NAME"].ToString() == names[i])
                    {
                        dNs[i] = Convert.ToDouble(dt.Rows[j]["This_dN"]);
                        dEs[i] = Convert.ToDouble(dt.Rows[j]["This_dE"]);
                        dZs[i] = Convert.ToDouble(dt.Rows[j]["This_dZ"]);
                        acdNs[i] = Convert.ToDouble(dt.Rows[j]["Ac_dN"]);
                        acdEs[i] = Convert.ToDouble(dt.Rows[j]["Ac_dE"]);
                        acdZs[i] = Convert.ToDouble(dt.Rows[j]["Ac_dZ"]);
                        isHas = true;
                        break;
                    }
                }
                // A name with no matching row is plotted as zeros in all six arrays rather than
                // left out, so the x-axis keeps every requested name.
                if (!isHas)
                {
                    dNs[i] = 0;
                    dEs[i] = 0;
                    dZs[i] = 0;
                    acdNs[i] = 0;
                    acdEs[i] = 0;
                    acdZs[i] = 0;
                }
            }


            // 变化量
            if (this_Var_chartViewer != null)
            {
                // The chart-area title carries the cycle number found above, and the same title is
                // then used as the area name for each AddSeries call.
                var per_This = QuariLor.FormatHelper.GetFormatString("PeriodThisVarFormat", cyc);
                this_Var_chartViewer.ClearALL();
                this_Var_chartViewer.SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline;
                this_Var_chartViewer.AddCharArea(per_This,
                    QuariLor.FormatHelper.GetWord("Period"), "mm", true);
                this_Var_chartViewer.AddSeries(names, dNs, "dN", per_This);
                this_Var_chartViewer.AddSeries(names, dEs, "dE", per_This);
                this_Var_chartViewer.AddSeries(names, dZs, "dZ", per_This);
            }

            if (ac_Var_chartViewer != null)
            {
                var per_Ac = QuariLor.FormatHelper.GetFormatString("PeriodAcVarFormat", cyc);
                ac_Var_chartViewer.ClearALL();
                ac_Var_chartViewer.SeriesChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Spline;
                ac_Var_chartViewer.AddCharArea(per_Ac, QuariLor.FormatHelper.GetWord("Period"), "mm", true);
                ac_Var_chartViewer.AddSeries(names, acdNs, "dN", per_Ac);
                ac_Var_chartViewer.AddSeries(names, acdEs, "dE", per_Ac);
                ac_Var_chartViewer.AddSeries(names, acdZs, "dZ", per_Ac);
            }
        }


        #endregion
    }
}

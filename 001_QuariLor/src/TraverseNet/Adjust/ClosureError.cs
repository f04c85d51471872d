/*
 * Holds the per-station records and totals of one traverse adjustment, and turns them into limit
 * checks and a printable table. Other code fills TraverSts in traverse order and sets the measured
 * sums, closure errors and precision figures. The corrected sums, the angular mean error and the
 * known-point differences are worked out again on every read from those stored values. ToString
 * lays the stations out as a 12-column table followed by a summary in display units. The overflow
 * methods compare the same figures against the limits of an ITraverseRestrict. FinalKnowPoint,
 * FirstKnowStation and ToString read the first and last stations, so they need a non-empty list.
 */
using MathNet.Numerics.Distributions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace QuariLor.TraverseNet.Adjust
{
    public class ClosureError
    {
        public TraverSt this[int index] { get { return TraverSts[index]; } }

        public int StationCount { get { return TraverSts.Count; } }

        /// <summary>
        /// Order matters: index 0 is taken as the first known station, and the last entry decides
        /// FinalKnowPoint.
        /// </summary>
        public List<TraverSt> TraverSts { get; } = new List<TraverSt>();

        public TraverseType TraverseType { get; set; }

        [Description(" 取得角度是否为左角，会根据闭合导线的内角是否要为左角，自动调整，默认取左角")]
        public bool IsAngleLeft { get; set; } = true;

        [Description("角度闭合差， 单位度")]
        public double AngleClosureError { get; set; }

        [Description("首个测站后视已知点，瞄准首个测站的方位角，只有第一个测站需要这个值")]
        public double AzmOfFstBkCpToFstSt { get; set; } = -1;

        [Description("改正前N坐标增量累计值，单位m。《测量学》中的附合导线闭合差，只计算测站间的坐标增量，而没有计算最后一站到前视的坐标差")]
        public double dNSumNc { get; set; }

        [Description("改正前E坐标增量累计值，单位m。《测量学》中的附合导线闭合差，只计算测站间的坐标增量，而没有计算最后一站到前视的坐标差")]
        public double dESumNc { get; set; }

        [Description("改正前Z坐标增量累计值，单位m。《测量学》中的附合导线闭合差，只计算测站间的坐标增量，而没有计算最后一站到前视的坐标差")]
        public double dZSumNc { get; set; }

        /// <summary>
        /// Each corrected sum is the stored uncorrected sum plus every station's correction. For
        /// example, dNSumNc 120.0040 with corrections -0.0015 and -0.0025 gives 120.0000.
        /// </summary>
        [Description("改正后N坐标增量累计值，单位m")]
        public double dNSum { get { return dNSumNc + TraverSts.Sum((s) => s.dNCorrenction); } }

        [Description("改正后E坐标增量累计值，单位m")]
        public double dESum { get { return dESumNc + TraverSts.Sum((s) => s.dECorrenction); } }

        [Description("改正后Z坐标增量累计值，单位m")]
        public double dZSum { get { return dZSumNc + TraverSts.Sum((s) => s.dZCorrenction); } }

        [Description("dN闭合差，单位m")]
        public double dNClosureError { get; set; }

        [Description("dE闭合差，单位m")]
        public double dEClosureError { get; set; }

        [Description("dZ闭合差，单位m")]
        public double dZClosureError { get; set; }

        [Description(@"第一个测站，【后视已知点】与【前视测站】 的夹角。
            如果是闭合导线，内角是左角，它就是左角。 首个站3个方向的闭合导线，依然是“【后视已知点】与【前视测站】 的夹角”")]
        public double AngBtwFstBkCpAndFntStMs { get; set; }

        [Description(@"第一个测站，后视已知点到前视的左角改正后e值； 
         首个站3个方向的闭合导线，依然是“【后视已知点】与【前视测站】 的夹角”
         如果是3个方向，其中后视已知点不为测站，那么依然是  FirstStBsKnowPFntStAngleMs + AngleCorrection”")]
        public double AngBtwFstBkCpAndFntSt { get { return AngBtwFstBkCpAndFntStMs + AngleCorrection; } }

        [Description("角度改正数")]
        public double AngleCorrection { get; set; }

        [Description("后视已知点不一定就是导线的后视点，主要在闭合导线中，已知边不在环内")]
        public BaseApproximateValue FirstStBackCp { get; set; }

        [Description("测量距离之和（未知边长度和），附合导线测站间的距离；固定边在环内的闭合导线，除去固定边的长度和；固定边不在环内的闭合导线，整个环的长度和；\r\n         只有第一个测站，或者前视不是控制点，距离才可以录入到测量距离之和")]
        public double SumOfUnknownEdgeLength { get; set; }

        [Description("导线长度（未知边和已知边总长），单位m，包括第一站后视，最后一站前视的距离")]
        public double SumOfLenght { get; set; } = 1;

        [Description("导线平均边长，单位m")]
        public double AvgLenght { get; set; }

        /// <summary>
        /// Works out |f| / sqrt(n) from the angle closure error f and the station count n. For
        /// example, 0.01° over 4 stations gives 0.005°, shown as 18″. With no stations the division
        /// is by zero, so the result is Infinity, or NaN when f is 0.
        /// </summary>
        [Description(@"测角中误差，单位度
        导线网水平测角观测测角中误差，公式：m = sqrt( 1/ N * ( f * f ) / n) , N：闭合环及附合导线总数；n：测站总数；f：角度闭合差")]
        public double HarMeanError { get { return Math.Sqrt(this.AngleClosureError * AngleClosureError / this.TraverSts.Count); } }

        [Description("平均测距中误差m = sqrt((d*d)/2n)")]
        public double AvgHdMeanError { get; set; }

        [Description("（单位权中误差），单位米，公式：m = sqrt((∑( 1 / p   * (d * d))/ 2n)，p = 1 /(a + b * D)² ，dd是对向观测较差，n是边数")]
        public double UnitPHdMeanError { get; set; }

        [Description("测距相对中误差")]
        public double RelativeHdMeanError { get; set; }

        [Description("全长相对闭合差")]
        public double TotalLenRelaCloErr { get; set; } = 1;

        /// <summary>
        /// Takes the last station itself when it is a control point; otherwise it takes that
        /// station's front point. An empty list makes the index -1 and the indexer throws.
        /// </summary>
        public BaseApproximateValue FinalKnowPoint
        {
            get
            {
                var r = TraverSts[TraverSts.Count - 1].StAppro;
                if (!r.IsControlPoint)
                    r = TraverSts[TraverSts.Count - 1].FrontAppro;
                return r;
            }
        }

        /// <summary>
        /// Actual coordinate difference between the end and start known points. The closure errors
        /// printed below are stated as this minus the summed increments.
        /// </summary>
        [Description("最后一站已知点，与第一站已知点的N方向差")]
        public double TotalKnowdN { get { return FinalKnowPoint.N - FirstKnowStation.N; } }

        [Description("最后一站已知点，与第一站已知点的E方向差")]
        public double TotalKnowdE { get { return FinalKnowPoint.E - FirstKnowStation.E; } }

        [Description("首个测站已知点。首个测站，以及其后视，必须为已知")]
        public BaseApproximateValue FirstKnowStation { get { return TraverSts[0].StAppro; } }

        public bool IsTraverseClose { get; set; }

        /// <summary>
        /// Maps the traverse type to its Chinese label; any other value gives an empty string.
        /// </summary>
        static string TTraverseTypeToChn(TraverseType traverseType)
        {
            switch (traverseType)
            {
                case TraverseType.Branch:
                    return "支导线";
                case TraverseType.Close:
                    return "1类闭合导线";
                case TraverseType.Connect:
                    return "附合导线";
                case TraverseType.CloseThree:
                    return "2类闭合导线";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Builds the adjustment table. The first row shows only the azimuth from the first
        /// backsight control point to the first station. Each station that has a front station adds
        /// one row, followed by a sum row and summary lines. Angles are stored in degrees and
        /// lengths in metres; the output shows arcseconds (×3600), millimetres (×1000) and
        /// kilometres (÷1000).
        /// </summary>
        public override string ToString()
        {
            ConsoleTable t = new ConsoleTable(TraverSts.Count, 12);
            t.SetTitle("闭合差计算表");
            t.SetColumns("点名", "观测" + (IsAngleLeft ? "左" : "右") + " 角(°′″)", "改正数(″)", "改正后左角(°′″)", "坐标方位角(°′″)", "边长", "dN", "dE", "dZ", "改正后dN", "改正后dE", "改正后dZ");

            // A missing first backsight point leaves the name blank but still prints the row.
            var bkName = TraverSts[0].St.FirstBackCp != null ? TraverSts[0].St.FirstBackCp.POINT_NAME : "";
            t.AddRow(bkName + " ->" + TraverSts[0].StationName, " ", " ", " ", FormatHelper.DegreeAngToStringAng(AzmOfFstBkCpToFstSt));

            // One cell array is refilled for every row, and index restarts at 0 for each row.
            string[] cells = new string[12]; int index = 0;
            for (int i = 0; i < TraverSts.Count; i++)
            {
                var curSt = TraverSts[i];
                // Stations without a front station, such as a traverse end, produce no row.
                if (curSt.St.FrontSt == null) continue;
                index = 0;
                cells[index++] = curSt.StationName + "->" + curSt.St.FrontSt.POINT_NAME;
                cells[index++] = FormatHelper.DegreeAngToStringAng(curSt.AngleMs);
                // The correction is stored in degrees and shown in arcseconds; for example,
                // 0.0005° prints as 1.8.
                cells[index++] = ((curSt.AngleCorrection) * 3600.0).ToString("F1");
                cells[index++] = FormatHelper.DegreeAngToStringAng(curSt.Angle);
                cells[index++] = FormatHelper.DegreeAngToStringAng(curSt.AzToNext);
                // Legs measured from an unknown station, and the first leg, show the averaged
                // measured distance and the station's coordinate corrections. A correction of
                // 0.0023 m prints as "+2.3" in mm.
                if (!curSt.StAppro.IsControlPoint || i == 0)
                {
                    cells[index++] = curSt.St.FrontSt.AvgHD.ToString("F4");
                    cells[index++] = curSt.dNToNextNc.ToString("F4") + "  " + (curSt.dNCorrenction * 1000.0 >= 0 ? "+" : "") + (curSt.dNCorrenction * 1000.0).ToString("F1");
                    cells[index++] = curSt.dEToNextNc.ToString("F4") + "  " + (curSt.dECorrenction * 1000.0 >= 0 ? "+" : "") + (curSt.dECorrenction * 1000.0).ToString("F1");
                    cells[index++] = curSt.dZAvgToNextNc.ToString("F4") + "  " + (curSt.dZCorrenction * 1000.0 >= 0 ? "+" : "") + (curSt.dZCorrenction * 1000.0).ToString("F1");
                    cells[index++] = curSt.dNToNext.ToString("F4");
                    cells[index++] = curSt.dEToNext.ToString("F4");
                    cells[index++] = curSt.dZToNext.ToString("F4");
                }

                else if (curSt.FrontAppro != null && curSt.StAppro.IsControlPoint && curSt.FrontAppro.IsControlPoint)
                {
                    // Between two control points the length comes from their coordinates, and the
                    // correction columns always show +0.0.
                    double hd = VectorTool.GetHD(curSt.StAppro.N, curSt.StAppro.E, curSt.FrontAppro.N, curSt.FrontAppro.E);
                    cells[index++] = hd.ToString("F4");
                    int dnDeta = 0, deDeta = 0, dzDeta = 0;
                    cells[index++] = curSt.dNToNextNc.ToString("F4") + "  " + (dnDeta >= 0 ? "+" : "") + dnDeta.ToString("F1");
                    cells[index++] = curSt.dEToNextNc.ToString("F4") + "  " + (deDeta >= 0 ? "+" : "") + deDeta.ToString("F1");
                    cells[index++] = curSt.dZAvgToNextNc.ToString("F4") + "  " + (dzDeta >= 0 ? "+" : "") + dzDeta.ToString("F1");
                    cells[index++] = curSt.dNToNext.ToString("F4");
                    cells[index++] = curSt.dEToNext.ToString("F4");
                    cells[index++] = curSt.dZToNext.ToString("F4");
                }
                t.AddRow(cells);
            }
            // The length total is SumOfUnknownEdgeLength, not a sum over the rows, so it leaves
            // out known edges.
            t.AddRow("∑", FormatHelper.DegreeToString(TraverSts.Sum((s) => s.AngleMs)), TraverSts.Sum((s) => s.AngleCorrection * 3600.0).ToString("F1"), FormatHelper.DegreeToString(TraverSts.Sum((s) => s.Angle)),
               " ", SumOfUnknownEdgeLength.ToString("F4"), dNSumNc.ToString("F4"), dESumNc.ToString("F4"), dZSumNc.ToString("F4"),
               dNSum.ToString("F4"), dESum.ToString("F4"), dZSum.ToString("F4"));
            t.AppendLine("参照《测量学》重庆大学出版社P100");
            t.AppendLine("导线类型：" + TTraverseTypeToChn(TraverseType));
            // FinalKnowPoint reads the last station, so an empty list throws here before the null
            // test is reached.
            if (FinalKnowPoint != null)
            {
                t.AppendLine(string.Format("{0}->{1}实际dN(m)：{2:F3}", FinalKnowPoint.POINT_NAME, FirstKnowStation.POINT_NAME, TotalKnowdN));
                t.AppendLine(string.Format("{0}->{1}实际dE(m)：{2:F3}", FinalKnowPoint.POINT_NAME, FirstKnowStation.POINT_NAME, TotalKnowdE));
            }
            t.AppendLine(string.Format("N闭合差(mm) = 实际dN - ∑dN：{0:F1}", (dNClosureError * 1000.0)));
            t.AppendLine(string.Format("E闭合差(mm) = 实际dE - ∑dE：{0:F1}", (dEClosureError * 1000.0)));
            t.AppendLine(string.Format("Z闭合差(mm) = 实际dZ - ∑dZ：{0:F1}", (dZClosureError * 1000.0)));
            t.AppendLine(string.Format("总(环线)长度(km)：{0:F3}", (SumOfLenght / 1000.0)));
            t.AppendLine(string.Format("平均边长(km)：{0:F3}", (AvgLenght / 1000.0)));
            t.AppendLine(string.Format("测角中误差(″)：{0:F1}", (HarMeanError * 3600.0)));
            t.AppendLine(string.Format("测距中误差(mm)：{0:F1}", (AvgHdMeanError * 1000)));
            // Relative errors are printed as 1/N, with N = 1/value truncated to an integer. For
            // example, 0.00005 prints as 1/20000. TotalLenRelaCloErr starts at 1, so it prints 1/1
            // until it is set.
            t.AppendLine(string.Format("测距相对中误差： 1 /{0} ", (int)(1.0 / RelativeHdMeanError)));
            t.AppendLine(string.Format("方位角闭合差(″)：{0:F1}", (AngleClosureError * 3600.0)));
            t.AppendLine(string.Format("全长相对闭合差： 1/{0}", (int)(1.0 / TotalLenRelaCloErr)));
            return t.ToString();
        }

        /// <summary>
        /// Lengths are stored in metres and the limits are in km. For example, 4500 m is 4.5 km,
        /// which exceeds a 4 km limit.
        /// </summary>
        public bool IsLenghtOverFlow(ITraverseRestrict traverseRestrict) { return (SumOfLenght / 1000.0) > traverseRestrict.MaxTraverseLenght; }
        public bool IsAvgLenghtOverFlow(ITraverseRestrict traverseRestrict) { return (AvgLenght / 1000.0) > traverseRestrict.AvgTraverseLenght; }
        public bool IsHarMeanErrorOverFlow(ITraverseRestrict traverseRestrict) { return Math.Abs(HarMeanError * 3600.0) > traverseRestrict.HarMeanError; }
        public bool IsAvgHdMeanErrorOverFlow(ITraverseRestrict traverseRestrict) { return Math.Abs(AvgHdMeanError) > traverseRestrict.AvgHdMeanError; }
        /// <summary>
        /// The limit is given as a denominator. For example, 40000 becomes a threshold of 0.000025.
        /// </summary>
        public bool IsRelativeHdMeanErrorOverFlow(ITraverseRestrict traverseRestrict) { return Math.Abs(RelativeHdMeanError) > (1.0 / traverseRestrict.RelativeHdMeanError); }
        /// <summary>
        /// The allowed azimuth error grows with the square root of the station count. A 5″ limit
        /// with 4 stations allows 10″, compared against the closure converted from degrees to
        /// arcseconds.
        /// </summary>
        public bool IsAngleClosureErrorOverFlow(ITraverseRestrict traverseRestrict) { return Math.Abs(AngleClosureError * 3600.0) > (traverseRestrict.AzimuthClosureError) * Math.Sqrt(TraverSts.Count); }
        public bool IsRelatCoordErrorOverFlow(ITraverseRestrict traverseRestrict) { return Math.Abs(TotalLenRelaCloErr) > (1.0 / traverseRestrict.TraRelatClosureError); }
    }
}

/*
 * Holds per-station traverse observations in OrderStDatas, which callers fill in order, and
 * derives adjustment inputs from them: instrument precisions, known edges checked against
 * approximate coordinates, reciprocal horizontal-distance pairs with centering and extra
 * corrections, averaged two-way distances, a flat observation list and a text export. Each method
 * reads OrderStDatas afresh, so results reflect its contents at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariLor.TraverseNet.Adjust
{
    public class TraverseDatas
    {
        /// <summary>
        /// 获取所有测站的仪器精度
        /// </summary>
        /// <returns></returns>
        public List<StInstrPrecision> GetStInstrPrecisions()
        {
            var items = new List<StInstrPrecision>();
            // One entry per station record in order; a station appearing twice yields two entries.
            OrderStDatas.ForEach(t => items.Add(new StInstrPrecision() { StationName = t.StationName, Precision = t.InstruPrecision }));
            return items;
        }

        /// <summary>
        /// 获取所有的已知边
        /// </summary>
        /// <param name="apps">平差坐标</param>
        /// <returns></returns>
        public List<KnowEdge> GetKnowEdges(IEnumerable<BaseApproximateValue> apps)
        {
            var knowEdges = new List<KnowEdge>();

            //后视点，前视点
            foreach (var st in OrderStDatas)
            {
                //非控制站点
                if (!st.IsStControlPoint) continue;

                //获取测站点的近似坐标
                var station = apps.FirstOrDefault(t => t.POINT_NAME == st.StationName);
                // Stations without an approximate coordinate cannot give a known distance and are
                // skipped.
                if (station == null) continue;

                foreach (var testPoint in st.Datas)
                {
                    //获取方向点的近似坐标
                    var oppPoint = apps.FirstOrDefault(t => t.POINT_NAME == testPoint.POINT_NAME);

                    //非控制点,已知方向往返都需要有控制点数据
                    if (oppPoint == null || !oppPoint.IsControlPoint) continue;

                    // Pairs the coordinate-derived distance with the measured average so the two
                    // can be compared; an edge observed from both ends appears once per direction.
                    knowEdges.Add(new KnowEdge() { Pt1 = st.StationName, Pt2 = oppPoint.POINT_NAME, KnownHD = VectorTool.GetDistance(station.E, station.N, oppPoint.E, oppPoint.N), MeasureHD = testPoint.AvgHD });
                }
            }

            return knowEdges;
        }

        /// <summary>
        /// 根据测站数据返回往返测站对
        /// </summary>
        /// <param name="baseCenteringCorrs"></param>
        /// <param name="baseHdVdHarCorrections"></param>
        public List<HdOppTeam> GetHdTeams(IEnumerable<BaseCenteringCorr> baseCenteringCorrs,IEnumerable<BaseHdVdHarCorrection> baseHdVdHarCorrections)
        {
            // For each observation, finds the reverse observation and builds one pair per station
            // couple, applying centering and extra corrections to both distances.
            var hdTeams = new List<HdOppTeam>();

            foreach (var st1 in OrderStDatas)
            {
                var station1 = st1.StationName;
                foreach (var st1Ms2 in st1.Datas)
                {
                    IAdjData st1MsSt2 = st1Ms2;
                    IAdjData st2MsSt1 = null;

                    string station2 = string.Empty;
                    var ts1 = st1Ms2.AvgHD;
                    double ts2 = 0;

                    // Direct case: the sighted point is itself a station in the list.
                    var st2Ms1 = OrderStDatas.FirstOrDefault(t => t.StationName == st1Ms2.POINT_NAME);

                    // Otherwise the sighted point is treated as an offset target: the centering
                    // record maps it to the real station (ToTarget) and its HdAppend, divided by
                    // 1000, is added, e.g. HdAppend 5 adds 0.005 to ts1. With no such record, the
                    // observation is dropped.
                    if (st2Ms1 == null)
                    {
                        var st1MsSt2Coor = baseCenteringCorrs.FirstOrDefault(t => t.StationName == st1.StationName && t.POINT_NAME == st1Ms2.POINT_NAME);
                        if (st1MsSt2Coor == null) continue;

                        st2Ms1 = OrderStDatas.FirstOrDefault(t => t.StationName == st1MsSt2Coor.ToTarget);
                        if (st2Ms1 == null) continue;

                        ts1 += st1MsSt2Coor.HdAppend / 1000;

                    }

                    station2 = st2Ms1.StationName;
                    st2MsSt1 = st2Ms1.Datas.FirstOrDefault(t => t.POINT_NAME == station1);

                    // Reverse observation found directly from the second station back to the
                    // first.
                    if (st2MsSt1 != null)
                    {
                        ts2 = st2MsSt1.AvgHD;
                    }
                    else
                    {
                        // Reverse sight went to an offset point: the centering record gives that
                        // point's name, and its HdAppend/1000 is added to the reverse distance.
                        var st2MsSt1Coor = baseCenteringCorrs.FirstOrDefault(t => t.StationName == station2 && t.ToTarget == station1);
                        if (st2MsSt1Coor == null) continue;

                        st2MsSt1 = st2Ms1.Datas.FirstOrDefault(t => t.POINT_NAME == st2MsSt1Coor.POINT_NAME);
                        if (st2MsSt1 == null) continue;

                        ts2 = st2MsSt1.AvgHD + st2MsSt1Coor.HdAppend / 1000;
                    }

                    // Lookups use the original observations, so for offset sights the extra
                    // correction is keyed by the offset point name, not the resolved station.
                    var st1MsSt2Hvcc = baseHdVdHarCorrections.FirstOrDefault(t => t.StationName == st1MsSt2.StationName && t.POINT_NAME == st1MsSt2.POINT_NAME);
                    if (st1MsSt2Hvcc != null)
                    {
                        ts1 += st1MsSt2Hvcc.HdAppend / 1000;
                    }

                    var st2MsSt1Hvcc = baseHdVdHarCorrections.FirstOrDefault(t => t.StationName == st2MsSt1.StationName && t.POINT_NAME == st2MsSt1.POINT_NAME);
                    if (st2MsSt1Hvcc != null)
                    {
                        ts2 += st2MsSt1Hvcc.HdAppend / 1000;
                    }

                    // Keeps only the first pair met in either direction: if A sights B and B
                    // sights A, A's loop adds (A,B) and B's loop skips (B,A).
                    if (hdTeams.Exists(s => s.St1 == station1 && s.St2 == station2) ||
                        hdTeams.Exists(s => s.St1 == station2 && s.St2 == station1))
                        continue;

                    hdTeams.Add(new HdOppTeam() { St1 = station1, St2 = station2, St1ToSt2Hd = ts1, St2ToSt1Hd = ts2 });
                }
            }

            return hdTeams;

        }

        public TraverseDatas Clone()
        {
            var td = new TraverseDatas();
            // Only the station records are carried over, each copied through its own Clone;
            // TraverseNetPoints starts empty in the copy.
            td.OrderStDatas.AddRange(this.OrderStDatas.Select(t=>t.Clone()));
            return td;
        }

        /// <summary>
        /// 获取往返水平距离
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public double GetAvgHD(string p1, string p2)
        {
            // n counts folded observations and starts at 1; if nothing matches, the initial 0 is
            // returned.
            int n = 1;
            double hd = 0;
            foreach (var st in this.OrderStDatas.Where(t => t.StationName == p1))
            {
                foreach (var td in st.Datas)
                {
                    if (td.POINT_NAME == p2)
                    {
                        // Distance is recomputed from the averaged slope distance and vertical
                        // angle rather than taken from AvgHD.
                        var t= AngCoordCaculater.GetHD(td.dAvgSD, td.dAvgVar);
                        hd = MathTool.GetAvg(hd, t, n++);
                    }
                }
            }

            // Reverse-direction observations from p2 to p1 are folded into the same running value,
            // so both directions share one average.
            foreach (var st in this.OrderStDatas.Where(t => t.StationName == p2))
            {
                foreach (var td in st.Datas)
                {
                    if (td.POINT_NAME == p1)
                    {
                        var t = AngCoordCaculater.GetHD(td.dAvgSD, td.dAvgVar);
                        hd = MathTool.GetAvg(hd, t, n++);
                    }
                }
            }

            return hd;
        }

        /// <summary>
        /// 获取全部数据
        /// </summary>
        /// <returns></returns>
        public List<IAdjData> GetWholeDatas()
        {
            // Capacity is set to the total observation count so the flattened list, in station
            // order, needs no resizing.
            var adjdatas = new List<IAdjData>(this.OrderStDatas.Sum(t => t.Datas.Count));
            foreach (var da in OrderStDatas)
            {
                adjdatas.AddRange(da.Datas);
            }

            return adjdatas;
        }

        /// <summary>
        /// 导出为科傻数据格式
        /// </summary>
        /// <param name="cps"></param>
        /// <returns></returns>
        public string ToKeSa(IEnumerable<BaseCsPoint> cps)
        {
            var stb = new StringBuilder();
            // Fixed header line, followed by one name, N, E line per control point with four
            // decimals.
            stb.AppendLine("1,1,1");
            foreach(var cp in cps)
            {
                stb.AppendLine($"{cp.POINT_NAME},{cp.N:f4},{cp.E:f4}");
            }
            string angStr;
            foreach (var s in OrderStDatas)
            {
                stb.AppendLine(s.StationName);
                // Within each station, directions are written in ascending order of averaged
                // zero-referenced angle, each as an L line followed by an S line carrying AvgHD.
                foreach (var td in s.Datas.OrderBy(t=>t.dAvgZeroAng))
                {
                    angStr = FormatHelper.DegreeAngToStringAng(td.dAvgZeroAng,1,AngleStrFormat.NORMAL_ANGLE);
                    stb.AppendLine(string.Format("{0},L,{1:F4}", td.POINT_NAME, angStr));
                    stb.AppendLine(string.Format("{0},S,{1:f4}", td.POINT_NAME, td.AvgHD));
                }
            }
            return stb.ToString();
        }

        /// <summary>
        /// 按照先后顺序整理的测站数据
        /// </summary>
        public List<StDatas> OrderStDatas { get; } = new List<StDatas>(10);

        /// <summary>
        /// 包括在全网中的点组成的测站名列表
        /// </summary>
        public List<string> TraverseNetPoints { get; } = new List<string>(100);
    }

}

/*
 * Averages observation rows from one cycle and enriches the averages with point data.
 * GetAvgCYCbyStGroup groups rows by station and then by point, and has CYCAvg turn each group into
 * one CulCyc. CYCAvg fills in coordinates and names from a point list matched by ID.
 * GetHaveSpAvgCycDatas first drops rows whose point name is not in the study point list, then runs
 * that same grouping. GetHarCorrection works on its own, giving each station one horizontal value
 * built from points observed twice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TMOS_DAL.MODEL;
using static QuariLor.AngCoordCaculater;
using static QuariLor.FormatHelper;
using static QuariLor.MathTool;
using static QuariLor.TraverseNet.BaseCycStaticBLL;

namespace TMOS_BLL.Model.MathMethod
{
    public static class CycStatistics
    {
        /// <summary>
        /// 计算测回均值， 如果没有控制点数据，则均值测回 控制点相关数据将为0
        /// </summary>
        public static List<CulCyc> GetAvgCYCbyStGroup(IEnumerable<Ch> oneCycChs, IEnumerable<IAdjIniPoint> allPoints = null)
        {
            List<CulCyc> cycs = new List<CulCyc>();
            // Rows are grouped by StationId and then PointId, so the output has one CulCyc per
            // station and point pair.
            foreach (var stcomes in oneCycChs.GroupBy(t => t.StationId))
            {
                foreach (var poitems in stcomes.GroupBy(t => t.PointId))
                {
                    CulCyc cyc = CYCAvg(poitems, allPoints);
                    cycs.Add(cyc);
                }
            }
            return cycs;
        }


        /// <summary>
        /// 求每一个测站的水平角改正值
        /// </summary>
        /// <returns>测站ID 、水平角改正数</returns>
        public static List<KeyValuePair<long,double>> GetHarCorrection(IEnumerable<Ch> oneCycChs)
        {
            List<KeyValuePair<long, double>> hchengLis = new List<KeyValuePair<long, double>>();
            foreach (var stcomes in oneCycChs.GroupBy(t => t.StationId))
            {
                double dhaver = 0;
                // The counter starts at 1 and goes up only when a CH group adds a value, so it
                // counts the differences passed to GetAvg.
                int pointsC = 1;
                foreach (var perState in stcomes.GroupBy(t => t.CH))
                {
                    Ch[] oppCh = null;
                    foreach (var poitems in perState.GroupBy(t => t.PointId))
                    {
                        // Only the first point in this CH group with exactly two rows is used.
                        // Ordering by Time makes oppCh[1] the later observation.
                        if (poitems.Count() == 2)
                        {
                            oppCh = poitems.OrderBy(t => t.Time).ToArray();
                            break;
                        }
                    }
                    // A CH group with no such pair adds nothing and does not move the counter.
                    if (oppCh == null) continue;
                    dhaver = GetAvg(dhaver, GetdHar(oppCh[1].dAvgHar, oppCh[0].dAvgHar), pointsC++);
                }
                // A station where no CH group had a pair still gets an entry, with value 0.
                hchengLis.Add(new KeyValuePair<long, double>(stcomes.Key, dhaver));  
            }
            return hchengLis;
        }
        /// <summary>
        ///  计算测回均值
        /// </summary>
        private static CulCyc CYCAvg(IEnumerable<Ch> pointsTeam, IEnumerable<IAdjIniPoint> allPoints = null)
        {

            // GroupBy never yields an empty group, so First() always finds a row. The shared
            // header fields come from that first row.
            Ch ch = pointsTeam.First();
            CulCyc cyc = new CulCyc()
            {
                POINT_NAME = ch.POINT_NAME,
                StationId = ch.StationId,
                CYC = ch.CYC,
                Time = ch.Time,
                TargetHeight = ch.TargetHeight,
                StationName = ch.StationName,
                TaskId = ch.TaskId,
                PointId = ch.PointId,
            };
            CulAvg(cyc, pointsTeam);
            // These lines read dAvgHar and dAvgVar, so CulAvg has to run before them.
            cyc.AvgHar = cyc.dAvgHar.DegreeAngToStringAng(1);
            cyc.AvgVar = cyc.dAvgVar.DegreeAngToStringAng(1);
            if (allPoints != null)
            {
                // If no point matches the ID, IsControlPoint, N, E and Z keep their defaults.
                var pInfo = allPoints.FirstOrDefault(p => p.ID == cyc.PointId);
                if (pInfo != null)
                {
                    cyc.IsControlPoint = pInfo.IsControlPoint;
                    cyc.N = pInfo.N;
                    cyc.E = pInfo.E;
                    cyc.Z = pInfo.Z;
                    // The name from the point list replaces the one taken from the row.
                    cyc.POINT_NAME = pInfo.POINT_NAME;
                }
                var st = allPoints.FirstOrDefault(p => p.ID == cyc.StationId);
                if (st != null)
                {
                    cyc.StationName = st.POINT_NAME;
                }
            }
            return cyc;
        }

        /// <summary>
        /// 计算测回均值， 没找到学习点的，就不进行计算
        /// </summary>
        [Description("计算测回均值， 没找到学习点的，就不进行计算")]
        public static (List<CulCyc> avgCycs, List<Ch> avgChs) GetHaveSpAvgCycDatas(IEnumerable<Ch> OneCycChs, IEnumerable<IAdjIniPoint> StudyPoints, Action<string> AdjustLogMsgBroadCast)
        {
            // Points are checked by POINT_NAME here, while CYCAvg later matches the same list by
            // ID.
            var sts = OneCycChs.Select(m => m.POINT_NAME).Distinct().ToList();
            
            bool haveNoExit = false;
            List < string > notExit=new List<string> ();
            foreach (var v in sts)
            {
                if (StudyPoints.FirstOrDefault(p => p.POINT_NAME == v) == null)
                {
                    AdjustLogMsgBroadCast?.Invoke($"没找到学习点或控制点{v}" + "\r\n");
                    haveNoExit = true;
                    notExit.Add(v);
                }

            }
            // The closing note is sent once, only after at least one missing name has been logged.
            if (haveNoExit) AdjustLogMsgBroadCast?.Invoke("以上点将不会被计算");

            List<Ch> filterOneCycChs = new List<Ch>(OneCycChs.Count());
            foreach (var v in OneCycChs)
            {
                if (!notExit.Contains(v.POINT_NAME))
                {
                    filterOneCycChs.Add(v);
                }

            }
            // The filtered rows are returned too, so callers get exactly the rows that were
            // averaged.
            return (GetAvgCYCbyStGroup(filterOneCycChs, StudyPoints), filterOneCycChs);
        }


    }
}

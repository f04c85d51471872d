/*
 * Lookup helpers over point lists, plus a pairing of two observation cycles by point id. Every
 * GetPoint overload scans its list in order and returns the first element whose name equals the
 * argument, or null. The PointSumThisVer overload reads PointName instead of POINT_NAME.
 * GetActualObsPointBothTwoCyc matches current-cycle records to last-cycle records that share a
 * PointId, keeping only pairs where neither side is history data.
 */
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    public static class CycListExtend
    {
        public static IAdjIniPoint GetPoint(this List<IAdjIniPoint> points, string pointName)
        {
            // This is a linear scan: with duplicate names the earliest element wins, and a null
            // list throws when Count is read.
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].POINT_NAME == pointName)
                    return points[i];
            }
            return null;
        }

        public static ICoordinatePoint GetPoint(this List<ICoordinatePoint> points, string pointName)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].POINT_NAME == pointName)
                    return points[i];
            }
            return null;
        }

        public static Cyc GetPoint(this List<Cyc> points, string pointName)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].POINT_NAME == pointName)
                    return points[i];
            }
            return null;
        }

        public static BaseAdjData GetPoint(this List<BaseAdjData> points, string pointName)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].POINT_NAME == pointName)
                    return points[i];
            }
            return null;
        }

        public static BaseAdjResult GetPoint(this List<BaseAdjResult> points, string pointName)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].POINT_NAME == pointName)
                    return points[i];
            }
            return null;
        }


        public static PointVariation GetPoint(this List<PointVariation> points, string pointName)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].POINT_NAME == pointName)
                    return points[i];
            }
            return null;
        }

        public static PointSumThisVer GetPoint(this List<PointSumThisVer> points, string pointName)
        {
            for (int i = 0; i < points.Count; i++)
            {
                if (points[i].PointName == pointName)
                    return points[i];
            }
            return null;
        }

        /// <summary>
        /// 获取实际观测两个周期都存在的观测点
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="T1"></typeparam>
        /// <param name="currentCycs"></param>
        /// <param name="lastCycs"></param>
        /// <returns>Item1为当前周期对应的观测值，Item2为上一周期对应的观测值</returns>
        public static List<Tuple<T,T1>> GetActualObsPointBothTwoCyc<T,T1>(this IList<T> currentCycs,IList<T1> lastCycs) where T:Cyc where T1:Cyc
        {
            List<Tuple<T, T1>> result = new List<Tuple<T, T1>>();
            // ids records the point ids already visited; List.Contains is linear, so the whole
            // pairing is quadratic in the list sizes.
            List<long> ids = new List<long>(currentCycs.Count());
            foreach (var cyc in currentCycs)
            {
                // Only the first current record for each point id is tried: if it is history data,
                // a later actual record of the same point is skipped rather than paired.
                if (ids.Contains(cyc.PointId))
                    continue;
                ids.Add(cyc.PointId);
                foreach (var lCyc in lastCycs)
                {
                    // The break keeps at most one pair per point. Example: current [A real, B
                    // history] and last [A history, A real, B real] give one pair, A with the
                    // second last-cycle A; B drops out.
                    if ( cyc.PointId == lCyc.PointId&& !cyc.IsHistoryData && !lCyc.IsHistoryData)//两周期均为实际观测数据
                    {
                        result.Add(new Tuple<T, T1>(cyc, lCyc));
                        break;
                    }
                }
            }
            return result;
        }
    }
}

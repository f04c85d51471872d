/*
 * Combines the per-round results of a cycle into one adjustment record per station and target.
 * GetAvgCYCbyStGroup groups rounds by station and then by point name, and skips targets absent
 * from the supplied approximate-coordinate list. It fills a new T through CulAvg, which averages
 * directions and zero-direction angles with AvgHar and averages vertical angle and slant distance
 * arithmetically. CulAvg then derives the horizontal and vertical distances from those means.
 */
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.TraverseNet
{
    public static class BaseCycStaticBLL
    {
        /// <summary>
        /// pointsTeam must not be empty, because ElementAt(0) throws otherwise. Names and target
        /// height come from the first round, and ChCount is the number of rounds merged.
        /// </summary>
        public static void CulAvg(IAdjData c, IEnumerable<BaseCh> pointsTeam)
        {
            var harArr = pointsTeam.Select(p => p.dAvgHar).ToArray();
            var zeroAngArr = pointsTeam.Select(p => p.Azimuth).ToArray();
            var firstCh = pointsTeam.ElementAt(0);
            c.POINT_NAME = firstCh.POINT_NAME;
            c.StationName = firstCh.StationName;
            c.TargetHeight = firstCh.TargetHeight;
            c.dAvgHar = AngCoordCaculater.AvgHar(harArr);
            c.dAvgVar = pointsTeam.Select(p => p.dAvgVar).Average();
            c.dAvgSD = pointsTeam.Select(p => p.dAvgSD).Average();
            c.dAvgZeroAng = AngCoordCaculater.AvgHar(zeroAngArr);
            c.AvgHD = AngCoordCaculater.GetHD(c.dAvgSD, c.dAvgVar);
            c.AvgVD = AngCoordCaculater.GetVD(c.dAvgSD, c.dAvgVar);
            c.ChCount = pointsTeam.Count();
        }
        /// <summary>
        /// 求每个站的观测归心点的平均值坐标
        /// </summary>
        /// <param name="allPoints">指定的需要参与平差的控制点及其近似坐标</param>
        public static List<T> GetAvgCYCbyStGroup<T>(IEnumerable<BaseCh> OneCycChs, IEnumerable<BaseApproximateValue> allPoints) where T : IAdjData, new()
        {
            var Result = new List<T>();
            foreach (var stGroup in OneCycChs.GroupBy(s => s.StationName))
            {
                foreach (var pointsTeam in stGroup.GroupBy(s => s.POINT_NAME))
                {
                    //只挑选指定的近似坐标进行测量
                    var targe = allPoints.FirstOrDefault(s => s.POINT_NAME == pointsTeam.Key);
                    if (targe == null)
                    {
                        continue;
                    }
                    // One record per station and target pair; a target seen from two stations
                    // yields two records.
                    var AvgGaugeWellCycPoint = new T();
                    CulAvg(AvgGaugeWellCycPoint, pointsTeam);
                    AvgGaugeWellCycPoint.TargetHeight = pointsTeam.First().TargetHeight;
                    Result.Add(AvgGaugeWellCycPoint);
                }
            }
            return Result;
        }
    }
}

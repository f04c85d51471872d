/*
 * Extends the total adjustment result package with base and current quasi-stable results and turns
 * either of them into per-point coordinate changes. BasePointVar and GetThisVer each build their
 * list from their QuasiSteadyResult on the first read after that result is set, then cache it.
 * Later changes to the result are not seen. Before the result is set they return an empty list
 * that is not cached. GetPointVariation gathers point names and IDs, then combines this-cycle,
 * approximate and base values of the same name into differences scaled by 1000.
 */
using QuariLor;
using QuariLor.Geometry;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    ///     包括基准与本期的准稳定的数据包，计算的正是在基准网下的准稳定结果
    /// </summary>
    public class TMOSQuasiSteadyPackage : TMOSTotalAdjResultPackage
    {
        /// <summary>
        /// Pairs a point name with its ID while collecting the points to report.
        /// </summary>
        private class PnId
        {
            public string POINT_NAME { get; set; }
            public long PointId { get; set; }
        }

        public TMOSQuasiSteadyPackage(AdjustInput input)
            : base(input)
        {
        }

        public int CYC
        {
            get
            {
                return AdjustInput.UnAdjustCycData.FirstOrDefault().CYC;
            }
        }

        /// <summary>
        ///     基准的稳定性计算结果
        /// </summary>
        public QuasiSteadyResult BaseSteadyResult { get; set; }
        /// <summary>
        ///     本期的稳定性计算结果
        /// </summary>
        public QuasiSteadyResult LastSteadyResult { get; set; }

        /// <summary>
        /// Cache behind BasePointVar; it stays null until a base result exists and the property is
        /// read.
        /// </summary>
        private List<PointVariation> basePointVar = null;


        private List<PointVariation> lastPointVar = null;
        /// <summary>
        /// 基准的监测点坐标变化
        /// </summary>
        public List<PointVariation> BasePointVar
        {
            get
            {
                if (basePointVar == null)
                {
                    if (this.BaseSteadyResult != null)
                    {
                        basePointVar = GetPointVariation(this.BaseSteadyResult);
                    }
                    else
                    {
                        // This empty list is not cached, so a result assigned later is still
                        // picked up.
                        return new List<PointVariation>();
                    }
                }
                return basePointVar;
            }
        }

        /// <summary>
        /// 本期的监测点坐标变化
        /// </summary>
        public List<PointVariation>  GetThisVer()
        {
            if (lastPointVar == null)
            {
                if (this.LastSteadyResult != null)
                {
                    lastPointVar = GetPointVariation(this.LastSteadyResult);
                }
                else
                {
                    return new List<PointVariation>();
                }
            }
            return lastPointVar;
        }
        
        /// <summary>
        ///     获取监测点坐标变化
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        private List<PointVariation> GetPointVariation(QuasiSteadyResult results)
        {
            var rs = new List<PointVariation>();
            // The first pass takes points from the package Results and skips repeated PointIds, so
            // each ID is listed once.
            var pids = new List<PnId>(this.Results.Count);
            foreach (var item in this.Results)
            {
                if (pids.FirstOrDefault(t => t.PointId == item.PointId) != null) continue;
                pids.Add(new PnId
                {
                    POINT_NAME = item.POINT_NAME,
                    PointId = item.PointId
                });
            }
            foreach (var item in results.ThisCycResult.AdjResults)
            {
                // The second pass adds points found only in this cycle's adjustment. It skips
                // names already listed and names with no entry in AdjustInput.Csps, which supplies
                // the ID.
                if (pids.FirstOrDefault(t=>t.POINT_NAME == item.POINT_NAME) != null) continue;
                var ip = this.AdjustInput.Csps.FirstOrDefault(t=>t.POINT_NAME == item.POINT_NAME);
                if (ip == null) continue;
                pids.Add(new PnId
                {
                    POINT_NAME = item.POINT_NAME,
                    PointId = ip.ID
                });
            }
            foreach (var item in pids)
            {
                // A point is reported only when it has this cycle's adjusted value, an approximate
                // value and a base-cycle adjusted value; if any is missing, the point is dropped.
                var an = results.ThisCycResult.AdjResults.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                if (an == null) continue;

                var sp = results.ThisCycResult.ApproximateValues.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                if (sp == null) continue;
                var bn = results.BaseCycResult.AdjResults.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                // Each difference is scaled by 1000: an.N 100.0150 and bn.N 100.0123 give dN =
                // 2.7. dNSp measures against the unadjusted approximate coordinates instead.
                if (bn == null) continue;

                // 与上一期的差
                var pv = new PointVariation
                {
                    PointId = item.PointId,
                    dN = (an.N - bn.N) * 1000,
                    dE = (an.E - bn.E) * 1000,
                    dZ = (an.Z - bn.Z) * 1000,
                    dNSp = (an.N - sp.NNoAdj) * 1000,
                    dESp = (an.E - sp.ENoAdj) * 1000,
                    dZSp = (an.Z - sp.ZNoAdj) * 1000,
                    POINT_NAME = item.POINT_NAME
                };
                // 与基准的差
                var baseN = results.ReferBaseCoords.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
                // dNBase, dEBase and dZBase keep their default 0 when the point has no reference
                // base coordinate.
                if (baseN != null)
                {
                    pv.dNBase = (an.N - baseN.N) * 1000;
                    pv.dEBase = (an.E - baseN.E) * 1000;
                    pv.dZBase = (an.Z - baseN.Z) * 1000;
                }
                // The station comes from the first observation that targets this point; without
                // one, StationName stays null.
                var h = results.ThisCycResult.HarDatas.FirstOrDefault(t => t.TargetName == item.POINT_NAME);
                if (h != null)
                {
                    pv.StationName = h.StationName;
                }
                rs.Add(pv);
            }
            return rs;
        }
    }
}

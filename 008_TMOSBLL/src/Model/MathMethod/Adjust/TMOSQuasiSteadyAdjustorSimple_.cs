/*
 * Runs a quasi-steady adjustment for one cycle and turns its output into per-point result records.
 * A cycle equal to the base cycle goes to the base-cycle routine. Any other cycle goes through
 * AdjustCalAccVer, whose base and current result packages are stored at positions 0 and 1 of
 * TotalAdjResultPackages. ArrangeReuslts then reads position 1 for coordinates and fills in
 * accumulated and this-period variations, so the two Add calls must keep their order.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using TMOS_DAL.MODEL;
using static TMOS_BLL.Model.MathMethod.Adjust.TMOSQuasiSteadyAdjustorSigma;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public class TMOSQuasiSteadyAdjustorSimple_ : TMOSQuasiSteadyAdjustor
    {
        protected override CommonExecuteResult<TMOSQuasiSteadyPackage> quasiSteadyAdjustOneCycData(AdjustInput input, StringBuilder logger)
        {
            var sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            var res = new CommonExecuteResult<TMOSQuasiSteadyPackage>();
            var package = new TMOSQuasiSteadyPackage(input);
            res.Content = package;

            // Expects at least one unadjusted record; the first record's cycle number decides
            // whether this is the base cycle.
            if (input.UnAdjustCycData[0].CYC == input.BaseCyc)
            {
                var result = TMOSQuasiSteadyAdjustor.AdjustCycWhileCurrentIsBaseCyc(input, logger);
                res.IsSuccess = result.IsSuccess;
                res.InnerException = result.InnerException;
                package.Results.AddRange(result.Content);
                return res;
            }

            var steadyRes = this.AdjustCalAccVer(input, logger);
            // On failure IsSuccess stays false, only the inner exception is passed on, and no
            // timing is logged.
            if (!steadyRes.IsAvaliable)
            {
                res.InnerException = steadyRes.InnerException;
                return res;
            }
            sw.Stop();
            logger.Append($"计算耗时(ms)：{sw.ElapsedMilliseconds}\r\n");
            
            package.BaseSteadyResult = steadyRes;
            package.TotalAdjResultPackages.Add(steadyRes.BaseCycResult);
            package.TotalAdjResultPackages.Add(steadyRes.ThisCycResult);
            this.ArrangeReuslts(input, package);
            res.IsSuccess = true;
            return res;
        }

        [Description("整理变化量和坐标")]
        void ArrangeReuslts(AdjustInput input, TMOSQuasiSteadyPackage package)
        {
            package.Results.AddRange(input.UnAdjustCycData);
            // Coordinates come from the current-cycle package at index 1, matched by point name;
            // points with no match keep their incoming coordinates.
            foreach (var p in package.Results)
            {
                var noProjectionCyc = ((NEAdjResultPackage)package.TotalAdjResultPackages[1]).AdjResults.FirstOrDefault(t => t.POINT_NAME == p.POINT_NAME);
                if (noProjectionCyc != null)
                {
                    p.N_NoProjection=p.N =noProjectionCyc.N;
                    p.E_NoProjection=p.E =noProjectionCyc.E;
                    p.Z_NoProjection=p.Z =noProjectionCyc.Z;
                }
            }

            var basePointVar = package.BasePointVar; 
            foreach (var d in package.Results)
            {
                var basePointVer = basePointVar.FirstOrDefault(t => t.POINT_NAME == d.POINT_NAME);
                SetCoordAndVer(input, d, basePointVer);

                // A point is flagged as a quasi-steady control point when its name is among the
                // steady result's relatively stable points.
                d.IsAcQsControlPoint = package.BaseSteadyResult.RelativeStablePoints.Contains(d.POINT_NAME);
            }

            // Stations with no observed record of their own but present in Csps get a new record
            // carrying the first record's cycle and task. This gives stations coordinates and
            // variations too.
            foreach (var stInfo in input.StInfos)
            {
                if (input.UnAdjustCycData.FirstOrDefault(t => t.POINT_NAME == stInfo.STATION_NAME) != null)
                {
                    continue;
                }
                var basePointVer = basePointVar.FirstOrDefault(t => t.POINT_NAME == stInfo.STATION_NAME);
                var csp = input.Csps.FirstOrDefault(t => t.POINT_NAME == stInfo.STATION_NAME);
                if (csp == null)
                {
                    continue;
                }

                var cyc = new CulCyc
                {
                    PointId = csp.ID,
                    POINT_NAME = csp.POINT_NAME,
                    IsStation = true,
                    IsControlPoint = csp.IsControlPoint,
                    CYC = input.UnAdjustCycData[0].CYC,
                    TaskId = input.UnAdjustCycData[0].TaskId,
                };
                SetCoordAndVer(input, cyc, basePointVer);
                package.Results.Add(cyc);
            }
        }


        /// <summary>
        /// Runs in a fixed order: accumulated variation first, then cycle coordinates, then
        /// this-period variation.
        /// </summary>
        static void SetCoordAndVer(AdjustInput input, CulCyc d, PointVariation basePointVer)
        {
            TMOSQuasiSteadyAdjustor.SetAcVer(input, d, basePointVer);
            TMOSQuasiSteadyAdjustor.SetCycNEZ(input, d);
            setThsVer(input, d);
        }

        static void setThsVer(AdjustInput input, CulCyc d)
        {
            var basePointCyc = input.LastAjustCoords.FirstOrDefault(t => t.POINT_NAME == d.POINT_NAME);
            // Points absent from the last adjusted coordinates get no this-period variation.
            if (basePointCyc != null)
            {
                // The differences are in metres, so multiplying by 1000 gives millimetres:
                // 100.0123 − 100.0100 m yields 2.3 mm.
                d.This_dN=d.This_dN_NoProjection = (d.N_NoProjection - basePointCyc.N_NoProjection) * 1000;
                d.This_dE = d.This_dE_NoProjection = (d.E_NoProjection - basePointCyc.E_NoProjection) * 1000;
                d.This_dZ = d.This_dZ_NoProjection = (d.Z_NoProjection - basePointCyc.Z_NoProjection) * 1000;
                // Horizontal change is the length of (dN, dE); for example, 3 mm and 4 mm give 5
                // mm.
                d.This_dNE=Math.Sqrt(d.This_dN*d.This_dN+d.This_dE*d.This_dE);
               // The last cycle's source record must match both the point name and the station
               // name.
               var srcCyc = input.LastCycData.UnAdjustCycData.FirstOrDefault(t => t.POINT_NAME == d.POINT_NAME && t.StationName == d.StationName);
                TMOSQuasiSteadyAdjustor.SetThsObsVer(d, srcCyc);
            }
        }
    }
}

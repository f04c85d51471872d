/*
 * Processes one cycle of fixed-section observations. Each station's observations, with a chosen
 * base direction and its control point, go to TraverseNetInferor.InferOneStData. Each observation
 * is then given its offset from the section it belongs to and compared with the base and last
 * adjusted coordinates. After a station's observations, a record for the station itself is added
 * to the same result package.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    [CalMethodDescription(
      "FoundationSectionAdjustment", 
      IsCalVerByAdjustor = true, 
      IsNeedSection = true, 
      IsEnableCulVerByCoordDirectly = false, 
      IsNeedLastCycOrglData = false,
      IsNeedBaseCycOrglData = false,
      IsNeedLastCycAjustedData = true,
      IsNeedBaseCycAjustedData = true,
      IsAllowUseOrglDReplacement = false,
      AjdustorClass = typeof(CalFoundationSection))]
    public class CalFoundationSection:IAdjust
    {

        /// <summary>
        /// 是否记录详细日志
        /// </summary>
        public bool IsLogDetail{get;set;}

    
        /// <summary>
        /// 一个测回计算完成一次事件
        /// </summary>
        public event Action<string, object> AdjustLogMsgEvent;


        /// <summary>
        /// 计算过程中进度事件
        /// </summary>
        public event ProgressChange OnProgressChanged;

        /// <summary>
        /// 结束时的处理
        /// </summary>
        /// <param name="cycs"></param>
        public CommonExecuteResult FinnalProcess(IEnumerable<CulCyc> cycs)
        {
            // Nothing is done once all cycles are finished, so this always reports success.
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// 计算一个测回(改正观测值、求解平均值等)
        /// 完成固定段观测成果合并，全站仪自由设站数据改正。
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult<TMOSTotalAdjResultPackage> CalOneCycDatas(AdjustInput input) 
        {
            // This runs for every unadjusted record before any station is processed, including
            // records whose station is not in StInfos.
            foreach (var item in input.UnAdjustCycData)
            {
                //将AdjustAngle赋值为dAvgHar
                item.AdjustAngle = item.dAvgHar;
            }
            TMOSTotalAdjResultPackage rslt = new TMOSTotalAdjResultPackage(input);
            foreach (var station in input.StInfos)
            {
                // This is a deferred query, so it is re-run on each use, but it yields the same
                // record objects, so changes made through it persist.
                var results = input.UnAdjustCycData.Where(t => t.StationId == station.PointId);
                var zero = results.Min(t => t.dAvgZeroAng);
                // The base direction is the first observation with the smallest zero angle, so
                // ties go to the earliest record.
                var baseDir = results.FirstOrDefault(t => t.dAvgZeroAng== zero );
                var basePoint= input.Csps.FirstOrDefault(t=>t.ID== baseDir.PointId);
                // A station whose base point is not among the control points is skipped, so
                // neither its observations nor a station record reach the results.
                if (basePoint == null) continue;
                TraverseNetInferor.InferOneStData(results, station, basePoint, baseDir);
                foreach (var cycData in results)
                {
                    foreach (var sec in input.Sections)
                    {
                        // Only the first section that lists the point is applied, because of the
                        // break.
                        if (sec.PointIds.Contains(cycData.PointId))
                        {
                            var dis = VectorTool.CalDistanceToSection(cycData, sec);
                            // The distance to the section becomes the E offset, scaled by 1000
                            // (0.0025 gives 2.5), and N is cleared.
                            cycData.Ac_dE = dis * 1000;
                            cycData.Ac_dN = 0;
                            sec.CorrectCoord(cycData, station);
                            break;
                        }
                    }
                    var TS = input.BaseAjustCoords.FirstOrDefault(t => t.PointId == cycData.PointId);
                    if (TS != null)
                    {
                        TMOSQuasiSteadyAdjustor.SetAcObsVer(cycData, TS);
                    }
                    var LS = input.LastAjustCoords.FirstOrDefault(t => t.PointId == cycData.PointId);
                    if (LS != null)
                    {
                        // The change since the last cycle is the difference of the scaled section
                        // offsets, so 2.5 now and 1.8 last time gives 0.7.
                        cycData.This_dE = cycData.Ac_dE - LS.Ac_dE;
                        TMOSQuasiSteadyAdjustor.SetThsObsVer(cycData, LS);
                    }
                    rslt.Results.Add(cycData);
                }
                CulCyc stCyc = new CulCyc(station);
                var lastRes = input.LastAjustCoords.FirstOrDefault(t => t.PointId == station.PointId);

                if (lastRes != null)
                {
                    // Differences are scaled by 1000, so N of 100.0032 against 100.0010 gives 2.2.
                    stCyc.This_dN = (stCyc.N - lastRes.N) * 1000;
                    stCyc.This_dE = (stCyc.E - lastRes.E) * 1000;
                    stCyc.This_dZ = (stCyc.Z - lastRes.Z) * 1000;
                }
                var baseRes = input.BaseAjustCoords.FirstOrDefault(t => t.PointId == station.PointId);
                if (baseRes != null)
                {
                    stCyc.Ac_dN = (stCyc.N - baseRes.N) * 1000;
                    stCyc.Ac_dE = (stCyc.E - baseRes.E) * 1000;
                    stCyc.Ac_dZ = (stCyc.Z - baseRes.Z) * 1000;
                }
                rslt.Results.Add(stCyc);
            }
            return new CommonExecuteResult<TMOSTotalAdjResultPackage>(rslt);
        }
    }
}

/*
 * Registers a quasi-steady adjustment method whose attribute declares that it needs original and
 * adjusted data from both the base and last cycles, and that variation is calculated by the
 * adjustor. It reuses the Sigma adjustor's whole per-cycle calculation and only forces the ME2012
 * point-selection mode before delegating to it.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Text;
using TMOS_DAL.MODEL;
using static TMOS_BLL.Model.MathMethod.Adjust.TMOSQuasiSteadyAdjustorSigma;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    [CalMethodDescription("SimulatedStableAdjustment", IsCalVerByAdjustor = true,
        MinControlPointCount = 0, IsAllowUseOrglDReplacement = false, IsNeedDvd = true,
        IsNeedLastCycOrglData = true, IsNeedBaseCycOrglData = true, IsNeedBaseCycReferCoord = false, IsNeedLastCycReferCoord = false, IsEnableCalErrorEllipse = false,
        IsEnableReCalApproCoord = false, IsNeedBaseCycAjustedData = true,
        IsNeedLastCycAjustedData = true, IsNeedUseCoordinateBase = false,
        IsNeedSumThisVer = false, IsEnableCulVerByCoordDirectly = true,
        IsCalAcVerNeedBaseCycAdjustData = true, IsCalAcVerNeedLastCycAdjustData = true, IsCalAcVerNeedInheritedCycAdjustData = true,
        Index =2, AjdustorClass = typeof(TMOSQuasiSteadyAdjustorSimple))]
    public class TMOSQuasiSteadyAdjustorSimple : TMOSQuasiSteadyAdjustorSigma, IAdjust
    {
        protected override CommonExecuteResult<TMOSQuasiSteadyPackage> quasiSteadyAdjustOneCycData(AdjustInput thisCycConnInput, StringBuilder logger)
        {
            // CalParam is replaced by its Clone() result before the mode is set, and the base
            // calculation then reads that object.
            thisCycConnInput.CalParam = thisCycConnInput.CalParam.Clone();
            thisCycConnInput.CalParam.SelectQsPointMode = SelectQsPointMode.ME2012;
            return base.quasiSteadyAdjustOneCycData(thisCycConnInput, logger);
        }

        public CommonExecuteResult FinnalProcess(IEnumerable<CulCyc> cycs)
        {
            // Does no post-processing over the finished cycles and returns success.
            return CommonExecuteResult.Success;
        }
    }
}

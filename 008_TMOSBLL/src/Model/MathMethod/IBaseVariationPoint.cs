/*
 * Per-point, per-cycle variation records. The base interface holds identity (cycle, point,
 * station, time), control point flags, unprojected coordinates and the three precision values.
 * IAcVariation adds accumulated deltas and related values plus days to the base cycle.
 * IThisVariation adds the same set for this-time change plus days to the last cycle. The two match
 * VarModel.Ac and VarModel.This.
 */
using System;

namespace TMOS_BLL.Model.MathMethod
{
    /// <summary>
    /// Declared before its base interface; C# resolves the order, so the two interfaces can be
    /// arranged freely within the file.
    /// </summary>
    public interface IAcVariation:IBaseVariationPoint
    {
        double Ac_dN { get; set; }
        double Ac_dE { get; set; }
        double Ac_dZ { get; set; }
        double Ac_dNspd { get; set; }
        double Ac_dEspd { get; set; }
        double Ac_dZspd { get; set; }

        double Ac_dNE { get; set; }
        double Ac_dAvgHar { get; set; }
        double Ac_dAvgVar { get; set; }
        double Ac_dAvgSd { get; set; }

        /// <summary>
        /// Accumulated counterpart of IThisVariation.DaysToLastCyc; it counts days from the base
        /// cycle.
        /// </summary>
        int DaysToBaseCyc { get; set; }
    }

    public interface IBaseVariationPoint
    {
        /// <summary>
        /// Coordinates with no projection applied; ProjectionMode lists the projections other code
        /// can choose.
        /// </summary>
        double N_NoProjection { get; set; }
        double E_NoProjection { get; set; }
        double Z_NoProjection { get; set; }

        /// <summary>
        /// 周期号
        /// </summary>
        int CYC { get; set; }

        /// <summary>
        /// 观测点ID
        /// </summary>
        long PointId { get; set; }

        /// <summary>
        /// 观测时间
        /// </summary>
        DateTime Time { get; set; }

        /// <summary>
        /// 是否平面控制点
        /// </summary>
        bool IsControlPoint { get; set; }

        /// <summary>
        /// 是否高程控制点
        /// </summary>
        bool IsVerControlPoint { get; set; }

        /// <summary>
        /// 水平位移精度
        /// </summary>
        double dAvgHar { get; set; }

        /// <summary>
        /// 高程位移精度
        /// </summary>
        double dAvgVar { get; set; }

        /// <summary>
        /// 三维位移精度
        /// </summary>
        double dAvgSD { get; set; }
        /// <summary>
        /// 工作基点索引
        /// </summary>
        long StationId { get; set; }
    }

    /// <summary>
    /// A class can implement both IThisVariation and IAcVariation and share one set of base
    /// members, because both extend IBaseVariationPoint.
    /// </summary>
    public interface IThisVariation : IBaseVariationPoint
    {
        double This_dN { get; set; }
        double This_dE { get; set; }
        double This_dZ { get; set; }
        double This_dNspd { get; set; }
        double This_dEspd { get; set; }
        double This_dZspd { get; set; }

        double This_dNE { get; set; }
        double This_dAvgHar { get; set; }
        double This_dAvgVar { get; set; }
        double This_dAvgSd { get; set; }

        /// <summary>
        /// Counts days since the previous cycle, whereas DaysToBaseCyc counts from the base cycle.
        /// </summary>
        int DaysToLastCyc { get; set; }
    }   
}

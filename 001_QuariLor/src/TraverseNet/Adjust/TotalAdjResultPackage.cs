/*
 * Bundles the outputs of a full adjustment run on top of the plane package: inferred
 * approximations, the source traverse, the height-adjustment package, the parameters used,
 * correction lists, traverse constraints, and the distance, direction and vertical observations.
 * Each list is created once and exposed read-only, so callers fill it in place instead of
 * replacing it.
 */
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;

namespace QuariLor.TraverseNet.Adjust
{
    public class TotalAdjResultPackage : NEAdjResultPackage
    {
        /// <summary>
        /// 推算近似值
        /// </summary>
        public InferApproximateResult InferApproximateResult { get; set; }
        /// <summary>
        /// 原始附合导线
        /// </summary>
        public TraverseDatas Traverse { get; set; }
        /// <summary>获得DXX</summary>
        public Matrix<double> Dzz
        {
            // Passes through the height package's Dxx, or returns null when no height adjustment
            // was attached.
            get
            {
                if (this.ZAdjResultPackage != null)
                    return this.ZAdjResultPackage.Dxx;
                return null;
            }
          
        }
        /// <summary>
        /// 高程平差
        /// </summary>
        public ZAdjResultPackage ZAdjResultPackage { get; set; }
        public BaseCalParam BaseCalParam { get; set; }

        /// <summary>
        /// 水平角度改正列表
        /// </summary>
        public List<BaseHdVdHarCorrection> Corrections { get; } = new List<BaseHdVdHarCorrection>();
        /// <summary>
        /// 归心改正列表
        /// </summary>
        public List<BaseCenteringCorr> CenteringCorrs { get; } = new List<BaseCenteringCorr>();

        public double AvgHorCoordCorrection { get; set; }
        /// <summary>
        /// 附合条件，以及边，角的信息
        /// </summary>
        public List<TNAppendConstrain> AppendConstrains { get; } = new List<TNAppendConstrain>();
        public List<HDData> HdDatas { get; } = new List<HDData>();
        public List<HarData> HarDatas { get; } = new List<HarData>();
        public List<VDData> VdDatas { get; } = new List<VDData>();
    }
}

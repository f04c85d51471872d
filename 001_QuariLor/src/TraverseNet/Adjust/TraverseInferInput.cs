/*
 * Bundles what the inference step consumes: the traverse observations, the known and approximate
 * points, the calculation parameters, and optional correction, constraint and base-direction
 * lists. The observations are fixed at construction. The lists are get-only and filled in place.
 */
using System.Collections.Generic;

namespace QuariLor.TraverseNet.Adjust
{
    public class TraverseInferInput
    {
        public List<BaseApproximateValue> AllPoints { get; } = new List<BaseApproximateValue>(100);

        public readonly TraverseDatas TraverseDatas;

        /// <summary>
        /// Default parameters turn off both the extra-backsight option and the full-combination
        /// option for computing approximate stations.
        /// </summary>
        public ITraverseInferParmeter TraverseInferParmeter { get; set; } = new BaseCalParam()
        {
            IsUseExtraBsToCulAppSt = false,
            IsUseFullCmbToCulAppSt = false
        };

        /// <summary>
        /// 高差改正数
        /// </summary>
        public List<BaseHdVdHarCorrection> HdVdHarCorrections { get; } = new List<BaseHdVdHarCorrection>();

        /// <summary>
        /// 对中误差改正数
        /// </summary>
        public List<BaseCenteringCorr> CenteringCorrionts { get; } = new List<BaseCenteringCorr>();

        /// <summary>
        /// 三维坐标差改正数
        /// </summary>
        public List<ThreeDCoordDiffConstrain> CoordDiffConstrains { get; } = new List<ThreeDCoordDiffConstrain>();

        /// <summary>
        /// 指定近似坐标推算边
        /// </summary>
        public List<string> SpecifiedBaseDirs { get; } = new List<string>();

        public TraverseInferInput(TraverseDatas traverseDatas, IEnumerable<BaseApproximateValue> allPoints)
        {
            TraverseDatas = traverseDatas;
            // AddRange copies the element references, so later changes to the source collection
            // are not seen here, but the point objects themselves are shared.
            AllPoints.AddRange(allPoints);
        }
    }
}

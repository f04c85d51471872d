/*
 * Holds the output of a total-station adjustment: the input it came from, adjusted and
 * detail-point coordinates, per-split sub-results, elapsed milliseconds and, for traverse runs,
 * the closure error. Only the input is set at construction. The lists start empty for callers to
 * fill, and their capacities of 3000 and 15 are starting sizes only.
 */
using System;
using System.Collections.Generic;

using QuariLor.TraverseNet.Adjust;
using System.ComponentModel;
using QuariLor.TraverseNet.Model;

namespace TMOS_BLL.Model.MathMethod
{
    /// <summary>
    /// 全站仪平差结果
    /// </summary>
    public class TMOSTotalAdjResultPackage
    {

        public readonly Adjust.AdjustInput AdjustInput;

        /// <summary>
        /// Stores the input as given, and null is not rejected.
        /// </summary>
        public TMOSTotalAdjResultPackage(Adjust.AdjustInput input)
        {
            AdjustInput = input;
        }


        /// <summary>
        /// 参与平差的坐标成果
        /// </summary>
        [Description("参与平差的坐标成果")]
        public List<CulCyc> Results { get; } = new List<CulCyc>(3000);


        /// <summary>
        /// 使用平差成果推算的碎步点成果
        /// </summary>
        [Description("使用平差成果推算的碎步点成果")]
        public List<CulCyc> DetailPointsResults { get; } = new List<CulCyc>(3000);




        /// <summary>
        /// 拆分后送到拉网解算的数据的结果
        /// </summary>
        public List<TotalAdjResultPackage> TotalAdjResultPackages { get; } = new List<TotalAdjResultPackage>(15);


        /// <summary>
        /// 整网平差耗时, 单位为毫秒
        /// </summary>
        public long TimeSpan { get; set; }

        /// <summary>
        /// 如果是导线平差，那么会有闭合差
        /// </summary>
        [Description("如果是导线平差，那么会有闭合差")]
        public ClosureError ClosureError { get; set; }
    }
}

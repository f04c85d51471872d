/*
 * Collects the outcome of a quasi-stable analysis for reporting. It holds whether the result is
 * usable, the exception from the free adjustment if one occurred, the base and current cycle
 * adjustment packages, and lists of stable point names, defect point names and reference
 * coordinates. The three lists are created empty and are get-only, so callers fill them in place.
 */
using System;
using System.Collections.Generic;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 拟稳后的分析结果，用于报表展示
    /// </summary>
    public class QuasiSteadyResult
    {
        /// <summary>
        /// 拟稳是否可用
        /// </summary>
        public bool IsAvaliable { get; set; }
        /// <summary>
        /// 拟稳时，自由平差抛出的异常
        /// </summary>
        public Exception InnerException { get; set; }
        /// <summary>
        /// 拟稳时，自由平差的错误信息
        /// </summary>
        public string ErrorMsg
        {
            get
            {
                if (this.InnerException != null) return this.InnerException.Message;
                return string.Empty;
            }
        }

        public TotalAdjResultPackage BaseCycResult { get; set; }
        public TotalAdjResultPackage ThisCycResult { get; set; }

        /// <summary>
        /// 拟稳后，剩余的覆盖好的点
        /// </summary>
        public List<string> RelativeStablePoints { get; } = new List<string>();

        /// <summary>
        /// 拟稵的缺陷点
        /// </summary>
        public List<string> DefectPoints { get; } = new List<string>();

        public List<ICoordinatePoint> ReferBaseCoords { get; } = new List<ICoordinatePoint>();

    }
}

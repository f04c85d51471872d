/*
 * Groups the point inference differences under one station name.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 按每个测站，两期导线推算的坐标差值
    /// </summary>
    [Description("按每个测站，两期导线推算的坐标差值")]
    public class StationInferDiffs
    {
        public string StationName { get; set; }
        /// <summary>
        /// 这个测站上能推算出来的公共点的数量
        /// </summary>
        public int CpCount { get; set; }
        /// <summary>
        /// CpCount is stored separately and is not tied to PointInferDiffs.Count, so the caller
        /// must keep the two in line.
        /// </summary>
        public List<PointInferDiff> PointInferDiffs { get; } = new List<PointInferDiff>();
    }
}

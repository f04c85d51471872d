/*
 * Contract for one adjusted coordinate in a cycle. It records the point and station it belongs to,
 * the source cycle, their names, the time, and the averaged horizontal angle, vertical angle and
 * distance.
 */
using QuariLor;
using System;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 周期平差坐标基
    /// </summary>
    public interface ICycCoordinateBase : ICoordinate, INE
    {
        long PointId { get; set; }
        long StationId { get; set; }

        int SourceCyc { get; set; }

        string POINT_NAME { get; set; }
        string StationName { get; set; }

        DateTime Time { get; set; }
        /// <summary>
        /// 平均水平角
        /// </summary>
        double dAvgHar { get; set; }
        /// <summary>
        /// 平均垂直角
        /// </summary>
        double dAvgVar { get; set; }

        /// <summary>
        /// 距离
        /// </summary>
        double dAvgSD { get; set; }
    }
}

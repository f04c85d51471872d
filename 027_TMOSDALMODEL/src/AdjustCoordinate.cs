/*
 * Carries one point's adjusted result: averaged slope distance and angles, N, E and Z coordinates,
 * a control-point flag, and the task, point and station IDs it belongs to. It also holds
 * post-adjustment accuracies and differences against learning values. All IDs start at -1 and all
 * numbers at 0. BaseReferCoordinate builds on this class to store named reference coordinates.
 */
using System;
using QuariLor;

namespace TMOS_DAL.MODEL
{
    public class AdjustCoordinate
    {
        /// <summary>
        /// 平均斜距
        /// </summary>
        public double AvgSd { get; set; } = 0;
        /// <summary>
        /// 平均水平角
        /// </summary>
        public double AvgHar { get; set; } = 0;
        /// <summary>
        /// 平均竖直角
        /// </summary>
        public double AvgVar { get; set; } = 0;
        /// <summary>
        /// 点名
        /// </summary>
        public string POINT_NAME { get; set; } = string.Empty;

        /// <summary>
        /// The class sets no unit for these coordinate parts, while the Acc and Spd values below
        /// are tagged as millimetres.
        /// </summary>
        public double N { get; set; } = 0;
        public double E { get; set; } = 0;
        public double Z { get; set; } = 0;
        /// <summary>
        /// 是否为控制点
        /// </summary>
        public bool IsControlPoint { get; set; } = false;
        /// <summary>
        /// 任务ID
        /// </summary>
        public long TaskId { get; set; } = -1;
        /// <summary>
        /// 点ID
        /// </summary>
        public long PointId { get; set; } = -1;
        /// <summary>
        /// 测站ID
        /// </summary>
        public long StationId { get; set; } = -1;

        /// <summary>
        /// Index values 25 to 29 give the five minor display values consecutive positions, and each
        /// is tagged Unit.MM.
        /// </summary>
        [ProAttribute(DisplayName = " 后验平面精度", IsMajorProperty = false, Index = 25, Unit = Unit.MM)]
        public double AccXy { get; set; } = 0;

        [ProAttribute(DisplayName = "后验高程精度", IsMajorProperty = false, Index = 26, Unit = Unit.MM)]
        public double AccZ { get; set; } = 0;

        [ProAttribute(DisplayName = "对比学习值dN(mm)", IsMajorProperty = false, Index = 27, Unit = Unit.MM)]
        public double SpdN { get; set; } = 0;

        [ProAttribute(DisplayName = "对比学习值dE(mm)", IsMajorProperty = false, Index = 28, Unit = Unit.MM)]
        public double SpdE { get; set; } = 0;

        [ProAttribute(DisplayName = "对比学习值dZ(mm)", IsMajorProperty = false, Index = 29, Unit = Unit.MM)]
        public double SpdZ { get; set; } = 0;
    }
}

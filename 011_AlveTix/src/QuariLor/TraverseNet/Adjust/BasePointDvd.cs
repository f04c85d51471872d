/*
 * Extends the per-target comparison with base-direction angles, zero-angle differences, movement
 * estimates and slant-distance grouping for point monitoring. Several values are described as
 * shared by every point of one station. Nothing here enforces that, so the caller must write the
 * same value into each record of a station.
 */
using QuariLor.Extend;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    public class BasePointDvd:BaseDvd
    {
        /// <summary>
        /// Shared per station by Description only. Keep it equal across one station's records, or
        /// comparisons against the base direction mix references.
        /// </summary>
        [Pro(DisplayName = "基准周期基准方向Har")]
        [Description("基准周期基准方向角度，同一测站测的点此值相同")]
        public double BaseCycBaseDirAngle { get; set; }
        [Pro(DisplayName = "本期基准方向Har")]
        [Description("本周期基准方向角度，同一测站测的点此值相同")]
        public double ThisCycBaseDirAngle { get; set; }
        [Pro(DisplayName = "本期Har")]
        [Description("本周期水平角")]
        public double ThisHar { get; set; }
        [Pro(DisplayName = "基准周期Har")]
        [Description("基准周期水平角")]
        public double BaseHar { get; set; }
        [Description("用于计算水平净空的基准方向，同一测站测的点此值相同")]
        public string BaseDirName { get; set; }
        /// <summary>
        /// Paired with dVdSubAvgdVd and the IsSuspectedMove rule. A mean error of 1.2 mm sets the
        /// first test at 2.4 mm.
        /// </summary>
        [Description("两周期高差之差中误差。dVdSubAvgdVd > 2 * dVDMeanError &&  dVdSubAvgdVd > 给定阈值，可认为有移动。单位：mm，同一测站测的点此值相同")]
        public double dVDMeanError { get; set; }
        [Pro(DisplayName = "dVd均值(mm)")]
        [Description(" 两周期高差之差均值，单位：mm，同一测站测的点此值相同")]
        public double dVDMean { get; set; }
        /// <summary>
        /// The sign is kept only for plotting, so take the absolute value before any comparison
        /// against a threshold.
        /// </summary>
        [Pro(DisplayName = "位移参考量(mm)")]
        [Description("水平距离疑似移动，值为与基准方向水平净空收敛。符号只是为了绘制图方便，实际上应该取绝对值。单位：mm")]
        /// <summary>
        /// 水平距离疑似移动，值为与基准方向水平净空收敛。符号只是为了绘制图方便，实际上应该取绝对值。单位：mm
        /// </summary>
        public double HorizontalMovement { get; set; }
        [Description("垂直距离疑似移动，值为与基准方向水平净空收敛。符号只是为了绘制图方便，实际上应该取绝对值。单位：mm")]
        public double VerticalMovement { get; set; }
        /// <summary>
        /// A signed value, not an absolute one. A small angle difference on a distant point can
        /// stand for a large displacement, so compare it within distance groups.
        /// </summary>
        [Pro(DisplayName = "归零角差值(″)")]
        [Description(@"以同一基准方向归零的归零角差值。不是绝对值。
            如果基准方向是稳定的，那么归零角差值是相近的，如果不相近，证明是有移动的
            但是点位的远近， 角度反映出的位移程度不一样。远的点即使归零角差值只有一点点，实际位移肯能已经很大了，单位：度")]
        public double dZeroAngle { get; set; }
        /// <summary>
        /// A plain stored difference. For example, 0.0010° minus a group mean of 0.0004° gives
        /// 0.0006°.
        /// </summary>
        [Description("dZeroAngle 减去  AvgdZeroAngle，单位：度")]
        public double dZeroAngleSubAvg { get; set; }
        [Description("在距离分组的情况下，计算的dZeroAngle均值，单位：度")]
        public double dZeroAngleMean { get; set; }
        [Description("在距离分组的情况下，计算的dZeroAngle中误差，单位：度")]
        public double dZeroAngleMeanError { get; set; }
        [Description("斜距变化量，使用斜距变化量反映测站是否流动设站，绝对值。 单位：毫米")]
        public double dSd { get; set; }
        [Description("斜距均值")]
        public double AvgSd { get; set; }
        /// <summary>
        /// Starts at -1, which is no valid group index, so a record not yet placed in a
        /// slant-distance group can be told apart.
        /// </summary>
        [Description("CroupBySdIndex")]
        public int CroupBySdIndex { get; set; } = -1;
        public BasePointDvd()
        {
        }
    }
}

/*
 * Holds one target's comparison between the current cycle and a base cycle at one station. The
 * record carries vertical differences, angle and distance means, prior accuracies and an ICP
 * residual. Every value is a plain settable property, and nothing in this class computes it, so
 * the caller fills them in.
 */
using QuariLor.Extend;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    public class BaseDvd
    {
        [Pro(DisplayName = "测站名")]
        [Description("测站名")]
        public string StationName { get; set; }
        [Pro(DisplayName = "点名")]
        [Description("点名")]
        public string POINT_NAME { get; set; }
        [Pro(DisplayName = "本周期测量VD")]
        [Description("本周期测量VD")]
        public double ThisVd { get; set; }
        [Pro(DisplayName = "基准周期测量VD")]
        [Description("基准周期测量VD")]
        public double BaseVd { get; set; }
        [Pro(DisplayName = "dVd(mm)")]
        [Description("两周期高差之差 = ThisVd - BaseVd，单位：mm")]
        public double dVD { get; set; }
        /// <summary>
        /// Stored rather than worked out here, so it agrees with dVdSubAvgdVd only if the caller
        /// applies its Description rule. For example, 3.5 &gt; 2 × 1.2 and 3.5 &gt; 3 gives true.
        /// </summary>
        [Description("dVdSubAvgdVd > 2 * dVDMeanError &&  dVdSubAvgdVd > 给定阈值（一般为3mm）")]
        public bool IsSuspectedMove { get; set; }
        [Pro(DisplayName = "高差差偏离均值(mm)")]
        [Description("dVD - Mean，绝对值，单位：mm")]
        public double dVdSubAvgdVd { get; set; }
        /// <summary>
        /// AcXy, AcZ, Har, Var, Sd and ICPRadius are virtual, so a derived class may replace how
        /// they are stored or computed.
        /// </summary>
        [Description("水平方向先验精度，单位mm ")]
        public virtual double AcXy { get; set; }
        [Description("垂直方向先验精度，单位mm ")]
        public virtual double AcZ { get; set; }
        [Description("本周期的角度均值，单位：度")]
        public virtual double Har { get; set; }
        [Description("本周期的角度均值，单位：度")]
        public virtual double Var { get; set; }
        [Description("本周期的斜距均值，单位：度")]
        public virtual double Sd { get; set; }
        [Description("本周期 - 基准周期。水平角差值，不是绝对值。如果仪器是固定的，那么角度差值代表仪器发生扭动。单位：度")]
        public double HarDiff { get; set; }
        [Pro(DisplayName = "ICP法残差(mm)")]
        [Description("使用ICP坐标转换得到的残差")]
        public virtual double ICPRadius { get; set; }
        public BaseDvd()
        {
        }
    }
}

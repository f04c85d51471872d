/*
 * Per-point records comparing one monitoring cycle's measurements with a base cycle. BaseDvd holds
 * the station and point names, the vertical differences of both cycles with their difference and
 * its deviation from the mean, prior accuracies and this cycle's angle and distance means.
 * BasePointDvd adds base-direction angles, zero-angle differences with their grouped mean and mean
 * error, and the slant-distance change. No values are computed in this code: every property is a
 * plain auto-property set elsewhere, and the descriptions record the formulas the values are
 * expected to follow.
 */
using System.ComponentModel;
namespace QuariLor.TraverseNet.Adjust {
    public class BaseDvd {
        [Pro(DisplayName = "测站名")]
        [Description("测站名")]
        // 测站名称
        public string StationName { get; set; }

        [Pro(DisplayName = "点名")]
        [Description("点名")]
        // 目标点名称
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

        [Description("dVdSubAvgdVd > 2 * dVDMeanError &&  dVdSubAvgdVd > 给定阈值（一般为3mm）")]
        public bool IsSuspectedMove { get; set; }

        [Pro(DisplayName = "高差差偏离均值(mm)")]
        [Description("dVD - Mean，绝对值，单位：mm")]
        public double dVdSubAvgdVd { get; set; }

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
    }

    public class BasePointDvd : BaseDvd {
        [System.ComponentModel.Description("CroupBySdIndex")]
        public int CroupBySdIndex { get; set; } = -1;

        public BasePointDvd() {
        }

        [Description("用于计算水平净空的基准方向，同一测站测的点此值相同")]
        public string BaseDirName { get; set; }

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

        [Description("两周期高差之差中误差。dVdSubAvgdVd > 2 * dVDMeanError &&  dVdSubAvgdVd > 给定阈值，可认为有移动。单位：mm，同一测站测的点此值相同")]
        public double dVDMeanError { get; set; }

        // 某次两周期高差之差均值，单位：mm，同一测站测的点此值相同
        [Pro(DisplayName = "dVd均值(mm)")]
        [Description(" 两周期高差之差均值，单位：mm，同一测站测的点此值相同")]
        public double dVDMean { get; set; }

        // 水平距离疑似移动，值为与基准方向水平净空收敛。符号只是为了绘制图方便，实际上应该取绝对值  
        [Pro(DisplayName = "位移参考量(mm)")]
        [Description("水平距离疑似移动，值为与基准方向水平净空收敛。符号只是为了绘制图方便，实际上应该取绝对值。单位：mm")]
        public double HorizontalMovement { get; set; }

        // 垂直距离疑似移动，值为与基准方向水平净空收敛。符号只是为了绘制图方便，实际上应该取绝对值 
        [Description("垂直距离疑似移动，值为与基准方向水平净空收敛。符号只是为了绘制图方便，实际上应该取绝对值。单位：mm")]
        public double VerticalMovement { get; set; }


        [Pro(DisplayName = "归零角差值(″)")]
        [Description(@"以同一基准方向归零的归零角差值。不是绝对值。
            如果基准方向是稳定的，那么归零角差值是相近的，如果不相近，证明是有移动的
            但是点位的远近， 角度反映出的位移程度不一样。远的点即使归零角差值只有一点点，实际位移肯能已经很大了，单位：度")]
        public double dZeroAngle { get; set; }

        [System.ComponentModel.Description("dZeroAngle 减去  AvgdZeroAngle，单位：度")]
        public double dZeroAngleSubAvg { get; set; }

        /// <summary>
        /// The mean and mean error are per distance group, so points of one station can hold
        /// different values here.
        /// </summary>
        [System.ComponentModel.Description("在距离分组的情况下，计算的dZeroAngle均值，单位：度")]
        public double dZeroAngleMean { get; set; }

        [System.ComponentModel.Description("在距离分组的情况下，计算的dZeroAngle中误差，单位：度")]
        public double dZeroAngleMeanError { get; set; }

        // 使用斜距变化量反映测站是否流动设站
        // 单位：毫米
        [System.ComponentModel.Description("斜距变化量，使用斜距变化量反映测站是否流动设站，绝对值。 单位：毫米")]
        public double dSd { get; set; }

        [System.ComponentModel.Description("斜距均值")]
        public double AvgSd { get; set; }
    }
}

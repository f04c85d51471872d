/*
 * Holds one traverse station's observations, approximate coordinates and the corrections applied
 * to its leg toward the next station. The corrected values dNToNext, dEToNext, dZToNext and Angle
 * are computed on each read as the stored uncorrected value plus its correction, so setting a
 * correction changes them immediately.
 */
using MathNet.Numerics.LinearAlgebra;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    [Description("单个测站信息")]
    public class TraverSt
    {
        public StDatas St { get; set; }
        public BaseApproximateValue StAppro { get; set; }
        [Description("后视近似坐标")]
        public BaseApproximateValue BackAppro { get; set; }
        [Description("前视测站近似坐标")]
        public BaseApproximateValue FrontAppro { get; set; }

        /// <summary>
        /// Reads through StAppro, so StAppro must be set before this is used.
        /// </summary>
        public double StationHeight { get { return this.StAppro.StationHeight; } }
        public string StationName { get { return St.StationName; } }

        [Description("改正后，此测站到下一测站的坐标N增量")]
        public double dNToNext { get { return this.dNToNextNc + this.dNCorrenction; } }
        [Description("改正后，此测站到下一测站的坐标E增量")]
        public double dEToNext { get { return this.dEToNextNc + this.dECorrenction; } }
        [Description("改正后，此测站到下一测站的坐标Z增量")]
        public double dZToNext { get { return this.dZAvgToNextNc + this.dZCorrenction; } }
        [Description("此测站到下一测站的坐标增量N改正数")]
        public double dNCorrenction { get; set; }
        [Description("此测站到下一测站的坐标增量E改正数")]
        public double dECorrenction { get; set; }
        [Description("此测站到下一测站的坐标增量Z改正数")]
        public double dZCorrenction { get; set; }
        [Description("改正前，此测站到下一测站的N坐标增量")]
        public double dNToNextNc { get; set; }
        [Description("改正前，此测站到下一测站的E坐标增量")]
        public double dEToNextNc { get; set; }
        [Description(" 改正前，此测站到下一测站的Z坐标增量，如果是对向观测，那么 （dZToNextNc  -1 * dZToNextNc）/ 2")]
        public double dZAvgToNextNc { get; set; }
        [Description("改正前，此测站到下一测站的Z坐标增量")]
        public double dZToNextNc { get; set; }
        [Description("改正前，下测站到此测站的Z坐标增量   理论上应该是 -1 * dZToNextNc")]
        public double? dZFromNextNc { get; set; }
        [Description("改正前，此站到后视测站的Z坐标增量，等于上一站的dZFromNextNc，这里是为了方便报表用")]
        public double? dZToBackNc { get; set; }
        [Description("此测站到下一测站的方位角，此方位角通过角度闭合差计算后，再计算而得")]
        public double AzToNext { get; set; }
        [Description("前测站和后测站的夹角测量值。对于闭合导线，必须是前后测站夹角，即使是已知边不在环上;")]
        public double AngleMs { get; set; }
        [Description("左角改正数 =  闭合差/测站数，单位：度")]
        public double AngleCorrection { get; set; }

        [Description("角改正后的值")]
        public double Angle { get { return this.AngleMs + this.AngleCorrection; } }
        [Description("到前视的HD，是对向观测平均值，如果没有对象观测，就取一边")]
        public double HdToFrontSt { get; set; }
        [Description("到前视的VD，是对向观测平均值，如果没有对象观测，就取一边")]
        public double VdToFrontSt { get; set; }
    }
}

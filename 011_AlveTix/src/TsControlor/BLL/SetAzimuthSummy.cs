/*
 * Collects the outcome of setting an instrument's azimuth and turns it into a short localized
 * message or a multi-line log. The outcome covers the backsight check, reading differences,
 * station height or Z updates, resection coordinates and the opposite-observation difference. When
 * the angle was set directly, BackSight stays null and both texts shrink to a plain success line.
 */
using QuariLor;
using System;
using System.Text;
using System.ComponentModel;
using TsControlor.Model;

namespace TsControlor.BLL
{
    public class SetAzimuthSummy
    {
        [Description("后视坐标对比，如果是直接设置角度，那么就没有的")]
        public ICoordinate BsCompareCood { get; set; }
        [Description("后视,如果是直接设置角度，那么就没有的")]
        public ICoordinate BackSight { get; set; }
        public double MaxHarDiff { get; set; }
        public double MaxVarDiff { get; set; }
        public double MaxSdDiff { get; set; }
        public double MaxHdDiff { get; set; }
        public int GetSdTimes { get; set; }
        [Description("重算测站垂直方向")]
        public bool IsReCalStVerticalDirection { get; set; }
        public bool IsStationHeightUpdated { get; set; }
        public double StationHeightOldValue { get; set; }
        public double StationHeightNewValue { get; set; }
        public bool IsStationZUpdated { get; set; }
        public double StationZOldValue { get; set; }
        public double StationZNewValue { get; set; }
        [Description("设置仪器角度后，重新读取仪器角度，得到的角度和目标方位角的差值，单位：秒")]
        public double AngleReReadDiff { get; set; }
        [Description("后方交会原始测站坐标，如果是创建新测站，则这个为null")]
        public ICoordinate ResectionOrglStCoord { get; set; }
        [Description("后方交会测站坐标")]
        public ICoordinate ResectionStCoord { get; set; }
        [Description("测站对向观测较差，单位，毫米")]
        public double StBackSightHdOppDiff { get; set; }
        [Description("测站对向观测较差，单位，毫米")]
        public bool IsCurrentStHdOppDiffLarger { get; set; }
        [Description("测站对向观测较差允许值，单位，毫米")]
        public double AllowHdOppDisDiff { get; set; }
        /// <summary>
        /// True when the magnitude exceeds the allowance. For example, -3.2 against 3.0 is over,
        /// while exactly 3.0 is not.
        /// </summary>
        public bool IsStBackSightHdOppDiffOverFlow
        {
            get { return Math.Abs(StBackSightHdOppDiff) > AllowHdOppDisDiff; }
        }
        /// <summary>
        /// Copies MaxHarDiff, MaxVarDiff, MaxSdDiff and GetSdTimes from the averaged data;
        /// MaxHdDiff is left unchanged.
        /// </summary>
        public void SetProperties(AvgSdData avgSdData)
        {
            MaxHarDiff = avgSdData.MaxHarDiff;
            MaxVarDiff = avgSdData.MaxVarDiff;
            MaxSdDiff = avgSdData.MaxSdDiff;
            GetSdTimes = avgSdData.GetSdTimes;
        }

        /// <summary>
        /// Differences are metres times 1000, that is millimetres, taken as BackSight minus
        /// BsCompareCood. BsCompareCood must be set whenever BackSight is.
        /// </summary>
        public string GetSimpleSummy()
        {
            if (BackSight == null)
            {
                return FormatHelper.GetWord("SetSuccess");
            }
            return FormatHelper.GetFormatString("SetAzimuthSuccessTips",
                (BackSight.N - BsCompareCood.N) * 1000.0,
                                (BackSight.E - BsCompareCood.E) * 1000.0,
                                (BackSight.Z - BsCompareCood.Z) * 1000.0);
        }
        /// <summary>
        /// The log takes BsCompareCood minus BackSight, the opposite order to GetSimpleSummy. For
        /// example, N values of 100.0032 and 100.0000 give dN = 3.2mm. Height or Z lines appear
        /// only when IsReCalStVerticalDirection is set: height lines when IsStationHeightUpdated is
        /// true, Z lines otherwise.
        /// </summary>
        public string GetSummyLog()
        {
            var me = this;
            if (me.BackSight == null)
            {
                return "设置成功";
            }
            // The 5 is only the builder's initial capacity.
            StringBuilder sb = new StringBuilder(5);
            sb.AppendLine("设置成功");
            sb.AppendLine(string.Format("dN = {0:F1}mm", (me.BsCompareCood.N - me.BackSight.N) * 1000.0));
            sb.AppendLine(string.Format("dE = {0:F1}mm", (me.BsCompareCood.E - me.BackSight.E) * 1000.0));
            sb.AppendLine(string.Format("dZ = {0:F1}mm", (me.BsCompareCood.Z - me.BackSight.Z) * 1000.0));
            if (me.IsReCalStVerticalDirection)
            {
                if (me.IsStationHeightUpdated)
                {
                    sb.AppendLine(string.Format("仪器高更新前：{0:F4}m", me.StationHeightOldValue));
                    sb.AppendLine(string.Format("仪器高更新后：{0:F4}m", me.StationHeightNewValue));
                }
                else
                {
                    sb.AppendLine(string.Format("测站Z更新前：{0:F4}m", me.StationZOldValue));
                    sb.AppendLine(string.Format("测站Z更新后：{0:F4}m", me.StationZNewValue));
                }
            }
            string s = sb.ToString();
            sb.Clear();
            return s;

        }
    }
}

/*
 * Collects the outcome of setting a station's orientation so it can be shown and logged. The
 * caller fills the properties and can use SetProperties to copy the averaged observation spreads.
 * IsStBackSightHdOppDiffOverFlow checks the mutual observation difference against its limit.
 * GetSimpleSummy builds a localized message and GetSummyLog a fixed-text log with several lines.
 * Both report the backsight coordinate differences in millimetres when BackSight is set, and a
 * plain success text otherwise.
 */
using QuariLor;
using System;
using System.ComponentModel;
using System.Text;
using TsControlor.Model;

namespace TsControlor.BLL
{
    /// <summary>
    /// 测站方位角设置结果
    /// </summary>
    public class SetAzimuthSummy
    {
        /// <summary>
        /// 后视坐标对比，如果是直接设置角度，那么就没有的
        /// </summary>
        [Description("后视坐标对比，如果是直接设置角度，那么就没有的")]
        public ICoordinate BsCompareCood { get; set; }

        /// <summary>
        /// 后视,如果是直接设置角度，那么就没有的
        /// </summary>
        [Description("后视,如果是直接设置角度，那么就没有的")]
        public ICoordinate BackSight { get; set; }

        /// <summary>
        /// 最大的水平角较差
        /// </summary>
        public double MaxHarDiff { get; set; }

        /// <summary>
        /// 最大的垂直角较差
        /// </summary>        
        public double MaxVarDiff { get; set; }

        /// <summary>
        /// 最大的斜距较差
        /// </summary>        
        public double MaxSdDiff { get; set; }

        /// <summary>
        /// 最大的水平距离较差
        /// </summary>        
        public double MaxHdDiff { get; set; }

        /// <summary>
        /// 总共照准测距的次数
        /// </summary>        
        public int GetSdTimes { get; set; }

        /// <summary>
        /// 重算测站垂直方向
        /// </summary>
        [Description("重算测站垂直方向")]
        public bool IsReCalStVerticalDirection { get; set; }

        #region 仪器高
        /// <summary>
        /// 是否 更新了测站的仪器高
        /// </summary>
        public bool IsStationHeightUpdated { get; set; }

        /// <summary>
        /// 如果更新了仪器高,旧的值
        /// </summary>
        public double StationHeightOldValue { get; set; }

        /// <summary>
        /// 如果更新了仪器高，新的值
        /// </summary>
        public double StationHeightNewValue { get; set; }
        #endregion

        #region 测站的Z坐标
        /// <summary>
        /// 是否更新了测站的Z坐标
        /// </summary>
        public bool IsStationZUpdated { get; set; }

        /// <summary>
        /// 更新前测站的Z坐标
        /// </summary>
        public double StationZOldValue { get; set; }

        /// <summary>
        /// 更新后测站的Z坐标
        /// </summary>
        public double StationZNewValue { get; set; }
        #endregion

        /// <summary>
        /// 设置仪器角度后，重新读取仪器角度，得到的角度和目标方位角的差值，单位：秒
        /// </summary>
        [Description("设置仪器角度后，重新读取仪器角度，得到的角度和目标方位角的差值，单位：秒")]
        public double AngleReReadDiff { get; set; }


        /// <summary>
        /// 后方交会原始测站坐标，如果是创建新测站，则这个为null
        /// </summary>
        [Description("后方交会原始测站坐标，如果是创建新测站，则这个为null")]
        public ICoordinate ResectionOrglStCoord { get; set; }

        /// <summary>
        /// 后方交会测站坐标
        /// </summary>
        [Description("后方交会测站坐标")]
        public ICoordinate ResectionStCoord { get; set; }

        /// <summary>
        /// 测站对向观测较差，单位，毫米
        /// </summary>
        [Description("测站对向观测较差，单位，毫米")]
        public double StBackSightHdOppDiff { get; set; }

        /// <summary>
        /// 当前测站的对向观测较差是不是大于 规范设定值
        /// </summary>
        [Description("测站对向观测较差，单位，毫米")]
        public bool IsCurrentStHdOppDiffLarger { get; set; }

        /// <summary>
        /// 测站对向观测较差允许值，单位，毫米
        /// </summary>
        [Description("测站对向观测较差允许值，单位，毫米")]
        public double AllowHdOppDisDiff { get; set; }

        /// <summary>
        /// 测站对向观测较差，超限
        /// </summary>
        public bool IsStBackSightHdOppDiffOverFlow
        {
            get
            {
                // The sign is dropped before comparing, and a value equal to the limit passes. A
                // difference of -3.2 with a limit of 3 is over; exactly 3 is not.
                return Math.Abs(StBackSightHdOppDiff) > AllowHdOppDisDiff;
            }
        }

        public void SetProperties(AvgSdData avgSdData)
        {
            // Only the horizontal angle, vertical angle and slope distance spreads and the count
            // are copied; MaxHdDiff keeps its own value.
            this.MaxHarDiff = avgSdData.MaxHarDiff;
            this.MaxVarDiff = avgSdData.MaxVarDiff;
            this.MaxSdDiff = avgSdData.MaxSdDiff;

            this.GetSdTimes = avgSdData.GetSdTimes;
        }

        /// <summary>
        /// 获取参数设置结果
        /// </summary>
        /// <returns></returns>
        public string GetSimpleSummy()
        {
            // BsCompareCood must be set whenever BackSight is, since both are read together below.
            if (this.BackSight != null)
            {
                // Each difference is BackSight minus BsCompareCood, times 1000 to give
                // millimetres. For example, N of 100.0032 against 100.0000 gives 3.2.
                return QuariLor.FormatHelper.GetFormatString("SetAzimuthSuccessTips",
                       (this.BackSight.N - BsCompareCood.N) * 1000.0,
                       (this.BackSight.E - BsCompareCood.E) * 1000.0,
                       (this.BackSight.Z - BsCompareCood.Z) * 1000.0);
            }
            else
            {
                return QuariLor.FormatHelper.GetWord("SetSuccess");
            }
        }

        public string GetSummyLog()
        {
            var setAzimuthSummy = this;
            if (setAzimuthSummy.BackSight != null)
            {
                StringBuilder sb = new StringBuilder(5);

                sb.AppendLine("设置成功");
                // Here the order is BsCompareCood minus BackSight, the reverse of GetSimpleSummy,
                // so the same data shows with opposite signs. F1 rounds to a tenth of a
                // millimetre.
                sb.AppendLine(string.Format("dN = {0:F1}mm", (setAzimuthSummy.BsCompareCood.N - setAzimuthSummy.BackSight.N) * 1000));

                sb.AppendLine(string.Format("dE = {0:F1}mm", (setAzimuthSummy.BsCompareCood.E - setAzimuthSummy.BackSight.E) * 1000));

                sb.AppendLine(string.Format("dZ = {0:F1}mm", (setAzimuthSummy.BsCompareCood.Z - setAzimuthSummy.BackSight.Z) * 1000));


                // Vertical results are logged only when the station's vertical direction was
                // recalculated. Then the log gets either the instrument height pair or, if the
                // height was not updated, the station Z pair.
                if (setAzimuthSummy.IsReCalStVerticalDirection)
                {
                    if (setAzimuthSummy.IsStationHeightUpdated)
                    {
                        sb.AppendLine(string.Format("仪器高更新前：{0:F4}m", setAzimuthSummy.StationHeightOldValue));

                        sb.AppendLine(string.Format("仪器高更新后：{0:F4}m", setAzimuthSummy.StationHeightNewValue));
                    }
                    else
                    {
                        sb.AppendLine(string.Format("测站Z更新前：{0:F4}m", setAzimuthSummy.StationZOldValue));

                        sb.AppendLine(string.Format("测站Z更新后：{0:F4}m", setAzimuthSummy.StationZNewValue));
                    }
                }

                string result = sb.ToString();
                sb.Clear();
                return result;
            }
            else
            {
                // Without a backsight, as when the angle is set directly, only the fixed success
                // line is returned.
                return "设置成功";
            }
        }
    }
}

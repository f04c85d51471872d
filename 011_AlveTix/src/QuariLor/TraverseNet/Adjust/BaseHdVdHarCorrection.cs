/*
 * Stores per-target corrections to horizontal distance, horizontal angle and vertical distance.
 * BaseCenteringCorr adds a centering target and two flags, and it meets ICenralCorrection through
 * the inherited StationName and POINT_NAME.
 */
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    public class BaseHdVdHarCorrection
    {
        [Description("测站名")]
        public string StationName { get; set; }
        [Description("目标点名")]
        public string POINT_NAME { get; set; }
        [Description("水平距离改正，单位：mm")]
        public double HdAppend { get; set; }
        [Description("水平角改正，单位：秒")]
        public double HarAppend { get; set; }
        [Description("垂直距离改正，单位：mm")]
        public double VDAppend { get; set; }
        /// <summary>
        /// MemberwiseClone copies the runtime type, so the cast never yields null. All fields are
        /// strings or doubles, so the copy shares no state that can change.
        /// </summary>
        public BaseHdVdHarCorrection Clone0()
        {
            return MemberwiseClone() as BaseHdVdHarCorrection;
        }
    }
    public class BaseCenteringCorr : BaseHdVdHarCorrection, ICenralCorrection
    {
        [Description("归心到此目标")]
        public virtual string ToTarget { get; set; } = string.Empty;
        /// <summary>
        /// Both flags start true, so a new correction applies both horizontal and vertical
        /// centering until it is switched off.
        /// </summary>
        public bool IsHorCorr { get; set; } = true;
        public bool IsVerCorr { get; set; } = true;

        /// <summary>
        /// Works like Clone0 but returns the centering type, and the copy includes ToTarget and
        /// both flags.
        /// </summary>
        public virtual BaseCenteringCorr Clone()
        {
            return MemberwiseClone() as BaseCenteringCorr;
        }
    }
}

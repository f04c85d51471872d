using System.ComponentModel;
using QuariLor.TraverseNet.Adjust;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 水平距离、垂直距离和水平角的改正数
    /// </summary>
    public class BaseHdVdHarCorrection
    {
        /// <summary>
        /// 测站名
        /// </summary>
        [Description("测站名")]
        public string StationName { get; set; }
        /// <summary>
        /// 目标点名
        /// </summary>
        [Description("目标点名")]
        public string POINT_NAME { get; set; }
        /// <summary>
        /// 水平距离
        /// </summary>
        [Description("水平距离改正，单位：mm")]
        public double HdAppend { get; set; }

        /// <summary>
        /// 水平角，单位：秒
        /// </summary>
        [Description("水平角改正，单位：秒")]
        public double HarAppend { get; set; }

        /// <summary>
        /// 垂直距离,单位：mm
        /// </summary>
        [Description("垂直距离改正，单位：mm")]
        public double VDAppend { get; set; }
        /// <summary>
        /// This is a shallow copy, but every field is a string or a value type, so the copy shares
        /// no mutable state.
        /// </summary>
        /// <summary>
        /// 改正所属的后视控制点名，即目标点名
        /// </summary>
        public string BaseCPName => POINT_NAME;

        public BaseHdVdHarCorrection Clone0()
        {
            return (BaseHdVdHarCorrection)this.MemberwiseClone();
        }
    }


    /// <summary>
    /// 归心改正
    /// </summary>
    public class BaseCenteringCorr : BaseHdVdHarCorrection, ICenralCorrection
    {
        /// <summary>
        /// This is a memberwise copy that keeps the derived flags and ToTarget. It hides nothing
        /// from Clone0, which returns the base type.
        /// </summary>
        public virtual BaseCenteringCorr Clone()
        {
            return (BaseCenteringCorr)this.MemberwiseClone();
        }
        /// <summary>
        /// 归心到此目标
        /// </summary>
        [Description("归心到此目标")]
        public virtual string ToTarget { get; set; } = string.Empty;

        /// <summary>
        /// 在水平方向上的归心改正
        /// </summary>
        public bool IsHorCorr { get; set; } = true;
        /// <summary>
        /// 在垂直方向上的归心改正
        /// </summary>
        public bool IsVerCorr { get; set; } = true;

        /// <summary>
        /// 作为后视方向使用
        /// </summary>
        public bool IsBase { get; set; }

        /// <summary>
        /// 归心所参照的测站，即归心到的目标
        /// </summary>
        public string RefSTName => ToTarget;

        /// <summary>
        /// 目标点对象名，即目标点名
        /// </summary>
        public string PtObjName => POINT_NAME;
    }
}

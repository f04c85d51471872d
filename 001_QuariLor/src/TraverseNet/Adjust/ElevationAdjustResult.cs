/*
 * Holds one point's height-adjustment result: name, station and control flags, unknown index,
 * adjusted Z, its correction and accuracy, and the difference from the non-iterated solution. The
 * constructor fixes the name. Apart from dZToNoInteration, every property can only be set within
 * this assembly.
 */
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    public class ElevationAdjustResult
    {
        public ElevationAdjustResult(string POINT_NAME)
        {
            this.POINT_NAME = POINT_NAME;
        }

        /// <summary>是否为测站点</summary>
        public bool IsStation { get; internal set; }
        /// <summary>是否为控制点</summary>
        public bool IsControlPoint { get;internal set; }


        /// <summary>作为未知参数的序号</summary>
        public int IndexOfZ { get; internal set; }
        /// <summary>点名</summary>
        public string POINT_NAME { get; internal set; }
        /// <summary>Z坐标</summary>
        public double Z { get; internal set; }
        /// <summary>Z方向改正数</summary>
        public double Xz { get; internal set; }
        /// <summary>Z方向精度</summary>
        public double AccZ { get; internal set; }
        /// <summary>与未迭代计算时，Z的差值</summary>
        [Description("与未迭代计算时，Z的差值")]
        public double dZToNoInteration { get; set; } = 0;

    }
}

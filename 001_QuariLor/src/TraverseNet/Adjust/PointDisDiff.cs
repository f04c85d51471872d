/*
 * Records, for one other point, how the horizontal distance to it and the height difference to it
 * changed between two cycles. Each change is flagged when it exceeds its own threshold. The Abs
 * properties give the magnitudes used for plotting, and the overflow flags compare those
 * magnitudes with HdDiffThreshold and DdzDiffThreshold.
 */
using QuariLor.TraverseNet.Adjust;
using System;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 点间较差
    /// </summary>
    public class PointDisDiff
    {
        public string POINT_NAME { get; set; }

        /// <summary>
        /// 点间HD值周期间较差绝对值，因为有些点处于被比较点的移动方向，会造成正负值问题，因此作图用绝对值
        /// </summary>
        [Description("点间HD值周期间较差绝对值，因为有些点处于被比较点的移动方向，会造成正负值问题，因此作图用绝对值")]
        public double HdDiffAbs
        {
            get { return Math.Abs(this.HdDiff); }
        }
        /// <summary>
        /// 点间HD值周期间较差
        /// </summary>
        [Description("点间HD值周期间较差")]
        public double HdDiff { get; set; }

        /// <summary>
        /// 点间Z值之差周期间较差绝对值，因为有些点高于被比较点，有些点低于被比较点，所以用绝对值作图
        /// </summary>
        [Description("点间Z值之差周期间较差绝对值，因为有些点高于被比较点，有些点低于被比较点，所以用绝对值作图")]
        public double DdzDiffAbs
        {
            get { return Math.Abs(this.DdzDiff); }
        }
        /// <summary>
        /// 此点Z- 其他点Z(父容器) -  = dZ ，dZ周期间较差
        /// </summary>
        [Description("此点Z- 其他点Z(父容器) -  = dZ ，dZ周期间较差")]
        public double DdzDiff { get; set; }
        public bool IsHdDiffOverFlow
        {
            // The comparison is strict: with HdDiffThreshold 0.005, an HdDiff of -0.006 flags
            // overflow but exactly 0.005 does not, and a threshold left at its default 0 flags any
            // nonzero difference.
            get { return Math.Abs(this.HdDiffAbs) > this.HdDiffThreshold; }
        }
        public bool IsDdzDiffOverFlow
        {
            get { return Math.Abs(this.DdzDiffAbs) > this.DdzDiffThreshold; }
        }
        /// <summary>
        /// 点间平距两期较差的阈值
        /// </summary>
        [Description("点间平距两期较差的阈值")]
        public double HdDiffThreshold { get; set; }
        /// <summary>
        /// 点间dZ两期较差的阈值
        /// </summary>
        [Description("点间dZ两期较差的阈值")]
        public double DdzDiffThreshold { get; set; }
    }
}

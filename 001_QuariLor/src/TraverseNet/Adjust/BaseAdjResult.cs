/*
 * Extends the adjustment data type with per-point result fields: a station flag, differences from
 * the non-iterated solution in N, E and Z, a vertical-control flag and the point's
 * unknown-parameter indices.
 */
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    public class BaseAdjResult : BaseAdjData
    {

        public virtual bool IsStation { get; set; } = false;

        /// <summary>与未迭代计算时，N的差值</summary>
        [Description("与未迭代计算时，N的差值")]
        public virtual double dNToNoInteration { get; set; } = 0;

        /// <summary>与未迭代计算时，E的差值</summary>
        [Description("与未迭代计算时，E的差值")]
        public virtual double dEToNoInteration { get; set; } = 0;
        /// <summary>与未迭代计算时，Z的差值</summary>
        [Description("与未迭代计算时，Z的差值")]
        public virtual double dZToNoInteration { get; set; } = 0;


        public BaseAdjResult() { }

        public virtual bool IsVerControlPoint { get; set; }

        [Description("作为平差点的序号，可以用于在Dxx协方差真，找到其协方差\r\n         如果是控制点，其序号应为-1")]
        public virtual int IndexOfX { get; set; }
        public virtual int IndexOfY { get; set; }
        public virtual int IndexOfZ { get; set; }

        /// <summary>
        /// Only calls the base clone, so the copy behaves exactly as BaseAdjData defines it.
        /// </summary>
        public override IAdjData CloneAdjData()
        {
            return base.CloneAdjData();
        }
    }


}

/*
 * Records a day without data, its source cycle (-1 by default) and the cycle it should belong to.
 */
using System;
using System.ComponentModel;

namespace TMOS_BLL.DataBrowseBLL
{
    [Description("没有数据的那一天，应该对应于哪个周期")]
    public class LackDay
    {
        public DateTime Day { get; set; }
        public int SrcCyc { get; set; } = -1;
        /// <summary>
        /// 对应的周期
        /// </summary>
        public int DstCyc { get; set; }
    }
}

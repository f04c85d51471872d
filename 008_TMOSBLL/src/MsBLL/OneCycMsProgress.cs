using System;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 一个周期测量过程中的进度信息
    /// </summary>
    public class OneCycMsProgress
    {

        /// <summary>
        /// 测量进度
        /// </summary>
        public double Percentage { set; get; } = 0.0;
        /// <summary>
        /// 本测量周期的预计完成时间
        /// </summary>
        public DateTime TheCycExpectFinishTime { set; get; }
    }
}

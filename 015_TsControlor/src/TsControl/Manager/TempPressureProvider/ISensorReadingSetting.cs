using System.ComponentModel;

namespace TsControl.Manager.TempPressureProvider
{
    /// <summary>
    /// 传感器设置
    /// </summary>
    public interface ISensorReadingSetting
    {
        /// <summary>
        /// 最短读取时间
        /// </summary>
        int MinReadTime { get; set; }

        /// <summary>
        /// 最长读取时间
        /// </summary>
        int MaxReadTime { get; set; }

        /// <summary>
        /// 读取间隔秒
        /// </summary>
        [Description("读取间隔秒")]
        int ReadInterval { get; set; }
    }
}

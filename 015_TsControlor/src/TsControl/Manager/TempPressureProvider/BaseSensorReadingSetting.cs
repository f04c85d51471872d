/*
 * Default reading timing for a sensor, all in seconds: one read every 1 s, with a minimum of 10 s
 * and a maximum of 30 s of reading.
 */
using System.ComponentModel;

namespace TsControl.Manager.TempPressureProvider
{
    public class BaseSensorReadingSetting : ISensorReadingSetting
    {
        /// <summary>
        /// 读取间隔，单位s
        /// </summary>
        [Description("读取间隔秒")]
        public int ReadInterval { get; set; } = 1;
        /// <summary>
        /// 最少读取时间，单位s
        /// </summary>
        public int MinReadTime { get; set; } = 10;
        /// <summary>
        /// 最大读取时间，单位s
        /// </summary>
        public int MaxReadTime { get; set; } = 30;

    }


}

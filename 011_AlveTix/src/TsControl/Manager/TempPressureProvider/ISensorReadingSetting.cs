/*
 * Sensor read timing: the minimum and maximum read times and the interval between reads.
 */
using System.ComponentModel;

namespace TsControl.Manager.TempPressureProvider
{
    public interface ISensorReadingSetting
    {
        int MinReadTime { get; set; }
        int MaxReadTime { get; set; }
        [Description("读取间隔秒")]
        int ReadInterval { get; set; }
    }
}

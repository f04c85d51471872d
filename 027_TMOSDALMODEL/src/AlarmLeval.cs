/*
 * Three check levels, where each Description holds a display key and the stored value runs from
 * Level3 = 0 up to Level1 = 2.
 */
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 检验等级
    /// </summary>
    public enum AlarmLeval
    {
        [Description("Level3")]
        Thrid = 0,

        [Description("Level2")]
        Second = 1,

        [Description("Level1")]
        First = 2,
    }
}

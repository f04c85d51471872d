/*
 * Chooses which neighbouring cycles a data lookup searches: only earlier ones, only later ones, or
 * both.
 */
using System.ComponentModel;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 查找数据的方向
    /// </summary>
    public enum FindDataMode
    {
        [Description("仅仅从之前的周期查找")]
        OnlyFromPrevious,

        [Description("仅仅从之后的周期查找")]
        OnlyFromNext,

        [Description(" 从之后和之后的周期查找")]
        BothFromPreviousAndNext,
    }
}

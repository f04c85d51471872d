/*
 * Modes for choosing quasi-stable points. Each Description holds a key rather than display text.
 */
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 选择拟稳点的模式
    /// </summary>
    [Description("选择拟稳点的模式")]
    public enum SelectQsPointMode
    {
        [Description("ConsiderLastCycQsPointFirst")]
        ConsiderLastCycQsPointFirst = 0,

        [Description("ConsiderControlPointFirst")]
        ConsiderControlPointFirst = 1,

        /// <summary>
        /// The Description key differs from the member name JustControlPoint, so code that looks
        /// members up by key must use ConsiderJustControlPoint.
        /// </summary>
        [Description("ConsiderJustControlPoint")]
        JustControlPoint = 2,
        [Description("AllUseSpecialPoints")]
        AllUseSpecialPoints = 3,
        [Description("AllSetControlPointThenOptimize")]
        全设控制点优选 = 4,
        [Description("ME2012")]
        ME2012 = 5,
    }
}

/*
 * One-method contract; the bool chooses whether control points are included in the calculation.
 */
using System.ComponentModel;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public interface ICalVerAndSave
    {
        [Description("计算变化量并存储到数据库")]
        void CalVerAndSaveData(bool calControlPoint, AdjustOneCycDataRes res);
    }
}

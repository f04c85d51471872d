/*
 * Assembly-internal status of a point in a report: normal, one of two overflow cases, or missing.
 */
using QuariLor;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;
using TsControlor.Model;

namespace TMOS_BLL.ExcelReport
{
    /// <summary>
    /// 正常，这一期下沉，后一期下沉，缺失了，
    /// </summary>
    enum State
    {
        Normal,
        ThisOverFlow,
        AcOverFlow,
        Missing,
    }
}

/*
 * Empty subclass of BasePoint that gives selected control points a type of their own for
 * SelectedPointBLL.
 */
using AlveTix.OtherModel;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 已选择的 控制点
    /// </summary>
    public class SelectedPoint : BasePoint
    {
        public SelectedPoint()
        {
        }
    }
}

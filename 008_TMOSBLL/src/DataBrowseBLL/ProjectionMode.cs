using QuariLor;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 用于改变投影模型
    /// </summary>
    public enum ProjectionMode
    {
        /// <summary>
        /// 沿着中线
        /// </summary>
        None,

        /// <summary>
        /// 隧道施工坐标系
        /// </summary>
        TunnelCenterProject,

        /// <summary>
        /// 空间收敛坐标系
        /// </summary>
        SpaceConvergence,

        /// <summary>
        /// 任意投影方向
        /// </summary>
        AnyProject,
    }

}

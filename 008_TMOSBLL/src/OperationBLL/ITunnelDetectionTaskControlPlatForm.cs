using QuariLor;
using System.ComponentModel;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 基于断面设计的平台
    /// </summary>
    public interface ITunnelDetectionTaskControlPlatForm : ITaskControlPlatform, Model.IBasePlatFrom
    {
        /// <summary>
        /// 获取断面的中心位置
        /// </summary>
        /// <returns></returns>
        [Description("获取断面的中心位置")]
        CommonExecuteResult<Coordinate> GetSectionCenter();
    }
}

using System.Collections.Generic;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 每次调用前记得提醒所有任务重新加载数据
    /// </summary>
    public interface IGetOtherTaskReferCoord
    {
        /// <summary>
        /// 计算当前测站所使用的参考坐标
        /// </summary>
        /// <returns></returns>
        List<ReferCoord> GetReferCoords();
    }
}

using QuariLor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 用于计算参考坐标
    /// </summary>
    public interface ICalReferCoord
    {
        TMOSProject TMOSProject { set; get; }

        TMOSTask Task { set; get; }

        /// <summary>
        /// 计算是否需要周期数据
        /// </summary>
        /// <returns></returns>
        bool IsNeedCycData { get; }

        /// <summary>
        /// 计算是否需要观测点数据
        /// </summary>
        /// <returns></returns>
        bool IsNeedSp { get; }

        /// <summary>
        /// 是否需要其他参考坐标比如校正点  还要 额外的周期数据？比如人工基准，可能时间会很长
        /// </summary>
        bool IsOtherReferCoords { get; }


        /// <summary>
        /// Returns the reference coordinates computed from the adjustment input, labelled with
        /// referName.
        /// </summary>
        Task<CommonExecuteResult<List<ReferCoord>>> CalReferCoordAsync(AdjustInput adjustInput, string referName);   //"传入两期坐标和标准差，以及要处理的观测点方向"

        /// <summary>
        /// 用于区分参考坐标的名字，0，是单测站非自由网，1是单测站自由网，2是多测站平差
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Called with progress or status messages.
        /// </summary>
        Action<string> MsgBroadCast { get; set; }

        /// <summary>
        /// 返回对该方法的简要描述
        /// </summary>
        string Tips { get; }
    }
}

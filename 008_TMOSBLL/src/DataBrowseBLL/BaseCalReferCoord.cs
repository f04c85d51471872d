/*
 * Base class shared by the reference-coordinate calculators. It carries the display name, user
 * tips, a message callback, the project and task settings, and flags for which input data a
 * calculator needs. Its ToReferCoord helper maps one computed cycle record into a ReferCoord
 * entity for subclasses such as the adjustment calculator.
 */
using System;
using System.Threading.Tasks;
using TMOS_BLL.Model.MathMethod ;
using TMOS_DAL.MODEL;
using TMOS_BLL.Model.MathMethod.Adjust;
using QuariLor;
using TMOS_BLL;
using QuariLor.TraverseNet.Adjust;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 所有计算参考基点方法的基类
    /// </summary>
    public class BaseCalReferCoord
    {
        /// <summary>
        /// 所用计算方法的名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 用于实现平差信息输出等的委托
        /// </summary>
        public Action<string> MsgBroadCast { get; set; }
        /// <summary>
        /// 使用平差方法进行平差时需要，需要显示的提示语
        /// </summary>
        public string Tips { get; set; }
        /// <summary>
        /// 是否需要周期均值数据
        /// </summary>
        public bool IsNeedCycData { get; set; } = true;
        /// <summary>
        /// 是否需要相对中点偏移数据
        /// </summary>
        public bool IsNeedSp { get; set; } = true;

        /// <summary>
        /// Defaults to false, unlike the two data flags above, which default to true.
        /// </summary>
        public bool IsOtherReferCoords { get; set; } = false;

        /// <summary>
        /// 工程设置
        /// </summary>
        public TMOSProject TMOSProject { get; set; }
        /// <summary>
        /// 任务
        /// </summary>
        public TMOSTask Task { get; set; }

        /// <summary>
        /// Copies values field by field, mapping dAvgHar, dAvgVar and dAvgSD to AvgHar, AvgVar and
        /// AvgSd. TaskId and ReferName are left unset for the caller to fill in.
        /// </summary>
        protected ReferCoord ToReferCoord(TMOS_BLL.Model.CulCyc r)
        {
            return new ReferCoord()
            {
                POINT_NAME = r.POINT_NAME,
                N = r.N,
                E = r.E,
                Z = r.Z,
                SpdN = r.SpdN,
                SpdE = r.SpdE,
                SpdZ = r.SpdZ,
                AccXy = r.AccXy,
                AccZ = r.AccZ,
                AvgHar = r.dAvgHar,
                AvgVar = r.dAvgVar,
                AvgSd = r.dAvgSD,
                PointId = r.PointId,
                StationId = r.StationId,
                IsControlPoint = r.IsControlPoint,
            };
        }
    }
}

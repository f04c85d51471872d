/*
 * Returns the raw observations of one task over a range of periods. Args adds MinPeriod and
 * MaxPeriod to the project and task fields, and GetModel resolves the project and task from them.
 * An OriginalDataBLL opened on the project's DBName lists the rows of that task whose CYC lies in
 * the range, including both ends. Each row is mapped to a RawData, with the two angles rounded and
 * the time formatted to the second. GetResultDataService reuses this Args type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using AlveTix.GalrerenComunication;
using QuariLor;
using Newtonsoft.Json;

namespace TMOS_BLL.API
{
    /// <summary>
    /// 获取原始数据
    /// </summary>
    public class GetOrglDataService : BaseService, IService
    {
        /// <summary>
        /// 服务URL
        /// </summary>
        public string URL { get; } = "/MeasureData/GetRawData";
        /// <summary>
        /// 服务ID
        /// </summary>
        public int ServiceId { get; } = TMOSService.GetOrglDataServiceId;

        /// <summary>
        /// GetResultDataService also parses its requests with this type, so renaming or removing a
        /// field changes both endpoints.
        /// </summary>
        public class Args:ProjectTaskInfoArgs
        {
            /// <summary>
            /// 起始周期
            /// </summary>
            public int MinPeriod { get; set; }
            /// <summary>
            /// 结束周期
            /// </summary>
            public int MaxPeriod { get; set; }
        }

        public Task<CommonHttpResponseData> Action(string content)
        {
            var getModelRes = GetModel<Args>(content, out var project, out var task);
            if (!getModelRes.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage));
            }
            var minCyc = getModelRes.Content.MinPeriod;
            var maxCyc = getModelRes.Content.MaxPeriod;
            var taskId = task.ID;
            var projId = project.DBName;
            OriginalDataBLL study = new OriginalDataBLL(projId);
            // Both bounds are inclusive: MinPeriod 3 and MaxPeriod 5 return the rows of periods 3,
            // 4 and 5. If MinPeriod is greater than MaxPeriod, no row can match and the list is
            // empty.
            if (!study.List(t => t.TaskId == taskId && t.CYC >= minCyc && t.CYC <= maxCyc, out var sts))
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(study.LastException.GetMessage()));
            }
            // Ha and Va are rounded to 5 decimals with Math.Round's default midpoint-to-even rule,
            // for example 123.4567891 becomes 123.45679. Sd is passed through unrounded. Round
            // takes its value from the row's CH field.
            return new CommonHttpResponseData().SetContent
                (sts.Select(s => new RawData()
                {
                    PointName = s.POINT_NAME,
                    Period = s.CYC,
                    Round = s.CH,
                    Ha = Math.Round(s.Har, 5),
                    Va = Math.Round(s.Var, 5),
                    Sd = s.SD,
                    Time = s.SEARCH_TIME.ToString("yyyy/MM/dd HH:mm:ss"),
                    StationName = s.StationName,
                })).ToResult();
        }
        /// <summary>
        /// This private RawData is separate from the type of the same name in GetResultDataService,
        /// so changing one does not change the other's output.
        /// </summary>
        class RawData
        {
            /// <summary>
            /// 点名
            /// </summary>
            public string PointName { get; set; }
            /// <summary>
            /// 周期
            /// </summary>
            public int Period { get; set; }
            /// <summary>
            /// 轮次
            /// </summary>
            public int Round { get; set; }
            /// <summary>
            /// 水平角
            /// </summary>
            public double Ha { get; set; }
            /// <summary>
            /// 垂直角
            /// </summary>
            public double Va { get; set; }
            /// <summary>
            /// 斜距
            /// </summary>
            public double Sd { get; set; }
            /// <summary>
            /// 时间
            /// </summary>
            public string Time { get; set; }
            /// <summary>
            /// 测站名
            /// </summary>
            public string StationName { get; set; }
        }
    }
}

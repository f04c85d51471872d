/*
 * Returns adjusted results per point for one task over a range of periods. The request is parsed
 * with GetOrglDataService.Args, so it uses the same project, task, MinPeriod and MaxPeriod fields.
 * A CycBLL built from the task's adjustor name and the project's DBName lists the matching cycle
 * records. Each record becomes a RawData holding coordinates, the per-period and accumulated
 * differences, averaged angles rounded to 5 decimals, the unrounded averaged distance and a time
 * formatted to the second.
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
    /// 获取解算结果数据
    /// </summary>
    public class GetResultDataService : BaseService, IService
    {
        /// <summary>
        /// 服务URL
        /// </summary>
        public string URL { get; } = "/MeasureData/GetSolvedData";
        /// <summary>
        /// 服务ID
        /// </summary>
        public int ServiceId { get; } = TMOSService.GetResultDataServiceId;

        public Task<CommonHttpResponseData> Action(string content)
        {
            // The raw-data Args type is reused, so a client sends the same fields to this endpoint
            // as to /MeasureData/GetRawData.
            var getModelRes = GetModel<GetOrglDataService.Args>(content, out var project, out var task);
            if (!getModelRes.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage));
            }
            var minCyc = getModelRes.Content.MinPeriod;
            var maxCyc = getModelRes.Content.MaxPeriod;
            var taskId = task.ID;
            var projId = project.DBName;
            // The data source depends on task.GetAdjustorName() as well as the project, so tasks
            // in the same project may read from different result stores.
            CycBLL study = new CycBLL(task.GetAdjustorName(), projId);
            // Periods are filtered inclusively at both ends, exactly as for raw data: Min 2 and
            // Max 4 return periods 2, 3 and 4.
            if (!study.List(t => t.TaskId == taskId && t.CYC >= minCyc && t.CYC <= maxCyc, out var cys))
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(study.LastException.GetMessage()));
            }
            // Ha and Va come from the averaged angles and are rounded to 5 decimals; Sd and all
            // coordinate and difference values are copied unrounded.
            return new CommonHttpResponseData().SetContent
                (cys.Select(s => new RawData()
                {
                    PointName = s.POINT_NAME,
                    Period = s.CYC,
                    N = s.N,
                    E = s.E,
                    Z = s.Z,
                    ThisdN = s.This_dN,
                    ThisdE = s.This_dE,
                    ThisdZ = s.This_dZ,
                    AccdN = s.Ac_dN,
                    AccdE = s.Ac_dE,
                    AccdZ = s.Ac_dZ,
                    Ha = Math.Round(s.dAvgHar, 5),
                    Va = Math.Round(s.dAvgVar, 5),
                    Sd = s.dAvgSD,
                    Time = s.Time.ToString("yyyy/MM/dd HH:mm:ss"),
                })).ToResult();
        }
        /// <summary>
        /// This private RawData is separate from GetOrglDataService's type of the same name and has
        /// more fields; each changes only its own endpoint's output.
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
            /// N坐标
            /// </summary>
            public double N { get; set; }
            /// <summary>
            /// E坐标
            /// </summary>
            public double E { get; set; }
            /// <summary>
            /// Z坐标
            /// </summary>
            public double Z { get; set; }
            /// <summary>
            /// 本次差值
            /// </summary>
            public double ThisdN { get; set; }
            /// <summary>
            /// ThisdE and ThisdZ are the E and Z parts of the same per-period difference, copied
            /// from This_dE and This_dZ.
            /// </summary>
            public double ThisdE { get; set; }
            public double ThisdZ { get; set; }
            /// <summary>
            /// 累计差值
            /// </summary>
            public double AccdN { get; set; }
            /// <summary>
            /// AccdE and AccdZ are the E and Z parts of the accumulated difference, copied from
            /// Ac_dE and Ac_dZ.
            /// </summary>
            public double AccdE { get; set; }
            public double AccdZ { get; set; }
        }
    }
}

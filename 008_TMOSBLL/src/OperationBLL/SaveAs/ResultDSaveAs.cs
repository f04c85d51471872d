/*
 * Shared base for exports of adjusted results, providing the per-cycle data they need.
 * GetCulCycAndUsefulSps loads the study points and the non-deleted rounds of one cycle of the
 * selected task. It averages the rounds per station group and trims the point list to the points
 * and stations those averages refer to. GetStInfos then looks up each referenced station's
 * recorded position for the same cycle.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using System;
using System.Collections.Generic;
using System.Linq;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL.SaveAs
{
    public abstract class ResultDSaveAs : OrglDSaveAs
    {
        /// <summary>
        /// 得到Csp和cycs
        /// </summary>
        /// <param name="cyc"></param>
        /// <returns></returns>
        public CommonExecuteResult GetCulCycAndUsefulSps(int cyc, out List<CulCyc> ResultDatas, out List<Csp> sps)
        {
            CommonExecuteResult b = new CommonExecuteResult();
            ResultDatas = new List<CulCyc>();
            ChBLL cc = new ChBLL(SelectProject.DBName) { MsgBroadCast = (string msg, object sender) => { LastError = msg; } };
            StudyPointUpDateRecordBLL d = new StudyPointUpDateRecordBLL(SelectProject.DBName) { MsgBroadCast = (string msg, object sender) => { LastError = msg; } };
            // A failed point query returns at once with ResultDatas empty and the exception
            // attached.
            if (!d.ListALLSp(SelectTask.ID, cyc, out sps))
            {
                b.InnerException = d.LastException;
                return b;
            }
            long taskId = SelectTask.ID;
            if (!cc.List(c => c.CYC == cyc && c.TaskId == taskId && c.IsDeleted == false, out List<Ch> chs))
            {
                b.InnerException = cc.LastException;
                return b;
            }
            // The averaged records per station group drive everything after this line; the point
            // list is only filtered against them.
            ResultDatas = CycStatistics.GetAvgCYCbyStGroup(chs, sps);
            List<long> usefulPointIDs = ResultDatas.Select(c => c.PointId).Distinct().ToList();
            List<long> stids = ResultDatas.Select(t => t.StationId).Distinct().ToList();
            // A point is kept if it is observed as a target or used as a station; for example, a
            // point that is neither is removed from sps.
            sps.RemoveAll(p => !usefulPointIDs.Contains(p.ID) && !stids.Contains(p.ID));
            foreach (var item in ResultDatas)
            {
                Csp p = sps.Find(t => t.ID == item.PointId);
                // Records whose target is missing from sps are treated as non-control points.
                item.IsControlPoint = p != null ? p.IsControlPoint : false;
                // The task's UseZeroAngle setting selects whether the adjustment uses the
                // zero-referenced average angle or the plain averaged horizontal angle.
                item.AdjustAngle = ((BaseCalParam)SelectTask).UseZeroAngle ? item.dAvgZeroAng : item.dAvgHar;
            }
            b.IsSuccess = true;
            return b;
        }
        /// <summary>
        /// 获得测站信息
        /// </summary>
        /// <param name="ResultDatas"></param>
        /// <param name="cyc"></param>
        /// <returns></returns>
        protected List<IStInfo> GetStInfos(List<CulCyc> ResultDatas, int cyc)
        {
            List<IStInfo> StInfos = new List<IStInfo>();
            //输出测站信息
            IEnumerable<long> ids = ResultDatas.Select(c => c.StationId).Distinct();
            CycInfoBLL _bll = new CycInfoBLL(SelectProject.DBName) { MsgBroadCast = (string msg, object sender) => { LastError = msg; } };
            long taskId = SelectTask.ID;
            foreach (var stId in ids)
            {
                // Station records are looked up by PointId equal to the station id; a station with
                // no record for this cycle is skipped without error, so the list can be shorter
                // than the number of stations.
                if (_bll.GetModel(s => s.CYC == cyc && s.TaskId == taskId && s.PointId == stId, out CycInfo st))
                {
                    StInfos.Add(new BaseStInfo()
                    {
                        STATION_NAME = st.STATION_NAME,
                        N = st.N,
                        E = st.E,
                        Z = st.Z,
                        STATION_HIGHT = st.STATION_HIGHT
                    });
                }
            }
            return StInfos;
        }


    }
}

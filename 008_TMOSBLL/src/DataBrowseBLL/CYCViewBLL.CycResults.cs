/*
 * Loads, queries and edits the computed cycle results of the selected task. Refresh fills CycData
 * with the rows in the SelectMinCyc..SelectMaxCyc range. The ListRange overloads and GetNoCalCycs
 * read the same store, and ReCalVeriaction and ImportData rewrite it. Every member reads
 * SelectProj or Task, and several use helper objects that SetTask builds, so SetSelectProj and
 * then SetTask have to run first. Control point changes work in two ways: UpdateStudyPoint adds an
 * update record, while UpdateIsControlPoint rewrites both control flags on the stored point.
 */
using AlveTix;
using AlveTix.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using AlveTix.OtherModel;
using QuariLor;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// 周期结果相关API
    /// </summary>
    public partial class CYCViewBLL : MsgBroadcaster, System.ComponentModel.INotifyPropertyChanged,IRefresh
    {
        /// <summary>
        /// 进度条变化事件
        /// </summary>
        public event ProgressChange OnProgressChanged;
        /// <summary>
        /// 刷新表格数据
        /// </summary>
        /// <returns></returns>
        public async Task<bool> Refresh()
        {
            // Without a task and a project there is nothing to query, so false is returned and
            // CycData keeps its current contents.
            if (this.Task == null || this.SelectProj == null)
            {
                return false;
            }
            bool success = false;
            // The query runs on a thread-pool thread and assigns CycData there, so the CycData
            // setter and its change notification run off the caller's thread. success is written
            // inside the lambda and read only after the await.
            await System.Threading.Tasks.Task.Run(() =>
            {
                if (cycbll.ListRange(this.SelectMinCyc, this.SelectMaxCyc, Task.ID, out DataTable dataTable))
                {
                    this.CycData = dataTable;
                    success = true;
                }
                else
                {
                    success = false;
                }
            });
            return success;
        }
        /// <summary>
        /// 获取选中周期中的周期数
        /// </summary>
        /// <param name="List"></param>
        public bool ListRange(out System.Collections.Generic.List<TMOS_DAL.MODEL.Cyc> List)
        {
            // With no task, the out list is still set to an empty list, so callers can use it even
            // when false is returned.
            if (this.Task == null)
            {
                List = new List<TMOS_DAL.MODEL.Cyc>();
                return false;
            }
            var taskId = this.Task.ID;
            // Both bounds are inclusive. With SelectMinCyc 3 and SelectMaxCyc 5, cycles 3, 4 and 5
            // are returned.
            return cycbll.List(c => c.TaskId == taskId && c.CYC >= SelectMinCyc && c.CYC <= SelectMaxCyc, out List);
        }
        /// <summary>
        /// 获取选定周期的信息
        /// </summary>
        /// <param name="cyc"></param>
        /// <param name="List"></param>
        public bool ListRange(int cyc, out System.Collections.Generic.List<TMOS_DAL.MODEL.Cyc> List)
        {
            if (this.Task == null)
            {
                List = new List<TMOS_DAL.MODEL.Cyc>();
                return false;
            }
            var taskId = this.Task.ID;
            return cycbll.List(c => c.TaskId == taskId && c.CYC == cyc, out List);
        }
        /// <summary>
        /// 获取最大周期
        /// </summary>
        /// <returns></returns>
        public int GetMaxCyc()
        {
            // Returns 0 when no task is selected. Otherwise it takes the highest CYC for the task
            // through mbll, the OriginalDataBLL that SetTask creates.
            if (this.Task == null)
                return 0;
            var TaskId = this.Task.ID;
            this.mbll.Max(p => p.CYC, p => p.TaskId == TaskId, out int result);
            return result;
        }
        /// <summary>
        /// 获取当前任务周期信息中的测站
        /// </summary>
        /// <returns></returns>
        public List<PointNameID> GetStations()
        {
            if (this.SelectProj == null || this.Task == null)
            {
                return new List<PointNameID>();
            }
            long taskId = task.ID;
            var infoBLL = new CycInfoBLL(this.SelectProj.DBName);
            // Distinct station ids come from the cycle info table for this task. Each id is
            // matched against the full point list, which is loaded once. Ids with no matching
            // point are dropped, and the output keeps the order of stIds.
            infoBLL.SelectDistinct<long>(t => t.PointId, t => t.TaskId == taskId, out List<long> stIds);
            var stations = new List<PointNameID>(stIds.Count);
            var pointNameIDBLL = new PointNameIDBLL(this.SelectProj.DBName);
            pointNameIDBLL.ListAll(out List<PointNameID> all);
            foreach (var stId in stIds)
            {
                var station = all.FirstOrDefault(t => t.ID == stId);
                if (station != null)
                {
                    stations.Add(station);
                }
            }
            return stations;
        }
        /// <summary>
        /// 选择点位信息集合
        /// </summary>
        public System.Collections.Generic.List<PointNameID> PointNameIDs
        {
            get
            {
                return this.pointNameIDs;
            }
        }

        /// <summary>
        /// 选择项目
        /// </summary>
        public TMOS_DAL.MODEL.TMOSProject SelectProj
        {
            get
            {
                return this.selectProj;
            }
            set
            {
                this.selectProj = value;
            }
        }
        /// <summary>
        /// 选择最大周期
        /// </summary>
        public int TheMaxCYC
        {
            get
            {
                return this.theMaxCYC;
            }
            set
            {
                this.theMaxCYC = value;
                risPropertyChanged("TheMaxCYC");
            }
        }
        int theMaxCYC;
        /// <summary>
        /// 获取没有计算的周期数
        /// </summary>
        /// <returns></returns>
        public List<int> GetNoCalCycs()
        {
            // Each cycle from 1 to TheMaxCYC gets its own Exists query, and this.cycbll builds a
            // new CycBLL for each one. For example, with TheMaxCYC 5 and results stored for cycles
            // 1, 2 and 4, the result is [3, 5].
            var res = new List<int>();
            for( int i=1;i<=this.TheMaxCYC; ++i)
            {
                if (!this.cycbll.Exists(c => c.CYC == i && c.TaskId == Task.ID))
                {
                    res.Add(i);
                }
                base.risDisProcess(this.TheMaxCYC, i, FormatHelper.GetWord("SearchingNotCalPeroids"));
            }
            return res;
        }
        /// <summary>
        /// 周期重新进行变形值计算
        /// </summary>
        /// <param name="CYCs"></param>
        public async void ReCalVeriaction(List<int> CYCs)
        {
            // Recomputes only the variation values of cycles that are already stored, without a
            // new adjustment. It returns silently when no task or project is set, when a
            // recalculation is marked as running, or when the list is empty. It also returns when
            // the selected method cannot compute variations from coordinates, and in that case it
            // reports a warning first.
            if (this.Task == null || this.SelectProj == null)
                return;
            if (isCalculating)
            {
                return;
            }
            if (CYCs.Count < 1)
            {
                return;
            }
            if (!this.SelectedCalMethod.IsEnableCulVerByCoordDirectly)
            {
                this.risOnAdjustImportantInfo(FormatHelper.GetWord("TheAlgorithmNotSupportToCalVerDirectly"));
                return;
            }
            //待计算周期总数
            int haveFinishCyc = 1;
            int cycCount = CYCs.Count();
            TMOS_BLL.Model.MathMethod.Adjust.AdjustCycDataBLL adjustCycDataBLL = new TMOS_BLL.Model.MathMethod.Adjust.AdjustCycDataBLL(this.SelectProj, this.Task);
            adjustCycDataBLL.OnImportantMsgEvent += (cyc, error) => { this.risOnAdjustImportantInfo(error); };
            adjustCycDataBLL.MsgBroadCastEvent += (msg, s) => { base.risMsgBroadCast(msg); };
            // cycbll builds a new CycBLL on every access, so one instance is kept for the whole
            // loop.
            CycBLL bll = this.cycbll;
            foreach (var CYC in CYCs)
            {
                base.risDisProcess(cycCount + 1, haveFinishCyc++, FormatHelper.GetFormatString("ExecutingCalPeroidsVerFormat", CYC));
                // A cycle whose rows cannot be listed is skipped and left as stored.
                if (!bll.List(c => c.CYC == CYC && c.TaskId == Task.ID, out List<TMOS_DAL.MODEL.Cyc> oneCycData))
                {
                    continue;
                }
                var culCycs = oneCycData.Select(c => CloneTool.Clone<TMOS_BLL.Model.CulCyc>(c)).ToList();
                var res = adjustCycDataBLL.CalVariation(culCycs,false);
                if (res.IsSuccess)
                {
                    // The cycle's stored rows are deleted and replaced by the recomputed ones only
                    // when CalVariation succeeds. A cycle that fails keeps its old rows.
                    bll.Delete(c => c.CYC == CYC && c.TaskId == Task.ID);
                    bll.AddRange(culCycs.ToList<TMOS_DAL.MODEL.Cyc>());
                }
            }
            // Reloads CycData so the view shows the new values before the progress bar is cleared.
            await Refresh();
            isCalculating = false;
            base.risDisProcess(0, 0, FormatHelper.GetWord("Empty"));
        }
        /// <summary>
        /// 是否是更新了控制点
        /// </summary>
        /// <param name="Cyc"></param>
        /// <returns></returns>
        public bool IsLaterHaveUpdateRecord(int Cyc)
        {
            // Returns true only when the Exists query itself succeeds and finds an update record
            // for this task at a later cycle. A record at the same cycle does not count. Task and
            // SelectProj must both be set.
            var taskId = this.Task.ID;
            StudyPointUpDateRecordBLL bll = new StudyPointUpDateRecordBLL(this.SelectProj.DBName) { MsgBroadCast = (msg,s) => { OnAdjustErrorHappen?.Invoke(msg,s); } };
            return bll.Exists(t => t.TaskId == taskId && t.UpdateAtCyc > Cyc, out bool exist) && exist;
        }
        /// <summary>
        /// 手工修改控制点信息
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool UpdateStudyPoint(System.Data.DataRow row)
        {
            // The row must hold E, N, Z, CYC and PointId. Convert throws on values it cannot turn
            // into numbers, such as DBNull. The record is added through uprecBLL, which SetTask
            // creates.
            StudyPointUpdateInfo studyPointUpdateInfoBLL = new StudyPointUpdateInfo
            {
                NewE = Convert.ToDouble(row["E"]),
                NewN = Convert.ToDouble(row["N"]),
                NewZ = Convert.ToDouble(row["Z"]),
                TaskId = Task.ID,
                UpdateAtCyc = Convert.ToInt32(row["CYC"]),
                PointId = Convert.ToInt32(row["PointId"])
            };
            return uprecBLL.Add(studyPointUpdateInfoBLL);
        }
        /// <summary>
        /// 修改控制点更新记录
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public bool UpdateStudyPoint(TMOS_DAL.MODEL.Cyc row)
        {
            // Builds the same record as the DataRow overload, taking the values from the typed
            // fields.
            StudyPointUpdateInfo studyPointUpdateInfoBLL = new StudyPointUpdateInfo
            {
                NewE = row.E,
                NewN = row.N,
                NewZ = row.Z,
                TaskId = Task.ID,
                UpdateAtCyc = row.CYC,
                PointId = row.PointId
            };
            return uprecBLL.Add(studyPointUpdateInfoBLL);
        }
        /// <summary>
        /// 修改控制点
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="isCp"></param>
        /// <returns></returns>
        public QuariLor.CommonExecuteResult<List<string>> UpdateIsControlPoint(System.Collections.Generic.List<System.Data.DataRow> rows, bool isCp)
        {
            // Rows are deduplicated by point name, so a point that appears in several cycles is
            // updated once. Both IsControlPoint and IsVerControlPoint are set to isCp. On the
            // first failed update the method returns with IsSuccess false, and Content lists the
            // names already changed; those changes stay in place.
            var stbll = new StudyPointBLL(this.SelectProj.DBName);
            var updated = new List<string>(rows.Count);
            var returnResult = new CommonExecuteResult<List<string>>() { Content = updated };
            foreach (var row in rows)
            {
                int pid = Convert.ToInt32(row["PointId"]);
                var sn = Convert.ToString(row["POINT_NAME"]);
                if (updated.Contains(sn))
                {
                    continue;
                }
                if (!stbll.Update(t => t.IsControlPoint, isCp, t => t.ID == pid))
                {
                    return returnResult.SetInnerExecption(stbll.LastException);
                }
                //控制点标志跟着改变
                if (!stbll.Update(t => t.IsVerControlPoint, isCp, t => t.ID == pid))
                {
                    return returnResult.SetInnerExecption(stbll.LastException);
                }
                updated.Add(sn);
            }
            returnResult.IsSuccess = true;
            return returnResult;
        }
        /// <summary>
        /// Writes the current Task back to the project database. On failure the error text is
        /// broadcast, and the caller gets no result back.
        /// </summary>
        public void UpdateTask()
        {
            var tkBLL = new TMOSTaskBLL(SelectProj.DBName);
            if (!tkBLL.Update(Task))
            {
                this.risMsgBroadCast(QuariLor.CommonExecuteResultEx.GetMessage(tkBLL.LastException));
            }
        }

        /// <summary>
        /// 修改控制点
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="isCp"></param>
        /// <returns></returns>
        public QuariLor.CommonExecuteResult<List<string>> UpdateIsControlPoint(System.Collections.Generic.List<TMOS_DAL.MODEL.Cyc> rows, bool isCp)
        {
            // Follows the same steps as the DataRow overload, reading PointId and POINT_NAME from
            // the typed rows.
            var stbll = new StudyPointBLL(this.SelectProj.DBName);
            var updated = new List<string>(rows.Count);
            var returnResult = new CommonExecuteResult<List<string>>() { Content = updated };
            foreach (var row in rows)
            {
                long pid = row.PointId;
                var sn = row.POINT_NAME;
                if (updated.Contains(sn))
                {
                    continue;
                }
                if (!stbll.Update(t => t.IsControlPoint, isCp, t => t.ID == pid))
                {
                    return returnResult.SetInnerExecption(stbll.LastException);
                }
                //控制点标志跟着改变
                if (!stbll.Update(t => t.IsVerControlPoint, isCp, t => t.ID == pid))
                {
                    return returnResult.SetInnerExecption(stbll.LastException);
                }
                updated.Add(sn);
            }
            returnResult.IsSuccess = true;
            return returnResult;
        }

        /// <summary>
        /// 导入周期成果
        /// </summary>
        /// <param name="cycs"></param>
        /// <returns></returns>
        public QuariLor.CommonExecuteResult ImportData(List<TMOS_DAL.MODEL.Cyc> cycs)
        {
            if (this.SelectProj == null || this.Task == null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected")));
            }

            // The first pass resolves ids in memory. Each row gets its point id, its station id
            // when the station name is known, and the task id. Point names missing from
            // pointNameIDs are inserted as new study points and added to the cache, so later rows
            // with the same name reuse them.
            long taskId = Task.ID;
            var pointBLL = new StudyPointBLL(this.SelectProj.DBName);
            foreach (var g in cycs.GroupBy(t => t.CYC))
            {
                foreach (var sg in g.GroupBy(t => t.StationName))
                {
                    foreach (var ch in sg)
                    {
                        PointNameID pnip = this.pointNameIDs.FirstOrDefault(t => t.POINT_NAME == ch.POINT_NAME);
                        if (pnip == null)
                        {
                            //添加该点位信息
                            var sptAdd = new StudyPoint
                            {
                                POINT_NAME = ch.POINT_NAME,
                                N = ch.N,
                                E = ch.E,
                                Z = ch.Z,
                                IsControlPoint = ch.IsControlPoint,
                                TargetHeight = ch.TargetHeight,
                                StationName = ch.StationName,
                                IsStation = ch.IsStation,
                                IsVerControlPoint = ch.IsVerControlPoint,
                            };
                            if (pointBLL.Add(sptAdd))
                            {
                                pnip = new PointNameID() { POINT_NAME = ch.POINT_NAME, IsControlPoint = ch.IsControlPoint, IsStation = ch.IsStation, IsVerControlPoint = ch.IsVerControlPoint, ID = sptAdd.ID };
                                this.pointNameIDs.Add(pnip);
                            }
                        }
                        // The station lookup runs after the point insert, so it also finds a
                        // station whose own row appeared earlier in this import. If the station is
                        // not found, StationId keeps its incoming value.
                        var stPointNameID = this.pointNameIDs.FirstOrDefault(t => t.POINT_NAME == ch.StationName);

                        if (stPointNameID != null)
                        {
                            ch.StationId =stPointNameID.ID;
                        }

                        ch.PointId = pnip.ID;
                        ch.TaskId = taskId;
                    }
                }
            }
            var returnResult = new CommonExecuteResult();
            // One CycBLL is kept so that the LastException thrown inside the transaction comes
            // from the same instance that ran AddRange.
            var bll = this.cycbll;
            try
            {
                // For each cycle and station, existing rows are deleted and all rows are inserted in
                // one AddRange, in one transaction: imported stations replace stored results, and a
                // failed insert keeps them.
                FreeSqlEx.FreeSqlHelper.GetFreeSql(this.SelectProj.DBName, DBSetting.GetSetting()).Transaction(() =>
                {
                    foreach (var g in cycs.GroupBy(t => t.CYC))
                    {
                        var cyc = g.Key;
                        // For example, an import with cycle 5 at stations A and B deletes only the
                        // stored cycle 5 rows for A and B. Stored cycle 5 rows for station C
                        // remain.
                        foreach (var stName in g.Select(t => t.StationName).Distinct())
                        {
                            bll.Delete(t => t.CYC == cyc
                            && t.TaskId == taskId
                            && t.StationName == stName);
                        }
                    }
                    if (!bll.AddRange(cycs))
                    {
                        // The exception thrown here leaves the transaction callback, is caught
                        // below, and is returned in InnerException.
                        throw bll.LastException;
                    }
                });
                returnResult.IsSuccess = true;
            }
            catch (Exception e)
            {
                returnResult.InnerException = e;
            }
            return returnResult;
        }
        #region 输出
        /// <summary>
        /// 周期计算完成不是成果表格之前导出周期表格需要显示的列
        /// </summary>
        public static List<string> CycTableDisplayColumns { get; } = new List<string>() {"CYC", "StationName", "POINT_NAME", "AvgHar", "AvgVar", "dAvgSD", "N", "E", "Z", "SpdN", "SpdE", "SpdZ", "Ac_dN", "Ac_dE", "Ac_dZ", "Time" };
        #endregion
    }
}

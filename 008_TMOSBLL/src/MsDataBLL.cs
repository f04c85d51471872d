/*
 * Loads, filters, deletes and exports field observation records for the selected project and task
 * over an inclusive cycle range. GetDt queries rows from SelectMinCyc to SelectMaxCyc, stores them
 * as the view table Dt and keeps the same table as fullDt. Search filters a copy of fullDt when
 * the cycle range is unchanged and queries again otherwise. GetEntityList loads the same records
 * as entities into OriginalDataList. DeleteAsync removes observations and their dependent rows
 * across several tables, recomputes cycle times and reloads through GetDt, while the static
 * ReCalSendSuppend clears supplemented rows of one cycle and reruns that cycle's processing.
 */
using AlveTix;
using AlveTix.IO;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.OperationBLL.DataBrowse;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using QuataLor.Base.TableStructure;
using BasicObservation = TMOS_DAL.MODEL.OriginalData;

namespace TMOS_BLL
{
    /// <summary>
    /// Holds the observation view for one project and task; CurrentProject, Task and the
    /// SelectMinCyc/SelectMaxCyc range come from the base class and must be set before loading or
    /// searching.
    /// </summary>
    public class MsDataBLL : BaseTableGetter, IRefresh
    {
        /// <summary>
        /// 观测数据的视图实现
        /// </summary>
        DataTable dt;
        /// <summary>
        /// 所选周期范围的完整观测数据，检索时在其副本上筛选
        /// </summary>
        DataTable fullDt;
        /// <summary>
        /// 观测数据的视图实现
        /// </summary>
        public DataTable Dt {
            get {
                return dt;
            }
            set {

                // Assigning null is ignored, so Dt keeps its previous table and no change
                // notification is raised; otherwise the result of OriginalDataBLL.Clone is stored
                // rather than the passed table.
                if (value != null)
                {
                    dt = OriginalDataBLL.Clone(value);
                    risPropertyChanged(nameof(Dt));
                }
            }
        }
        /// <summary>
        /// 提供当前周期历史坐标的预览 备注：当前周期为SelectMinCyc=SelectMaxCyc
        /// </summary>
        public IStudyPointProvider StudyPointProvider { get; set; }

        /// <summary>
        /// 获取所选周期范围的外业观测数据
        /// VIEW*
        /// </summary>
        /// <returns></returns>
        public override async Task<CommonExecuteResult> GetDt()
        {
            var res = new CommonExecuteResult();
            // Project and task are checked in turn; each failure is broadcast and returned at once
            // without touching Dt or fullDt.
            if (CurrentProject == null)
            {
                res.InnerException = new System.Exception(FormatHelper.GetWord("NeedSelectProject"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            if (Task == null)
            {
                res.InnerException = new System.Exception(FormatHelper.GetWord("NeedSelectTask"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            var DBName = CurrentProject.DBName;
            // mbll is replaced on every load and search, so it always targets the current
            // project's database.
            mbll = new OriginalDataBLL(DBName) { MsgBroadCast = risMsgBroadCast };
            DataTable dt = null;
            // The task id is read into a local before the background work starts, and the lambda
            // filters on that local.
            var taskId = Task.ID;
            await System.Threading.Tasks.Task.Run(() => {
                try
                {
                    // Both bounds are inclusive: with SelectMinCyc 3 and SelectMaxCyc 5, rows of
                    // cycles 3, 4 and 5 for this task are loaded; if the minimum exceeds the
                    // maximum, no row matches.
                    if (!mbll.ExecuteDt(s => s.CYC >= SelectMinCyc && s.CYC <= SelectMaxCyc
                    && s.TaskId == taskId
                    , out dt))
                    {
                        res.InnerException = mbll.LastException;
                        risMsgBroadCast(res.ErrorMessage);
                        res.IsSuccess = false;
                        return;
                    }
                    else
                    {
                        res.IsSuccess = true;
                    }

                }
                catch (System.Exception exc)
                {
                    res.InnerException = exc;
                    // After an exception, Data receives a two-column table of CYC and POINT_NAME
                    // for the whole task, and IsSuccess is not set here.
                    res.Data = new OriginalDataBLL(DBName) { MsgBroadCast = risMsgBroadCast }.ExecuteDt("Select CYC,POINT_NAME from fmos_orig where TaskId={0}", true, taskId);
                    risMsgBroadCast(res.ErrorMessage);
                    return;
                }
            });
            if (!res.IsSuccess)
            {
                return res;
            }
            // Order matters: the setter stores a clone in the field, and fullDt then takes that
            // field, not the local dt, which shadows it.
            Dt = dt;
            fullDt = this.dt;
            res.IsSuccess = true;
            return res;
        }
        /// <inheritdoc cref="OriginalDataBLL.GetEntityList"/>
        /// <returns>消息的传递使用<see cref="risMsgBroadCast"/></returns>
        public Action<List<OriginalData>> OnOriginalDataListReset { get; set; }
        /// <VIEW>*</VIEW>
        public override async Task<CommonExecuteResult> GetEntityList()
        {
            var res = new CommonExecuteResult();
            if (CurrentProject == null || Task == null)
            {
                res.InnerException = new System.Exception(FormatHelper.GetWord("ProjectAndTaskMustBeSelected"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            var DBName = CurrentProject.DBName;
            mbll = new OriginalDataBLL(DBName) { MsgBroadCast = risMsgBroadCast };
            // The list is cleared before querying, so after a failed query it stays empty and the
            // callback below receives whatever dt holds.
            OriginalDataList.Clear();
            var taskid = Task.ID;
            List<OriginalData> dt = null;
            await System.Threading.Tasks.Task.Run(() => {
                if (!mbll.List(s => s.CYC >= SelectMinCyc
                && s.CYC <= SelectMaxCyc
                && s.TaskId == taskid
                , out dt))
                {
                    res.InnerException = mbll.LastException;
                    risMsgBroadCast(res.ErrorMessage);
                    OnOriginalDataListReset?.Invoke(dt);
                    res.IsSuccess = false;
                }

                else res.IsSuccess = true;
            });
            if (!res.IsSuccess)
            {
                return res;
            }
            // On success the list is refilled in one range call and the callback gets the same
            // list that was added.
            OriginalDataList.AddRange(dt);
            OnOriginalDataListReset?.Invoke(dt);
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// 删除的任务
        /// 删除会级联删除，因为实际暴露此方法的都是fmos_orig的删除. 删除原始数据与周期数据距离
        /// <see cref="DelDataInfo"/>
        /// <see cref="IsSameDataInfo"/>
        /// </summary>
        public async Task DeleteAsync(List<DelDataInfo> DelInfos)
        {
            // Without a task nothing is deleted and the view is not reloaded.
            if (Task == null)
            {
                return;
            }
            await System.Threading.Tasks.Task.Run(() =>
            {
                var TaskID = Task.ID;//需要语句防止报错
                var DBName = CurrentProject.DBName;
                var orgldbll = new OriginalDataBLL(DBName) { MsgBroadCast = risMsgBroadCast };
                // The three CycBLL instances share one type and differ only in the table each one
                // deletes from.
                var cycbll = new CycBLL(DBName) { TableName = "fmos_cycdirnet", MsgBroadCast = risMsgBroadCast };
                var cycbll1 = new CycBLL(DBName) { TableName = "TMOS_traverseinfer", MsgBroadCast = risMsgBroadCast };
                var cycbll2 = new CycBLL(DBName) { TableName = "TMOS_simplequasisteady", MsgBroadCast = risMsgBroadCast };
                var chbll = new ChBLL(DBName) { MsgBroadCast = risMsgBroadCast };
                var summybll = new SummyBLL(DBName) { MsgBroadCast = risMsgBroadCast };
                var cycInfomationBLL = new CycInfoBLL(DBName) { MsgBroadCast = risMsgBroadCast };

                var pro = 0;
                var count = DelInfos.Count;
                // Items are handled in ascending cycle order. Observation and round rows must
                // match task, cycle, round, point and station; the three cycle tables match only
                // task, cycle and point.
                foreach (var delInfo in DelInfos.OrderBy(t => t.CYC))
                {
                    var pId = delInfo.PointId;
                    var cyc = delInfo.CYC;
                    var ch = delInfo.CH;
                    var stid = delInfo.StationId;
                    orgldbll.Delete(D => D.TaskId == TaskID && D.CYC == cyc
                    && D.CH == ch && D.PointId == pId
                    && D.StationId == stid);

                    chbll.Delete(D => D.TaskId == TaskID && D.CYC == cyc
                    && D.CH == ch && D.PointId == pId
                    && D.StationId == stid);

                    cycbll.Delete(D => D.TaskId == TaskID && D.CYC == cyc
                    && D.PointId == pId);

                    cycbll1.Delete(D => D.TaskId == TaskID && D.CYC == cyc
                    && D.PointId == pId);

                    cycbll2.Delete(D => D.TaskId == TaskID && D.CYC == cyc
                    && D.PointId == pId);

                    // The summary rows of the whole cycle are deleted for every item, so several
                    // items in one cycle repeat the same delete.
                    summybll.Delete(D => D.TaskId == TaskID
                    && D.CYC == cyc);
                    // Progress advances once per item, from 1 up to the item count.
                    risDisProcess(count, ++pro, FormatHelper.GetWord("Empty"));
                }
                pro = 0;
                var ormangeDb = new TMOSDbManager<OrglDId>(CurrentProject.DBName);
                // DelInfos must not be empty here, since Max and Min throw on an empty sequence;
                // the two values bound the cycles whose timing is rebuilt.
                var maxCyc = DelInfos.Max(t => t.CYC);
                var minCyc = DelInfos.Min(t => t.CYC);
                ormangeDb.List(t => t.TaskId == Task.ID && t.CYC >= minCyc && t.CYC <= maxCyc, out var cycOrgls);
                cycInfomationBLL.List(t => t.TaskId == TaskID && t.CYC >= minCyc && t.CYC <= maxCyc, out var cycCycInfos);

                // A cycle record whose station has no remaining observations in that cycle is
                // removed; otherwise its times are recomputed from what remains, matching the
                // observation StationId against the record's PointId.
                foreach (var cycInfo in cycCycInfos)
                {
                    var cyc = cycInfo.CYC;
                    if (cycOrgls.FirstOrDefault(t => t.StationId == cycInfo.PointId && t.CYC == cyc) == null)
                    {
                        cycInfomationBLL.Delete(cycInfo);
                    }
                    else
                    {
                        // For remaining search times 08:00, 08:30 and 09:10, StartTime becomes
                        // 08:00 and EndTime 09:10.
                        cycInfo.StartTime = cycOrgls.Where(t => t.StationId == cycInfo.PointId && t.CYC == cyc).Min(t => t.SEARCH_TIME);
                        cycInfo.EndTime = cycOrgls.Where(t => t.StationId == cycInfo.PointId && t.CYC == cyc).Max(t => t.SEARCH_TIME);
                        cycInfomationBLL.Update(cycInfo);
                        // Progress counts only updated records, so it may stop below the total
                        // when some records were deleted.
                        risDisProcess(cycCycInfos.Count, ++pro);
                    }
                }
                // Reports completion explicitly, since the loop above may not reach its total.
                risDisProcess(1, 1);
            });
            // Reloads with the current cycle range so Dt and fullDt no longer contain the deleted
            // rows.
            await GetDt();
        }

        void Delete(object Up)
        {
            var up = Up as DeleteParam;
            var DelInfos = up.DelInfos;
        }
        /// <summary>
        /// Property names of the observation columns, in display order, ending with the search time
        /// column.
        /// </summary>
        public List<string> OrglDisplayColumns { get; } = new List<string>() {
                                nameof(OriginalData.CYC),
                                nameof(OriginalData.CH),
                                nameof(OriginalData.POINT_NAME),
                                nameof(BasicObservation.POINT_HAR),
                                nameof(BasicObservation.POINT_VAR),
                                nameof(BasicObservation.SD),
                                nameof(BasicObservation.N),
                                nameof(BasicObservation.E),
                                nameof(BasicObservation.Z),
                                nameof(BasicObservation.dN),
                                nameof(BasicObservation.dE),
                                nameof(BasicObservation.dZ),
                                "SEARCH_TIME",
        };
        /// <summary>
        ///检索
        /// </summary>
        public void Search(SearchCondition Search)
        {
            // Dt changes only when the search reports success; a failed search leaves the current
            // view.
            if (SearchByCondition(Search, out var _dt))
            {
                Dt = _dt;
            }
        }
        protected OriginalDataBLL mbll;
        /// <summary>
        /// 以什么条件进行检索，查询
        /// </summary>
        private bool SearchByCondition(SearchCondition scd, out DataTable resultDT)
        {
            mbll = new OriginalDataBLL(CurrentProject.DBName) { MsgBroadCast = risMsgBroadCast }; ;
            var TaskId = Task.ID;
            var res = false;
            resultDT = new DataTable();
            //如果是相同的周期序列，则不改变视图集合，只改变视图查询条件
            if (fullDt != null && SelectMaxCyc == scd.SelectMaxCyc && SelectMinCyc == scd.SelectMinCyc)
            {
                resultDT = fullDt.Copy();
                res = true;
            }
            else
            {
                var maxCyc = scd.SelectMaxCyc;
                var minCyc = scd.SelectMinCyc;
                res = mbll.ExecuteDt(
               o => o.CYC <= maxCyc && o.CYC >= minCyc && o.TaskId == TaskId, out resultDT);
            }

            // Point filtering runs first and station filtering then narrows the same table, so
            // both conditions can combine.
            if (scd.ByPointId)
            {
                //进一步筛选
                if (resultDT.Columns.Count > 0)
                {
                    // After RemoveAt the next row shifts into index i, so i is decremented to test
                    // it. Searching point 7 over rows with PointId 7, 9 and empty keeps 7 and the
                    // empty one.
                    for (int i = 0; i < resultDT.Rows.Count; i++)
                    {
                        //此处null会自动返回false
                        if (int.TryParse(resultDT.Rows[i]["PointId"].ToString(), out var m) && m != scd.PointId)
                        {
                            resultDT.Rows.RemoveAt(i);
                            i--;
                        }
                    }
                }
                else
                {
                    // A table with no columns is queried again by point and task alone, which
                    // drops the cycle range.
                    res = mbll.ExecuteDt(s => s.PointId == scd.PointId && s.TaskId == TaskId, out resultDT);
                }
            }
            if (scd.ByStationId)
            {
                //进一步筛选
                if (resultDT.Columns.Count > 0)
                {
                    for (int i = 0; i < resultDT.Rows.Count; i++)
                    {
                        //此处null会自动返回false
                        if (int.TryParse(resultDT.Rows[i]["StationId"].ToString(), out var m) && m != scd.StationId)
                        {
                            resultDT.Rows.RemoveAt(i);
                            i--;
                        }
                    }
                }
                else
                {
                    // Likewise by station and task, ignoring the cycle range and any point filter
                    // already applied.
                    res = mbll.ExecuteDt(c => c.StationId == scd.StationId && c.TaskId == TaskId, out resultDT);
                }
            }
            // The result reflects the last database query; in-memory row removal does not change
            // it.
            return res;
        }

        public List<long> GetCpids()
        {
            var studyStationBLL = new StudyPointBLL(CurrentProject.DBName);
            // Returns the distinct IDs of study points flagged as control points, with no task or
            // cycle filter.
            studyStationBLL.SelectDistinct<long>(t => t.ID, t => t.IsControlPoint == true, out var cpids);
            return cpids;
        }

        #region IRefresh
        /// <summary>
        /// 该视图的刷新逻辑
        /// </summary>
        /// <returns></returns>
        public async Task<bool> Refresh()
        {
            // Refreshing is a full reload through GetDt, reporting only whether it succeeded.
            var res = await GetDt();
            return res.IsSuccess;
        }
        #endregion

        public ObservableRangeCollection<OriginalData> OriginalDataList { get; } = new ObservableRangeCollection<OriginalData>();

        public MsDataBLL(IStudyPointProvider studyPointProvider) : base()
        {
            StudyPointProvider = studyPointProvider;
            // The export settings are built over the observation model's properties.
            OutputSettingBLL = new OutputSettingBLL(typeof(OriginalData));
            var displayOrder =
                new List<string>() {
                    FormatHelper.GetWord("Peroid"),
                    FormatHelper.GetWord("Round"),
                    FormatHelper.GetWord("StationName"),
                    FormatHelper.GetWord("PointName"),
                    FormatHelper.GetWord("HarMeasurementDMS"),
                    FormatHelper.GetWord("MeasureVarDMS"),
                    FormatHelper.GetWord("SlopeDistanceHeader"),
                    FormatHelper.GetWord("MeasureTime"), };

            // Each localized header in displayOrder is looked up by display name among the
            // unchosen properties and moved to the chosen list, so export columns follow that
            // order.
            var allCols = OutputSettingBLL.UnChoseProp.ToList();
            foreach (var item in displayOrder)
            {
                OutputSettingBLL.SelectedUnChoseProp = allCols.Find(f => f.DisplayName == item);
                OutputSettingBLL.AddProp();
            }
            OutputSettingBLL.OutputHeader = true;
        }

        public void Output()
        {
            // Exports the current view, so any search filter applied to Dt is reflected in the
            // output.
            OutputSettingBLL.Invoke(Dt);
        }

        public OutputSettingBLL OutputSettingBLL { get; private set; }

        /// <summary>
        /// Aliases that expose the base class's project and maximum cycle under these names.
        /// </summary>
        public TMOSProject SelectProj { get => CurrentProject; set => CurrentProject = value; }
        public int TheMaxCYC { get => TheMaxCyc; set => TheMaxCyc = value; }

        /// <summary>
        /// 自动补全后重新处理
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="TMOSTask"></param>
        /// <param name="SelectedCyc"></param>
        /// <param name="msgBroadCast">消息传递</param>
        /// <returns></returns>
        public static async Task ReCalSendSuppend(TMOSProject TMOSProject, TMOSTask TMOSTask, int SelectedCyc, Action<string> msgBroadCast, CancellationToken token)
        {
            var orgldbll = new OriginalDataBLL(TMOSProject.DBName);
            var taskId = TMOSTask.ID;
            // Rows with SuppleFromId other than -1 in this cycle are deleted and exclusion flags
            // are reset before reprocessing, so the handler starts from unflagged rows.
            orgldbll.Delete(s => s.SuppleFromId != -1L && s.CYC == SelectedCyc && s.TaskId == taskId);
            orgldbll.Update(s => s.IsExcluded, false, s => s.CYC == SelectedCyc && s.TaskId == taskId);
            // The stored task is reloaded so its current setting name is used; the passed task is
            // the fallback when lookup fails.
            if (!new TMOSTaskBLL(TMOSProject.DBName).GetModel(t => t.ID == taskId, out var task))
            {
                task = TMOSTask;
            }
            var frmbll = new MsBLL.AfterMsOneCycHandler(task, TMOSProject);
            frmbll.OnCheckAndExcludeCp += (
                p,
                t,
                cyc,
                PointdOrglds) =>
                {
                    // Reports the names of the control points excluded by the check, joined with
                    // commas.
                    msgBroadCast(FormatHelper.GetFormatString("Abolish_suspected_mobility_control_point_format"
                        , string.Join(",", PointdOrglds.Select(s => s.POINT_NAME))));
                };
            frmbll.OnCycCulFail += (
                p,
                t,
                cyc,
                re) => {
                    // Only the localized header is sent; the failure detail passed to the handler
                    // is not included.
                    const string msg = "Cycle_statistics_failed_header";
                    var msgType = FormatHelper.GetWord(msg);
                    msgBroadCast(msgType);
                };
            frmbll.OnImportanceMsgBroadCast += (
                p,
                t,
                cyc,
                msg) => {
                    msgBroadCast(msg);
                };
            frmbll.MsgBroadCastEvent += (msg, sss) => {
                msgBroadCast(msg);
            };
            var settingName = task.SettingName;
            // A task whose setting name is not found runs with a default-constructed setting.
            if (!new TMOSSettingBLL(TMOSProject.DBName).GetModel(t => t.Name == settingName, out var setting))
            {
                setting = new TMOSSetting();
            }
            // Processes the whole cycle with the given setting, observing the cancellation token.
            await frmbll.HandleWholeNewCycDatasAsync(SelectedCyc, setting, token);
        }
    }
}

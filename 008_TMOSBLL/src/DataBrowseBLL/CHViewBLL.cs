/*
 * Browses, recalculates and marks per-round observation statistics for one selected project and
 * task, and derives point displacements between cycles. Assigning SelectProj creates the shared
 * CHbll and spbll managers, so it must come before any other call. SetTask loads control point ids
 * and clears the caches. Refresh reads stored rounds for the SelectMinCyc to SelectMaxCyc range
 * into ChTable, whose setter adds selection and point-type columns. Delete and mark operations set
 * IsDeleted on stored rows and then reload. ReCulCyc rebuilds round statistics from original data
 * in parallel batches and then computes displacements against the last and base cycles, with
 * chsBuffers, guarded by bufferLocker, caching per-cycle statistics between these steps.
 */
using FreeSql.DataAnnotations;
using FreeSqlEx;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;

using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;

using AlveTix;
using AlveTix.OtherModel;

using System.Threading.Tasks;

using TsControl.Model;

using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod;

using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    /// <summary>
    /// Instance state is tied to one project and one task at a time. Methods that touch CHbll or
    /// spbll need SelectProj to have been assigned first, because those managers are created only
    /// in the SelectProj setter.
    /// </summary>
    public class CHViewBLL : MsgBroadcaster, INotifyPropertyChanged, IRefresh,
        ISuspectMovePointProvider
    {
        /// <summary>
        /// Holds the selected points that have original data in the current task, all marked
        /// IsChoosed at load; only chosen ones pass into SelectedStationChs.
        /// </summary>
        public ObservableRangeCollection<SelectedPoint> SelectPoints { get; } = new ObservableRangeCollection<SelectedPoint>();
        /// <summary>
        /// Holds every selected point flagged as a station, including stations without data in the
        /// current task.
        /// </summary>
        public ObservableRangeCollection<SelectedPoint> Stations { get; } = new ObservableRangeCollection<SelectedPoint>();
        /// <summary>
        /// Holds the averaged rows of the browsed station, in the order of SelectPoints, and is
        /// rebuilt by UpdateSelectedStationChs.
        /// </summary>
        public ObservableRangeCollection<ch> SelectedStationChs { get; } = new ObservableRangeCollection<ch>();

        /// <summary>
        /// Writing the field directly skips the rebuild in the property setter; UpdateSelectPoints
        /// uses this to force a reload.
        /// </summary>
        private int selectBrowseCyc = 0;
        public int SelectBrowseCyc
        {
            get => selectBrowseCyc;
            set
            {
                // An unchanged cycle returns before anything is rebuilt, which is why
                // UpdateSelectPoints first sets the field to -1.
                if (value == selectBrowseCyc) return;
                selectBrowseCyc = value;
                risPropertyChanged(nameof(SelectBrowseCyc));
                // Ches is emptied before the query. On a failed query or an empty cycle the setter
                // returns below, so SelectedStationChs keeps its previous rows until it is next
                // rebuilt.
                Ches.Clear();
                // A new manager is built for each cycle change and reads the nested ch class,
                // which maps only the columns needed for browsing.
                BaseDbManager<ch> db = new BaseDbManager<ch>(SelectProj.DBName, DBSetting.GetSetting());
                // Task id and cycle are copied into locals so the query filter uses fixed values
                // taken now.
                var tid = Task.ID;
                var cyc = value;
                if (!db.List(t=>t.TaskId == tid && t.CYC == cyc, out List<ch> chs))
                    return;
                if (chs.Count == 0) return;
                var i = 0;
                //按测站分组
                foreach (var stch in chs.GroupBy(t => t.StationId))
                {
                    i++;
                    //再按棱镜分组
                    foreach (var pch in stch.GroupBy(t => t.PointId))
                    {
                        // Builds one summary row per station and prism pair. Each measure is the
                        // mean of absolute values over that pair's rounds in the cycle, so DoubleC
                        // values 2 and -4 give 3. Name, ids, cycle and task come from the pair's
                        // first record.
                        Ches.Add(new ch()
                        {
                            POINT_NAME = pch.First().POINT_NAME,
                            PointId = pch.First().PointId,
                            DoubleC = pch.Average(t => Math.Abs(t.DoubleC)),
                            IndexError = pch.Average(t => Math.Abs(t.IndexError)),
                            dSD = pch.Average(t => Math.Abs(t.dSD)),
                            StationId = pch.First().StationId,
                            CYC = pch.First().CYC,
                            TaskId = pch.First().TaskId,
                            dAvgHar = pch.Average(t => Math.Abs(t.dAvgHar)),
                        });
                    }
                }
                // When no station is selected yet, the first station is chosen and its setter
                // rebuilds the station rows. Otherwise they are rebuilt directly. Stations.First()
                // needs at least one station, and UpdateSelectPoints fills Stations before it sets
                // the cycle.
                if (SelectBrowseStation == null)
                {
                    SelectBrowseStation = Stations.First();
                }
                else UpdateSelectedStationChs();
            }
        }

        private SelectedPoint selectBrowseStation;
        public SelectedPoint SelectBrowseStation
        {
            get => selectBrowseStation;
            set
            {
                // The setter does not compare values, so every assignment, including the same
                // station, raises the change and rebuilds SelectedStationChs.
                selectBrowseStation = value;
                risPropertyChanged(nameof(SelectBrowseStation));
                UpdateSelectedStationChs();
            }
        }

        /// <summary>
        /// 构造测量数据使用的控制点id和可抑制棱镜点id
        /// </summary>
        public void UpdateSelectPoints()
        {
            // Both collections are rebuilt from scratch on each call.
            SelectPoints.Clear();
            Stations.Clear();
            List<long> pids = new List<long>();
            OriginalDataBLL db = new OriginalDataBLL(SelectProj.DBName) { MsgBroadCast = risMsgBroadCast };
            var taskId = Task.ID;
            // Collects the distinct prism ids that have original data in the current task.
            db.SelectDistinct(P => P.PointId, P => P.TaskId == taskId, out pids);
            SelectedPointBLL selbll = new SelectedPointBLL(SelectProj.DBName);
            List<SelectedPoint> selPs = new List<SelectedPoint>();
            selbll.ListAll(out selPs);
            foreach (var p in selPs)
            {
                // Stations are taken from the full list before it is filtered by data, so a
                // station appears even without measurements.
                if (p.IsStation)
                {
                    Stations.Add(p);
                }
            }
            // Keeps only points with original data in this task. pids is a list, so each Contains
            // check is a linear scan.
            selPs.RemoveAll(p => !pids.Contains(p.ID));
            selPs.ForEach(t => t.IsChoosed = true);
            SelectPoints.AddRange(selPs);
            // Changing the cycle rebuilds Ches. The stored cycle is reset first so Ches is also
            // rebuilt when the value equals the current cycle.
            selectBrowseCyc = -1;
            // The browsed cycle becomes TheMaxCYC, so SetTheMaxCYC should be called before this
            // method for the newest cycle to be shown.
            SelectBrowseCyc = TheMaxCYC;
        }

        /// <summary>
        /// Raised after every rebuild of SelectedStationChs, including when the rebuild leaves it
        /// empty.
        /// </summary>
        public event Action OnSelectedStationChsUpdate;

        /// <summary>
        /// 根据SelectBrowseStation更新SelectedStationChs 
        /// </summary>
        public void UpdateSelectedStationChs()
        {
            // The collection is cleared unconditionally, so a null station or an empty Ches leaves
            // it empty and still raises the event.
            SelectedStationChs.Clear();
            if (SelectBrowseStation != null && Ches.Count > 0)
            {
                // This is a deferred query, so it is re-run against Ches for each chosen point
                // below.
                var thestch = Ches.Where(t => t.StationId == SelectBrowseStation.ID);
                var selectPatchs = SelectPoints.Where(t => t.IsChoosed);
                foreach (var selectPatch in selectPatchs)
                {
                    // Takes the first summary row at this station for each chosen point. Chosen
                    // points not observed from the station are skipped, and the order follows
                    // SelectPoints.
                    var thech = thestch.FirstOrDefault(t => t.PointId == selectPatch.ID);
                    if (thech != null)
                        SelectedStationChs.Add(thech);
                }
            }
            OnSelectedStationChsUpdate?.Invoke();
        }

        /// <summary>
        /// Holds summary rows for all stations in the browsed cycle, one per station and prism
        /// pair, filled by the SelectBrowseCyc setter.
        /// </summary>
        List<ch> Ches { get; } = new List<ch>();

        /// <summary>
        /// Caches the project's study points. GetStuyPoints loads the cache lazily, and SetTask
        /// clears it.
        /// </summary>
        private List<StudyPoint> StudyPoints { get; } = new List<StudyPoint>();
        /// <summary>
        /// Holds the ids of study points flagged IsControlPoint, reloaded by cnv when a task is
        /// set.
        /// </summary>
        private List<long> cpIds { get; } = new List<long>();

        /// <summary>
        /// 获取测量点集，适应性获取对应项目的测量点集
        /// </summary>
        /// <returns></returns>
        public List<StudyPoint> GetStuyPoints()
        {
            // The cache is loaded only while it is empty, so a project with no study points
            // queries again on every call. Loaded objects are shared, and SetAsControlPoint edits
            // them in place.
            if (StudyPoints.Count == 0)
            {
                new StudyPointBLL(SelectProj.DBName).ListAll(out List<StudyPoint> sps);
                StudyPoints.AddRange(sps);
            }
            return StudyPoints;
        }

        public List<long> CpIds => cpIds; 

        /// <summary>
        /// Sets the inclusive cycle range that Refresh loads and that the ChTable setter tags.
        /// </summary>
        public int SelectMinCyc { get; set; } = 1;
        public int SelectMaxCyc { get; set; } = 10;
        /// <summary>
        /// Sets the cycle whose round averages UpdateSpHVSD writes into study points. Setting
        /// TheMaxCYC overwrites this value.
        /// </summary>
        public int SelectUpdateSpCyc { get; set; } = 1;

        private TMOS_DAL.MODEL.TMOSTask task;
        public TMOS_DAL.MODEL.TMOSTask Task
        {
            get => task;
            private set
            {
                if (value == null)
                {
                    ChTable = null;
                }
                else
                {
                    // An equal task returns without raising the change notification.
                    if (value.Equals(task)) return;
                    task = value;
                    risPropertyChanged(nameof(Task));
                }
            }
        }

        #region ChTable
        /// <summary>
        /// Lists the columns shown by the view, in display order. It includes Choose, which the
        /// ChTable setter adds.
        /// </summary>
        public static List<string> ChTableDisplayColumns { get; } = new List<string>() { "Choose", "StationName", "CYC", "CH", "POINT_NAME", "AvgHar", "Azimuth", "DoubleC", "IndexError", "AvgVar", "dSD", "dAvgSD", "dSdToSp", "Time", };

        private System.Data.DataTable chTable;
        public DataTable ChTable
        {
            get => chTable;
            set
            {
                // A null value is ignored and the current table stays in place.
                if (value == null) return;
                // The extra columns are added to the table returned by ChBLL.Clone, and that table
                // is stored.
                chTable = ChBLL.Clone(value);
                // A table without columns is stored as is, with no notification raised.
                if (chTable.Columns.Count < 1) return;
                // Choose is moved to the first position. IsControlPoint and IsPublicPoint are
                // appended at the end.
                chTable.Columns.Add("Choose", typeof(bool));
                chTable.Columns["Choose"].SetOrdinal(0);
                chTable.Columns["Choose"].Caption = FormatHelper.GetWord("Choose");
                chTable.Columns.Add("IsControlPoint", typeof(bool));
                chTable.Columns.Add("IsPublicPoint", typeof(bool));
                // Tags rows cycle by cycle over the inclusive SelectMinCyc to SelectMaxCyc range.
                // Rows whose CYC lies outside it keep DBNull in all three added columns. Each
                // cycle scans every row twice, so the cost grows with rows times cycles.
                for (int cyc = SelectMinCyc; cyc <= SelectMaxCyc; cyc++)
                {
                    // Maps each prism id to the distinct station ids that observed it in the
                    // current cycle.
                    Dictionary<long, List<long>> tDictionary = new Dictionary<long, List<long>>();
                    for (int i = 0; i < chTable.Rows.Count; i++)
                    {
                        var c = Convert.ToInt32(chTable.Rows[i]["CYC"]);
                        if (c != cyc) continue;
                        chTable.Rows[i]["IsControlPoint"] = (cpIds.Contains(Convert.ToInt32(value.Rows[i]["PointId"])));
                        chTable.Rows[i]["Choose"] = false;
                        var sid = Convert.ToInt64(chTable.Rows[i]["StationId"]);
                        var pid = Convert.ToInt64(chTable.Rows[i]["PointId"]);
                        // The first station seen for a prism starts its list. Later stations are
                        // added only once each.
                        if (!tDictionary.ContainsKey(pid))
                        {
                            var list = new List<long>();
                            list.Add(sid);
                            tDictionary.Add(pid, list);
                        }
                        else
                        {
                            if (!tDictionary[pid].Contains(sid))
                            {
                                tDictionary[pid].Add(sid);
                            }
                        }
                    }
                    // A prism seen from more than one station in the cycle is a public point. If
                    // point 7 is seen from stations 1 and 2, its list is {1, 2} with count 2, so
                    // its rows are flagged. Ids is deferred and is re-evaluated on each Contains
                    // call.
                    var Ids = tDictionary.Where(s => s.Value.Count > 1).Select(s => s.Key);
                    for (int i = 0; i < chTable.Rows.Count; i++)
                    {
                        var c = Convert.ToInt32(chTable.Rows[i]["CYC"]);
                        if (c != cyc) continue;
                        var pid = Convert.ToInt64(chTable.Rows[i]["PointId"]);
                        if (Ids.Contains(pid))
                        {
                            // Only true is written. Rows of single-station prisms keep DBNull in
                            // IsPublicPoint rather than false.
                            chTable.Rows[i]["IsPublicPoint"] = true;
                        }
                    }
                }
                // The notification is raised once, after every cycle in the range has been tagged.
                risPropertyChanged(nameof(ChTable));
            }
        }

        /// <summary>
        /// ChTable is replaced only when the search succeeds. The out variable shares the
        /// property's name, which is why the assignment goes through this.
        /// </summary>
        public void Search(SearchCondition sh)
        {
            if (CHbll.Search(sh, out DataTable ChTable))
                this.ChTable = ChTable;
        }
        #endregion

        #region 保存方,计算方

        /// <summary>
        /// Created in the SelectProj setter with the message broadcaster attached, and shared by
        /// the instance methods.
        /// </summary>
        ChBLL CHbll;
        StudyPointBLL spbll;

        #region 删除
        /// <summary>
        /// Collects the chosen rows of the displayed table and soft-deletes them by their ID
        /// column.
        /// </summary>
        public void DeleteSelectData()
        {
            if (ChTable == null) return;
            var rows = new List<DataRow>();
            for (int i = 0; i < ChTable.Rows.Count; i++)
            {
                // Rows with a null Choose, which happens outside the cycle range handled in the
                // ChTable setter, count as not chosen.
                if (true.Equals(ChTable.Rows[i]["Choose"]))
                    rows.Add(ChTable.Rows[i]);
            }
            DeleteSelectData(rows);
        }

        /// <summary>
        /// Only items with Choose set are deleted, identified by their ID.
        /// </summary>
        public void DeleteSelectData(List<TMOS_DAL.MODEL.Ch> rows)
        {
            deleteSelectedData(rows.Where(t => t.Choose).Select(t => t.ID).ToList());
        }

        /// <summary>
        /// Every row must hold an ID value, because Convert.ToInt64 throws on DBNull.
        /// </summary>
        public void DeleteSelectData(List<DataRow> rows)
        {
            List<long> ids = new List<long>();
            foreach (var row in rows)
            {
                ids.Add(Convert.ToInt64(row["ID"]));
            }
            deleteSelectedData(ids);
        }

        /// <summary>
        /// 删除测回数据
        /// </summary>
        /// <param name="DelInfos"></param>
        private void deleteSelectedData(List<long> DelInfos)
        {
            // An empty selection only broadcasts a notice and touches no data.
            if (DelInfos.Count < 1)
                risMsgBroadCast(FormatHelper.GetWord("NoDatasChoosed"));
            else
            {
                // Marks the rows deleted synchronously on the calling thread and then reloads the
                // table. Refresh finishes before it returns, because it hands back an
                // already-completed task.
                DeleteChData(new DeleteParam() { TaskID = Task.ID, DelInfos = DelInfos, DB = SelectProj.DBName });
                Refresh();
            }
        }

        /// <summary>
        /// Bundles the database name, task id and row ids that DeleteChData reads after casting its
        /// object parameter.
        /// </summary>
        protected class DeleteParam
        {
            public string DB { get; set; }
            public List<long> DelInfos { get; set; }
            public long TaskID { get; set; }
        }

        #endregion

        // 标记其和对应的遗标点的数据
        public List<TMOS_DAL.MODEL.CalcalationIgnoreDataSetting> AddCalcalationIgnoreDataSetting(List<TMOS_DAL.MODEL.Ch> chs)
        {
            // Loads the task's existing ignore settings and fills in their names. For each chosen
            // round it then marks every stored round of that station and prism pair as deleted,
            // and adds ignore settings for pairs not yet covered. The current list of settings is
            // returned.
            var taskId = Task.ID;
            CalcalationIgnoreDataSettingBLL ciDataSettingBLL = new CalcalationIgnoreDataSettingBLL(SelectProj.DBName) { MsgBroadCast = risMsgBroadCast };
            // The list call's return value is not checked, and cids is used directly afterwards.
            ciDataSettingBLL.List(t => t.TaskId == taskId, out List<TMOS_DAL.MODEL.CalcalationIgnoreDataSetting> cids);
            TMOSDbManager<PointId> PointDB = new TMOSDbManager<PointId>(SelectProj.DBName);
            // Names are looked up by id in the PointId table; a prism id gives PointName and a
            // station id gives StationName.
            if (PointDB.ListAll(out List<PointId> Ps))
                foreach (var c in cids)
                {
                    var point = Ps.FirstOrDefault(t => t.ID == c.PointId);
                    if (point != null) c.PointName = point.POINT_NAME;
                    var st = Ps.FirstOrDefault(t => t.ID == c.StationId);
                    if (st != null) c.StationName = st.POINT_NAME;
                }
            // Without a loaded table, nothing is marked or added, and only the existing settings
            // are returned.
            if (ChTable != null)
            {
                var rows = chs.Where(t => t.Choose).ToList();
                // Marking runs on a background task that is not awaited, so the method can return
                // before every update is done. The filter has no cycle condition, so all cycles of
                // the pair are marked, and progress is reported per pair.
                System.Threading.Tasks.Task.Run(() =>
                {
                    int i = 1;
                    foreach (var row in rows)
                    {
                        var pid = row.PointId;
                        var stid = row.StationId;
                        CHbll.Update(t => t.IsDeleted, true, t => t.PointId == pid && t.StationId == stid && t.TaskId == taskId);
                        risDisProcess(rows.Count, i++, FormatHelper.GetWord("Marking_Round_statistics_data"));
                    }
                });
                foreach (var row in rows)
                {
                    var pid = row.PointId;
                    var stid = row.StationId;
                    // A pair that already has a setting is skipped, so repeated calls add no
                    // duplicates.
                    var c = cids.FirstOrDefault(t => t.StationId == stid && t.PointId == pid);
                    if (c != null)
                        continue;
                    var cid = new TMOS_DAL.MODEL.CalcalationIgnoreDataSetting() { TaskId = taskId, PointId = pid, StationId = stid };
                    var point = Ps.FirstOrDefault(t => t.ID == pid);
                    if (point != null)
                        cid.PointName = point.POINT_NAME;
                    var st = Ps.FirstOrDefault(t => t.ID == stid);
                    if (st != null)
                        cid.StationName = st.POINT_NAME;
                    // The first failed insert returns at once, without the completion message.
                    // Settings added before the failure are already in the returned list.
                    if (ciDataSettingBLL.Add(cid))
                    {
                        cids.Add(cid);
                    }
                    else return cids;
                }
                risMsgBroadCast(FormatHelper.GetWord("Marking_completed_need_to_recalculate_measurement_statistics"));
            }
            return cids;
        }


        /// <summary>
        /// Works like the list overload, but takes the chosen rows from the displayed ChTable and
        /// reads their ids from the PointId and StationId columns.
        /// </summary>
        public List<CalcalationIgnoreDataSetting> AddCalcalationIgnoreDataSetting()
        {
            var taskId = Task.ID;
            CalcalationIgnoreDataSettingBLL ciDataSettingBLL = new CalcalationIgnoreDataSettingBLL(SelectProj.DBName) { MsgBroadCast = risMsgBroadCast };
            ciDataSettingBLL.List(t => t.TaskId == taskId, out List<CalcalationIgnoreDataSetting> cids);
            TMOSDbManager<PointId> PointDB = new TMOSDbManager<PointId>(SelectProj.DBName);
            if (PointDB.ListAll(out List<PointId> Ps))
                foreach (var c in cids)
                {
                    var point = Ps.FirstOrDefault(t => t.ID == c.PointId);
                    if (point != null) c.PointName = point.POINT_NAME;
                    var st = Ps.FirstOrDefault(t => t.ID == c.StationId);
                    if (st != null) c.StationName = st.POINT_NAME;
                }
            if (ChTable != null)
            {
                var rows = new List<DataRow>();
                for (int i = 0; i < ChTable.Rows.Count; i++)
                {
                    // Uses the same Choose rule as DeleteSelectData: DBNull or false counts as not
                    // chosen.
                    if (true.Equals(ChTable.Rows[i]["Choose"]))
                        rows.Add(ChTable.Rows[i]);
                }
                System.Threading.Tasks.Task.Run(() =>
                {
                    int i = 1;
                    foreach (var row in rows)
                    {
                        var pid = Convert.ToInt64(row["PointId"]);
                        var stid = Convert.ToInt64(row["StationId"]);
                        CHbll.Update(t => t.IsDeleted, true, t => t.PointId == pid && t.StationId == stid && t.TaskId == taskId);
                        risDisProcess(rows.Count, i++, FormatHelper.GetWord("ExecutingMarkRoundData"));
                    }
                });
                foreach (var row in rows)
                {
                    var pid = Convert.ToInt64(row["PointId"]);
                    var stid = Convert.ToInt64(row["StationId"]);
                    var c = cids.FirstOrDefault(t => t.StationId == stid && t.PointId == pid);
                    if (c != null)
                        continue;
                    var cid = new TMOS_DAL.MODEL.CalcalationIgnoreDataSetting() { TaskId = taskId, PointId = pid, StationId = stid };
                    var point = Ps.FirstOrDefault(t => t.ID == pid);
                    if (point != null)
                        cid.PointName = point.POINT_NAME;
                    var st = Ps.FirstOrDefault(t => t.ID == stid);
                    if (st != null)
                        cid.StationName = st.POINT_NAME;
                    if (ciDataSettingBLL.Add(cid))
                    {
                        cids.Add(cid);
                    }
                    else return cids;
                }
                // The message is broadcast after all new settings are inserted, while the
                // background marking may still be running.
                risMsgBroadCast(FormatHelper.GetWord("MarkRoundDataTips"));
            }
            return cids;
        }


        /// <summary>
        /// 设置从平差界面确认的控制点为study表中的控制点
        /// </summary>
        public void SetAsControlPoint()
        {
            // Matches chosen table rows to cached study points by POINT_NAME, not by id. Each
            // match gets both control flags set and is saved, and the cache objects change in
            // place. ChTable must already be loaded.
            var sps = GetStuyPoints();
            for (int i = 0; i < ChTable.Rows.Count; i++)
                if (true.Equals(ChTable.Rows[i]["Choose"]))
                {
                    var point = sps.FirstOrDefault(t => t.POINT_NAME == ChTable.Rows[i]["POINT_NAME"].ToString());
                    if (point != null)
                    {
                        point.IsControlPoint = true;
                        point.IsVerControlPoint = true;
                        spbll.Update(point);
                    }
                }
            // Reloads the table afterwards. Only the refresh re-tags rows; cpIds is not reloaded
            // here.
            Refresh();
        }

        /// <summary>
        /// 设置从平差界面确认的控制点为study表中的控制点
        /// </summary>
        public void SetAsControlPoint(List<TMOS_DAL.MODEL.Ch> chs)
        {
            // This overload matches by prism id, uses every item passed without checking Choose,
            // and does not refresh the table.
            var sps = GetStuyPoints();
            foreach(var ch in chs)
            {
                var point = sps.FirstOrDefault(t => t.ID == ch.PointId);
                if (point != null)
                {
                    point.IsControlPoint = true;
                    point.IsVerControlPoint = true;
                    spbll.Update(point);
                }
            }
        }

        /// <summary>
        /// Runs synchronously on the caller's thread with its own manager. It performs one update
        /// per id and reports progress each time, and afterwards broadcasts the total count.
        /// </summary>
        private void DeleteChData(object Up)
        {
            var param = Up as DeleteParam;
            var taskId = param.TaskID;
            var ChBLL = new ChBLL(param.DB) { MsgBroadCast = risMsgBroadCast };
            int i = 1;
            foreach (var ch in param.DelInfos)
            {
                // This is a soft delete: rows stay in the table with IsDeleted set to true.
                ChBLL.Update(t => t.IsDeleted, true, s => s.ID == ch);
                risDisProcess(param.DelInfos.Count, i++, FormatHelper.GetWord("ExecutingDeleteRoundData"));
            }
            risMsgBroadCast(FormatHelper.GetFormatString("DeleteRoundDataTipsFormat",param.DelInfos.Count));
        }

        /// <summary>
        /// Runs in order: optional removal of cycle records, recalculation on a pool thread, then a
        /// reload of the displayed table.
        /// </summary>
        public async Task ReCulCycAndReSearch(List<int> selectCYCs, bool isDeleteCycData)
        {
            if (isDeleteCycData)
            {
                // Passes the current project and the Task property, so both must already be set.
                await DeleteCycDataAsync(selectCYCs, SelectProj, Task);
            }
            
            await System.Threading.Tasks.Task.Run(()=>
            {
                ReCulCyc(selectCYCs);
            });
            await Refresh();

        }

        /// <summary>
        /// 重新计算期数
        /// </summary>
        /// <param name="selectCYCs"></param>
        /// <returns></returns>
        public CommonExecuteResult<List<Ch>> ReCulCyc(List<int> selectCYCs)
        {
            // Clears the caches so statistics from an earlier run are not reused. Displacement
            // calculation during this run refills them.
            this.chsBuffers.Clear();
            this.baseCycs.Clear();
            CommonExecuteResult<List<Ch>> res = new CommonExecuteResult<List<Ch>>();
            // Each validation failure returns a result with IsSuccess false and InnerException
            // set, before anything is deleted.
            if (SelectProj == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectMustBeSelected"));
                return res;
            }
            if (Task == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("TaskMustBeSelected"));
                return res;
            }
            if (selectCYCs.Count < 1)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("PeriodMustBeSelected"));
                return res;
            }
            // res.Content refers to this same list, so rows added later by the batches appear in
            // the returned result.
            var chs = new List<Ch>(2000);
            res.Content = chs;
            res.IsSuccess = true;

            risDisProcess(10, 1, FormatHelper.GetWord("ExecutingCulRoundData"));

            var project = SelectProj;
            var task = Task;
            var taskId = Task.ID;
            // Study points and ignore settings are loaded once and shared by all cycle tasks.
            new StudyPointBLL(project.DBName).ListAll(out List<StudyPoint> Sps);
            new CalcalationIgnoreDataSettingBLL(project.DBName).List(t => t.TaskId == taskId, out List<CalcalationIgnoreDataSetting> cids);

            var tasks = new List<Task<CommonExecuteResult<List<Ch>>>>(20);

            var CHBLL = new ChBLL(project.DBName);//消息广播调用了播发指针，导致无法执行并行操作，故新建实例，此处会影响数据库连接数量。
            var QlyBLL = new ChDtQlyStcBLL(project.DBName);//消息广播调用了播发指针，导致无法执行并行操作，故新建实例，此处会影响数据库连接数量。
            var DVdBLL = new PointDvdBLL(project.DBName);

            //当全是期删除时，一次性删除所有数据，加快进度，否则单个依次执行。
            var isAllAfterSearch = true;
            // Checks whether the selected cycles ascend by exactly one. [3,4,5] stays true, while
            // [3,5] or [5,4] become false. A single cycle counts as contiguous.
            for (int i = 1; i < selectCYCs.Count; i++)
            {
                if (selectCYCs[i] - selectCYCs[i - 1] != 1)
                {
                    isAllAfterSearch = false;
                    break;
                }
            }
            // A contiguous selection deletes round, quality and displacement rows for the whole
            // range in one call each. Otherwise each cycle task deletes its own rows through
            // deleteFirst.
            if (isAllAfterSearch)
            {
                var minCyc = selectCYCs.Min();
                var maxCyc = selectCYCs.Max();
                var tid = task.ID;
                CHBLL.Delete(m => m.CYC >= minCyc && m.CYC <= maxCyc && m.TaskId == tid);
                QlyBLL.Delete(m => m.CYC >= minCyc && m.CYC <= maxCyc && m.TaskId == tid);
                DVdBLL.Delete(m => m.CYC >= minCyc && m.CYC <= maxCyc && m.TaskId == tid);
            }
            // The index advances only when a task is queued. Once ten tasks are pending, the batch
            // is drained before more are queued, so 25 cycles run as batches of 10, 10 and 5.
            for (var i = 0; i < selectCYCs.Count; )
            {
                if (tasks.Count < 10)
                {
                    // calQuality is false, so this path writes no quality statistics rows.
                    tasks.Add(CalAndChSaveAsync(project, task, Sps, selectCYCs[i], cids,false, !isAllAfterSearch));
                    i++;
                }
                else
                {
                    chs.AddRange(handleTask(tasks));
                    risDisProcess(selectCYCs.Count, i + 1, FormatHelper.GetWord("ExecutingCulRoundData"));
                    tasks.Clear();
                }
                
            }
            // Drains the last, possibly partial, batch. An empty list simply returns no rows.
            chs.AddRange(handleTask(tasks));
            tasks.Clear();
            risDisProcess(1, 1, FormatHelper.GetWord("ExecutingCulRoundData"));

            return res;
        }

        /// <summary>
        /// Waits on each cycle task in order by blocking on Result. Failed or empty cycles are
        /// skipped. For the rest, displacement calculation starts, and the method waits for all of
        /// it before returning the combined rows.
        /// </summary>
        private List<Ch> handleTask(List<Task<CommonExecuteResult<List<Ch>>>> tasks)
        {
            var chs = new List<Ch>(200);
            var taskcals = new List<Task>(tasks.Count);
            foreach (var task in tasks)
            {
                var res = task.Result;
                if (!res.IsSuccess || res.Content.Count == 0)
                {
                    continue;
                }
                chs.AddRange(res.Content);

                // ReCaldVDAndSaveAsync takes the cycle number from the first row of each cycle's
                // list.
                taskcals.Add(ReCaldVDAndSaveAsync(res.Content));
            }
            System.Threading.Tasks.Task.WaitAll(taskcals.ToArray());
            return chs;
        }

        /// <summary>
        /// Deletes cycle records for each selected cycle of the given task on a pool thread. The
        /// manager is built with the adjustor name taken from the current Task property.
        /// </summary>
        private async Task DeleteCycDataAsync(List<int> selectCYCs, TMOSProject pj, TMOSTask task)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                var cycbll = new CycBLL(Task.GetAdjustorName(), pj.DBName);
                foreach (var cyc in selectCYCs)
                {
                    cycbll.Delete(m => m.CYC == cyc && m.TaskId == task.ID);
                }
            });
        }

        /// <summary>
        /// 异步刷新
        /// </summary>
        /// <returns></returns>
        public Task<bool> Refresh()
        {
            // Without a task or project it returns false and runs no query. Otherwise the query
            // runs synchronously and the returned task is already complete. It reports true even
            // when the query fails, in which case ChTable is left unchanged.
            if (Task == null||SelectProj==null) return System.Threading.Tasks.Task.FromResult(false); 
            // Loads the task's stored rounds within the inclusive cycle range, ordered by
            // ascending cycle.
            if (CHbll.ExecuteDtAsc(t =>
            t.CYC >= SelectMinCyc && t.CYC <= SelectMaxCyc &&
            t.TaskId == Task.ID, t => t.CYC,
            out var chdt))
            {
                ChTable = chdt;
            }
            return System.Threading.Tasks.Task.FromResult(true);
        }

        #endregion

        #region  生成测回数据

        /// <summary>
        /// Static entry point that recalculates rounds from a set of original data. An empty set
        /// fails before any database access.
        /// </summary>
        public static CommonExecuteResult<List<Ch>> CalAndSave(List<OriginalData> originalDatas, string dBName,bool calQuality)
        {
            if (originalDatas.Count == 0)
            {
                return new CommonExecuteResult<List<Ch>>(new Exception(FormatHelper.GetWord("RawDataNotExist")));
            }

            // Study points and ignore settings are read for the task of the first record, so all
            // records are expected to share that task.
            var taskId = originalDatas[0].TaskId;
            new StudyPointBLL(dBName).ListAll(out List<StudyPoint> sps);
            new CalcalationIgnoreDataSettingBLL(dBName).List(t => t.TaskId == taskId, out List<CalcalationIgnoreDataSetting> cids);
            return CalAndSave(sps, originalDatas.Where(s => !s.IsExcluded).ToList(), cids, calQuality,dBName);
        }


        /// <summary>
        /// 计算周期统计数据
        /// </summary>
        /// <param name="project"></param>
        /// <param name="task"></param>
        /// <param name="Sps"></param>
        /// <param name="cyc"></param>
        /// <param name="calcalationIgnoreDataSettings"></param>
        /// <param name="deleteFirst"></param>
        /// <returns></returns>
        private async Task<CommonExecuteResult<List<Ch>>> CalAndChSaveAsync(
            TMOSProject project, TMOSTask task, List<StudyPoint> Sps, int cyc,
            IEnumerable<CalcalationIgnoreDataSetting> calcalationIgnoreDataSettings, bool calQuality,
            bool deleteFirst)
        {
            // Runs one cycle on a pool thread. It optionally deletes that cycle's stored rows,
            // reads all its original data, recomputes and saves the rounds, and then caches them.
            // The result is replaced inside the lambda and returned after the run.
            var res = new CommonExecuteResult<List<Ch>>();
            await System.Threading.Tasks.Task.Run(() =>
            {
                var tId = task.ID;
                if (deleteFirst)
                {
                    var chbll = new ChBLL(project.DBName);
                    var Qlybll = new ChDtQlyStcBLL(project.DBName);
                    var DVdbll = new PointDvdBLL(project.DBName);
                    chbll.Delete(m => m.CYC == cyc && m.TaskId == tId);
                    Qlybll.Delete(m => m.CYC == cyc && m.TaskId == tId);
                    DVdbll.Delete(m => m.CYC == cyc && m.TaskId == tId);
                }
                var originalBLL = new OriginalDataBLL(project.DBName);
                // Reads every original row of the cycle; excluded rows are dropped only when they
                // are passed on below.
                if (!originalBLL.List(D => D.CYC == cyc && D.TaskId == tId, out List<OriginalData> thsOrglds))
                {
                    res = new CommonExecuteResult<List<Ch>>() { InnerException = originalBLL.LastException, };
                    return;
                }
                res = CalAndSave(Sps, thsOrglds.Where(s => !s.IsExcluded).ToList(), calcalationIgnoreDataSettings,
                    calQuality,project.DBName);
                if (!res.IsSuccess) return;

                // The cache holds about twenty entries. When adding would reach 21, the earliest
                // entry whose cycle is not a recorded base cycle is removed. For example, if the
                // first two keys are base cycles, the third entry goes. If every entry is a base
                // cycle, nothing is removed.
                lock (bufferLocker)
                {
                    if (chsBuffers.Count + 1 >= 21)
                        for (int i = 0; i < chsBuffers.Count; i++)
                        {
                            if (baseCycs.Contains(chsBuffers[i].Key))
                                continue;
                            chsBuffers.RemoveAt(i);
                            break;
                        }

                    chsBuffers.Add(new KeyValuePair<int, List<Ch>>(cyc, res.Content));
                }
            });
            return res;
        }

        /// <summary>
        /// Recalculates and stores rounds for one set of original data. It derives rounds, compares
        /// distances with study points, applies ignore settings, saves everything, and optionally
        /// adds quality statistics.
        /// </summary>
        private static CommonExecuteResult<List<Ch>> CalAndSave(List<StudyPoint> studyPoints, List<OriginalData> DataSource,
            IEnumerable<CalcalationIgnoreDataSetting> calcalationIgnoreDataSettings, bool calQuality, string dbName)
        {
            CommonExecuteResult<List<Ch>> res = new CommonExecuteResult<List<Ch>>();
            if (DataSource.Count() < 1)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("MissingOriginalData"));
                return res;
            }

            // An empty calculation result is reported as a failure, and nothing is saved.
            res.Content = new ChStatisticsBLL().CulMulStChs(DataSource);

            if (res.Content.Count < 1)
            {
                res.InnerException = new Exception(FormatHelper.GetFormatString("OperationFailFormat", "CHViewBLL.CalAndSave.CulMulStChs"));
                return res;
            }

            foreach (var ch in res.Content)
            {
                var sp = studyPoints.FirstOrDefault(s => s.ID == ch.PointId);
                if (sp == null) continue;
                // dSdToSp is set only when the study point has a positive orglSd and belongs to
                // the same station. It is the absolute difference times 1000, so dAvgSD 100.0021
                // against orglSd 100.0005 gives 1.6.
                if (sp.orglSd > 0 && sp.StationId == ch.StationId)
                {
                    ch.dSdToSp = Math.Abs((ch.dAvgSD - sp.orglSd) * 1000);
                }
            }

            // Rounds of station and prism pairs listed in the ignore settings are stored already
            // flagged IsDeleted.
            foreach (var calcalationIgnoreDataSetting in calcalationIgnoreDataSettings)
            {
                foreach (var ch in res.Content
                    .Where(t => t.StationId == calcalationIgnoreDataSetting.StationId && t.PointId == calcalationIgnoreDataSetting.PointId))
                {
                    ch.IsDeleted = true;
                }
            }

            ChBLL chBLL = new ChBLL(dbName);
            // A failed insert returns a failure carrying the manager's last exception, and no
            // quality rows are written.
            if (!chBLL.AddRange(res.Content))
            {
                res.InnerException = chBLL.LastException;
                return res;
            }
            if (calQuality)
            {//质量评定用
                List<ChDtQlyStc> qECS = new ChStatisticsBLL().ChDtQlyStcStatic(res.Content);
                ChDtQlyStcBLL chDtQlyStcBLL = new ChDtQlyStcBLL(dbName);
                chDtQlyStcBLL.AddRange(qECS);
            }

            res.IsSuccess = true;
            return res;
        }

        #endregion

        #region 其它方程，切换项目，测回，基础数据

        private TMOS_DAL.MODEL.TMOSProject selectProj;
        public TMOS_DAL.MODEL.TMOSProject SelectProj
        {
            get => selectProj;
            set
            {
                // The value must not be null, because its DBName is read at once. Each assignment
                // rebinds both shared managers to the new project database.
                selectProj = value;
                var db = selectProj.DBName;
                CHbll = new ChBLL(db) { MsgBroadCast = risMsgBroadCast };
                spbll = new StudyPointBLL(db) { MsgBroadCast = risMsgBroadCast };
            }
        }

        /// <summary>
        /// 该任务的最大期数
        /// </summary>
        private int theMaxCYC = 0;
        /// <summary>
        /// Setting the highest cycle also makes it the cycle used by UpdateSpHVSD.
        /// </summary>
        public int TheMaxCYC
        {
            get => theMaxCYC;
            set
            {
                theMaxCYC = value;
                SelectUpdateSpCyc = value;
            }
        }
        /// <summary>
        /// Returns the cycles from 1 to TheMaxCYC that have no stored rounds for the task, using
        /// one existence query per cycle. A cycle whose query fails is left out of the list.
        /// </summary>
        public List<int> GetNoCalCycs()
        {
            List<int> cyc = new List<int>();
            for (int i = 1; i <= TheMaxCYC; i++)
            {
                if (CHbll.Exists(c => c.CYC == i && c.TaskId == Task.ID, out bool exists) && !exists)
                    cyc.Add(i);
                risDisProcess(TheMaxCYC, i, FormatHelper.GetWord("ExecutingSearchNotCulRoundDataPeriods"));
            }
            return cyc;
        }

        /// <summary>
        /// 由项目该期的测回数据的平均数据计算后更新study的点位平面坐标初始值
        /// </summary>
        public void UpdateSpHVSD()
        {
            // Reads the rounds of cycle SelectUpdateSpCyc, averages them per station group, and
            // writes the averages into matching study points.
            if (!CHbll.List(s => s.CYC == SelectUpdateSpCyc, out List<Ch> chs)) return;
            if (chs.Count < 1)
            {
                risMsgBroadCast($"{SelectUpdateSpCyc.ToString()}{FormatHelper.GetWord("MissingRoundData")}");
                return;
            }
            if (!spbll.ListAll(out List<StudyPoint> sps)) return;
            var avgcycs = CycStatistics.GetAvgCYCbyStGroup(chs);
            foreach (var sp in sps)
            {
                // A study point is updated only when an average matches both its own id and its
                // own station. Its initial horizontal angle, vertical angle and slope distance are
                // then replaced.
                var avgc = avgcycs.Find(c => c.PointId == sp.ID && c.StationId == sp.StationId);
                if (avgc == null) continue;
                sp.orglHar = avgc.AvgHar;
                sp.orglVar = avgc.AvgVar;
                sp.orglSd = avgc.dAvgSD;
                spbll.Update(sp);
            }
            risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));
        }

        #endregion

        #region 变化点位


        /// <summary>
        /// Reduces a round report to its distinct prism and station ids before filtering the update
        /// records.
        /// </summary>
        public static List<Csp> GetStudyPoints(List<Ch> ChReport, string db, long taskId, int cyc)
        {
            var srcPsids = ChReport.Select(m => m.PointId).Distinct();
            var srcSts = ChReport.Select(c => c.StationId).Distinct();

            return GetStudyPoints(srcPsids, srcSts, db, taskId, cyc);
        }

        /// <summary>
        /// Keeps the update records whose ID is one of the given prisms or stations. The index
        /// advances only when a record is kept, so RemoveAt does not skip the next one.
        /// </summary>
        public static List<Csp> GetStudyPoints(IEnumerable<long> psIDs, IEnumerable<long> Sts, string db, long taskId, int cyc)
        {
            StudyPointUpDateRecordBLL suprbll = new StudyPointUpDateRecordBLL(db);
            if (suprbll.ListALLSp(taskId, cyc, out List<Csp> csps))
            {
                for (int i = 0; i < csps.Count;)
                {
                    if (!psIDs.Contains(csps[i].ID) && !Sts.Contains(csps[i].ID))
                        csps.RemoveAt(i);
                    else
                        i++;
                }
            }
            return csps;
        }

        #endregion

        //读取测站点测量统计数据，取出各个棱镜的测量统计数据，并筛选出最大远算值。
        public async Task<CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>,
            List<CulCyc>>>> GetSuspectMovePointAsync(string dbName, TMOSTask task, int baseCyc, int thisCyc, bool isSearchCulCycs)
        {
            //是否已经有结果则直接检索

            if (SelectProj == null)
            {
                // A missing project or task returns a failed result with a message before any
                // query.
                return new CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>, List<CulCyc>>>()
                    .SetInnerExecption(FormatHelper.GetWord("NeedSelectProject"));
            }

            if (task == null)
            {
                return new CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>, List<CulCyc>>>()
                    .SetInnerExecption(FormatHelper.GetWord("NeedSelectTask"));
            }
            var results = new List<PointdOrgld>();
            var PointDvdBLL = new PointDvdBLL(dbName) { MsgBroadCast = risMsgBroadCast };

            var taskId = task.ID;
            // Displacement rows already stored for this base and current cycle pair are reused.
            // They are computed only when none exist.
            if (PointDvdBLL.List(
                s => s.BaseCyc == baseCyc &&
                s.CYC == thisCyc &&
                s.TaskId == taskId, out List<PointDvd> point_vds) &&
                point_vds.Count > 0)
            {
                var cbregion = new CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>, List<CulCyc>>>();
                // When requested, the result also carries per-station-group averages of stored
                // rounds, with Item2 for the base cycle and Item3 for the current one. Otherwise
                // both are null.
                if (isSearchCulCycs)
                {
                    var chBLL = CHbll;
                    chBLL.List(s => s.CYC == thisCyc && s.TaskId == taskId, out List<Ch> thsChs);
                    chBLL.List(s => s.CYC == baseCyc && s.TaskId == taskId, out List<Ch> bsChs);
                    return cbregion.SetContent(new Tuple<List<PointdOrgld>, List<CulCyc>, List<CulCyc>>(
                            point_vds.Select(t => CloneTool.Clone<PointdOrgld>(t)).ToList(),
                            CycStatistics.GetAvgCYCbyStGroup(bsChs),
                            CycStatistics.GetAvgCYCbyStGroup(thsChs)));
                }
                else return cbregion.SetContent(new Tuple<List<PointdOrgld>, List<CulCyc>, List<CulCyc>>(
                            point_vds.Select(t => CloneTool.Clone<PointdOrgld>(t)).ToList(), null, null));
            }

            //无则计算
            var reres = await ReCalAndSaveDvd(task, dbName, thisCyc, baseCyc);
            // A failed calculation broadcasts its error message. The result is returned in either
            // case.
            if (reres.IsSuccess)
            {
                return reres;
            }
            else
            {
                risMsgBroadCast(reres.ErrorMessage);
            }
            return reres;
        }

        /// <summary>
        /// Uses the current project and task, and always requests the cycle averages.
        /// </summary>
        public async Task<CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>, List<CulCyc>>>> GetSuspectMovePointAsync(int baseCyc, int thisCyc)
        {
            return 
                await GetSuspectMovePointAsync(SelectProj.DBName, Task, baseCyc, thisCyc,true);
        }

        /// <summary>
        /// Ranks movement by recomputing rounds from original data of both cycles, leaving out rows
        /// with SuppleFromId other than -1, instead of reading stored rounds. Cycle 1, or a missing
        /// project or task, gives an empty list.
        /// </summary>
        public List<MoveRank> GetMoveRanks(int baseCyc, int thisCyc)
        {
            var res = new List<MoveRank>();
            if (SelectProj == null) return res;
            if (Task == null) return res;
            if (thisCyc == 1) return res;
            var orglBLL = new OriginalDataBLL(SelectProj.DBName);
            var taskId = task.ID;
            if (!orglBLL.List(s => s.CYC == thisCyc && s.TaskId == taskId &&s.SuppleFromId == -1,out List<OriginalData> thisorgls))
                return res;
            if (!orglBLL.List(s => s.CYC == baseCyc && s.TaskId == taskId && s.SuppleFromId == -1, out List<OriginalData> baseorgls))
                return res;
            var baseStatic = CycStatistics.GetAvgCYCbyStGroup(new ChStatisticsBLL().CulMulStChs(baseorgls));
            var thisStatic = CycStatistics.GetAvgCYCbyStGroup(new ChStatisticsBLL().CulMulStChs(thisorgls));
            // AdjustAngle is set from the averaged horizontal direction on both cycles' statistics
            // before ranking.
            foreach (var c in baseStatic.Concat(thisStatic)) c.AdjustAngle = c.dAvgHar;
            return RawDataAnalysis.GetMoveRanks(baseStatic.ToList(), thisStatic.ToList());
        }

        /// <summary>
        /// Marks rounds of entries flagged both as suspected movement and as not added to the
        /// calculation. Each update targets one task, prism, station and cycle. The returned value
        /// is the result of the last update, or true when no entry qualified.
        /// </summary>
        public bool SetSuspectMovePointAsIsDeleted(List<PointdOrgld> pointdVDs)
        {
            if (Task == null || SelectProj == null) return false;
            var isSuccess = true;
            var SpNum = 0;
            foreach (var ps in pointdVDs)
            {
                if (ps.IsSuspectedMove && ps.IsNotAddToCul)
                {
                    SpNum++;
                    isSuccess =
                    CHbll.Update(t => t.IsDeleted, true,
                        t => t.TaskId == Task.ID &&
                        t.PointId == ps.PointId && t.CYC == ps.CYC &&
                        t.StationId == ps.StationId);
                }
            }
            // Reloading and the success message happen only when at least one entry was marked.
            if (SpNum > 0)
            {
                Refresh();
                risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));
            }
            return isSuccess;
        }

        /// <summary>
        /// Searches the cache under the lock and returns the first list stored for the cycle, or
        /// null. Callers receive the cached list itself.
        /// </summary>
        private List<Ch> getFromBuffer(int cyc)
        {
            lock (bufferLocker)
                for (int j = 0; j < chsBuffers.Count; j++)
                {
                    if (chsBuffers[j].Key == cyc)
                    {
                        return chsBuffers[j].Value;
                    }
                }
            return null;
        }

        /// <summary>
        /// 根据关系上一期重新计算该期并计算
        /// </summary>
        /// <param name="targetCycChs"></param>
        public async Task<CommonExecuteResult<CycDvd>> ReCaldVDAndSaveAsync(List<Ch> targetCycChs)
        {
            // An empty list fails at once, because the cycle is read from the first row.
            if (targetCycChs.Count == 0)
                return new CommonExecuteResult<CycDvd>(new Exception(FormatHelper.GetWord("MissingRoundData")));
            var res = new CommonExecuteResult<CycDvd>() { Content = new CycDvd() };
            var proj = SelectProj;
            var targetCyc = targetCycChs[0].CYC;
            // Cycle 1 has no earlier cycle, so it is compared with theoretical rows from study
            // point coordinates and stored with base cycle 0. The same rows fill both ToBaseDvds
            // and ToLastDvds.
            if (targetCyc == 1)
            {
                var spchs = GetChsBySp(targetCycChs);
                if (!spchs.IsSuccess)
                {
                    res.InnerException = spchs.InnerException;
                    return res;
                }
                var dvdres = await 
                    ReCalAndSaveDvd(task, proj.DBName, targetCycChs, 0, spchs.Content);
                if (dvdres.IsSuccess)
                {
                    res.IsSuccess = true;
                    res.Content.ToBaseDvds.AddRange(dvdres.Content.Item1);
                    res.Content.ToLastDvds.AddRange(dvdres.Content.Item1);
                }
                else
                {
                    res.IsSuccess = false;
                    res.InnerException = dvdres.InnerException;
                }
                return res;
            }
            var dbbll = new CycBindingBaseKeyBLL(SelectProj.DBName);
            // The base cycle comes from the stored cycle binding. Two pool tasks then compare the
            // target with the nearest earlier cycle that has data and with the base cycle, and
            // both write into the same result.
            var baseCyc = dbbll.GetMostLikelyBaseCyc(targetCyc,task.ID);
            var taskId = task.ID;
            Task[] tasks = new Task[2];
            tasks[0] = System.Threading.Tasks.Task.Run(delegate
            {
                var orglbll = new OriginalDataBLL(SelectProj.DBName);
                // Walks back from the previous cycle to the nearest one with original data. With
                // target 5, if cycles 4 and 3 are empty and 2 has data, lastCyc becomes 2.
                int lastCyc = targetCyc - 1;
                orglbll.Count(t => t.CYC == lastCyc && t.TaskId == taskId, out long count);
                while (count == 0 && lastCyc > 0)
                {
                    lastCyc--;
                    orglbll.Count(t => t.CYC == lastCyc && t.TaskId == taskId, out count);
                }
                // With no earlier data, the comparison with the last cycle is skipped and
                // ToLastDvds stays empty.
                if (count == 0)
                {
                    return;
                }
                var result = GetBaseCh(targetCycChs, targetCyc, lastCyc);
                if (!result.IsSuccess)
                {
                    res.SetInnerExecption(result.InnerException);
                    return;
                }
                else
                {
                    var dvdres =
                        ReCalAndSaveDvd(task, proj.DBName, targetCycChs, lastCyc, result.Content)
                        .Result;
                    if (dvdres.IsSuccess)
                    {
                        res.Content.ToLastDvds.AddRange(dvdres.Content.Item1);
                    }
                    else
                    {
                        res.InnerException = dvdres.InnerException;
                        res.IsSuccess = false;
                    }
                }
            });
            tasks[1] = System.Threading.Tasks.Task.Run(delegate
            {
                // When the base cycle is the target itself, no base comparison is made.
                if (baseCyc == targetCyc)
                {
                    return;
                }
                var result = GetBaseCh(targetCycChs, targetCyc, baseCyc);
                if (!result.IsSuccess)
                {
                    res.SetInnerExecption(result.InnerException);
                    return;
                }
                // Records the base cycle so cache eviction in CalAndChSaveAsync keeps its
                // statistics for later cycles.
                if (!baseCycs.Contains(baseCyc)) baseCycs.Add(baseCyc);
                // An empty base set leaves ToBaseDvds empty.
                if (result.Content.Count == 0) return;
                var dvdres =
                   ReCalAndSaveDvd(task, proj.DBName, targetCycChs, baseCyc, result.Content)
                   .Result;
                if (dvdres.IsSuccess)
                {
                    res.Content.ToBaseDvds.AddRange(dvdres.Content.Item1);
                }
                else
                {
                    res.InnerException = dvdres.InnerException;
                    res.IsSuccess = false;
                }
            });
            System.Threading.Tasks.Task.WaitAll(tasks);
            res.IsSuccess = true;
            return res;
        }

        private async Task<CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>,
            List<CulCyc>>>> ReCalAndSaveDvd(TMOSTask task, string dbName, int thisCyc, int baseCyc)
        {
            var res
                = new CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>,
            List<CulCyc>>>();
            var taskId = task.ID;
            // The current cycle's rounds come from the cache when present. Otherwise they are
            // computed from original data without supplemented rows and cached under that cycle.
            var thisChStatic = getFromBuffer(thisCyc);
            if (thisChStatic == null)
            {
                OriginalDataBLL orglBLL = new OriginalDataBLL(dbName);
                if (!orglBLL.List(s => s.CYC == thisCyc && s.TaskId == taskId && s.SuppleFromId == -1, out List<OriginalData> thsOrglds))
                {
                    res.InnerException = orglBLL.LastException;
                    return res;
                }
                thisChStatic = new ChStatisticsBLL().CulMulStChs(thsOrglds);
                lock (bufferLocker)
                {
                    // Any earlier entry for the cycle is removed first, so the cache keeps one
                    // list for it.
                    chsBuffers.RemoveAll(t => t.Key == thisCyc);
                    chsBuffers.Add(new KeyValuePair<int, List<Ch>>(thisCyc, thisChStatic));
                }
            }
            // Base rows are resolved before the static overload deletes and rewrites the
            // displacement rows of this pair.
            var getChRes = GetBaseCh(thisChStatic, thisCyc, baseCyc);
            if (!getChRes.IsSuccess)
            {
                res.InnerException = getChRes.InnerException;
                return res;
            }
            var ree = await ReCalAndSaveDvd(task, dbName, thisChStatic, baseCyc, getChRes.Content);
            if (ree.IsSuccess)
            {
                res.IsSuccess = true;
                res.Content = ree.Content;
            }

            return res;
        }

        private CommonExecuteResult<List<Ch>> GetBaseCh(List<Ch> thisChStatic, int thisCYC, int baseCyc)
        {
            var res = new CommonExecuteResult<List<Ch>>();

            //计算较差。
            if (thisCYC < 1 || thisCYC == baseCyc)
            {
                return GetChsBySp(thisChStatic);
            }
            // Base rows are looked up in order: the cache, then stored rounds, then rounds
            // recomputed from original data. The result is cached under the base cycle.
            var baseChStatic = getFromBuffer(baseCyc);
            if (baseChStatic != null)
            {
                return res.SetContent(baseChStatic);
            }
            else
            {
                var taskId = task.ID;
                var chBLL = CHbll;
                // Falls back to original data when the stored query fails or returns no rows.
                if (!chBLL.List(t => t.CYC == baseCyc && t.TaskId == taskId, out baseChStatic) ||
                    baseChStatic.Count < 1)
                {//多期使用
                    var orglbll = new OriginalDataBLL(SelectProj.DBName);
                    if (!orglbll.List(s => s.CYC == baseCyc && s.TaskId == taskId && s.SuppleFromId == -1, out List<OriginalData> thsOrglds))
                    {
                        res.InnerException = orglbll.LastException;
                        return res;
                    }
                    baseChStatic = new ChStatisticsBLL().CulMulStChs(thsOrglds);
                }
                lock (bufferLocker)
                {
                    chsBuffers.RemoveAll(t => t.Key == baseCyc);
                    chsBuffers.Add(new KeyValuePair<int, List<Ch>>(baseCyc, baseChStatic));
                }
                res.Content = baseChStatic;
                res.IsSuccess = true;
                return res;
            }
        }

        /// <summary>
        /// 从存储的测站数据计算测站方向，自动求得已知后视。
        /// </summary>
        /// <param name="thisChStatic"></param>
        /// <returns></returns>
        private CommonExecuteResult<List<Ch>> GetChsBySp(List<Ch> thisChStatic)
        {
            // Builds theoretical cycle-0 rows from study point coordinates. Slope distance,
            // azimuth and vertical angle are computed from station to prism. Rounds whose prism or
            // station is not a study point are skipped.
            var res = new CommonExecuteResult<List<Ch>>();
            var baseCh = new List<Ch>();
            res.Content = baseCh;
            if (!spbll.ListAll(out List<StudyPoint> studyPoints))
            {
                res.InnerException = spbll.LastException;
                return res;
            }
            foreach (var thisCh in thisChStatic)
            {
                var ctPoint = studyPoints.FirstOrDefault(t => t.ID == thisCh.PointId);
                if (ctPoint == null) continue;
                var stPoint = studyPoints.FirstOrDefault(t => t.ID == thisCh.StationId);
                if (stPoint == null) continue;
                // The clone keeps the other fields of the measured round; only distance, angles,
                // station and cycle are replaced.
                var ch = thisCh.Clone();
                ch.StationId = thisCh.StationId;
                ch.dAvgSD = AngCoordCaculater.GetSd(stPoint, ctPoint);
                ch.CYC = 0;
                ch.dAvgHar = AngCoordCaculater.GetAzimuth(stPoint, ctPoint);
                // The vertical angle is derived from the computed slope distance and the
                // horizontal distance between the two points.
                ch.dAvgVar = AngCoordCaculater.GetVarBySdHd(ch.dAvgSD, AngCoordCaculater.GetHD(ctPoint, stPoint));
                baseCh.Add(ch);

            }
            res.IsSuccess = true;
            return res;
        }

        private static async Task<CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>,
            List<CulCyc>>>> ReCalAndSaveDvd(TMOSTask task, string dbName, List<Ch> thisChStatic, int baseCyc, List<Ch> baseChStatic)
        {
            CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>,
            List<CulCyc>>> res = new CommonExecuteResult<Tuple<List<PointdOrgld>, List<CulCyc>,
            List<CulCyc>>>();
            // An empty current set returns a result with IsSuccess false and no exception.
            if (thisChStatic.Count == 0)
                return res;
            var thisCYC = thisChStatic[0].CYC;
            var taskId = task.ID;
            PointDvdBLL DVdbll = new PointDvdBLL(dbName);
            // Stored displacements of this cycle and base pair are deleted first, so a rerun
            // replaces them. An early return below leaves the pair without rows.
            DVdbll.Delete(s => s.CYC == thisCYC && s.BaseCyc == baseCyc && s.TaskId == taskId);
            StudyPointBLL spbll = new StudyPointBLL(dbName);
            if (!spbll.SelectDistinct(s => s.ID, s =>
            s.IsControlPoint == true,
            out List<long> cpids))
            {
                res.InnerException = spbll.LastException;
                return res;
            }
            if (baseChStatic.Count == 0) return res;
            // Uses the precision of one fixed instrument type. A fixed displacement limit from the
            // task is passed only when the task enables it, and null otherwise.
            var culRes = await ChStatisticsBLL.CalDifferentCycPointsdOrgldsAsync(baseChStatic, thisChStatic,
                TsControl.Model.InstrumentPrecisionTool.GetInstrumentPrecision(InstrumentType.LeicaTSTM50),
            task.IsDVdToAvgdVdLimitUseFixValue ? task.DVdToAvgdVdLimit : (double?)null);
            // Flags results whose prism is a study point marked as a control point.
            culRes.Item1.ForEach(s => s.IsControlPoint = cpids.Contains(s.PointId));
            if (!DVdbll.AddRange(culRes.Item1))
            {
                res.InnerException = DVdbll.LastException;
                return res;
            }
            res.Content = culRes;
            res.IsSuccess = true;
            return res;
        }

        public async Task SetTask(TMOS_DAL.MODEL.TMOSTask task)
        {
            // Passing the same task again returns without clearing anything.
            if (Task == task) return;
            Task = task;
            StudyPoints.Clear();
            ChTable = null;
            // Without a project, the caches are cleared but control ids and the cycle buffers are
            // left as they were.
            if (SelectProj == null) return;
            cpIds.Clear();
            // Control point ids are reloaded on a pool thread, and the cycle caches are cleared
            // afterwards.
            await System.Threading.Tasks.Task.Run(cnv);
            chsBuffers.Clear();
            baseCycs.Clear();
        }

        private void cnv()
        {
            // Appends the ids of study points flagged IsControlPoint; SetTask clears the list
            // beforehand.
            if (spbll.SelectDistinct(s => s.ID, s => s.IsControlPoint, out List<long> ids))
            {
                cpIds.AddRange(ids);
            }
        }

        /// <summary>
        /// Assigns synchronously and returns an already-completed task, like the other setter
        /// methods below.
        /// </summary>
        public Task SetSelectProj(TMOS_DAL.MODEL.TMOSProject value)
        {
            SelectProj = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Caches round lists per cycle for displacement calculation. The size is limited only when
        /// adding in CalAndChSaveAsync, and every access takes bufferLocker.
        /// </summary>
        private List<KeyValuePair<int, List<Ch>>> chsBuffers = new List<KeyValuePair<int, List<Ch>>>(20);
        private object bufferLocker = new object();
        /// <summary>
        /// Records cycles used as base cycles, which are protected from eviction. ReCulCyc and
        /// SetTask clear it.
        /// </summary>
        private List<int> baseCycs = new List<int>(10);
        public Task SetSelectMaxCyc(int value)
        {
            SelectMaxCyc = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public Task SetSelectMinCyc(int value)
        {
            SelectMinCyc = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public Task SetTheMaxCYC(int value)
        {
            TheMaxCYC = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        #region 查看界面用的strunt
        /// <summary>
        /// A reduced row type mapped to the fmos_ch table. It is used both to read stored rounds in
        /// SelectBrowseCyc and for the averaged rows in Ches.
        /// </summary>
        [FreeSqlEx.SimplifiedTable]
        [TableAttribute(Name = "fmos_ch")]
        public class ch
        {
            public string POINT_NAME { get; set; }
            public long TaskId { get; set; } = -1;
            public long PointId { get; set; } = -1;
            public long StationId { get; set; } = -1;
            public int CYC { get; set; }
            public double DoubleC { get; set; }
            public double IndexError { get; set; }
            public double dSD { get; set; }
            public double dAvgHar { get; set; }
        }
        #endregion
    }
}

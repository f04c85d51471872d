/*
 * Imports original observation records into the current task, either from text files or by copying
 * one cycle of chosen stations from another task in the same project database. CurrentProject must
 * be set before Task, because the Task setter binds every data helper to the project's database
 * and loads the point name cache, the list of other tasks and the highest stored cycle. File
 * import parses lines, applies point renames, drops records failing the code check, creates
 * missing points, then writes records grouped by station and cycle. The bindable cycle properties
 * drive the copy from another task and the tip about existing stations.
 */
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using QuariLor.Geometry;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Model;
using AlveTix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using TMOS_BLL;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using TsControlor.Model;

namespace TMOS_BLL.OperationBLL
{
    public class OrglDInputBLL : MsgBroadcaster, INotifyPropertyChanged
    {
        /// <summary>
        /// Cache of point names and IDs, filled when Task is set and extended by OrglDataSaveToSpt;
        /// file import resolves station and target IDs from it.
        /// </summary>
        private List<PointNameID> pnIds = new List<PointNameID>();

        /// <summary>
        /// 当前项目
        /// </summary>
        TMOSProject currentProject;
        public TMOSProject CurrentProject
        {
            get { return currentProject; }
            // Setting the project also rebuilds the task helper for its database, so the value
            // must be non-null and set before Task.
            set { currentProject = value; TMOSTaskBLL = new TMOSTaskBLL(value.DBName); }
        }


        /// <summary>
        /// Must be assigned before Input runs, since new stations and points, and the coordinates
        /// of new cycle info rows, come from this provider.
        /// </summary>
        public IStudyPointProvider studyPointProvider { get; set; }
        /// <summary>
        /// 原始观测数据操作类
        /// </summary>
        OriginalDataBLL orglBLL;
        /// <summary>
        /// 点id操作类
        /// </summary>
        TMOSDbManager<PointId> pidbll;
        /// <summary>
        /// 测回信息操作类
        /// </summary>
        CycInfoBLL CycInfoBLL;
        TMOSTaskBLL TMOSTaskBLL;
        /// <summary>
        /// 当前任务
        /// </summary>
        TMOSTask task;
        public TMOSTask Task
        {
            get { return task; }
            set
            {
                task = value;
                //初始化原始观测数据操作类
                orglBLL = new OriginalDataBLL(CurrentProject.DBName);
                orglBLL.MsgBroadCast = risMsgBroadCast;
                //初始化点名操作类
                PointNameIDBLL piBLL = new PointNameIDBLL(CurrentProject.DBName);
                piBLL.MsgBroadCast = risMsgBroadCast;
                List<PointNameID> pids = new List<PointNameID>();
                // Names are added only when listing succeeds, and each set of Task appends to
                // entries already in the cache.
                if (piBLL.ListAll(out pids))
                {
                    pnIds.AddRange(pids);
                }
                //初始化测回信息操作类
                CycInfoBLL = new CycInfoBLL(CurrentProject.DBName);
                CycInfoBLL.MsgBroadCast = risMsgBroadCast;

                //获取所有的任务列表
                List<TMOSTask> tasks;
                if (TMOSTaskBLL.ListAll(out tasks))
                {
                    // The task being set is left out, so OtherTasks holds only possible sources
                    // for ImportFromOtherTask.
                    OtherTasks.AddRange(tasks.Where(t => t.ID != value.ID));
                }
                //初始化点id操作类
                pidbll = new TMOSDbManager<PointId>(CurrentProject.DBName);
                pidbll.MsgBroadCast = risMsgBroadCast;

                //获取最大的测回
                var taskId = value.ID;
                int maxCyc;
                // Highest cycle stored for this task; InputToCyc is assigned first and, with task
                // already set, refreshes TaskTips, then TheMaxCyc raises the importable limit.
                CycInfoBLL.Max(t => t.CYC, t => t.TaskId == taskId, out maxCyc);

                this.TheMaxCyc = this.InputToCyc = maxCyc;
            }
        }
        /// <summary>
        /// 从路径列表里面读取原始观测数据
        /// </summary>
        /// <param name="fileNames"></param>
        [Description("从文件导入")]
        public void Input(string[] fileNames, out int distortCount)
        {
            // Each file yields one record per non-empty line; distortCount counts records whose
            // code check fails, and a file that cannot be read is skipped without error.
            distortCount = 0;
            // Progress counter passed with ods.Count as total; it starts at 1 and grows by each
            // group's size, e.g. groups of 4 and 6 report 5 then 11.
            int index = 1;
            PointNameResetSettingBLL ResetBLL = new PointNameResetSettingBLL(CurrentProject.DBName);
            //列表大小需要先读取点名重置表
            List<PointNameResetSetting> resets;
            var taskId = Task.ID;
            // Reset settings map a source point name to a target name and are applied to each
            // parsed record before any lookup.
            ResetBLL.ListAll(out resets);
            foreach (var file in fileNames)
            {
                //存储所有记录
                List<OriginalData> ods = new List<OriginalData>();
                string[] lines;
                // Splitting on both CR and LF with empty entries removed treats CRLF and LF files
                // alike and drops blank lines.
                try { lines = File.ReadAllText(file).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries); }//读取记录
                catch { continue; }
                //逐行解析
                foreach (var v in lines)
                {
                    var od = OrglDataSaveToSimpleFormat.GetFromSimpleFormat(v);
                    // Lines the simple-format parser cannot turn into a record are skipped.
                    if (od == null) continue;
                    //点位减值更换
                    PointNameResetSetting reset = resets.FirstOrDefault(t => t.SourcePointName == od.POINT_NAME);
                    // Only the first matching reset is used, and only the target name is renamed,
                    // never the station name.
                    if (reset != null)
                    {
                        od.POINT_NAME = reset.TargetPointName;
                    }
                    //加密强匹配
                    od.EncrypCode = od.EncrypCode.Replace("-", FormatHelper.GetWord("Empty"));
                    // Dashes are first replaced with FormatHelper's "Empty" word; an empty code
                    // passes, a code differing from the one computed from the record's own fields
                    // counts as distorted, and with a debugger attached the check is not applied.
                    if (!String.IsNullOrEmpty(od.EncrypCode) && od.EncrypCode != OriginalData.GetEncrypCode(od) && !Debugger.IsAttached)
                    {
                        distortCount++;
                        continue;
                    }
                    od.TaskId = Task.ID;
                    //导入到数据库并更新编辑器
                    OrglDataSaveToSpt(od);

                    // Missing points were just created above, so a record is dropped here only if
                    // its station or target could not be added.
                    PointNameID sptStationid = pnIds.Find(p => p.POINT_NAME == od.StationName);
                    PointNameID sptTarid = pnIds.Find(p => p.POINT_NAME == od.POINT_NAME);

                    //略去读取失败的点
                    if (sptStationid == null) continue;
                    if (sptTarid == null) continue;
                    od.StationId = sptStationid.ID;
                    od.PointId = sptTarid.ID;

                    ods.Add(od);
                }
                // A file with no usable record writes nothing.
                if (ods.Count == 0) continue;

                //入库,首先按照测站进行分组
                foreach (var stGro in ods.GroupBy(t => t.StationId))
                {
                    //入库,然后按照测回进行分组
                    foreach (var cycGroup in stGro.GroupBy(t => t.CYC))
                    {
                        //写入数据库
                        var stid = cycGroup.First().StationId;
                        var cyc = cycGroup.Key;
                        // Each group holds one station's records for one cycle; the time of its
                        // first record becomes the cycle info time.
                        var time = cycGroup.First().SEARCH_TIME;
                        //更新进度条
                        index += cycGroup.Count();
                        // After progress is reported, a group whose station and cycle already have
                        // records in this task is skipped whole, so importing the same file again
                        // adds nothing.
                        risDisProcess(ods.Count, index, string.Empty);
                        //查询是否存在： ，存在就略过
                        bool exist;
                        //先在数据库中查询是否存在记录
                        if (orglBLL.Exists(t => t.CYC == cyc && t.TaskId == taskId
                        && t.StationId == stid
                        , out exist) && exist)
                            continue;
                        //写入数据库
                        orglBLL.AddRange(cycGroup);
                        //有测站就略过
                        CycInfo info;
                        // The records are written by now; a cycle info row is added only when this
                        // station and cycle have none.
                        if (CycInfoBLL.GetModel(t => t.TaskId == taskId && t.PointId == stid && t.CYC == cyc, out info))
                            continue;
                        //根据测回排序
                        CycInfo latest;
                        // The station's row with the highest cycle serves as a template: only CYC
                        // changes, e.g. rows for cycles 1 to 3 and an import of cycle 5 add a copy
                        // of the cycle 3 row with CYC 5.
                        bool canFind = CycInfoBLL.GetFristDesc(t => t.CYC, t => t.TaskId == taskId && t.PointId == stid, out latest);
                        if (canFind)
                        {
                            latest.CYC = cyc;
                            CycInfoBLL.Add(latest);
                        }
                        else
                        {
                            //查询数据库找对应点
                            List<StudyPoint> sps = studyPointProvider.ProvideStudyPoints(currentProject, false);
                            // With no earlier row, coordinates come from the study point with the
                            // station's ID; if none matches, no cycle info is written though the
                            // records stay saved.
                            StudyPoint fp = sps.FirstOrDefault(t => t.ID == stid);
                            if (fp == null) continue;
                            CycInfoBLL.Add(new CycInfo()
                            {
                                //找不到就新建
                                PointId = fp.ID,
                                N = fp.N,
                                E = fp.E,
                                Z = fp.Z,
                                TaskId = taskId,
                                Time = time,
                                STATION_NAME = fp.POINT_NAME,
                                CYC = cyc
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates a study point for the record's station and then for its target when the cache
        /// lacks them, caching each only when the provider reports success; the station goes first
        /// so the target can take its ID.
        /// </summary>
        void OrglDataSaveToSpt(OriginalData od)
        {
            bool hasSt = pnIds.Exists(p => p.POINT_NAME == od.StationName);
            bool hasP = pnIds.Exists(p => p.POINT_NAME == od.POINT_NAME);

            //没有就添加测站
            if (!hasSt)
            {
                var sp = new StudyPoint();
                sp.POINT_NAME = od.StationName;
                // A new station gets only its name; the cached ID is read from sp after AddNewSP
                // returns.
                if (studyPointProvider.AddNewSP(currentProject, sp).IsSuccess)
                    pnIds.Add(new PointNameID() { POINT_NAME = sp.POINT_NAME, ID = sp.ID, IsStation = true });
            }

            //没有就添加测点
            if (!hasP)
            {
                var sid = pnIds.Find(p => p.POINT_NAME == od.StationName);
                var fp = new StudyPoint();
                fp.POINT_NAME = od.POINT_NAME;
                // The new target copies the record's coordinates, orglHar, orglVar, orglSd and
                // target height, and is tied to the station found just above.
                fp.N = od.N;
                fp.E = od.E;
                fp.Z = od.Z;
                fp.orglHar = od.POINT_HAR;
                fp.orglVar = od.POINT_VAR;
                fp.orglSd = od.SD;
                fp.TargetHeight = od.TargetHeight;
                fp.StationName = od.StationName;
                fp.StationId = sid.ID;
                fp.ReflectorId = -1;
                fp.ReflectorName = ReflectorDefine.L_MINI_PRISM.NAME;
                if (studyPointProvider.AddNewSP(currentProject, fp).IsSuccess)
                    pnIds.Add(new PointNameID() { POINT_NAME = fp.POINT_NAME, ID = fp.ID, IsStation = true });
            }
        }
        int theMaxCyc;
        public int TheMaxCyc
        {
            get { return theMaxCyc; }
            // Raising the highest cycle also sets the importable limit ten above it, e.g. a
            // maximum of 3 allows input up to cycle 13.
            set { Set(ref theMaxCyc, value); CanInputToMaxCyc = value + 10; }
        }
        TMOSTask selectedOtherTask;
        public TMOSTask SelectedOtherTask
        {
            get { return selectedOtherTask; }
            set
            {
                selectedOtherTask = value;
                // Clearing the selection leaves the cycle values and Stations unchanged.
                if (value == null) return;
                long taskId = value.ID;
                int maxCyc;

                // Needs orglBLL, so Task must be set first; both the selected and maximum cycle
                // start at the source task's highest cycle, and setting the selected one reloads
                // Stations.
                orglBLL.Max(t => t.CYC, t => t.TaskId == taskId, out maxCyc);
                this.OtherTaskSelectedCyc = this.OtherTaskMaxCyc = maxCyc;
            }
        }
        int otherTaskMaxCyc = 1;
        public int OtherTaskMaxCyc
        {
            get { return otherTaskMaxCyc; }
            set
            {
                Set(ref otherTaskMaxCyc, value);
            }
        }
        int otherTaskSelectedCyc = 1;
        public int OtherTaskSelectedCyc
        {
            get { return otherTaskSelectedCyc; }
            set
            {
                Set(ref otherTaskSelectedCyc, value);

                if (SelectedOtherTask == null) return;

                long taskId = SelectedOtherTask.ID;
                //从中提取测站“位于该任务该测回的数据有，不管照准点是什么”
                List<long> sts;
                // Stations is replaced by every station with records in that task and cycle, each
                // pre-ticked; a station with no point ID row is left out, and a failed query keeps
                // the old list.
                if (orglBLL.SelectDistinct(t => t.StationId, t => t.TaskId == taskId && t.CYC == value, out sts))
                {
                    Stations.Clear();
                    foreach (var st in sts)
                    {
                        PointId sp;
                        if (pidbll.GetModel(t => t.ID == st, out sp))
                        {
                            sp.IsChoosed = true;
                            Stations.Add(sp);
                        }
                    }
                }
            }
        }
        int inputToCyc = 1;
        public int InputToCyc
        {
            get { return inputToCyc; }
            set
            {
                Set(ref inputToCyc, value);
                //获取当前任务，当前测回是否已经存在测站，如果存在，就显示出来
                if (Task == null) return;
                // Shows which stations already hold records at the new target cycle.
                UpdateCurrentTaskTips(value);
            }
        }

        /// <summary>
        /// Gathers names of stations that already have records in the current task at the given
        /// cycle; when none are found, TaskTips keeps its previous text.
        /// </summary>
        private void UpdateCurrentTaskTips(int value)
        {
            long taskId = Task.ID;
            //获取所有的照准点
            List<string> ppNames = new List<string>();
            List<long> stIds;
            if (orglBLL.SelectDistinct(t => t.StationId, t => t.TaskId == taskId && t.CYC == value, out stIds))
            {
                foreach (var id in stIds)
                {
                    PointId station;
                    if (pidbll.GetModel(t => t.ID == id, out station))
                    {
                        ppNames.Add(station.POINT_NAME);
                    }
                }
            }
            if (ppNames.Count > 0)
            {
                // Names are joined with commas, e.g. cycle 2 with stations A and B passes 2 and
                // "A,B" to the format.
                TaskTips = FormatHelper.GetWord("There_are_already_measurement_stations_in_the_cycle_of_the_current_task_format", value, String.Join(",", ppNames));
            }
        }

        int canInputToMaxCyc = 1;
        /// <summary>
        /// 能够导入的最大测回
        /// </summary>
        public int CanInputToMaxCyc
        {
            get { return canInputToMaxCyc; }
            set { Set(ref canInputToMaxCyc, value); }
        }

        /// <summary>
        /// Bindable lists: OtherTasks is filled by the Task setter, Stations by
        /// OtherTaskSelectedCyc.
        /// </summary>
        public AlveTix.ObservableRangeCollection<TMOSTask> OtherTasks { get; } = new AlveTix.ObservableRangeCollection<TMOSTask>();
        public AlveTix.ObservableRangeCollection<PointId> Stations { get; } = new AlveTix.ObservableRangeCollection<PointId>();

        string taskTips;

        public string TaskTips
        {
            get { return taskTips; }
            set { Set(ref taskTips, value); }
        }

        /// <summary>
        /// Copies the selected cycle of each ticked station from the other task into the current
        /// task at InputToCyc, reusing the source cycle info when the target has none; stations
        /// lacking source records or cycle info are skipped.
        /// </summary>
        [Description("从其他任务导入")]
        public void ImportFromOtherTask()
        {
            if (SelectedOtherTask == null) return;
            if (Task == null) return;
            long otherTaskId = SelectedOtherTask.ID;
            long taskId = Task.ID;
            foreach (var st in Stations.Where(t => t.IsChoosed))
            {
                long stId = st.ID;
                //从原始观测数据查询：参数为 位于该测站该测回该任务的数据
                List<OriginalData> ods;
                if (!orglBLL.List(t => t.TaskId == otherTaskId && t.CYC == OtherTaskSelectedCyc && t.StationId == stId, out ods) || ods.Count == 0)
                {
                    continue;
                }
                //从测回表查询：参数为 位于该测站该测回该任务的数据
                CycInfo ci;

                if (!CycInfoBLL.GetModel(t => t.TaskId == otherTaskId && t.CYC == OtherTaskSelectedCyc && t.PointId == stId, out ci))
                {
                    continue;
                }
                //从原始观测数据查询：参数为 位于该测站该测回的数据中最大的CH
                int getODsMaxItemIndex = 0, maxCH;
                // New CH numbers follow the highest already stored, e.g. stored CH 1 and 2 with
                // source CH 1 and 3 give copies CH 3 and 4; if Max fails, numbering starts at 1.
                if (orglBLL.Max(t => t.CH, t => t.TaskId == taskId && t.CYC == InputToCyc && t.StationId == stId, out maxCH))
                {
                    getODsMaxItemIndex = maxCH;
                }
                //查询该测站该测回该任务的数据
                foreach (var group in ods.GroupBy(t => t.CH))//按照CH分组
                {
                    getODsMaxItemIndex++;
                    //然后把这个CH对应的数据集合中的每一个数据的CYC、TaskId、CH换成当前的CYC、TaskId、CH，（新的getODsMaxItemIndex也就起作用）
                    foreach (var od in group)
                    {
                        // The loaded source records are edited in place to the current task,
                        // target cycle and new CH before being added.
                        od.TaskId = taskId;
                        od.CYC = InputToCyc;
                        od.CH = getODsMaxItemIndex;
                    }
                    //然后向数据库添加这个集合
                    orglBLL.AddRange(group);
                }
                //从测回表查询：参数为 位于该测站该测回该任务的数据
                CycInfo ci2;
                // The source cycle info object is moved to the current task and target cycle and
                // added only when that station has no row there yet.
                if (!CycInfoBLL.GetModel(t => t.TaskId == taskId && t.CYC == InputToCyc && t.PointId == stId, out ci2))
                {
                    //然后把这个CH对应的数据集合中的每一个数据的CYC、TaskId、CH換成当前的CYC、TaskId
                    ci.TaskId = taskId;
                    ci.CYC = InputToCyc;
                    //然后向数据库添加这个集合
                    CycInfoBLL.Add(ci);
                }
            }
            // Refreshes the tip so it lists the stations just copied.
            UpdateCurrentTaskTips(InputToCyc);
        }
    }
}

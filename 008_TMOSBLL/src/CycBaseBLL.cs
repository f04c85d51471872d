/*
 * Backs a screen that edits, for one monitoring task, which base key and inherited working
 * condition each measurement point uses in each cycle, with the rows stored through
 * CycBindingBaseKeyBLL. RefreshAsync must run first. It builds the data-access objects from the
 * project's database name, finds the newest cycle, and loads the point list. It then fills
 * DefaultBaseKeys with the newest cycle's rows and BindLists with the SelectCyc rows. The editor
 * properties (SelectbaseKey, InheritAc, InheritCyc, SelectedInheritPoint) are filled from a
 * selected row, then written onto chosen rows by SetValues or onto whole cycles by
 * UpdateRangeBinding. All new rows are added through UpdateBinding, which replaces every row of
 * one cycle of the task with copies of a given list.
 */
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;

namespace TMOS_BLL
{
    /// <summary>
    /// 设置生效初始周期和继承工况
    /// </summary>
    public class CycBaseBLL : MsgBroadcaster, IRefresh
    {
        public const string TIPS = "Tips";

        TMOS_DAL.MODEL.CycBindingBaseKey selectedDefaultBaseKey;

        /// <summary>
        /// 当前界面选中的基本周期键，设置选择值时，同时设置继承周期和继承测点
        /// </summary>
        public TMOS_DAL.MODEL.CycBindingBaseKey SelectedDefaultBaseKey
        {
            get { return selectedDefaultBaseKey; }
            set
            {
                selectedDefaultBaseKey = value;
                // The setter raises no change notification of its own. SetUiProperties copies the
                // row's base key, inherit flag, inherit cycle and inherit point into the editor
                // properties, and each of those notifies.
                SetUiProperties(value);
            }
        }

        /// <summary>
        /// A null row leaves the editor properties unchanged. Text fields that fail to parse become
        /// 0, so an InheritCyc of "-1" gives -1 while an empty one gives 0.
        /// </summary>
        private void SetUiProperties(AccVarBaseInfo value)
        {
            if (value != null)
            {
                // InheritAc is assigned first because turning it off selects the None point. The
                // lookup below then replaces that choice, and leaves null when no loaded point has
                // the stored ID.
                InheritAc = value.InheritAc;
                int.TryParse(value.InheritCyc, out var inherycyc);
                InheritCyc = inherycyc;
                SelectedInheritPoint =
                    InheritPoints.Find(p => p.ID == value.InheritPointId);
                int.TryParse(value.BaseKey, out var basekey);
                SelectbaseKey = basekey;
            }
        }

        /// <summary>
        /// 序列1周期
        /// </summary>
        private int selectCyc;
        /// <summary>
        /// 序列1周期
        /// </summary>
        public int SelectCyc
        {
            get { return selectCyc; }
            set
            {
                // Notifies only on an actual change, so assigning the same cycle again does
                // nothing.
                if (selectCyc != value)
                {
                    selectCyc = value;
                    risPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 查询主序列状态表被绑定基本周期键的测点记录
        /// </summary>
        /// <returns></returns>
        public async Task ListSelectedCycBinding()
        {
            await ListSelectedCycBinding(SelectCyc);
        }

        /// <summary>
        /// 查询目标周期-1被绑定基本周期键的测点记录,绑定关系由上一周期继承计算得来
        /// </summary>
        /// <returns></returns>
        async Task ListSelectedCycBinding(int value)
        {
            // The list is emptied before the background query starts. The loaded rows are added
            // after the await, on the caller's context.
            BindLists.Clear();
            var list = new List<CycBindingBaseKey>();
            await System.Threading.Tasks.Task.Run(() =>
            {
                // Needs cBBKbll and pointIds, which are set only by RefreshAsync.
                cBBKbll.ListALL(value, Task.ID, pointIds, out list);
            });
            BindLists.AddRange(list);
        }


        /// <summary>
        /// 显示绑定周期的选中行
        /// </summary>
        private TMOS_DAL.MODEL.CycBindingBaseKey selectedCycBindingBaseKey;
        /// <summary>
        /// 显示绑定周期的选中行
        /// </summary>
        public TMOS_DAL.MODEL.CycBindingBaseKey SelectedCycBindingBaseKey
        {
            get { return selectedCycBindingBaseKey; }
            set
            {
                selectedCycBindingBaseKey = value;
                SetUiProperties(value);
            }
        }
        /// <summary>
        /// Both are created in RefreshAsync from the project's database name. Every method that
        /// reads or writes bindings depends on RefreshAsync having run first.
        /// </summary>
        CycBindingBaseKeyBLL cBBKbll;
        CycInfoBLL origlbll;
        /// <summary>
        /// 项目信息
        /// </summary>
        private TMOS_DAL.MODEL.TMOSProject project;
        /// <summary>
        /// 项目信息
        /// </summary>
        public TMOS_DAL.MODEL.TMOSProject SelectProj
        {
            get { return project; }
            set
            {
                project = value;
            }
        }
        /// <summary>
        /// 预警管理任务
        /// </summary>
        private TMOS_DAL.MODEL.TMOSTask task;
        /// <summary>
        /// 预警管理任务
        /// </summary>
        public TMOS_DAL.MODEL.TMOSTask Task
        {
            get { return task; }
            set
            {
                task = value;
            }
        }
        /// <summary>
        /// Point list loaded by RefreshAsync and passed to each ListALL query.
        /// </summary>
        IEnumerable<PointId> pointIds;
        /// <summary>
        /// 界面触发刷新
        /// </summary>
        public async Task RefreshAsync()
        {
            // Without a task nothing is loaded, and the data-access objects keep whatever they
            // held before.
            if (Task == null)
            {
                return;
            }
            var taskId = Task.ID;
            var db = SelectProj.DBName;
            cBBKbll = new CycBindingBaseKeyBLL(db) { MsgBroadCast = risMsgBroadCast };
            origlbll = new CycInfoBLL(db) { MsgBroadCast = risMsgBroadCast };
            var maxCyc = 0;
            await System.Threading.Tasks.Task.Run(() =>
            {
                // TheMaxCYC is updated only when Max reports success. The local maxCyc, which
                // keeps whatever Max wrote out, is the value used for the query below.
                if (origlbll.Max((CycInfo p) => p.CYC,
                    p => p.TaskId == taskId, out maxCyc))
                {
                    TheMaxCYC = maxCyc;
                }
            });
            List<PointId> spids = null;
            await System.Threading.Tasks.Task.Run(() =>
            {
                new PointIdBLL(db) { MsgBroadCast = risMsgBroadCast }.ListAll(out spids);
            });
            pointIds = spids;
            List<TMOS_DAL.MODEL.CycBindingBaseKey> basekeys = null;
            await System.Threading.Tasks.Task.Run(() =>
            {
                cBBKbll.ListALL(maxCyc, Task.ID, pointIds, out basekeys);
            });
            DefaultBaseKeys.Clear();
            // Newest-cycle rows are shown sorted by point name.
            DefaultBaseKeys.AddRange(
               basekeys.OrderBy(c => c.POINT_NAME));
            InheritPoints.Clear();
            InheritPoints.AddRange(spids);
            // A sentinel entry with ID -1 and the localized None text goes first. The InheritAc
            // setter and SetValues treat ID -1 as "no inherit point".
            this.InheritPoints.Insert(0, new PointId { ID = -1, POINT_NAME = FormatHelper.GetWord("None") });
            SelectCyc = TheMaxCYC;
            // The single cycle and the range both start at the newest cycle. For example, a newest
            // cycle of 12 sets SelectCyc, SelectMinCyc and SelectMaxCyc all to 12.
            SelectMaxCyc = SelectMinCyc = TheMaxCYC;
            await ListSelectedCycBinding();
        }

        /// <summary>
        /// 界面触发未加载完毕数据的后续操作
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public Task SetTask(TMOS_DAL.MODEL.TMOSTask task)
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }

        PointId selectedInheritPoint;
        /// <summary>
        /// 继承工况所选中的测点
        /// </summary>
        public PointId SelectedInheritPoint
        {
            get { return selectedInheritPoint; }
            set
            {
                selectedInheritPoint = value;
                risPropertyChanged();
            }
        }


        /// <summary>
        /// Editor default until a row is selected or a value is entered.
        /// </summary>
        int selectbaseKey = 1;
        /// <summary>
        /// 工况基本周期键
        /// </summary>
        public int SelectbaseKey
        {
            get { return selectbaseKey; }
            set
            {
                selectbaseKey = value;
                risPropertyChanged();
            }
        }

        int inheritCyc = 1;
        /// <summary>
        /// 继承周期
        /// </summary>
        public int InheritCyc
        {
            get { return inheritCyc; }
            set
            {
                inheritCyc = value;
                risPropertyChanged();
            }
        }

        bool inheritAc = false;
        /// <summary>
        /// 继承工况
        /// </summary>
        public bool InheritAc
        {
            get { return inheritAc; }
            set
            {
                inheritAc = value;
                // Turning inheritance off moves the selection to the None entry inserted by
                // RefreshAsync.
                if (!value)
                {
                    SelectedInheritPoint = InheritPoints.Find(p => p.ID == -1);
                }
                risPropertyChanged();
            }
        }

        private int beginCyc;
        /// <summary>
        /// 周期范围自动设置开始周期
        /// </summary>
        public int SelectMinCyc
        {
            get { return beginCyc; }
            set
            {
                beginCyc = value;
                risPropertyChanged();
            }
        }

        private int endCyc;

        /// <summary>
        /// 周期范围自动设置结束周期
        /// </summary>
        public int SelectMaxCyc
        {
            get { return endCyc; }
            set
            {
                endCyc = value;
                risPropertyChanged();
            }
        }

        /// <summary>
        /// 可绑定的基本周期键
        /// </summary>
        public ObservableRangeCollection<CycBindingBaseKey>
            DefaultBaseKeys { get; } = new ObservableRangeCollection<CycBindingBaseKey>();

        /// <summary>
        /// 可用于继承工况的测点,后续可用于考虑设置预警下限的选择
        /// </summary>
        public ObservableRangeCollection<PointId> InheritPoints { get; } = new ObservableRangeCollection<PointId>();
        /// <summary>
        /// 主序列状态表被绑定基本周期键的测点记录
        /// </summary>
        public ObservableRangeCollection<CycBindingBaseKey> BindLists { get; } = new ObservableRangeCollection<CycBindingBaseKey>();

        /// <summary>
        /// 构造，设置工程信息和预警管理任务
        /// </summary>
        /// <param name="project"></param>
        /// <param name="task"></param>
        public CycBaseBLL(TMOS_DAL.MODEL.TMOSProject project, TMOS_DAL.MODEL.TMOSTask task)
        {
            SelectProj = project;
            Task = task;
        }

        /// <summary>
        /// 绑定当前周期
        /// </summary>
        /// <returns></returns>
        public async Task SetBinding()
        {
            // 执行前的元数据检测
            if (!CheckSetting())
            {
                return;
            }

            // The query is lazy, so Count and the loop below each evaluate IsChoosed again.
            var choosePoint = BindLists.Where(c => c.IsChoosed);
            if (choosePoint.Count() > 1)// 如果选择多个测点，则将继承测点绝对化，不会为空的
            {
                // With several rows chosen, a null point makes SetValues write inherit point ID -1
                // and an empty name. No single shared point is applied.
                SelectedInheritPoint = null;
            }

            // Only the chosen rows get the editor values, but the whole BindLists, chosen or not,
            // is then written back as the rows of SelectCyc.
            foreach (var v in choosePoint)
            {
                SetValues(v);
                // Notifies so the grid row shows the values just written.
                v.RisPropertyChanged();
            }

            // 执行操作
            await UpdateBinding(SelectCyc, BindLists);
        }

        /// <summary>
        /// 复制主序列周期同步设置范围周期
        /// </summary>
        /// <returns></returns>
        public async Task SetSelectedCycBindingByDefaultBingding()
        {
            // Copies the newest cycle's binding onto SelectCyc, then reloads BindLists so the grid
            // shows the result.
            await SetBindingByDefaultBingding(SelectCyc, SelectCyc);
            await ListSelectedCycBinding();
        }

        /// <summary>
        /// 复制主序列周期同步设置范围周期
        /// </summary>
        /// <returns></returns>
        public async Task SetRangeCycBindingByDefaultBingding()
        {
            // Range version: it clears the whole range and does not reload BindLists.
            await SetBindingByDefaultBingding(SelectMinCyc, SelectMaxCyc);
        }

        async Task SetBindingByDefaultBingding(int startCyc, int endCyc)
        {
            var baseCycKeys = new List<CycBindingBaseKey>();
            await System.Threading.Tasks.Task.Run(() =>
            {
                var taskId = Task.ID;
                // The template is always the binding of the newest cycle, whatever startCyc is. For
                // the single-cycle call it is the newest cycle that gets copied onto SelectCyc.
                if (!cBBKbll.ListALL(TheMaxCYC, taskId, pointIds, out baseCycKeys))
                {
                    return;
                }
                //执行前的清理
                cBBKbll.Delete(t => t.TaskId == taskId
                                    && t.CYC >= startCyc
                                    && t.CYC <= endCyc);
            });
            // In the single-cycle call both lines target SelectCyc, so the second call replaces
            // the rows the first just wrote with the same copies.
            await UpdateBinding(startCyc, baseCycKeys);
            await UpdateBinding(endCyc, baseCycKeys);
        }

        bool CheckSetting()
        {
            // A missing task or project fails without a message. Each later rule broadcasts its
            // own localized message before failing.
            if (Task == null || project == null)
            {
                return false;
            }
            else if (string.IsNullOrEmpty(SelectbaseKey.ToString().Trim()))
            {
                risMsgBroadCast(FormatHelper.GetWord("MustSelectOneBase"));
                return false;
            }
            else if (InheritAc && string.IsNullOrEmpty(InheritCyc.ToString().Trim()))
            {
                risMsgBroadCast(FormatHelper.GetWord("MustSelectOneInheritPeriod"));
                return false;
            }
            else if (InheritAc && int.TryParse(SelectbaseKey.ToString(), out var key)
                && int.TryParse(InheritCyc.ToString(), out var inhCyc) && key < inhCyc)
            {
                // Applies only with inheritance on. For example, base key 3 with inherit cycle 5
                // is refused, while 5 with 5 passes.
                risMsgBroadCast(FormatHelper.GetWord("TheNewestPeroidMustAfterInheritPeriod"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 绑定最新周期
        /// </summary>
        /// <returns></returns>
        public async Task SetDefaultBinding()
        {
            // 执行前的元数据检测
            if (!CheckSetting())
            {
                return;
            }
            var choosePoint = DefaultBaseKeys.Where(t => t.IsChoosed);
            if (choosePoint.Count() > 1)// 如果选择多个测点，则将继承测点绝对化，不会为空的
            {
                SelectedInheritPoint = null;
            }

            // As in SetBinding, the chosen rows get the editor values, and then the whole
            // DefaultBaseKeys list becomes the newest cycle's rows.
            foreach (var v in choosePoint)
            {
                SetValues(v);
                v.RisPropertyChanged();
            }
            // 执行操作
            await UpdateBinding(TheMaxCYC, DefaultBaseKeys);
        }

        /// <summary>
        /// Rebuilds one cycle from its own stored rows. Each row gets the editor base key and
        /// inherit flag. When inheriting, each point inherits from itself at InheritCyc, and
        /// SelectedInheritPoint is ignored. With inheritance off, the stored inherit cycle and
        /// point are kept as read. If ListALL fails, the cycle is left untouched.
        /// </summary>
        async Task UpdateRangeBinding(int settingCyc)
        {
            List<CycBindingBaseKey> bgKeys;
            // 执行主要操作
            if (!cBBKbll.ListALL(settingCyc, Task.ID, pointIds, out bgKeys))
            {
                return;
            }
            foreach (var item in bgKeys)
            {
                item.BaseKey = SelectbaseKey.ToString();
                item.InheritAc = InheritAc;
                if (InheritAc)
                {
                    item.InheritPoint = item.POINT_NAME;
                    item.InheritPointId = item.PointId;
                    item.InheritCyc = InheritCyc.ToString();
                }
            }
            await UpdateBinding(settingCyc, bgKeys);
        }

        /// <summary>
        /// Deletes every row of the task at settingCyc, then adds the result of Clone for each
        /// item, stamped with settingCyc. An empty list simply clears the cycle. Progress is
        /// reported per item: three items give 0, 1 and 2 of 3, then a 1-of-1 call with empty text
        /// ends the display.
        /// </summary>
        async Task UpdateBinding(int settingCyc, IEnumerable<CycBindingBaseKey> list)
        {
            await System.Threading.Tasks.Task.Run(() =>
            {
                var taskId = Task.ID;
                //执行前的清理
                cBBKbll.Delete(t => t.TaskId == taskId && t.CYC == settingCyc);
                var lsCount = list.Count();
                var lsIndex = 0;
                var newbases = new List<CycBindingBaseKey>(list.Count());
                foreach (var v in list)
                {
                    var vc = v.Clone();
                    vc.CYC = settingCyc;
                    newbases.Add(vc);
                    risDisProcess(lsCount, lsIndex++, FormatHelper.GetWord("ExecutingUpdate"));
                }
                cBBKbll.AddRange(newbases);
                risDisProcess(1, 1, "");
            });
        }

        /// <summary>
        /// Writes the editor values onto one row. With inheritance off, InheritCyc becomes "-1" and
        /// the stored inherit point is left alone. With it on but no real point selected (null, or
        /// the None entry with ID -1), the row gets point ID -1 and an empty name.
        /// </summary>
        void SetValues(AccVarBaseInfo v)
        {
            v.BaseKey = SelectbaseKey.ToString();
            v.InheritAc = InheritAc;
            if (InheritAc)
            {
                v.InheritCyc = InheritCyc.ToString();
            }
            else //关闭继承工况后，将继承周期编程-1
            {
                v.InheritCyc = "-1";
            }

            if (v.InheritAc)
            {
                if (SelectedInheritPoint != null && SelectedInheritPoint.ID != -1)
                {
                    v.InheritPointId = SelectedInheritPoint.ID;
                    v.InheritPoint = SelectedInheritPoint.POINT_NAME;
                }
                else//禁用继承工况后，将继承测点设置为-1，空字符串
                {
                    v.InheritPointId = -1;
                    v.InheritPoint = string.Empty;
                }
            }
        }

        /// <summary>
        ///绑定范围周期，需清空范围周期中间段周期绑定数据
        /// </summary>
        /// <returns></returns>
        public async Task SetRangeBinding()
        {
            // Unlike the other setters, this deletion runs on the caller's thread before any
            // await.
            if (!CheckSetting()) return;

            // 执行操作
            //执行前的清理
            var taskId = Task.ID;
            // Only the cycles between the two ends are cleared here. The two end cycles are
            // rebuilt from their own current rows, which UpdateBinding then replaces.
            cBBKbll.Delete(t => t.TaskId == taskId
                                && t.CYC > beginCyc
                                && t.CYC < endCyc);
            // Clears the shown inherit point, since the range update makes each point inherit from
            // itself instead.
            SelectedInheritPoint = null;
            // The begin cycle is rebuilt before the end cycle, and each reads and rewrites only
            // its own rows.
            await UpdateRangeBinding(beginCyc);
            await UpdateRangeBinding(endCyc);
            //刷新界面，显示结束周期的绑定
            await ListSelectedCycBinding(endCyc);

        }

        /// <summary>
        /// For each chosen newest-cycle row, sets the base key to the earliest cycle in [sminCyc,
        /// smaxCyc] that has original data for that point. It then writes the whole DefaultBaseKeys
        /// list as the newest cycle's rows. Example: data in cycles 4, 7 and 9 with a range of
        /// 5..10 gives base key "7" and BaseCyc 7. No data in the range, or a minimum of 0 or less,
        /// leaves the row unchanged.
        /// </summary>
        public async Task AutoSetDefaultBinding(int sminCyc, int smaxCyc)
        {
            var choosed = DefaultBaseKeys.Where(t => t.IsChoosed);
            if (choosed.Count() == 0)
            {
                risMsgBroadCast(FormatHelper.GetWord("SettingPointMustBeChecked"));
                return;
            }
            await System.Threading.Tasks.Task.Run(() =>
            {
                int sindex = 1;
                var TaskId = Task.ID;
                // Opened for each call from the project's database name. It is not one of the
                // objects built in RefreshAsync.
                var odbll = new OriginalDataBLL(SelectProj.DBName);
                foreach (var p in choosed)
                {
                    // The progress total is the size of the whole list, while only the chosen rows
                    // advance the counter.
                    risDisProcess(DefaultBaseKeys.Count, sindex++,
                        FormatHelper.GetWord("ExecutingSetting"));
                    if (odbll.Min((OriginalData t) => t.CYC,
                        t => t.TaskId == TaskId && t.PointId == p.PointId
                        && t.CYC >= sminCyc && t.CYC <= smaxCyc, out var min)
                        && min > 0)
                    {
                        p.BaseKey = min.ToString();
                        p.BaseCyc = min;
                        p.RisPropertyChanged();
                    }
                }
                risDisProcess(1, 1);

            });
            await UpdateBinding(TheMaxCYC, DefaultBaseKeys);
        }

        public Task<bool> Refresh()
        {
            return System.Threading.Tasks.Task.FromResult(true);
        }

        int theMaxCYC;
        /// <summary>
        /// 最大周期
        /// </summary>
        public int TheMaxCYC
        {
            get { return theMaxCYC; }
            set
            {
                theMaxCYC = value;
                risPropertyChanged();
            }
        }

        /// <summary>
        /// 选中或取消选中绑定周期基本键所有测点
        /// </summary>
        public void SelectedBindListsAll(bool Choose)
        {
            // Sets the flag on every row and notifies each one so the grid checkboxes update.
            for (int i = 0; i < BindLists.Count; i++)
            {
                BindLists[i].IsChoosed = Choose;
                BindLists[i].RisPropertyChanged();
            }
        }

        /// <summary>
        /// 选中或取消选中默认基本键所被继承的所有测点
        /// </summary>
        /// <param name="Choose"></param>
        public void SelectedDefaultBindListsAll(bool Choose)
        {
            for (int i = 0; i < DefaultBaseKeys.Count; i++)
            {
                DefaultBaseKeys[i].IsChoosed = Choose;
                DefaultBaseKeys[i].RisPropertyChanged();
            }
        }
        /// <summary>
        /// Builds one record per base key that SelectDistinct returns for the task. If that query
        /// fails, an empty list is returned.
        /// </summary>
        public List<CycBaseChangedRecord> GetCycBaseChangedRecords()
        {
            var rcds = new List<CycBaseChangedRecord>();
            var taskId = Task.ID;
            TMOS_DAL.MODEL.CycBindingBaseKey cbbk = null;
            if (!cBBKbll.SelectDistinct((t) => t.BaseKey, t => t.TaskId == taskId,
                out List<string> basekeys))
            {
                return rcds;
            }
            foreach (var bk in basekeys)
            {
                rcds.Add(new CycBaseChangedRecord { BaseKey = bk });
            }
            foreach (var rcd in rcds)
            {
                // StartUseCyc comes from the row GetFristAsc returns when ordering by CYC. A key
                // whose lookup fails keeps StartUseCyc 0 and InheritAc false.
                if (!cBBKbll.GetFristAsc((t) => t.CYC, t => t.TaskId == taskId
                && t.BaseKey == rcd.BaseKey, out cbbk))
                {
                    continue;
                }
                rcd.StartUseCyc = cbbk.CYC;
                // Both the call and its out value must be true. Otherwise the record stays
                // non-inheriting and its inherit cycles are not collected.
                if (cBBKbll.Exists(t => t.TaskId == taskId && t.BaseKey == rcd.BaseKey && t.InheritAc == true, out bool inheritAc) && inheritAc)
                {
                    rcd.InheritAc = true;
                }
                else
                {
                    continue;
                }

                if (cBBKbll.SelectDistinct((t) => t.InheritCyc, t => t.TaskId == taskId
                && t.BaseKey == rcd.BaseKey, out List<string> inhcycs))
                {
                    // The values come from every row with this key, inheriting or not, so a key
                    // used both ways can show text such as "-1,5".
                    rcd.InheritAcCycs = string.Join(",", inhcycs);
                }
            }
            return rcds;
        }


        /// <summary>
        /// 设置工程信息
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Task SetSelectProj(TMOSProject value)
        {
            SelectProj = value;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// These setters assign the property at once and return an already completed task, so
        /// callers can await them like the other methods.
        /// </summary>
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
    }

    /// <summary>
    /// 工况更改记录
    /// </summary>
    public class CycBaseChangedRecord
    {

        public string BaseKey { get; set; }

        public int StartUseCyc { get; set; }

        public bool InheritAc { get; set; } = false;

        /// <summary>
        /// Localized Yes or No text for display, computed from InheritAc on each read.
        /// </summary>
        public string InheritAcStr =>
            InheritAc ? FormatHelper.GetWord("Yes")
            : FormatHelper.GetWord("No");

        public string InheritAcCycs { get; set; }


    }
}

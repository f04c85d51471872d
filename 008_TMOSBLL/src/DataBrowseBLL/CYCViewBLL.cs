/*
 * Holds the view state shared across the partial class: the selected project, task and adjustment
 * method, the cycle range, the per-database helper objects, and the loaded cycle table with its
 * filtered copy. SetSelectProj stores the project and caches the point names. SetTask then uses
 * that project to build the helpers, choose the method that matches the task's adjustor, and load
 * the point selection. CycData and FiltData are the tables the views use, and each raises a change
 * notification when it is replaced. The pause and overflow settings are read and written through
 * Config rather than kept here.
 */
using AlveTix;
using AlveTix.Excel;
using Newtonsoft.Json;
using AlveTix.OtherModel;
using QuariLor;
using System;using System.Collections.Generic;using System.Linq;using System.Threading.Tasks;

namespace TMOS_BLL.DataBrowseBLL
{
    public partial class CYCViewBLL : MsgBroadcaster, System.ComponentModel.INotifyPropertyChanged,IRefresh
    {
        private TMOS_DAL.MODEL.CalMethodDescriptionAttribute selectedCalMethod;
        /// <summary>
        /// 平差方法
        /// </summary>
        public AlveTix.ObservableRangeCollection<TMOS_DAL.MODEL.CalMethodDescriptionAttribute> CalculationMethodDescriptions { get; } = new AlveTix.ObservableRangeCollection<TMOS_DAL.MODEL.CalMethodDescriptionAttribute>();
        /// <summary>
        /// 选择点位集合
        /// </summary>
        public System.Collections.Generic.List<SelectedPoint> SelectPoints { get; } = new System.Collections.Generic.List<SelectedPoint>();
        /// <summary>
        ///最小周期
        /// </summary>
        public int SelectMinCyc { get;  set; } = 0;
        /// <summary>
        /// 最大周期
        /// </summary>
        public int SelectMaxCyc { get; set; } = 0;
        /// <summary>
        /// Log详细信息
        /// </summary>
        public bool IsLogDetial { get; set; } = false;
        /// <summary>
        /// 是否输出平差Log
        /// </summary>
        public bool IsOutputLog { get; set; } = false;

        /// <summary>
        /// Backing field for IsEnableVariationFastCal. SetTask sets it to true when the selected
        /// method does not compute variations in its adjustor.
        /// </summary>
        bool isEnableVariationFastCal = false;

        public bool ShowAdjMsg { get; set; } = false;

        /// <summary>
        /// Default folder for the adjustment log workbooks, under the application base directory.
        /// It is static, so every instance shares it.
        /// </summary>
        public static string ExcelLogPath { get; set; } = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");

        /// <summary>
        /// Cache of point names and ids for the selected project. SetSelectProj fills it, and
        /// ImportData adds to it when it inserts new points.
        /// </summary>
        System.Collections.Generic.List<PointNameID> pointNameIDs { get; } = new System.Collections.Generic.List<PointNameID>();

        public CYCViewBLL()
        {
            // The list of available adjustment methods is filled once, here.
            this.CalculationMethodDescriptions.AddRange(TaskExtend.GetCalDescripitons());
        }
        /// <summary>
        /// 选择的平差方法
        /// </summary>
        public TMOS_DAL.MODEL.CalMethodDescriptionAttribute SelectedCalMethod
        {
            get { return selectedCalMethod; }
            set
            {
                selectedCalMethod = value;
                risPropertyChanged("SelectedCalMethod");
            }
        }
        /// <summary>
        /// 平差过程信息
        /// </summary>
        public event Action<string,object> AdjustLogMsgEvent;
        public event Action<string, object> OnAdjustErrorHappen;
        /// <summary>
        /// Empty messages are dropped. Each message reaches OnAdjustErrorHappen as three calls: a
        /// localized Error label, the text, and then a line break.
        /// </summary>
        private void risOnAdjustErrorHappen(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }
            OnAdjustErrorHappen?.Invoke(FormatHelper.GetWord("Error"), this);
            OnAdjustErrorHappen?.Invoke(msg, this);
            OnAdjustErrorHappen?.Invoke(Environment.NewLine, this);
        }
        /// <summary>
        /// Uses the same three-call pattern with a Warn label, still raised through
        /// OnAdjustErrorHappen.
        /// </summary>
        private void risOnAdjustImportantInfo(string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }
            OnAdjustErrorHappen?.Invoke(FormatHelper.GetWord("Warn"), this);
            OnAdjustErrorHappen?.Invoke(msg, this);
            OnAdjustErrorHappen?.Invoke(Environment.NewLine, this);
        }

        /// <summary>
        /// 是否在重算时暂停平差（超限或者进度取消）
        /// </summary>
        public bool IsPauseWhileReCal
        {
            // The value lives in Config and this object keeps no copy; the two limits below work
            // the same way.
            get => Config.IsPauseWhileReCal;
            set
            {
                Config.IsPauseWhileReCal = value;
                risPropertyChanged("IsPauseWhileReCal");
            }
        }
        /// <summary>
        /// 重算时最大值限制
        /// </summary>
        public float MaxThisVerWhileReCal
        {
            get => Config.MaxThisVerWhileReCal;
            set => Config.MaxThisVerWhileReCal = value;
        }

        /// <summary>
        /// 重算时最大超限百分比
        /// </summary>
        public float MaxOverFlowPrecentageWhileReCal
        {
            get => Config.MaxOverFlowPrecentageWhileReCal;
            set => Config.MaxOverFlowPrecentageWhileReCal = value;
        }
        private TMOS_DAL.MODEL.TMOSTask task ;
        /// <summary>
        /// 选择任务
        /// </summary>
        public TMOS_DAL.MODEL.TMOSTask Task
        {
            get { return task; }
            set
            {
                // A null value empties CycData and leaves the current task in place. Assigning a
                // task equal to the current one does nothing and raises no notification.
                if (value == null)
                {
                    this.CycData = null;
                    return;
                }
                if (this.task != null && value.Equals(this.task))
                {
                    return;
                }
                task = value;
                risPropertyChanged("Task");
            }
        }
        /// <summary>
        /// 适配各任务平差方式
        /// </summary>
        /// <param name="task"></param>
        /// <returns></returns>
        public virtual async Task SetTask(TMOS_DAL.MODEL.TMOSTask task)
        {
            // This check compares references; the Task setter then compares with Equals.
            if (this.Task == task)
            {
                return;
            }
            this.Task = task;
            this.CycData = null;
            // Without a project, no helpers are built, and the method and the point selection are
            // left as they were.
            if (this.SelectProj != null)
            {
                var dbName = this.SelectProj.DBName;
                this.chbll = new ChBLL(dbName) { MsgBroadCast = this.risMsgBroadCast };
                this.mbll = new TMOS_BLL.OriginalDataBLL(dbName) { MsgBroadCast = this.risMsgBroadCast };
                this.ebll = new TMOS_BLL.ErrorPointBLL(dbName) { MsgBroadCast = this.risMsgBroadCast };
                this.cycInfobll = new TMOS_BLL.CycInfoBLL(dbName) { MsgBroadCast = this.risMsgBroadCast };
                this.tkbll = new TMOS_BLL.TMOSTaskBLL(dbName) { MsgBroadCast = this.risMsgBroadCast };
                this.uprecBLL = new StudyPointUpDateRecordBLL(SelectProj.DBName) { MsgBroadCast = risMsgBroadCast };
                // Picks the method whose adjustor class name matches the task's adjustor. If none
                // matches, the selection becomes null and cycbll falls back to its default table
                // name.
                this.SelectedCalMethod = this.CalculationMethodDescriptions.FirstOrDefault(t => t.AjdustorClass.Name == TaskExtend.GetAdjustorName(task));
                if (SelectedCalMethod != null)
                {
                    this.IsEnableVariationFastCal = !this.SelectedCalMethod.IsCalVerByAdjustor;
                }
                #region 初始化筛选点位
                // SelectPoints is emptied before the await and refilled after it, with every point
                // marked as chosen.
                this.SelectPoints.Clear();
                System.Collections.Generic.List<SelectedPoint> pns = new System.Collections.Generic.List<SelectedPoint>();

                await System.Threading.Tasks.Task.Run(() =>
                    {
                        pns = this.GetAllPointName();
                        foreach (var t in pns)
                        { t.IsChoosed = true; }
                    });
               

                this.SelectPoints.AddRange(pns);
                #endregion
            }
            
        }

        System.Collections.Generic.List<SelectedPoint> GetAllPointName()
        {
            // Only Task is checked here, but SelectProj must also be set because its DBName is
            // read.
            if (this.Task == null)
            {
                return new System.Collections.Generic.List<SelectedPoint>();
            }
            TMOS_BLL.SelectedPointBLL selectedPointBLL = new TMOS_BLL.SelectedPointBLL(this.SelectProj.DBName);
            System.Collections.Generic.List<SelectedPoint> list = new System.Collections.Generic.List<SelectedPoint>();
            selectedPointBLL.ListAll(out list);
            return list;
        }

        /// <summary>
        /// 选择控制点位信息表
        /// </summary>
        protected StudyPointUpDateRecordBLL uprecBLL { get; set; }
        /// <summary>
        /// 选择观测值信息
        /// </summary>
        protected ChBLL chbll { get; set; }
        /// <summary>
        /// 选择任务
        /// </summary>
        protected TMOSTaskBLL tkbll { get; set; }
        /// <summary>
        /// 选择周期数据
        /// </summary>
        protected OriginalDataBLL mbll { get; set; }
        /// <summary>
        /// 选择异常点集合
        /// </summary>
        protected ErrorPointBLL ebll { get; set; }
        /// <summary>
        /// 选择周期集合
        /// </summary>
        protected CycInfoBLL cycInfobll { get; set; }
        /// <summary>
        /// 周期数据
        /// </summary>
        protected CycBLL cycbll
        {
            get
            {
                // Each access builds a new CycBLL for the table named after the selected adjustor,
                // or for a fixed default name when no method is selected; SelectProj must be set.
                // Code that reads LastException must keep a single instance.
                if (this.SelectedCalMethod != null)
                {
                    string dbName = this.SelectProj.DBName;
                    return new CycBLL(SelectedCalMethod.AdjustorClassName, dbName) { MsgBroadCast = risMsgBroadCast };
                }
                else
                {
                    return new TMOS_BLL.CycBLL("AutoSplitStAdjustor", this.SelectProj.DBName) { MsgBroadCast = risMsgBroadCast };
                }
            }
        }
        /// <summary>
        /// 选择项目
        /// </summary>
        TMOS_DAL.MODEL.TMOSProject selectProj;
        /// <summary>
        /// 窗口加载时需要初始化信息
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Task SetSelectProj (TMOS_DAL.MODEL.TMOSProject value)
        {
            // A null project is ignored. The point cache is cleared and reloaded, and it stays
            // empty if the listing fails. All the work is synchronous, and a completed task is
            // returned.
            if (value == null)
            {
                return System.Threading.Tasks.Task.CompletedTask;
            }
            this.selectProj = value;
            PointNameIDBLL pointNameIDBLL = new PointNameIDBLL(value.DBName);
            pointNameIDs.Clear();
            if (pointNameIDBLL.ListAll(out List<PointNameID> list))
            {
                this.pointNameIDs.AddRange(list);
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }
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

        System.Data.DataTable cycData;
        /// <summary>
        /// 周期数据表格
        /// </summary>
        public System.Data.DataTable CycData
        {
            get { return cycData; }
            set
            {
                // A null table empties the current one, keeping its columns for the views. A
                // column-less table is ignored and the current table is kept.
                if (value == null)
                {
                    if (cycData == null)
                    {
                        return;
                    }
                    cycData = cycData.Clone();
                    risPropertyChanged("CycData");
                    return;
                }
                if (value.Columns.Count == 0)
                {
                    return;
                }
                // Column types can be changed only before a table has rows. So the schema is
                // cloned, the listed columns are switched to double, and then the rows are
                // imported, which converts their values. Every listed column must exist in value;
                // otherwise the indexer returns null and the type assignment throws.
                System.Data.DataTable table = value.Clone();
                string[] doubleColumns = { "SpdN", "SpdE", "SpdZ", "Ac_dN", "Ac_dE", "Ac_dZ", "This_dN", "This_dE", "This_dZ", "This_dAvgHar", "This_dAvgVar", "This_dAvgSd", "Ac_dAvgHar", "Ac_dAvgVar", "Ac_dAvgSd" };
                foreach (var column in doubleColumns)
                {
                    table.Columns[column].DataType = typeof(double);
                }
                for (int i = 0; i < value.Rows.Count; i++)
                {
                    table.ImportRow(value.Rows[i]);
                }
                cycData = table;
                // Progress is set to full once the table has been replaced.
                base.risDisProcess(1, 1);
                risPropertyChanged("CycData");
            }
        }

        System.Data.DataTable filtData;
        /// <summary>
        /// 筛选后的数据表格
        /// </summary>
        public System.Data.DataTable FiltData
        {
            get { return filtData; }
            set
            {
                filtData = value;
                risPropertyChanged("FiltData");
            }
        }
        /// <summary>
        /// 按点位和周期范围筛选周期数据
        /// </summary>
        public async Task FiltAsync(IEnumerable<SelectedPoint> selectedPoints, int minCyc, int maxCyc)
        {
            // Does nothing until CycData has been loaded.
            if (CycData == null)
            {
                return;
            }
            System.Data.DataTable dt = null;
            await System.Threading.Tasks.Task.Run(() =>
            {
                // A row is kept when its PointId matches one of selectedPoints and its CYC lies
                // within minCyc..maxCyc, both inclusive. For example, with 2..4 a row for cycle 5
                // is dropped. selectedPoints is scanned once per row.
                dt = CycData.Clone();
                for (int i = 0; i < CycData.Rows.Count; i++)
                {
                    System.Data.DataRow row = CycData.Rows[i];
                    var point = selectedPoints.FirstOrDefault(t => t.ID == Convert.ToInt64(row["PointId"]));
                    int cyc = Convert.ToInt32(row["CYC"]);
                    if (point != null && cyc >= minCyc && cyc <= maxCyc)
                    {
                        dt.ImportRow(row);
                    }
                }
            });
            FiltData = dt;
        }
        /// <summary>
        /// 查询单个点位的周期数据
        /// </summary>
        public async Task SearchAsync(SelectedPoint selectedPoint, int minCyc, int maxCyc)
        {
            if (CycData != null && minCyc >= SelectMinCyc && maxCyc <= SelectMinCyc)
            {
                await FiltAsync(new[] { selectedPoint }, minCyc, maxCyc);
            }
            // The point's rows are then read from the database for this task and cycle range, and
            // that table becomes FiltData.
            System.Data.DataTable dt = null;
            await System.Threading.Tasks.Task.Run(() =>
            {
                long pid = selectedPoint.ID;
                long taskId = Task.ID;
                cycbll.ExecuteDt(t => t.PointId == pid && t.CYC >= minCyc && t.CYC <= maxCyc && t.TaskId == taskId, out dt);
            });
            FiltData = dt;
        }
        /// <summary>
        /// 是否允许快速计算变化值
        /// </summary>
        public bool IsEnableVariationFastCal
        {
            get { return isEnableVariationFastCal; }
            set
            {
                isEnableVariationFastCal = value;
                risPropertyChanged("IsEnableVariationFastCal");
            }
        }
        /// <summary>
        /// 是否请求暂停计算
        /// </summary>
        public bool IsCallingPause { get; set; }
    }
}

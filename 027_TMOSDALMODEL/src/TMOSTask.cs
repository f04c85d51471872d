/*
 * Stores a monitoring task's settings as a row of fmos_task, adding task, measurement, upload,
 * report and automation options to the adjustment parameters inherited from CalParam. Properties
 * marked IsIgnore live only in memory. Several inherited settings are overridden only to keep them
 * out of the table, and counters such as MaxCyc and PointCount have no column. The named
 * constructor resets three values after the initializers have run. Clone makes a shallow copy, and
 * RisPropertyChanged raises a change event for every public property it finds by reflection.
 */
using QuariLor;
using System;
using System.ComponentModel;
using QuariLor.TraverseNet.Adjust;
using TsControlor.Model;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 监测任务用的参数。
    /// </summary>
    [FreeSql.DataAnnotations.Table(Name = "fmos_task")]
    public class TMOSTask : CalParam, IDentity
    {
        public string TaskName { get; set; } = string.Empty;

        [Description("观测方法")]
        public MsMethod MeasureMethod { get; set; } = MsMethod.FullCircle;

        [Description("任务类型")]
        public TaskType TaskType { get; set; } = TaskType.SingleStFxdMs;

        [Description("变化量是否设置断面")]
        public bool VariationSetSection { get; set; } = false;

        [Description("坐标值是否设置断面")]
        public bool CoordinateSetSection { get; set; } = false;

        [Description("自动上传到平台")]
        public bool AutoUpLoadToPlatform { get; set; } = false;

        [Description("基准方向")]
        public string BaseDir { get; set; } = string.Empty;

        [Description("时间组名")]
        public string DateTaskName { get; set; } = string.Empty;

        [Description("默认测量点组")]
        public string DefaultTeam { get; set; } = string.Empty;

        public long TeamId { get; set; } = -1;

        [Description("输出报表需要用到的点组")]
        public string ReportTeam { get; set; } = string.Empty;

        [Description("拟稳点距离比较移动阀值")]
        public double AllowQuasiSteadySdDiff { get; set; } = 2;

        [Description("是否可以指定坐标基。即：当前坐标 = 基坐标 + 累计变化量")]
        public bool IsUseCoordinateBase { get; set; } = false;

        /// <summary>
        /// IsIgnore keeps this value out of fmos_task, so anything set here is lost once the task
        /// is saved and read back.
        /// </summary>
        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        [Obsolete]
        [Description("拟稳平差默认参考基准")]
        public string DefaultReferCoord { get; set; } = string.Empty;

        [Description("测站ID")]
        public long StationId { get; set; } = -1;

        [Description("备注")]
        public string REMARK { get; set; } = string.Empty;

        [Description("仪器连接后自动运行")]
        public bool AutoRun { get; set; } = false;

        [Description("自动删除无效周期")]
        public bool AutoDeleteUseLessCyc { get; set; } = false;

        [Description("测量参数名称")]
        public string SettingName { get; set; } = string.Empty;
        [Description("删除控制点个数不足的周期")]
        public bool DelCpCountNoEnoughtCyc { get; set; } = false;

        [Description("至少控制点个数")]
        public int CpCountLimit { get; set; } = 2;

        [Description("自动保全数据查找范围")]
        public int SuppleDataCycSearchRange { get; set; } = 10;

        [Description("自动保全数据")]
        public bool IsAutoSuppleData { get; set; } = false;

        [Description("联测仅计算完整测完所有测站的周期")]
        public bool IsOnlyCalEnoughStCyc { get; set; } = true;

        [Description("自动更新学习点")]
        public bool IsAutoUpdateSp { get; set; } = false;

        [Description("自动更新控制点坐标")]
        public bool IsAutoUpdateCp { get; set; } = false;

        [Description("自动设置基准周期")]
        public bool IsAutoSetBaseCyc { get; set; } = false;

        [Description("遇到反射片或无棱镜时自动暂停。只有非定时开启的任务才可以使用。")]
        public bool IsPauseIfReflectlessOrTape { get; set; } = false;

        [Description("是否使用远程控制")]
        public bool UseRemoteControl { get; set; } = false;

        [Description("高差差阈值，是否使用固定阈值")]
        public bool IsDVdToAvgdVdLimitUseFixValue { get; set; } = false;

        [Description("是否使用上传限制")]
        public bool IsUseUpLoadFilter { get; set; } = false;

        /// <summary>
        /// Used together with IsUseUpLoadFilter. The default, Thrid, has the stored value 0.
        /// </summary>
        [Description("上传限制检验等级")]
        public AlarmLeval FilterLeval { get; set; } = AlarmLeval.Thrid;

        [Obsolete]
        [Description("自定义工作界面")]
        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public string WorkingLayOut { get; set; } = string.Empty;

        [Description("联测测站数")]
        public int UniteMsStCount { get; set; } = 1;

        [Description("最大超限百分比，超过后整体不上传。单位%")]
        public double MaxOverRatePercent { get; set; } = 30;

        [Description("计算办法")]
        public CalculationMethod CalculationMethod { get; set; } = CalculationMethod.DirectionNet;

        [Description("联测计算任务中，多站之间间隔30min内认为是同一周期")]
        public int UniteCalTaskOneCycInterval { get; set; } = 120;

        public int TaskPriority { get; set; } = 0;

        public string ReportDir { get; set; } = string.Empty;

        public bool IsAutoSendExcelEmail { get; set; } = false;

        public bool IsUseAlarm { get; set; } = false;

        public bool IsUseTaskObserve { get; set; } = false;

        public bool IsAutoReport { get; set; } = false;

        /// <summary>
        /// Has no column and starts as true, so a task read from the table is true again.
        /// </summary>
        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public bool IsContinue { get; set; } = true;

        /// <summary>
        /// Backing store for ChCount, starting at 1.
        /// </summary>
        int chCount = 1;

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        [Obsolete]
        public string SpecialArgs { get; set; } = string.Empty;


        public TMOSTask()
        {
        }

        /// <summary>
        /// Runs after the property initializers. It sets DefaultTeam to null even though its
        /// initializer gives string.Empty, and it sets MeasureMethod and TaskType to the values
        /// their initializers already gave.
        /// </summary>
        void Original()
        {
            this.MeasureMethod = MsMethod.FullCircle;
            this.TaskType = TaskType.SingleStFxdMs;
            this.DefaultTeam = null;
        }

        /// <summary>
        /// Only this constructor calls Original. A task built by name therefore has a null
        /// DefaultTeam, while one built with the parameterless constructor has an empty string.
        /// </summary>
        public TMOSTask(string TaskName)
        {
            this.TaskName = TaskName;
            Original();
        }

        [FreeSql.DataAnnotations.Column(IsPrimary = true, IsIdentity = true)]
        public long ID { get; set; }

        /// <summary>
        /// Overridden only to add IsIgnore, so this CalParam setting stays out of fmos_task. The
        /// same pattern is used for IsOnlyAdjustHor, IsUseInterationSolveMatrix, IsUseUniqueHdObs
        /// and AssessStblePointMethod.
        /// </summary>
        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public override double CoordAppIterateStepLen { get => base.CoordAppIterateStepLen; set => base.CoordAppIterateStepLen = value; }

        /// <summary>
        /// Falls back to DefaultTeam when ReportTeam is null or empty. For example, ReportTeam ""
        /// with DefaultTeam "A" gives "A". For a task from the named constructor with no
        /// ReportTeam, the result is null.
        /// </summary>
        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public string DefaultReportTeam => string.IsNullOrEmpty(this.ReportTeam) ? this.DefaultTeam : this.ReportTeam;

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public override bool IsOnlyAdjustHor { get => base.IsOnlyAdjustHor; set => base.IsOnlyAdjustHor = value; }

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public override bool IsUseInterationSolveMatrix { get => base.IsUseInterationSolveMatrix; set => base.IsUseInterationSolveMatrix = value; }

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public override bool IsUseUniqueHdObs { get => base.IsUseUniqueHdObs; set => base.IsUseUniqueHdObs = value; }

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public string StationName { get; set; }

        /// <summary>
        /// Has no initializer, so a new task starts at PercentOverRate, the zero value.
        /// </summary>
        [Description("取消上传条件")]
        public CancelUpdLoadCondition CancelUpdLoadCondition { get; set; }

        public string AdjustorName { get; set; }

        public override string ToString()
        {
            return TaskName;
        }

        /// <summary>
        /// 自定义通知属性改变
        /// </summary>
        public void RisPropertyChanged()
        {
            // GetType includes a subclass's properties as well. Each public property name,
            // computed ones such as DefaultReportTeam included, is passed to the inherited
            // risPropertyChanged once.
            var pros = this.GetType().GetProperties();
            foreach (var item in pros)
                this.risPropertyChanged(item.Name);
        }

        public TMOSTask Clone()
        {
            // MemberwiseClone is shallow: the copy keeps the same ID, and reference-typed members
            // are shared with the original.
            return this.MemberwiseClone() as TMOSTask;
        }

        /// <summary>
        /// MaxCyc, MaxDate, StCount and PointCount are in-memory figures with no column, and they
        /// stay at their defaults until set.
        /// </summary>
        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public int MaxCyc { get; set; }

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public DateTime MaxDate { get; set; }

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public int StCount { get; set; }

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public int PointCount { get; set; }

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public override AssessStblePointMethod AssessStblePointMethod { get => base.AssessStblePointMethod; set => base.AssessStblePointMethod = value; }

        /// <summary>
        /// Reads and writes chCount with no checks, so zero or negative counts are accepted.
        /// </summary>
        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public int ChCount { get => chCount; set { chCount = value; } }

        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public bool IsMeasureOneCyc { get; set; }

        public bool IsUseIndenpendProgressRunTask { get; set; }
    }
}

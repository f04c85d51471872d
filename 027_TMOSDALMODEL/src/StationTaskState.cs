/*
 * Declares small persisted records and helpers for task execution. StationTaskState keeps a
 * station's progress inside a task: the current point, face, method, cycle and CH, and whether
 * work can resume. TaskTeam links a task to a team and a base direction point.
 * TaskTypeDescriptionAttribute adds capability flags to a description. The converter maps a
 * TaskType to a layout index.
 */
using QuariLor;
using TsControlor.Model;
using System;
using TsControl.Model;
using TsControlor.CMD;
using TMOS_DAL.MODEL;
using FreeSql.Aop;
using FreeSql.DataAnnotations;
using System.ComponentModel;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_stationtaskstate")]
    public class StationTaskState : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public Int64 ID { get; set; }

        public Int64 TaskId { get; set; } = -1;

        public Int64 StationId { get; set; } = -1;

        public Int64 TeamId { get; set; } = -1;
        /// <summary>
        /// TeamSize defaults to 0, and TeamId to -1.
        /// </summary>
        public Int64 TeamSize { get; set; } = 0;

        /// <summary>
        /// -1 means no point is in progress, which IsResumeable relies on.
        /// </summary>
        public Int64 CurrentPointId { get; set; } = -1;

        public bool IsLeftSide { get; set; } = true;

        public MsMethod UsedMsMethod { get; set; } = MsMethod.FullCircle;

        public StationTaskState() { }

        public int CYC { get; set; }
        public int CH { get; set; }

        /// <summary>
        /// Any value other than -1, including 0, counts as resumable.
        /// </summary>
        public bool IsResumeable()
        {
            return CurrentPointId != -1;
        }
    }





    [Table(Name = "fmos_taskteams")]
    public class TaskTeam : IDentity
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public Int64 ID { get; set; }

        public Int64 TaskId { get; set; } = -1;

        public Int64 TeamId { get; set; } = -1;

        /// <summary>
        /// BaseDirPointId defaults to -1. BaseDir and TeamName below are not mapped and are null
        /// after a load.
        /// </summary>
        public Int64 BaseDirPointId { get; set; } = -1;

        [Column(IsIgnore = true)]
        public string TeamName { get; set; }

        [Column(IsIgnore = true)]
        public string BaseDir { get; set; }

        public TaskTeam() { }
    }



    /// <summary>
    /// Adds capability flags on top of a DescriptionAttribute. The defaults allow automatic
    /// calculation and turn off remote control, upload, data completion, automatic cycle deletion
    /// and point renaming.
    /// </summary>
    public class TaskTypeDescriptionAttribute : DescriptionAttribute
    {
        public string Alias { get; set; }
        [Description("是否需要选择一个测站")]
        public bool NeedSetStation { get; set; }
        [Description("是否需要选择一个点组")]
        public bool NeedSetTeam { get; set; }
        [Description("是否需要选择一个时间")]
        public bool NeedSetTime { get; set; }

        [Description("是否需要选择一个时间")]
        public bool NeedSetMsMethod { get; set; }

        [Description("是否需要选择多个点组")]
        public bool IsMulTeamTask { get; set; }

        [Description("是否可以使用远程控制")]
        public bool IsEnableUseRemoveControl { get; set; } = false;

        [Description("是否可以自动计算")]
        public bool IsEnableAutoCal { get; set; } = true;

        [Description("是否可以自动上传")]
        public bool IsEnableUpLoad { get; set; } = false;

        [Description("是否可以补全数据")]
        public bool IsEnableSuppleData { get; set; } = false;

        [Description("是否可以自动删除周期")]
        public bool IsEnableAutoDeleteCyc { get; set; } = false;

        [Description("是否可以改点名")]
        public bool IsEnableUsePointNameReset { get; set; } = false;



        public TaskTypeDescriptionAttribute(string description) : base(description)
        {
        }
    }

    public static class TaskTypeToLayOutTypeConverter
    {
        /// <summary>
        /// Extension method: SingleStBc and SingleStFxdMs give 0, MultiStFxdMs gives 1, and every
        /// other value falls out of the switch and also gives 0.
        /// </summary>
        public static int LayOutType(this TaskType taskType)
        {
            switch (taskType)
            {
                case TaskType.SingleStBc:
                case TaskType.SingleStFxdMs:

                    return 0;
                case TaskType.MultiStFxdMs:
                    return 1;
                default:
                    break;
            }

            return 0;
        }
    }
}

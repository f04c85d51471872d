/*
 * Stores a date window as a row of fmos_datetask with an identity key, and builds a display label
 * for bindings. SetDefault fills a twenty-year window starting now. DisplayName is computed and
 * raises no event of its own, so RisPropertyChanged announces it together with the name, dates and
 * remark.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AlveTix.OtherModel;
using QuariLor;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 时间任务，数据库存储
    /// </summary>
    [FreeSql.DataAnnotations.Table(Name = "fmos_datetask")]
    public class DateTask : BaseDateTask<TimeTask>, IDentity, INotifyPropertyChanged
    {
        public DateTask()
        {

        }

        [FreeSql.DataAnnotations.Column(DbType = "datetime")]
        public override DateTime END_DATE { get => base.END_DATE; set => base.END_DATE = value; }
        [FreeSql.DataAnnotations.Column(DbType = "datetime")]
        public override DateTime START_DATE { get => base.START_DATE; set => base.START_DATE = value; }

        /// <summary>
        /// IsIgnore keeps the list out of the table, so the time tasks come from the base class and
        /// are not saved with this row.
        /// </summary>
        [FreeSql.DataAnnotations.Column(IsIgnore = true)]
        public override List<TimeTask> TimeTasks => base.TimeTasks;

        [FreeSql.DataAnnotations.Column(IsPrimary = true, IsIdentity = true)]
        public long ID { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void SetDefault()
        {
            // Now is read twice, so the end date is twenty years after a slightly later instant
            // than START_DATE.
            this.START_DATE = DateTime.Now;
            this.END_DATE = DateTime.Now.AddYears(20);
        }

        public void RisPropertyChanged()
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.DisplayName)));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.DateTimeName)));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.START_DATE)));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.END_DATE)));
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.REMARK)));
        }

        /// <summary>
        /// Only the first time task is used. With no tasks the label is DateTimeName alone.
        /// Otherwise a bracketed start-type word and that task's CH are added. For LoopMeasure,
        /// mInterval is divided by 60 before formatting, so an mInterval of 300 is shown as 5.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (TimeTasks.Count == 0)
                    return DateTimeName;

                switch (TimeTasks[0].StartTimeType)
                {
                    case TimeTaskStartTime.Timing:
                        return $"{DateTimeName}[{FormatHelper.GetWord("Timming")}:{TimeTasks[0].CH}]";

                    case TimeTaskStartTime.LoopMeasure:
                        return $"{DateTimeName}[{FormatHelper.GetWord("LoopExecuteFormat", TimeTasks[0].mInterval / 60d)}:{TimeTasks[0].CH}]";

                    default:
                        return $"{DateTimeName}[{FormatHelper.GetWord("RightNow")}:{TimeTasks[0].CH}]";
                }
            }
        }
    }
}

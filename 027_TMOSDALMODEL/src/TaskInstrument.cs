/*
 * Links a task to a station and a point group, one row of fmos_taskinstrument per link, together
 * with the base direction and the cycle counters. MaxCYC starts at 0 and NextCYC at 1, and the
 * station, team and task IDs default to -1 until assigned. RisPropertyChanged uses reflection to
 * raise PropertyChanged for every public property, so bound views can refresh all fields after a
 * bulk update.
 */
using QuariLor;
using System.ComponentModel;
using System.Reflection;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 任务使用的仪器，一个任务用哪些测站
    /// </summary>
    [FreeSql.DataAnnotations.Table(Name = "fmos_taskinstrument")]
    public class TaskInstrument : IDentity, INotifyPropertyChanged
    {
        [Pro(DisplayName = "测站名")]
        public string StationName { get; set; } = string.Empty;

        public long StationId { get; set; } = -1;

        public string TeamName { get; set; } = string.Empty;

        public long TeamId { get; set; } = -1;

        public string BaseDir { get; set; } = string.Empty;

        public int MaxCYC { get; set; } = 0;

        public int NextCYC { get; set; } = 1;

        public long TaskId { get; set; } = -1;

        public TaskInstrument()
        {

        }
        [FreeSql.DataAnnotations.Column(IsPrimary = true, IsIdentity = true)]
        public long ID { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when there are subscribers.
        /// </summary>
        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }

        public void RisPropertyChanged()
        {
            var pros = this.GetType().GetProperties();
            foreach (var item in pros)
                this.risPropertyChanged(item.Name);
        }
    }
}

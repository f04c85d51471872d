/*
 * Holds one summary row per cycle in fmos_summy. Each row has counts of stations, data, points,
 * and control, supplementary and public points for a task's cycle, plus the observation time and a
 * control-point flag. A composite index named selfdefineIndex1 is declared over CYC and TaskId.
 * The setters raise nothing; RisPropertyChanged raises a fixed set of cached change names so a
 * bound view can refresh once the counts are filled.
 */
using FreeSql.DataAnnotations;
using FreeSqlEx;
using QuariLor;
using System;
using System.ComponentModel;
using System.Linq;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_summy")]
    [FreeSqlEx.Index("selfdefineIndex1", "CYC,TaskId")]
    public class Summy : IDentity, ICycIndex, INotifyPropertyChanged
    {
        /// <summary>
        /// 周期
        /// </summary>
        [ProAttribute(DisplayName = "周期")]
        public int CYC { get; set; } = 0;
        [ProAttribute(DisplayName = "测回")]
        public int CH { get; set; } = 0;
        [ProAttribute(DisplayName = "测站数")]
        public int StationCount { get; set; } = 1;

        /// <summary>
        /// 数据总数
        /// </summary>
        [ProAttribute(DisplayName = "数据量")]
        public long count { get; set; } = 0;

        [ProAttribute(DisplayName = "测量点数")]
        public int pCount { get; set; } = 0;

        [ProAttribute(DisplayName = "控制点数")]
        public int CpCount { get; set; } = 0;

        [ProAttribute(DisplayName = "补全点个数")]
        public int SupplePointCount { get; set; } = 0;
        /// <summary>
        /// 公共点数
        /// </summary>
        [ProAttribute(DisplayName = "公共点数")]
        public int PublicPointCount { get; set; } = 0;

        /// <summary>
        /// 对向观测的测站个数
        /// </summary>
        [ProAttribute(DisplayName = "对向观测测站数")]
        public int OppObsStationCount { get; set; } = 0;


        /// <summary>
        /// 时间
        /// </summary>
        [ProAttribute(DisplayName = "观测时间")]
        [Column(DbType = "datetime")]
        public DateTime Time { get; set; } = DateTime.Now;
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// 任务Id
        /// </summary>
        public long TaskId { get; set; } = -1;

        /// <summary>
        /// 标识CP数是否满足要求
        /// </summary>
        public bool IsCpCountNotExpected { get; set; } = false;

        #region 事件
        /// <summary>
        /// Each event args object is created once as a static and reused on every refresh. The
        /// names must match the property names exactly, including the lower-case count and pCount.
        /// </summary>
        static PropertyChangedEventArgs CycArgs { get; } = new PropertyChangedEventArgs("CYC");

        static PropertyChangedEventArgs StationCountArgs { get; } = new PropertyChangedEventArgs("StationCount");

        static PropertyChangedEventArgs CountArgs { get; } = new PropertyChangedEventArgs("count");

        static PropertyChangedEventArgs PCountArgs { get; } = new PropertyChangedEventArgs("pCount");

        static PropertyChangedEventArgs CpCountArgs { get; } = new PropertyChangedEventArgs("CpCount");

        static PropertyChangedEventArgs PublicPointCountArgs { get; } = new PropertyChangedEventArgs("PublicPointCount");

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Only CYC, StationCount, count, pCount, CpCount and PublicPointCount are raised. Changes
        /// to CH, SupplePointCount, OppObsStationCount, Time and IsCpCountNotExpected do not reach
        /// the view through this method.
        /// </summary>
        public void RisPropertyChanged()
        {
            //在这里强制刷新ui
            PropertyChanged?.Invoke(this, CycArgs);
            PropertyChanged?.Invoke(this, StationCountArgs);
            PropertyChanged?.Invoke(this, CountArgs);
            PropertyChanged?.Invoke(this, PCountArgs);
            PropertyChanged?.Invoke(this, CpCountArgs);
            PropertyChanged?.Invoke(this, PublicPointCountArgs);

        }
        #endregion
    }
}

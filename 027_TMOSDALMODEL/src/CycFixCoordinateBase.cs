/*
 * Persists one fixed coordinate base entry in fmos_cycfixcoordinatebase: a point's averaged angles
 * and distance, its N/E/Z coordinates, the calculation method, the cycle it was taken from and the
 * cycle it applies from. It also serves data binding, but apart from IsChoosed the properties are
 * plain auto-properties, so a view learns of other changes only when RisPropertyChanged is called
 * after the values are set.
 */
using FreeSql.DataAnnotations;
using QuariLor;
using System;
using System.ComponentModel;
using TsControlor.Model;

namespace TMOS_DAL.MODEL
{

    /// <summary>
    /// 拟稳平差坐标基
    /// </summary>
    [Description("拟稳平差固定坐标基")]
    [Table(Name = "fmos_cycfixcoordinatebase")]
    public class CycFixCoordinateBase : ICycCoordinateBase, ICoordinate, IDentity, INotifyPropertyChanged
    {
        #region 外键
        /// <summary>
        /// 从哪个点来的
        /// </summary>
        public long PointId { get; set; } = -1;

        /// <summary>
        /// 从哪个任务来的
        /// </summary>
        public long TaskId { get; set; } = -1;
        /// <summary>
        /// 从哪个测站来的。
        /// </summary>
        public long StationId { get; set; } = -1;
        /// <summary>
        /// 从哪个周期来的
        /// </summary>
        public int SourceCyc { get; set; } = -1;
        #endregion




        #region 属性

        public CycFixCoordinateBase()
        {
        }

        /// <summary>
        /// Sets only Name; every other member keeps its default, so the foreign keys and SourceCyc
        /// stay -1.
        /// </summary>
        public CycFixCoordinateBase(string name)
        {
            Name = name;
        }

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        public string POINT_NAME { get; set; }

        public string StationName { get; set; }

        /// <summary>
        /// No initializer, so Time is DateTime.MinValue until assigned.
        /// </summary>
        [Column(DbType = "datetime")]
        public DateTime Time { get; set; }

        public double dAvgHar { get; set; }

        public double dAvgVar { get; set; }

        public double dAvgSD { get; set; }

        public double N { get; set; }

        public double E { get; set; }

        public double Z { get; set; }

        public CalculationMethod CalculationMethod { get; set; }

        /// <summary>
        /// 名字
        /// </summary>
        [Description("名字")]
        public  string Name { get; set; }

        /// <summary>
        /// 从哪个周期开始使用
        /// </summary>
        [Description("从哪个周期开始使用")]
        public int StartUseCyc { get; set; }

        protected void risPropertyChanged(string pro)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(pro));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Selection state for the list view; not stored.
        /// </summary>
        private bool isChoosed = false;
        [Column(IsIgnore = true)]
        public bool IsChoosed
        {
            get { return isChoosed; }
            // Raises PropertyChanged on every assignment, even when the value does not change.
            set
            {
                isChoosed = value;
                risPropertyChanged( "IsChoosed");
            }
        }
        #endregion

        /// <summary>
        /// Raises nine notifications, for StationName, Time, dAvgHar, dAvgVar, dAvgSD, N, E, Z and
        /// SourceCyc; Name, StartUseCyc, POINT_NAME, CalculationMethod and the ids are not
        /// announced, so bindings to those are not refreshed by this method.
        /// </summary>
        public void RisPropertyChanged()
        {
            PropertyChanged?.Invoke(this, StationNamePro);
            PropertyChanged?.Invoke(this, TimePro);
            PropertyChanged?.Invoke(this, dAvgHarPro);
            PropertyChanged?.Invoke(this, dAvgVarPro);
            PropertyChanged?.Invoke(this, dAvgSdPro);
            PropertyChanged?.Invoke(this, NPro);
            PropertyChanged?.Invoke(this, EPro);
            PropertyChanged?.Invoke(this, ZPro);
            PropertyChanged?.Invoke(this, SourceCycPro);
        }


        /// <summary>
        /// The argument objects are static and reused by all instances, so a refresh allocates
        /// nothing; a newly bound property needs both its own entry here and a line in
        /// RisPropertyChanged.
        /// </summary>
        private static PropertyChangedEventArgs StationNamePro = new PropertyChangedEventArgs("StationName");
        private static PropertyChangedEventArgs TimePro = new PropertyChangedEventArgs("Time");
        private static PropertyChangedEventArgs dAvgHarPro = new PropertyChangedEventArgs("dAvgHar");
        private static PropertyChangedEventArgs dAvgVarPro = new PropertyChangedEventArgs("dAvgVar");
        private static PropertyChangedEventArgs dAvgSdPro = new PropertyChangedEventArgs("dAvgSD");
        private static PropertyChangedEventArgs NPro = new PropertyChangedEventArgs("N");
        private static PropertyChangedEventArgs EPro = new PropertyChangedEventArgs("E");
        private static PropertyChangedEventArgs ZPro = new PropertyChangedEventArgs("Z");
        private static PropertyChangedEventArgs SourceCycPro = new PropertyChangedEventArgs("SourceCyc");
    }
}

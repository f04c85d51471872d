/*
 * Persists one per-station record of a cycle to the fmos_ch table through FreeSql attributes,
 * extending BaseCh. Most measured values live in BaseCh and are re-exposed here only to set a
 * column type or nullability, or to leave them out of the table. The rest of the class adds keys
 * and screen-only flags. A composite index on CYC and TaskId supports loading all records of one
 * cycle within a task.
 */
using FreeSql.DataAnnotations;
using FreeSqlEx;
using QuariLor;
using QuariLor.TraverseNet.Model;
using System;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_ch")]
    [Index("selfdefineIndex1", "CYC,TaskId")]
    public class Ch : BaseCh, IDentity , IReportData,IDataId
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        [Pro(DisplayName = "CYC", IsMajorProperty = true, Index = 0)]
        public int CYC { get; set; } = 0;

        [Pro(DisplayName = "dSdToSp")]
        public double dSdToSp { get; set; } = 0;
        
        /// <summary>
        /// 外键
        /// </summary>
        public long TaskId { get; set; } = -1;
        /// <summary>
        /// 外键
        /// </summary>
        public long PointId { get; set; } = -1;

        /// <summary>
        /// 测站ID
        /// </summary>
        public long StationId { get; set; } = -1;

        /// <summary>
        /// 已被删除
        /// </summary>
        [Pro(DisplayName = "IsRoundDataDeleted", Index = 9, IsMajorProperty = true, Unit = Unit.None)]
        public bool IsDeleted { get; set; } = false;

        /// <summary>
        /// Not mapped to a column, so any value set here is lost after a round trip through the
        /// database.
        /// </summary>
        [Column(IsIgnore = true)]
        [Obsolete]
        public long TeamId { get; set; } = -1;


        public Ch()
        {
        }

        /// <summary>
        /// Selection flag for the screen; not stored.
        /// </summary>
        [Column(IsIgnore = true)]
        public bool Choose { get; set; }

        /// <summary>
        /// 页面要用的信息,表面上看是CYC 实际上还是 Station 的值
        /// </summary>
        [Column(IsIgnore = true)]
        public int DisplayID { get => MsOrder; set => MsOrder = value; }

        /// <summary>
        /// The override exists only to fix the column type, which limits station names to 120
        /// characters.
        /// </summary>
        [Pro(DisplayName = "StationName", Index = 99, IsMajorProperty = true)]
        [Column(DbType = "varchar(120)")]
        public override string StationName { get => base.StationName; set => base.StationName = value; }

        [Pro(DisplayName = "Time", Index = 99, IsMajorProperty = true)]
        [Column(DbType = "datetime")]
        public override DateTime Time { get => base.Time; set => base.Time = value; }

        /// <summary>
        /// DoubleC and IndexError are mapped as nullable columns, although the properties
        /// themselves are plain double.
        /// </summary>
        [Pro(DisplayName = "DoubleC", Index = 5.1, IsMajorProperty = true, Unit = Unit.Sec)]
        [Column(IsNullable = true)]
        public override double DoubleC { get => base.DoubleC; set => base.DoubleC = value; }

        [Pro(DisplayName = "IndexError", Index = 8.1, IsMajorProperty = true, Unit = Unit.Sec)]
        [Column(IsNullable = true)]
        public override double IndexError { get => base.IndexError; set => base.IndexError = value; }

        /// <summary>
        /// LHar, RHar, LHD and RHD come from BaseCh but are left out of the table; LHD and RHD are
        /// read-only here and return whatever BaseCh computes.
        /// </summary>
        [Column(IsIgnore = true)]
        public override double LHar
        {
            get => base.LHar;
            set => base.LHar = value;
        }

        [Column(IsIgnore = true)]
        public override double RHar
        {
            get => base.RHar;
            set => base.RHar = value;
        }

        [Column(IsIgnore = true)]
        public override double LHD => base.LHD;
        [Column(IsIgnore = true)]
        public bool IsControlPoint { get; set; }
        [Column(IsIgnore = true)]
        public bool IsPublicPoint { get; set; }
        [Column(IsIgnore = true)]
        public override double RHD => base.RHD;

        /// <summary>
        /// Shallow copy: value members are duplicated, while reference-typed members are shared
        /// with the source.
        /// </summary>
        public Ch Clone()
        {

            return (Ch)MemberwiseClone();
        }

        /// <summary>
        /// Reports reading POINT_NAME through IReportData get the same BaseCh storage as the class
        /// itself.
        /// </summary>
        string IReportData.POINT_NAME { get => base.POINT_NAME; set => base.POINT_NAME = value; }
    }
}

/*
 * Describes a named 3D section line for a task by the N, E and Z of its begin and end, stored in
 * fmos_sectionthreed. GetLenght and GetCenter work out the line's length and midpoint from those
 * six values on every call. The point list and selected point are kept only in memory.
 */
using System;
using QuariLor;
using FreeSql.DataAnnotations;
using AlveTix;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_sectionthreed")]
    public class SectionThreeD:IDentity
    {

        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }

        /// <summary>
        /// 任务ID
        /// </summary>
        public long TaskId { get; set; } = 0;
        /// <summary>
        /// 名称
        /// </summary>
        public string NAME { get; set; } = string.Empty;
        public double BeginN { get; set; } = 0;
        public double BeginE { get; set; } = 0;
        public double BeginZ { get; set; } = 0;

        public double EndN { get; set; } = 0;
        public double EndE { get; set; } = 0;
        public double EndZ { get; set; } = 0;
        /// <summary>
        /// 获取长度
        /// </summary>
        public double GetLenght()
        {
            double dE = this.BeginE - this.EndE;
            double dN = this.BeginN - this.EndN;
            double dZ = this.BeginZ - this.EndZ;
            // Straight-line distance. For example, begin N 0, E 0, Z 0 and end N 3, E 4, Z 0 give
            // 5. Equal ends give 0.
            return Math.Sqrt(dN * dN + dE * dE + dZ * dZ);
        }

        /// <summary>
        /// 获取中心点
        /// </summary>
        public Coordinate GetCenter()
        {
            // Takes the average on each axis. For example, a begin Z of 10 and an end Z of 20 give
            // a Z of 15.
            double dE = (this.BeginE + this.EndE) / 2;
            double dN = (this.BeginN + this.EndN) / 2;
            double dZ = (this.BeginZ + this.EndZ) / 2;
            return new Coordinate() { E = dE, N = dN,Z = dZ};
        }

        /// <summary>
        /// The property has only a getter, so the collection instance never changes. Being
        /// unmapped, it is not filled when the section is loaded.
        /// </summary>
        [Column(IsIgnore = true)]
        public ObservableRangeCollection<PointSectionThreeD> Points { get; } = new ObservableRangeCollection<PointSectionThreeD>();


        [Column(IsIgnore = true)]
        public PointSectionThreeD SelectPoint { get; set; }
    }
}

/*
 * Links one point to a group through GroupId and PointId. N, E and Z are not stored; they pass
 * straight through to the attached StudyPoint, which is not mapped either. That point must be
 * assigned before coordinates are read or written, or they throw. Clone makes a shallow copy, so a
 * clone shares its StudyPoint with the original.
 */
using System;
using AlveTix;
using QuariLor;
using TsControlor;
using TsControl.Model;
using TMOS_DAL.MODEL;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    /// <summary>
    /// 点组内点的集合
    /// </summary>
    [Table(Name = "fmos_threedpointgroupmember")]
    public class ThreeDPointGroupMember : IDentity, ICoordinate, INE
    {
        [Column(IsIdentity = true, IsPrimary = true)]
        public Int64 ID { get; set; }

        public String POINT_NAME { get; set; }

        public Int64 PointId { get; set; }

        public Int64 GroupId { get; set; }


        [Column(IsIgnore = true)]
        public StudyPoint StudyPoint { get; set; }

        /// <summary>
        /// Because the StudyPoint reference is shared, setting N, E or Z on the clone also changes
        /// the original's point.
        /// </summary>
        public ThreeDPointGroupMember Clone()
        {
            return (ThreeDPointGroupMember)MemberwiseClone();
        }


        [Column(IsIgnore = true)]
        public double N
        {
            get => StudyPoint.N;
            set => StudyPoint.N = value;

        }

        [Column(IsIgnore = true)]
        public double E
        {
            get => StudyPoint.E;
            set => StudyPoint.E = value;

        }

        [Column(IsIgnore = true)]
        public double Z
        {
            get => StudyPoint.Z;
            set => StudyPoint.Z = value;

        }
    }
}

/*
 * FreeSql mapping of selected columns of the fmos_orgldata table for one observed point: cycle,
 * task, point, station, names and SuppleFromId, with ID as the identity primary key.
 */
using FreeSql.DataAnnotations;
using FreeSqlEx;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.DataBrowseBLL
{
    [SimplifiedTable]
    [Table(Name = "fmos_orgldata")]
    public class OrglPointInfo : IOrglPointInfo, IOrgldId, IDentity
    {
        public OrglPointInfo() { }
        [Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        public int CYC { get; set; }
        public long TaskId { get; set; }
        public long PointId { get; set; }
        public long SuppleFromId { get; set; }
        public long StationId { get; set; }
        public string POINT_NAME { get; set; }
        public string StationName { get; set; }
    }
}

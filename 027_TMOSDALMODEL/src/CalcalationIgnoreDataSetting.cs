/*
 * Stored entry naming a station and point, by id within a task, for calculation to ignore. The
 * name fields are for display only and are not persisted, so they must be filled from the ids
 * after a load.
 */
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_calcalationignoredatasetting")]
    public  class CalcalationIgnoreDataSetting : IDentity
    {
        [Column(IsIdentity =true,IsPrimary =true)]
        public long ID { get; set; }
        public long TaskId { get; set; }
        [Column(IsIgnore = true)]
        public string PointName { get; set; }
        [Column(IsIgnore = true)]
        public string StationName { get; set; }
        public long StationId { get; set; }
        public long PointId { get; set; }
    }
}

/*
 * Stored row in fmos_ch holding the averaged dAvgHar, dAvgVar and dAvgSD values for one point at
 * one station in one cycle. It keeps both the names and the ids of the station and point.
 */
using FreeSql.DataAnnotations;
using FreeSqlEx;

namespace TMOS_DAL.MODEL
{
    [SimplifiedTable]
    [FreeSql.DataAnnotations.Table(Name = "fmos_ch")]
    public class ChRe : IDentity
    {
        [FreeSql.DataAnnotations.Column(IsIdentity = true, IsPrimary = true)]
        public long ID { get; set; }
        public string StationName { get; set; }
        public int CYC { get; set; } = 0;
        
        /// <summary>
        /// The id fields default to -1 until they are assigned.
        /// </summary>
        public long TaskId { get; set; } = -1;
        public long PointId { get; set; } = -1;
        public string POINT_NAME { get; set; } = "";
        public int CH { get; set; } = 0;
        public double dAvgHar { get; set; } = 0;
        public double dAvgVar { get; set; } = 0;
        public double dAvgSD { get; set; } = 0;
        public long StationId { get; set; }= -1;
    }
}

/*
 * Stores one scanned point in fmos_WholeScanPoint: the station it came from, its N, E and Z
 * coordinates, and the Har, Var and Sd values of the observation. StationId defaults to 0 rather
 * than -1.
 */
using QuariLor;
using FreeSql.DataAnnotations;

namespace TMOS_DAL.MODEL
{
    [Table(Name = "fmos_WholeScanPoint")]
    public class ScanPoint : IDentity,ICoordinate
    {
        /// <summary>
        /// ID
        /// </summary>
        [Column(IsIdentity = true,IsPrimary = true)]
        public long ID { get; set; }
        /// <summary>
        /// 测站ID
        /// </summary>
        public long StationId { get; set; }
        public double N { get; set; }
        public double E { get; set; }
        public double Z { get; set; } 
        public double Har { get; set; } 
        public double Var { get; set; } 
        public double Sd { get; set; }
    }
}

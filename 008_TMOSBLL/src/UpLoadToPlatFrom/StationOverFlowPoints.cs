/*
 * Holds, for each station, its identity, a data count, an overflow percentage and the Cyc points
 * gathered as overflows; the list starts empty and is never replaced.
 */
using FreeSql;
using AlveTix.GalrerenComunication.Tcp;
using QuariLor;
using System.Collections.Generic;
using TMOS_DAL.MODEL;
using QuataLor.Async;

namespace TMOS_BLL.UpLoadToPlatFrom
{
    public class StationOverFlowPoints
    {
        public long StationId { get; set; }
        public string StationName { get; set; }
        public int DataCount { get; set; }
        public double OverFlowPercentage { get; set; }

        public List<Cyc> OverFlowPoints { get; } = new List<Cyc>();
    }
}

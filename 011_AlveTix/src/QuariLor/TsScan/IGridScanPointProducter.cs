/*
 * Produces grid scan coordinates for a scan area, with step widths and a flag for whether to scan
 * along the border.
 */
using System.Collections.Generic;

namespace QuariLor.TsScan
{
    public interface IGridScanPointProducter
    {
        bool IsScanAlongBorder { get; set; }
        double GridOrienteWidth { get; set; }
        double GridPortraiteWidth { get; set; }
        /// <summary>
        /// The params array lets callers pass no exclusion areas, in which case NoScanAreas is an
        /// empty array, not null.
        /// </summary>
        List<ICoordinate> GetScanPoints(ScanAreaDef ScanArea, params AreaDef[] NoScanAreas);
    }
}

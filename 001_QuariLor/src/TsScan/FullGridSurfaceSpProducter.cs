using System;
using System.Collections.Generic;
using System.Linq;
namespace QuariLor.TsScan
{
    public class FullGridSurfaceSpProducter : BaseFullGridSurfaceSpProducter, IGridScanPointProducter
    {
        /// <summary>
        /// 获取扫描点的集合
        /// </summary>
        /// <param name="ScanArea">扫描区域</param>
        /// <param name="NoScanAreas">避让区域集合</param>
        /// <returns></returns>
        public List<ICoordinate> GetScanPoints(ScanAreaDef ScanArea, params AreaDef[] NoScanAreas)
        {
            List<ICoordinate> scanPoints = new List<ICoordinate>();
            // Fewer than two border points gives an empty result. One or two points still go on to
            // the base class, which returns them as they are.
            if (ScanArea.BorderPoints.Count < 2) return scanPoints ;
            ScanArea.BorderPoints.OrderByCenterAzimuthAsc();
            // Only the parallel spacing drives the grid. GridPortraiteWidth is not read on this
            // path.
            GridWidth = GridOrienteWidth; 
            isBorderAddPoint = IsScanAlongBorder;
            //获取满格网扫描点集合
            ICoordinate[] points = GetScanPoints(ScanArea.BorderPoints.ToList<ICoordinate>(), ScanArea.EncryptePoint.ToArray());
            double minZ = ScanArea.BorderPoints.Min(p => p.Z),maxZ = ScanArea.BorderPoints.Max(p=>p.Z);
            scanPoints = new List<ICoordinate>(points.Length);
            
            foreach (var p in points )
            {
                // Copies are returned so the removals below work on this list's own objects, not
                // on the base class's.
                Coordinate point = new Coordinate() { N = p.N, E = p.E, Z = p.Z };
                scanPoints.Add(point);
            }
            //扣掉避让区域
            foreach (var noScanArea in NoScanAreas)
            {
                // An exclusion zone is skipped if any of its points lies more than 1 unit below the
                // scan area's lowest or more than 1 unit above its highest border point.
                if (noScanArea.BorderPoints.Exists(p => p.Z < minZ - 1 || p.Z > maxZ + 1)) continue;
                noScanArea.BorderPoints.OrderByCenterAzimuthAsc();
                var noScanPoints = MathTool.GetPointInBorders(scanPoints, noScanArea.BorderPoints.Select(t => t as ICoordinate).ToList());
                for (int i = 0; i < noScanPoints.Length; i++)
                {
                    // Remove matches by reference. This relies on GetPointInBorders returning the
                    // same instances it received.
                    scanPoints.Remove(noScanPoints[i]);
                }
            }
            return scanPoints;
        }
        /// <summary>
        /// 是否在边界点上产生扫描点
        /// </summary>
        public bool IsScanAlongBorder { get; set; }

        /// <summary>
        /// 正面和边界线平行方向上的间距
        /// </summary>
        public double GridOrienteWidth { get; set; } = 1;
        /// <summary>
        /// 正面和边界线垂直方向上的间距
        /// </summary>
        public double GridPortraiteWidth { get; set; } = 1;
    }
}

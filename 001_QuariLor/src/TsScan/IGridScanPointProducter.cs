using System.Collections.Generic;

namespace QuariLor.TsScan
{
    /// <summary>
    /// 实现网格扫描
    /// </summary>
    public interface IGridScanPointProducter
    {
        /// <summary>
        /// 是否沿着边界进行扫描
        /// </summary>
        bool IsScanAlongBorder { get; set; }

        /// <summary>
        /// 在某项模式下水平移动跨度
        /// </summary>
        double GridOrienteWidth { get; set; }

        /// <summary>
        /// 在垂直模式下移动跨度
        /// </summary>
        double GridPortraiteWidth { get; set; }

        /// <summary>
        /// 获取网格的扫描点（按照角度参考平台方向生成）
        /// </summary>
        /// <param name="ScanArea">扫描区域</param>
        /// <param name="NoScanAreas">不计入扫描的区域，一般是位于SCanArea内部的障碍区域</param>
        /// <returns>扫描点的位置</returns>
        List<ICoordinate> GetScanPoints(ScanAreaDef ScanArea, params AreaDef[] NoScanAreas);
    }
}

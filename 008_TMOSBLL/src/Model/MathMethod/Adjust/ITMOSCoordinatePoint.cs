/*
 * Coordinate point from the adjustment library, extended with a PointId that links it to an
 * observation point.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public interface ITMOSCoordinatePoint : ICoordinatePoint, ICoordinate, INE
    {
        /// <summary>
        /// 观测点ID
        /// </summary>
        long PointId { get; set; }
    }
}

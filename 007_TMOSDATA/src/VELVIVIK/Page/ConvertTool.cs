using QuariLor;
using System.Windows.Media.Media3D;

namespace VELVIVIK.Page
{
    /// <summary>
    /// 坐标转三维点：the 3D views draw a point at (E, N, Z).
    /// </summary>
    public static class ConvertTool
    {
        public static Point3D GetPoint3D(this ICoordinate coordinate)
        {
            return new Point3D(coordinate.E, coordinate.N, coordinate.Z);
        }

        public static Point3D GetPoint3D(INE point, double z)
        {
            return new Point3D(point.E, point.N, z);
        }
    }
}

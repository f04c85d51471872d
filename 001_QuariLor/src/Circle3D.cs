/*
 * Describes a circle in space by its center, one point on it and its plane, deriving the radius
 * and normal from them.
 */
using QuariLor.SurfaceFitting;

namespace QuariLor
{
    /// <summary>
    /// A 3D circle.
    /// </summary>
    public class Circle3D
    {
        public Coordinate Center { set; get; }
        public Coordinate PointOnCircle { set; get; }

        public FlatSurfaceParmeties SurfaceParmeties { set; get; }

        public double Radius => (Center - PointOnCircle).GetLenght();

        public Coordinate NormalVector => SurfaceParmeties.GetNormal();


        /// <summary>
        /// Signed gap between p's distance from the center and the radius; a distance of 5 with
        /// radius 3 gives 2.
        /// </summary>
        public double GetResidual(Coordinate p)
        {
            var d = (Center - p).GetLenght();
            return d - Radius;
        }
    }
}

/*
 * A named point with N, E and Z coordinates, implementing the coordinate-point interface without
 * any checks.
 */
namespace QuariLor.TraverseNet.Adjust
{
    public class BaseCoordinatePoint: ICoordinatePoint
    {
        public string POINT_NAME { get; set; }
        public double N { get; set; }
        public double E { get; set; }
        public double Z { get; set; }
    }

}

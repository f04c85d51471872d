/*
 * Holds a plane as AE + BN + CZ + D = 0, with x as E and y as N. It builds the plane from a normal
 * and a point or from three points, and evaluates it for height and for point distance.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace QuariLor.SurfaceFitting
{
    /// <summary>
    /// 平面函数表达式 ax + by + cz + d = 0 的参数集合
    /// </summary>
    public class FlatSurfaceParmeties : ISurfaceParmeter
    {
        public double A { get; set; }
        public double B { get; set; }
        public double C { get; set; }
        public double D { get; set; }
        public string Description { get => $"ax + by + cz + d = 0\r\n" +
         $" a = {A:F2}, b = {B:F2}, c = {C:F2}, d = {D:F2} "; }

        public LQSurfaceFitMethod LQSurfaceFitMethod { get; } = LQSurfaceFitMethod.OnePower;


        public FlatSurfaceParmeties()
        {

        }




        /// <summary>
        /// 得到平面的参数，通过一个法向量和平面上的一个点
        /// </summary>
        public FlatSurfaceParmeties(ICoordinate normal, ICoordinate pointOnFlat)
        {
            A = normal.E;
            B = normal.N;
            C = normal.Z;
            // D makes the given point satisfy the equation; normal (0, 0, 1) and a point at Z = 5
            // give D = -5, the plane Z = 5.
            D = -1 * (A * pointOnFlat.E + B * pointOnFlat.N + C * pointOnFlat.Z);
        }

        public FlatSurfaceParmeties(ICoordinate p1, ICoordinate p2, ICoordinate p3)
        {
            var normal = VectorTool.CrossProduct(p2.E-p1.E, p2.N - p1.N, p2.Z - p1.Z, p3.E - p1.E, p3.N - p1.N, p3.Z - p1.Z);

            A = normal[0];
            B = normal[1];
            C = normal[2];

            // The normal is the cross product of the edges p1 to p2 and p1 to p3, so any of the
            // three points fixes D; p3 is the one used.
            D = -1 * (A * p3.E + B * p3.N + C * p3.Z);
        }




        public Coordinate GetNormal()
        {
            // The normal is returned as stored, not scaled to unit length.
            return new Coordinate() { E = A, N = B, Z = C };
        }



        /// <summary>
        /// 带入x和y到平面方程中取出Z的值
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public double GetZValue(double x,double y,double defaultZ=0)
        {
            // C = 0 is a vertical plane with no single Z for a given x and y, so the caller's
            // default is returned.
            if (C==0)
            {
                return defaultZ;
            }

            // This solves the equation for z; with A = B = 0, C = 1 and D = -5 it gives 5.
            return (A * x + B * y + D) / (-1.0 * C);
        }

        /// <summary>
        /// 带入一个点得到到这个平面的距离
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public double GetResidual(XYZ p)
        {
            return VectorTool.GetDistanceToPlane(p, this);
        }
        /// <summary>
        /// 带入一个点得到到这个平面的距离
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public double GetResidual(ICoordinate p)
        {
            return VectorTool.GetDistanceToPlane(p, this);
        }





    }
}

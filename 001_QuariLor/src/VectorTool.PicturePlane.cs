/*
 * Builds a shared 2D drawing plane for several fitted planes and maps 3D points onto it.
 * GetPicturePlaneParmeties sums the unit normals into one plane through center and derives an
 * orthonormal up/right pair in it. Get2DPlaneXY then reads a point's offset from planePoint along
 * those two directions, so it must get the planePoint, N and E returned by the same call.
 */
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    public static partial class VectorTool
    {
        #region 投影面（多个平面共同的二维图面）
        /// <summary>
        /// 多个平面的共同投影面：法向量为各平面单位法向量之和（与第一个同向后相加），过 center。
        /// visualAngle 取法向量最大的分量：Z 为 NE（俯视），N 为 ZE，E 为 ZN。
        /// N、E 是投影面内的单位向量：图上的向上方向和向右方向。
        /// </summary>
        public static void GetPicturePlaneParmeties(List<FlatSurfaceParmeties> planes, ICoordinate center, out FlatSurfaceParmeties parmeties,
            out Coordinate planePoint, out Coordinate N, out Coordinate E, out VisualAngle visualAngle)
        {
            double a = 0, b = 0, c = 0;
            foreach (var plane in planes)
            {
                double len = GetLenght(plane.A, plane.B, plane.C);
                // Each normal is flipped to agree with the running sum, so opposite-facing normals
                // reinforce rather than cancel; the first plane is never flipped because the sum
                // starts at zero.
                double sign = a * plane.A + b * plane.B + c * plane.C < 0 ? -1 : 1;
                a += sign * plane.A / len;
                b += sign * plane.B / len;
                c += sign * plane.C / len;
            }
            planePoint = new Coordinate() { E = center.E, N = center.N, Z = center.Z };
            parmeties = new FlatSurfaceParmeties(new Coordinate() { E = a, N = b, Z = c }, planePoint);

            double[] up, right;
            // The world axis closest to the normal is left out, so for a non-zero normal the other
            // two axes never project to zero or to parallel vectors; (0,0,1) gives NE with up = N
            // and right = E unchanged.
            if (Math.Abs(c) >= Math.Abs(a) && Math.Abs(c) >= Math.Abs(b))
            {
                visualAngle = VisualAngle.NE;
                up = new double[] { 0, 1, 0 };
                right = new double[] { 1, 0, 0 };
            }
            else if (Math.Abs(b) >= Math.Abs(a))
            {
                visualAngle = VisualAngle.ZE;
                up = new double[] { 0, 0, 1 };
                right = new double[] { 1, 0, 0 };
            }
            else
            {
                visualAngle = VisualAngle.ZN;
                up = new double[] { 0, 0, 1 };
                right = new double[] { 0, 1, 0 };
            }
            // 向上方向投影到面内，向右方向再去掉向上的分量，两者正交
            var normal = GetUnit(new double[] { a, b, c });
            // Gram–Schmidt: the normal part is removed from up, then the normal and up parts are
            // removed from right.
            up = GetUnit(Reduce(up, Scale(normal, DotProduct(up, normal))));
            right = Reduce(right, Scale(normal, DotProduct(right, normal)));
            right = GetUnit(Reduce(right, Scale(up, DotProduct(right, up))));
            N = new Coordinate() { E = up[0], N = up[1], Z = up[2] };
            E = new Coordinate() { E = right[0], N = right[1], Z = right[2] };
        }

        /// <summary>
        /// 投影面上的二维坐标：p 相对 planePoint 在 E（X）和 N（Y）方向上的分量
        /// </summary>
        public static XY Get2DPlaneXY(FlatSurfaceParmeties parmeties, ICoordinate planePoint, ICoordinate N, ICoordinate E, ICoordinate p)
        {
            var d = new Coordinate() { E = p.E - planePoint.E, N = p.N - planePoint.N, Z = p.Z - planePoint.Z };
            // d need not lie in the plane, because E and N are perpendicular to the normal and its
            // normal part drops out.
            return new XY(DotProduct(d, E), DotProduct(d, N));
        }

        private static double[] Scale(double[] v, double k)
        {
            return v.Select(t => t * k).ToArray();
        }
        #endregion
    }
}

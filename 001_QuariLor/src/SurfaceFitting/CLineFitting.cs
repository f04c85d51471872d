/*
 * Fits a straight 3D line to points by least squares and returns it as two endpoints in
 * FitLineResult. GetLine solves two planes of the form a·x + b·y + c·z + 1 = 0, takes the
 * farthest-apart pair of input points, and moves those points onto the first plane by solving for
 * one coordinate. GetXX solves a two-unknown linear system by substitution.
 */
using System;

namespace QuariLor.SurfaceFitting
{
    public class FitLineResult
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double Z1 { get; set; }

        public double X2 { get; set; }
        public double Y2 { get; set; }
        public double Z2 { get; set; }

        public double A1 { get; set; }
        public double B1 { get; set; }
        public double C1 { get; set; }

        public double A2 { get; set; }
        public double B2 { get; set; }
        public double C2 { get; set; }

        public bool IsSuccess { get; set; }
        public Exception InnerException { get; set; }
    }


    /// <summary>
    /// Callers must pass xs, ys and zs of equal length; only xs.Length is checked.
    /// </summary>
    public static class LineFitting
    {

        /// <summary>
        /// https://qastack.cn/math/26178/least-squares-fitting-of-a-3d-line
        /// 最小二乘法拟合，空间直线
        /// </summary>
        /// <param name="xs"></param>
        /// <param name="ys"></param>
        /// <param name="zs"></param>
        /// <returns></returns>
        public static FitLineResult GetLine(double[] xs, double[] ys, double[] zs)
        {
            FitLineResult result = new FitLineResult();
            // Fewer than two points fail with IsSuccess left false and only InnerException set.
            if (xs.Length < 2)
            {
                result.InnerException = new Exception("点数必须大于2个");
                return result;
            }
            // Two points are returned unchanged as the endpoints; no plane is solved.
            if (xs.Length == 2)
            {
                result.IsSuccess = true;
                result.X1 = xs[0];
                result.Y1 = ys[0];
                result.Z1 = zs[0];

                result.X2 = xs[1];
                result.Y2 = ys[1];
                result.Z2 = zs[1];
                return result;
            }
            // Each point gives two rows: row 2i holds x, y, z in columns 0–2 for plane (a, b, c),
            // and row 2i+1 holds the same values in columns 3–5 for (d, e, f). W of −1 encodes the
            // +1 constant of each plane equation.
            var V = MathNet.Numerics.LinearAlgebra.CreateMatrix.Sparse<double>(xs.Length * 2, 6);
            var W = MathNet.Numerics.LinearAlgebra.CreateMatrix.Sparse<double>(xs.Length * 2, 1);
            for (int i = 0; i < xs.Length; i++)
            {
                V[i * 2, 0] = xs[i];
                V[i * 2, 1] = ys[i];
                V[i * 2, 2] = zs[i];

                V[i * 2 + 1, 3] = xs[i];
                V[i * 2 + 1, 4] = ys[i];
                V[i * 2 + 1, 5] = zs[i];

                W[i * 2, 0] = -1;
                W[i * 2 + 1, 0] = -1;


            }
            //按公式 x = (V'V)^-1 * (V'w)

            var VT = V.Transpose();

            // Solves the normal equations. Only the first plane (a, b, c) is used below to place
            // the endpoints. Exactly collinear points leave V'V singular and the solve gives NaN;
            // every plane through their line then fits, so the least-norm one is taken.
            var x = (VT * V).Solve(VT * W);
            if (x.Exists(v => double.IsNaN(v) || double.IsInfinity(v)))
                x = V.PseudoInverse() * W;
            var a = x[0, 0];
            var b = x[1, 0];
            var c = x[2, 0];

            var d = x[3, 0];
            var e = x[4, 0];
            var f = x[5, 0];


            //找到一条尽可能长的线，把长度最长的直线找到，选择一个轴进行最终算法处理

            var P1X = 0.0; var P1Y = 0.0; var P1Z = 0.0;
            var P2X = 0.0; var P2Y = 0.0; var P2Z = 0.0;

            // Farthest pair by squared distance; starting at MinValue guarantees the first pair is
            // taken. For (0,0,0), (1,0,0) and (3,0,0) the pair is the first and the last. The
            // search is quadratic in the point count.
            double maxR = double.MinValue;
            for (int i = 0; i < xs.Length; i++)
            {
                for (int j = i + 1; j < xs.Length; j++)
                {
                    var i1 = xs[i] - xs[j];
                    var i2 = ys[i] - ys[j];
                    var i3 = zs[i] - zs[j];

                    var r = i1 * i1 + i2 * i2 + i3 * i3;
                    if (r > maxR)
                    {
                        maxR = r;
                        P1X = xs[i]; P1Y = ys[i]; P1Z = zs[i];
                        P2X = xs[j]; P2Y = ys[j]; P2Z = zs[j];
                    }
                }
            }
            //dx dy dz
            var dx = Math.Abs(P1X - P2X);
            var dy = Math.Abs(P1Y - P2Y);
            var dz = Math.Abs(P1Z - P2Z);
            // Exactly one of the three branches runs: X wins ties, Z must beat X strictly, and Y
            // must beat both strictly. Within a branch, the two coordinates with the largest
            // spread are kept and the third is solved from a·x + b·y + c·z + 1 = 0. With dx = dy =
            // 5 and dz = 1, X and Y are kept and Z is solved.
            if (dx >= dy && dx >= dz)
            {
                result.X1 = P1X;
                result.X2 = P2X;
                if (dy > dz)
                {
                    result.Y1 = P1Y;
                    result.Y2 = P2Y;
                    // Rearranges the plane equation for Z; with a = b = 0 and c = −0.5, a plane at
                    // z = 2, this gives (0 + 0 + 1) / 0.5 = 2.
                    result.Z1 = (a * P1X + b * P1Y + 1) / (-1 * c);
                    result.Z2 = (a * P2X + b * P2Y + 1) / (-1 * c);
                }
                else
                {
                    result.Z1 = P1Z;
                    result.Z2 = P2Z;
                    result.Y1 = (a * P1X + c * P1Z + 1) / (-1 * b);
                    result.Y2 = (a * P2X + c * P2Z + 1) / (-1 * b);
                }
            }
            if (dz > dx && dz >= dy)
            {
                result.Z1 = P1Z;
                result.Z2 = P2Z;
                if (dy > dx)
                {
                    result.Y1 = P1Y;
                    result.Y2 = P2Y;
                    result.X1 = (c * P1Z + b * P1Y + 1) / (-1 * a);
                    result.X2 = (c * P2Z + b * P2Y + 1) / (-1 * a);
                }
                else
                {
                    result.X1 = P1X;
                    result.X2 = P2X;
                    result.Y1 = (a * P1X + c * P1Z + 1) / (-1 * b);
                    result.Y2 = (a * P2X + c * P2Z + 1) / (-1 * b);

                }
            }

            if (dy > dx && dy > dz)
            {
                result.Y1 = P1Y;
                result.Y2 = P2Y;
                if (dx > dz)
                {
                    result.X1 = P1X;
                    result.X2 = P2X;
                    result.Z1 = (a * P1X + b * P1Y + 1) / (-1 * c);
                    result.Z2 = (a * P2X + b * P2Y + 1) / (-1 * c);

                }
                else
                {
                    result.Z1 = P1Z;
                    result.Z2 = P2Z;
                    result.X1 = (b * P1Y + c * P1Z + 1) / (-1 * a);
                    result.X2 = (b * P2Y + c * P2Z + 1) / (-1 * a);
                }
            }
            // Success is reported without checking for a zero divisor in the plane solve.
            result.IsSuccess = true;
            return result;
        }


        /// <summary>
        ///  通过x,z追求y和x
        /// 将Y=A * X + B
        /// To  Y / A = X + B / A
        /// X=(Z * D - C * Y / A) / (D - C * B / A) 
        ///  此时 X = X * Z
        ///
        /// 求y的式子可自己推导
        /// </summary>
        /// <param name="a">斜率</param>
        /// <param name="b">常数</param>
        /// <param name="c">常量z的系数</param>
        /// <param name="d">常量y的系数</param>
        /// <param name="v1">一块打板的test值 </param>
        /// <param name="v2">另一块打板的test值</param>
        /// <returns></returns>
        public static double[] GetXX(double a, double b, double c, double d, double v1, double v2)
        {
            // Solves a·X + b·Y = v1, c·X + d·Y = v2 by substituting X from the first equation into
            // the second; a and d − c·b/a must be non-zero.
            var d1 = (-1 * c * b) / a + (d);
            var n1 = (v2 - c * v1 / a);
            // Y comes first, then X is recovered from it. For a = 1, b = 1, c = 1, d = −1, v1 = 3
            // and v2 = 1: d1 = −2, n1 = −2, Y = 1 and X = 2. The returned array is {X, Y}.
            var gcd = n1 / d1;
            var fenzi = v1 / a - b / a * gcd;
            return new double[] { fenzi, gcd };
        }
    }
}

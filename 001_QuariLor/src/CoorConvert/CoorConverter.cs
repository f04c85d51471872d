/*
 * Estimates the rigid rotation and translation that best map one set of matched 3D points onto
 * another, using the SVD of their cross-covariance, and applies such a transform to a single
 * point. GetSVDKRT produces R and T, and CulCoord takes them.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Linq;

namespace QuariLor
{
    /// <summary>
    /// 同名点坐标转换：用奇异值分解求两组点之间的旋转矩阵与平移量（刚体转换）
    /// </summary>
    public static class CoorConverter
    {
        /// <summary>
        /// 求把 sCoords 转到 tCoords 的旋转矩阵 R(3x3) 与平移 T(3x1)：t = R·s + T
        /// </summary>
        public static void GetSVDKRT(IXYZ[] sCoords, IXYZ[] tCoords, out Matrix<double> R, out Matrix<double> T)
        {
            // When the arrays differ in length, only the first n pairs are used; point i of one
            // array must correspond to point i of the other.
            int n = Math.Min(sCoords.Length, tCoords.Length);
            var sc = Vector<double>.Build.DenseOfArray(new[] { sCoords.Take(n).Average(p => p.X), sCoords.Take(n).Average(p => p.Y), sCoords.Take(n).Average(p => p.Z) });
            var tc = Vector<double>.Build.DenseOfArray(new[] { tCoords.Take(n).Average(p => p.X), tCoords.Take(n).Average(p => p.Y), tCoords.Take(n).Average(p => p.Z) });
            var H = Matrix<double>.Build.Dense(3, 3);
            for (int i = 0; i < n; i++)
            {
                var s = Vector<double>.Build.DenseOfArray(new[] { sCoords[i].X, sCoords[i].Y, sCoords[i].Z }) - sc;
                var t = Vector<double>.Build.DenseOfArray(new[] { tCoords[i].X, tCoords[i].Y, tCoords[i].Z }) - tc;
                H += s.OuterProduct(t);
            }
            // With H = U·S·Vᵀ, R = V·Uᵀ is the rotation that minimises the squared residuals
            // between the centred point sets.
            var svd = H.Svd(true);
            var V = svd.VT.Transpose();
            var Ut = svd.U.Transpose();
            R = V * Ut;
            // 反射时翻转最小奇异值对应的轴
            if (R.Determinant() < 0)
            {
                var D = Matrix<double>.Build.DenseIdentity(3);
                D[2, 2] = -1;
                R = V * D * Ut;
            }
            // The translation moves the rotated source centroid onto the target centroid.
            T = (tc - R * sc).ToColumnMatrix();
        }

        /// <summary>
        /// 按 R、T 转换一个点 [X,Y,Z]
        /// </summary>
        public static double[] CulCoord(double[] xyz, Matrix<double> R, Matrix<double> T)
        {
            var p = Matrix<double>.Build.DenseOfColumnArrays(xyz);
            return (R * p + T).Column(0).ToArray();
        }
    }
}

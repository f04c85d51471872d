/*
 * Applies and estimates a four-parameter plane transform given as shifts, a rotation angle and a
 * scale, working on CommonCoord items that carry source and target coordinates.
 * FourParameter_Adjustment fits the parameters from points whose targets are known. It returns
 * them in the order CulCoordByFourParam takes them, and CulCoordByFourParam then writes TargetX
 * and TargetY on each item in place.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;

namespace QuariLor.CoorConvert
{
    public class RectangularCoordinateFourParmeterTool
    {
        /// <summary>
        /// 四参数 使用5.4.40公式转换
        /// </summary>
        /// <param name="SourceP"></param>
        /// <param name="dX"></param>
        /// <param name="dY"></param>
        /// <param name="a"></param>
        /// <param name="K"></param>
        public static void CulCoordByFourParam(List<CommonCoord> SourceP, double dX, double dY, double a, double K)
        {
            // a is the rotation in degrees and K is the scale. Example: a = 90, K = 1 and zero
            // shifts map (1, 0) to (0, 1).
            double rada = MathTool.DegToRad(a);
            double cosa = Math.Cos(rada);
            double sina = Math.Sin(rada);

            foreach (var item in SourceP)
            {
                double X = dX + K * (item.SourceX * cosa - item.SourceY * sina);
                double Y = dY + K * (item.SourceY * cosa + item.SourceX * sina);
                item.TargetX = X;
                item.TargetY = Y;
            }

        }
        /// <summary>
        /// 四参数 平差
        /// </summary>
        /// <param name="Point"></param>
        /// <returns></returns>
        public static double[] FourParameter_Adjustment(List<CommonCoord> Point)
        {
            // The coordinate columns of B and the observations L are multiplied by 1000, with unit
            // weights in P. A solution of B·X = L then keeps c and d unchanged but has the shifts
            // 1000 times larger, so only rows 0 and 1 are divided back.
            int LowConfficient = 1000;
            Matrix<double> B = Matrix<double>.Build.Sparse(Point.Count * 2, 4);
            Matrix<double> P = Matrix<double>.Build.Sparse(Point.Count * 2, Point.Count * 2);
            Matrix<double> L = Matrix<double>.Build.Sparse(Point.Count * 2, 1);
            Matrix<double> XValues, r, Dxx;
            for (int i = 0; i < Point.Count; i++)
            {
                var ixy = Point[i];
                var j = i * 2;
                var j1 = j + 1;  
                B[j, 0] = 1;
                B[j, 1] = 0;
                B[j, 2] = ixy.SourceX * LowConfficient;
                B[j, 3] = (-1) * ixy.SourceY * LowConfficient;

                B[j1, 0] = 0;
                B[j1, 1] = 1;
                B[j1, 2] = ixy.SourceY * LowConfficient;
                B[j1, 3] = ixy.SourceX * LowConfficient;

                L[j, 0] = ixy.TargetX * LowConfficient;
                L[j1, 0] = ixy.TargetY * LowConfficient;

                P[j, j] = 1;
                P[j1, j1] = 1;
            }
            Matrix_Method.GetXV(B, P, L, out XValues, out r, out Dxx);
            var a = XValues[2, 0];
            var b = XValues[3, 0];
            // The angle and scale come from c = k·cos θ and d = k·sin θ. Example: c = 0.8 and d =
            // 0.6 give about 36.87° and k = 1.
            var ang = Math.Atan(b / a) / Math.PI * 180;
            var k = a / Math.Cos(MathTool.DegToRad(ang));

            return new[] { XValues[0, 0] / LowConfficient, XValues[1, 0] / LowConfficient, ang, k };
        }
    }
}

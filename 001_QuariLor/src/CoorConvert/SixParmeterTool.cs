/*
 * Fits and evaluates a two-dimensional affine transform x' = a1·x + a2·y + c, y' = a3·x + a4·y +
 * d. GetSixParmeties solves the least-squares normal equations from paired source and target
 * coordinates. It then calls GetXy to record each point's fitting error. SixParmeties carries the
 * coefficients and those errors.
 */
using MathNet.Numerics.LinearAlgebra;
using QuariLor;
using System;

namespace QuariLor.CoorConvert
{
    /// <summary>
	/// 六参数工具
	/// </summary>
	public static class SixParmeterTool
    {
        /// <summary>
        /// 计算六参数
        /// </summary>
        /// <param name="sourcesXs">原坐标X，至少3个</param>
        /// <param name="sourcesYs">原坐标Y，至少3个</param>
        /// <param name="targetXs">目标坐标X，至少3个</param>
        /// <param name="targetYs">目标坐标Y，至少3个</param>
        /// <param name="args">输出六参数</param>
        public static bool GetSixParmeties(double[] sourcesXs, double[] sourcesYs,
            double[] targetXs, double[] targetYs, out SixParmeties args)
        {
            // args is created before any check, so on a false return the caller still gets an
            // object with zero coefficients and null Errors.
            args = new SixParmeties();
            // Only sourcesXs is length-checked, so the other three arrays must be at least as
            // long; three points give six equations for six unknowns, an exact fit.
            if (sourcesXs.Length < 3)
            {
                return false;
            }
            Matrix<double> A = Matrix<double>.Build.Sparse(2 * sourcesXs.Length, 6);
            Matrix<double> L = Matrix<double>.Build.Sparse(2 * sourcesXs.Length, 1);
            for (int i = 0; i < sourcesXs.Length; i++)
            {
                // Point i owns row 2i for its x equation (columns 0–2) and row 2i+1 for its y
                // equation (columns 3–5).
                A[i * 2, 0] = sourcesXs[i];
                A[i * 2, 1] = sourcesYs[i];
                A[i * 2, 2] = 1;

                A[i * 2 + 1, 3] = sourcesXs[i];
                A[i * 2 + 1, 4] = sourcesYs[i];
                A[i * 2 + 1, 5] = 1;

                L[i * 2, 0] = targetXs[i];
                L[i * 2 + 1, 0] = targetYs[i];
            }
            Matrix<double> AT = A.Transpose();
            A = AT * A;
            L = AT * L;

            Matrix<double> X = null;
            // Any exception from Solve becomes a false return.
            try
            {
                X = A.Solve(L);
            }
            catch
            {
                return false;
            }
            args.a1 = X[0, 0];
            args.a2 = X[1, 0];
            args.c = X[2, 0];
            args.a3 = X[3, 0];
            args.a4 = X[4, 0];
            args.d = X[5, 0];
            args.Errors = new double[sourcesXs.Length];
            for (int i = 0; i < sourcesXs.Length; i++)
            {
                var xy = GetXy(sourcesXs[i], sourcesYs[i], args);
                // The error is the planar distance between the fitted and the target point; fitted
                // (12, 8) against target (12, 8.3) gives 0.3.
                args.Errors[i] = Math.Sqrt(Math.Pow(xy[0] - targetXs[i], 2) + Math.Pow(xy[1] - targetYs[i], 2));
            }
            return true;
        }

        /// <summary>
        /// 通过六参数GET目标坐标
        /// </summary>
        /// <param name="sourceX">原始X</param>
        /// <param name="sourceY">原始Y</param>
        /// <param name="args">六参数</param>
        /// <returns>目标坐标</returns>
        public static double[] GetXy(double sourceX, double sourceY, SixParmeties args)
        {
            // For example a1 = 1, a2 = 0, c = 10, a3 = 0, a4 = 1, d = 5 maps (2, 3) to (12, 8).
            return new double[] {
                args.a1 * sourceX + args.a2 * sourceY + args.c ,
                args.a3 * sourceX + args.a4 * sourceY + args.d
            };
        }
    }

    /// <summary>
    /// 六参数类
    /// </summary>
    public class SixParmeties
    {
        /// <summary>
        /// a1
        /// </summary>
        public double a1 { get; set; }

        /// <summary>
        /// a2
        /// </summary>
        public double a2 { get; set; }

        /// <summary>
        /// a3
        /// </summary>
        public double a3 { get; set; }

        /// <summary>
        /// a4
        /// </summary>
        public double a4 { get; set; }

        /// <summary>
        /// c
        /// </summary>
        public double c { get; set; }

        /// <summary>
        /// d
        /// </summary>
        public double d { get; set; }

        /// <summary>
        /// 拟合点误差
        /// </summary>
        public double[] Errors { get; set; }
    }
}

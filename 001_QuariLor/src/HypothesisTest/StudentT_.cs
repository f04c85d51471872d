/*
 * Runs a two-sided one-sample t test of whether a sample mean differs from a hypothesised value,
 * with critical values from Math.NET's StudentT. The array overload computes the mean and the n-1
 * standard deviation and passes them to the numeric overload. That overload returns true when the
 * statistic lies outside ±t.
 */
using QuariLor;
using System;
using System.Linq;

namespace QuariLor.HypothesisTest
{
    /// <summary>
    /// 设 X_1,X_2,……,X_n 是来自N（a,σ²）的一个样本，则统计量     ~t（n–1）
    ///                          t=(X' – a／(S／√n) 
    /// </summary>
    public class StudentT_
    {
        public static bool IsDifferenceObvious(double a, double HypValue, double[] values)
        {
            if (values.Length < 2)
            {
                throw (new Exception("观测数据量必须大于1"));
            }
            int freedom = values.Length - 1;
            double avg = values.Average();
            double meanError = 0;
            foreach (var item in values)
            {
                meanError += (item - avg) * (item - avg);
            }
            // This is the same n-1 standard deviation as ChiSquare_.GetMeanError, computed inline.
            meanError = Math.Sqrt(meanError / freedom);
            return IsDifferenceObvious(a, HypValue, freedom, avg, meanError);
        }
        /// <summary>
        /// 检验差异显著性是否成立，返回真代表成立
        /// </summary>
        /// <param name="a">显著水平</param>
        /// <param name="HypValue">假设的已知值</param>
        /// <param name="freedom">自由度，即n-1</param>
        /// <param name="avg">观测值平均值</param>
        /// <param name="meanError">观测值中误差</param>
        /// <returns>检验差异显著性是否成立，返回真代表成立</returns>
        public static bool IsDifferenceObvious(double a, double HypValue, int freedom, double avg, double meanError)
        {
            //检验统计量的值
            double checkValue = ((avg - HypValue) / (meanError / Math.Sqrt(freedom + 1)));
            // The sample size is taken as freedom + 1. Example: a = 0.05 and freedom 9 give about
            // 2.262; a mean of 10.5 against 10 with s = 1 gives t = 0.5·√10 ≈ 1.58, which is
            // inside the bounds, so the result is false.
            double rightValue = GetTValue(freedom, a / 2);
            if (checkValue >= -1 * rightValue && checkValue <= rightValue)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 越大，越接近1
        /// </summary>
        /// <param name="freedom"></param>
        /// <param name="a"></param>
        /// <returns></returns>
        public static double GetTValue(double freedom, double a)
        {
            // A standard t distribution (location 0, scale 1) evaluated at 1 - a gives the upper
            // a-quantile; the caller passes a/2.
            return MathNet.Numerics.Distributions.StudentT.InvCDF(0, 1, freedom,1-a);
        }
    }
}

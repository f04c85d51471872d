/*
 * Runs a two-sided chi-square test of a sample's spread against a known standard deviation, with
 * critical values from Math.NET's ChiSquared inverse CDF. The array overload gets the sample
 * standard deviation from GetMeanError and passes it with n-1 degrees of freedom to the numeric
 * overload. That overload builds the statistic freedom·s²/σ² and returns true when it falls
 * outside the two critical values.
 */
using MathNet.Numerics.Distributions;
using System;
using System.Linq;

namespace QuariLor.HypothesisTest
{

    /// <summary>
    /// 设 X_1,X_2,……,X_n 是来自N（a,σ²）的一个样本，则统计量
    ///                                              X²=(n-1)S²/σ²
    /// ~X²（n–1）
    /// </summary>
    public class ChiSquare_
    {
        /// <summary>
        /// Note:先计算均值
        /// </summary>
        /// <param name="SampleValues"></param>
        /// <returns></returns>
        public static double GetMeanError(double[] SampleValues)
        {
            // Dividing by n-1 gives the sample standard deviation; a single value gives 0/0, which
            // is NaN, and an empty array makes Average throw.
            int freedom = SampleValues.Length - 1;
            double avg = SampleValues.Average();
            double meanError = 0;
            foreach (var item in SampleValues)
            {
                meanError += (item - avg) * (item - avg);
            }
            meanError = Math.Sqrt(meanError / freedom);
            return meanError;
        }
        /// <summary>
        /// 差异显著性检验
        /// </summary>
        /// <param name="a">置信区间</param>
        /// <param name="knowMeanError">已知观测数据标准差</param>
        /// <param name="SampleValues">另一组观测数据</param>
        /// <returns></returns>
        public static bool IsDifferenceObvious(double a, double knowMeanError, double[] SampleValues)
        {
            // Arrays with fewer than two values are rejected before GetMeanError runs, so an empty
            // array throws this Exception rather than one from Average.
            int freedom = SampleValues.Length - 1;
            if (freedom < 1)
            {
                throw (new Exception("自由度不能为0"));
            }
            return IsDifferenceObvious(freedom, a, knowMeanError, GetMeanError(SampleValues));
        }
        public static bool IsDifferenceObvious(double freedom, double a, double knownMeanError, double meanError)
        {
            if (freedom < 1)
            {
                throw (new Exception("自由度不能为0"));
            }
            //统计量检验值
            double checkValue = (freedom * meanError * meanError) / (knownMeanError * knownMeanError);
            //拒绝域的值
            double leftValue = GetXSquareValue(freedom, 1 - (a / 2.0));
            // GetXSquareValue passes 1 minus its argument to InvCDF, so leftValue is the lower a/2
            // quantile and this is the upper one. For a = 0.05 and freedom 9 they are about 2.70
            // and 19.02, so a statistic of 36 (s = 2, σ = 1) returns true.
            double rightValue = GetXSquareValue(freedom, a / 2);
            if (checkValue >= leftValue && checkValue <= rightValue)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private static double GetXSquareValue(double freedom, double a)
        {
            return MathNet.Numerics.Distributions.ChiSquared.InvCDF(freedom, 1-a);
        }
    }
}

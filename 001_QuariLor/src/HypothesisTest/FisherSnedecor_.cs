/*
 * Compares two spreads with a one-sided F test using Math.NET's FisherSnedecor distribution. Both
 * test methods put the larger input in the numerator, with its degrees of freedom passed first, so
 * the ratio is at least 1 and only the upper critical value from GetFisherValue is needed. They
 * return true when the ratio reaches that value. The first method squares standard deviations into
 * variances; the second divides its two inputs as given.
 */
namespace QuariLor.HypothesisTest
{
    public class FisherSnedecor_
    {
        /// <summary>
        /// 标准差差异性检验（大标准差在分子上） P636，利用公式（14.41)和公式（14.42n-1)
        /// </summary>
        /// <param name="a">置信区间参数</param>
        /// <param name="meanError1">第一个标准差</param>
        /// <param name="freedom1">第一个标准差对应的自由度</param>
        /// <param name="meanError2">第二个标准差</param>
        /// <param name="freedom2">第二个标准差对应的自由度</param>
        /// <returns>返回true代表存在显著差异</returns>
        public static bool IsDifferenceObvious(double a, double meanError1, double freedom1, double meanError2, double freedom2)
        {
            double smallMeanError;
            double smallMeanErrorFreedom;
            double bigMeanError;
            double bigMeanErrorFreedom;
            // On a tie the else branch makes the first input the larger one, giving a ratio of
            // exactly 1.
            if (meanError1 < meanError2)
            {
                smallMeanError = meanError1;
                smallMeanErrorFreedom = freedom1;
                bigMeanError = meanError2;
                bigMeanErrorFreedom = freedom2;
            }
            else
            {
                bigMeanError = meanError1;
                bigMeanErrorFreedom = freedom1;
                smallMeanError = meanError2;
                smallMeanErrorFreedom = freedom2;
            }
            //统计量检验值
            double checkValue = (bigMeanError * bigMeanError) / (smallMeanError * smallMeanError);
            //拒绝域的值
            double rightValue = GetFisherValue(bigMeanErrorFreedom, smallMeanErrorFreedom, a);
            // Example: a = 0.05 with 10 and 10 degrees of freedom gives a critical value near
            // 2.98; standard deviations 3 and 2 give 9/4 = 2.25, so this returns false.
            if (checkValue < rightValue)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 方向差 差异性检验
        /// </summary>
        /// <param name="a"></param>
        /// <param name="dd1"></param>
        /// <param name="freedom1"></param>
        /// <param name="dd2"></param>
        /// <param name="freedom2"></param>
        /// <returns></returns>
        public static bool IsDifferenceObviousdd(double a, double dd1, double freedom1, double dd2, double freedom2)
        {
            double smallDD;
            double smallDDfreedom;
            double bigDD;
            double bigDDfreedom;
            if (dd1 < dd2)
            {
                smallDD = dd1;
                smallDDfreedom = freedom1;
                bigDD = dd2;
                bigDDfreedom = freedom2;
            }
            else
            {
                bigDD = dd1;
                bigDDfreedom = freedom1;
                smallDD = dd2;
                smallDDfreedom = freedom2;
            }
            //统计量检验值
            double checkValue = (bigDD) / (smallDD );
            //拒绝域的值
            double rightValue = GetFisherValue(bigDDfreedom, smallDDfreedom, a);
            // No squaring happens here: inputs 4 and 2 give a ratio of 2, which is compared with
            // the same kind of upper critical value as above.
            if (checkValue < rightValue)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        public static double GetFisherValue(double freedom1, double freedom2, double a)
        {
            // Passing 1 - a to InvCDF returns the upper a-quantile of F(freedom1, freedom2).
            return MathNet.Numerics.Distributions.FisherSnedecor.InvCDF(freedom1, freedom2, 1 - a);
        }
    }
}

/*
 * Iterative fit with outlier rejection over two caller-supplied delegates: FitFunc fits a sample
 * list, and GetResidualFunc scores one sample against the parameters. Each pass drops the worst
 * sample, or a batch, whose residual exceeds the larger of a multiple of the residual RMS and a
 * fixed floor, then refits the rest. A removal is kept only after a successful refit, and removed
 * samples are gathered in HotPixels.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    /// <summary>
    /// 最小二乘迭代拟合的粗差剔除参数
    /// </summary>
    public class LQFitArgs
    {
        /// <summary>
        /// 残差超过此倍数的残差中误差即视为粗差
        /// </summary>
        public double TimesOfResidualMeanErrorFilt { get; set; } = 3;

        /// <summary>
        /// 残差阈值：不超过此值的残差不视为粗差
        /// </summary>
        public double ResidualThresHold { get; set; } = 0;

        /// <summary>
        /// 残差超过此倍数的残差中误差的点一次全部剔除；0 表示每次只剔除最大的一个
        /// </summary>
        public double MaxTimesOfMeanErrorDiff { get; set; } = 0;

        /// <summary>
        /// 最大迭代次数
        /// </summary>
        public int MaxIterationTimes { get; set; } = 10;
    }

    /// <summary>
    /// 迭代拟合：用 FitFunc 拟合，用 GetResidualFunc 求残差，逐次剔除粗差（HotPixels）后重新拟合。
    /// </summary>
    public class LQFilter<T, TParam> : LQFitArgs
    {
        public LQFilter()
        {
        }

        public LQFilter(LQFitArgs args)
        {
            TimesOfResidualMeanErrorFilt = args.TimesOfResidualMeanErrorFilt;
            ResidualThresHold = args.ResidualThresHold;
            MaxTimesOfMeanErrorDiff = args.MaxTimesOfMeanErrorDiff;
            MaxIterationTimes = args.MaxIterationTimes;
        }

        /// <summary>
        /// 拟合方法
        /// </summary>
        public Func<List<T>, CommonExecuteResult<TParam>> FitFunc { get; set; }

        /// <summary>
        /// 样本对拟合参数的残差
        /// </summary>
        public Func<T, TParam, double> GetResidualFunc { get; set; }

        /// <summary>
        /// 被剔除的样本
        /// </summary>
        public List<T> HotPixels { get; } = new List<T>();

        /// <summary>
        /// 最后一次拟合的残差中误差
        /// </summary>
        public double MeanError { get; private set; }

        /// <summary>
        /// 先拟合全部样本，再迭代剔除粗差
        /// </summary>
        public CommonExecuteResult<TParam> IterationSolve(List<T> samples)
        {
            var res = FitFunc(samples);
            if (!res.IsSuccess)
            {
                return res;
            }
            // The first fit seeds the rejection loop; a failed first fit is returned as is and no
            // rejection runs.
            return new CommonExecuteResult<TParam>(IterationSolve(res.Content, samples));
        }

        /// <summary>
        /// 从已有的拟合参数开始迭代剔除粗差，notAsNoiseSamples 中的样本不剔除。返回最后一次成功拟合的参数。
        /// </summary>
        public TParam IterationSolve(TParam parmeter, List<T> samples, params T[] notAsNoiseSamples)
        {
            // HotPixels reflects only the latest call, and current is a copy, so this method never
            // changes the caller's list.
            HotPixels.Clear();
            var current = samples.ToList();
            var result = parmeter;
            for (int i = 0; i < MaxIterationTimes; i++)
            {
                var residuals = current.Select(t => Math.Abs(GetResidualFunc(t, result))).ToList();
                // Math.Max avoids dividing by zero on an empty list. The RMS includes the outliers
                // themselves: residuals 1,1,1,1,10 give RMS ≈ 4.56 and limit ≈ 13.7, so 10 stays;
                // nine 1s and one 10 give RMS ≈ 3.30 and limit ≈ 9.9, so 10 is removed.
                MeanError = Math.Sqrt(residuals.Sum(v => v * v) / Math.Max(residuals.Count, 1));
                // ResidualThresHold acts as a floor: with the default 0 only the RMS multiple
                // matters.
                double limit = Math.Max(TimesOfResidualMeanErrorFilt * MeanError, ResidualThresHold);
                // Entries of notAsNoiseSamples are matched with the element type's default
                // equality and are never candidates; sorting worst first makes candidates[0] the
                // largest residual.
                var candidates = Enumerable.Range(0, current.Count)
                    .Where(k => residuals[k] > limit && !notAsNoiseSamples.Contains(current[k]))
                    .OrderByDescending(k => residuals[k]).ToList();
                if (candidates.Count == 0)
                {
                    break;
                }
                List<int> removeIndexs;
                if (MaxTimesOfMeanErrorDiff > 0)
                {
                    // Batch mode removes every candidate above MaxTimesOfMeanErrorDiff × RMS and
                    // falls back to the worst one, so each pass removes at least one sample.
                    removeIndexs = candidates.Where(k => residuals[k] > MaxTimesOfMeanErrorDiff * MeanError).ToList();
                    if (removeIndexs.Count == 0) removeIndexs.Add(candidates[0]);
                }
                else
                {
                    removeIndexs = new List<int> { candidates[0] };
                }
                var removed = removeIndexs.Select(k => current[k]).ToList();
                var remain = current.Where((t, k) => !removeIndexs.Contains(k)).ToList();
                var res = FitFunc(remain);
                if (!res.IsSuccess)
                {
                    // A failed refit ends the loop without recording the removal, so result stays
                    // at the last successful parameters.
                    break;
                }
                HotPixels.AddRange(removed);
                current = remain;
                result = res.Content;
            }
            return result;
        }
    }
}

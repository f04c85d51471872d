/*
 * Base for robust model fitting. A subclass says how to compute parameters from a subset of
 * samples picked by index, how to score one sample against parameters, and how many samples a
 * subset needs. GetArgs(samples) lets MathTool.CnmAction supply index combinations of that size,
 * fits parameters on each, sums the residuals over every sample, and keeps the parameters with the
 * lowest total. The result is wrapped in CommonExecuteResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    /// <summary>
    /// 随机抽样一致算法
    /// </summary>
    public abstract class RANSAC<Args, Sample>
    {
        /// <summary>
        /// 采样数据计算参数
        /// </summary>
        /// <param name="indexs"></param>
        /// <param name="samples"></param>
        /// <returns></returns>
        protected abstract Args GetArgs(int[] indexs,IList<Sample> samples);

        /// <summary>
        /// 获取样本基于某组参数的残差
        /// </summary>
        /// <param name="args"></param>
        /// <param name="sample"></param>
        /// <returns></returns>
        protected abstract double GetResidual(Args args, Sample sample);

        /// <summary>
        /// 最小采样数
        /// </summary>
        protected abstract int MinSamplesCount { get; }

        /// <summary>
        /// 获取最佳参数
        /// </summary>
        /// <param name="samples"></param>
        /// <returns></returns>
        public CommonExecuteResult<Args> GetArgs(IList<Sample> samples)
        {
            Args bestArgs =default;
            double minResidualSum = double.MaxValue;
            MathTool.CnmAction(MinSamplesCount, samples.Count, indexs =>
            {
                double residualSum = 0;

                Args args = GetArgs(indexs, samples);
                
                foreach(Sample sample in samples)
                {                    
                    residualSum+= GetResidual(args, sample);
                }
                // The comparison is strict, so on a tie the earlier combination is kept.
                if (residualSum < minResidualSum)
                {
                    minResidualSum = residualSum;
                    bestArgs = args;
                }
                return true;
            });

            // For reference-type Args, null means no callback ran or every fit returned null; for
            // value types, default is returned as a success.
            if (typeof(Args).IsClass)
            {
                if (bestArgs == null)
                {
                    return new CommonExecuteResult<Args>(new Exception("计算失败"));
                }
                else
                {
                    return new CommonExecuteResult<Args>(bestArgs);
                }
            }
            else
            {
                return new CommonExecuteResult<Args>(bestArgs);
            }
            
        }
    }
}

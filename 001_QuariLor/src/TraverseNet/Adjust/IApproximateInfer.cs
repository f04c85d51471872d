using System;


namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 导线近似值推算
    /// </summary>
    public interface IApproximateInfer
    {
        /// <summary>
        /// 导线近似值推算
        /// </summary>
        /// <param name="inferParam">导线近似值推算数据</param>
        /// <returns>推算是否成功。</returns> 
        CommonExecuteResult<InferApproximateResult> InferApproximateValues(
            TraverseInferInput inferParam
            );
        /// <summary>
        /// Raised with log text during inference. LogDetail sets how much is written, so subscribe
        /// before calling InferApproximateValues.
        /// </summary>
        event Action<string> AdjustLogMsgEvent;
        /// <summary>
        /// 是否详细记录平差计算的日志，如果是true的话
        /// </summary>
        bool LogDetail { get; set; }

    }
}

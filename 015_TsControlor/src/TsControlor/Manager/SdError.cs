/*
 * Outcome of a distance reading: a result code that starts as UnHandleGetSdError, an optional
 * inner ExecuteResult, and the averaged data. GetErrorMsg builds user text from these, formatting
 * the diff limits for an overflow and otherwise joining the code text with the inner detail.
 */
using QuariLor;
using System.Diagnostics;
using TsControlor.CMD;
using TsControlor.Model;

namespace TsControlor.Manager
{
    public class SdError
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ExecuteResult? innerErrorResult = null;
        /// <summary>
        /// 获取距离的错误详情 和测距状态
        /// </summary>
        public ExecuteResult? InnerErrorResult
        {
            get
            {
                return innerErrorResult;
            }
            set
            {
                innerErrorResult = value;
            }
        }


        public string GetErrorMsg()
        {
            string msg = "";
            // This branch reads AvgSdData, so AvgSdData must be set whenever ResultCode is
            // ReadDiffOverFlow.
            if (this.ResultCode == SdErrorCode.ReadDiffOverFlow)
            {
                // Angles use one decimal with a seconds sign and distance uses mm; e.g. MaxHarDiff
                // 2.35 gives "2.4″".
                msg = FormatHelper.GetFormatString("ReadingDiffOverRunFormat",
                    string.Format("{0:F1}″", AvgSdData.MaxHarDiff),
                    string.Format("{0:F1}″", AvgSdData.MaxVarDiff),
                    string.Format("{0:F1}mm", AvgSdData.MaxSdDiff)
                    );
            }
            else
            {
                // With no inner result, the "Empty" word is appended; otherwise the explained
                // inner result goes into "DetailFormat".
                var innerErrString = innerErrorResult.HasValue ? FormatHelper.GetFormatString("DetailFormat", (InnerErrorResult.Value.ToFullExplainString() ?? "")) : FormatHelper.GetWord("Empty");
                msg = ResultCode.ToExplianString() + innerErrString;
            }
            return msg;
        }

        
        /// <summary>
        /// 获取距离的结果是否成功
        /// </summary>
        public SdErrorCode ResultCode
        {
            // The failure default means a new SdError reports an error until the code is set.
            get; set;
        } = SdErrorCode.UnHandleGetSdError;

        /// <summary>
        /// 如果ResultCode是成功的 那么这个属性重度不为0
        /// </summary>
        public AvgSdData AvgSdData
        {
            get; set;
        } = null;
    }



}

/*
 * Specializes the generic resection logic for BaseCsPoint targets. Both overrides return a new
 * default result instead of looking anything up. SetAngle runs the base SetAngleAftetGetSd on the
 * selected instrument, SelectCss. On success it pairs the returned target with the ResultStation
 * read before that call.
 */
using System;
using System.Threading.Tasks;
using TsControlor.BLL;
using TsControlor.BLL.Resection;
using QuariLor;
using TMOS_TsControl.BLL.Resection;
using QuariLor.TraverseNet;
using TsControlor;
using TsControlor.CMD;
using QuataLor.Async;
using TsControlor.Model;

namespace TSUI
{
    /// <summary>
    /// 后方交会BLL
    /// </summary>
    public class ResectionBLL : BaseResectionBLL<BaseCsPoint>
    {
        /// <summary>
        /// 获取基准站
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        protected override CommonExecuteResult<ICoordinate> GetReferSt(BaseCsPoint target)
        {
            return new CommonExecuteResult<ICoordinate>();
        }
        protected override CommonExecuteResult<SDdata> GetTargetHistoryData(BaseCsPoint target)
        {
            return new CommonExecuteResult<SDdata>();
        }

        public async Task<CommonExecuteResult<(ResectionTarget, ICoordinate)>> SetAngle()
        {
            CommonExecuteResult res = new CommonExecuteResult();
            // ResultStation is captured before the await, so the coordinate returned is the one
            // present when SetAngle started.
            var resection = ResultStation;
            var ts = SelectCss;
            var setAngleRes = await SetAngleAftetGetSd(ts);
            if (!setAngleRes.IsSuccess)
            {
                // On failure the result is rewrapped in the tuple-typed result type, carrying the
                // original error.
                return new CommonExecuteResult<(ResectionTarget, ICoordinate)>(setAngleRes);
            }
            return new CommonExecuteResult<(ResectionTarget, ICoordinate)>((setAngleRes.Content, resection));
        }
    }
}

/*
 * Rain gauge provider that hands the rain fall protocol to the base provider. When started, it
 * wraps TS in a TSCommManager, so queries go over that existing link rather than a link of their
 * own.
 */
using System.Threading.Tasks;
using QuariLor;
using QuataLor.Async;
using TMOS_TsControl.Manager.RainGauge;
using TsControl.Manager.RainGauge;

namespace TsControlor.Manager
{
    /// <summary>
    /// 瑞得雨量计实现。
    /// </summary>
    public class AllaVoRainFallProvider : BaseRainFallProvider, IRainFallProvider
    {
        public const string NAME = "AllaVoRainFallProvider";
        static AllaVoRainFallProvider()
        {
            FormatHelper.AddFormat(NAME, FormatHelper.GetWord("ZALTADEX"));
        }
        public AllaVoRainFallProvider()
        {
            this.Name = NAME;
            this.Description = FormatHelper.GetWord(NAME);

            // The protocol is set in the constructor, so it is in place before start or
            // GetValueAsync runs.
            this.SensorProtocol = new AllaVoRainFallProtocol();
        }

        protected override Task<CommonExecuteResult<ICommManager>> start()
        {
            return new CommonExecuteResult<ICommManager>(new TSCommManager(TS)).ToResult();
        }

        /// <summary>
        /// Only forwards to the base; the timeout is passed through unchanged.
        /// </summary>
        public override CancelableOperation<TSExecuteResult<RainFall>> GetValueAsync(int waitTimeOutMs)
        {
            return base.GetValueAsync(waitTimeOutMs);
        }
    }
}

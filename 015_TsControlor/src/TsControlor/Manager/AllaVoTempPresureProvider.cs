/*
 * Temperature and pressure provider that hands the matching protocol to the base provider. When
 * started, it wraps TS in a TSCommManager, so readings go over that existing link.
 */
using System.Threading.Tasks;
using QuariLor;
using QuataLor.Async;
using TMOS_TsControl.Manager.RainGauge;
using TsControl.Manager.RainGauge;
using TsControlor.Model;

namespace TsControlor.Manager
{
    /// <summary>
    /// 瑞得温度气压传感器实现。
    /// </summary>
    public class AllaVoTempPresureProvider : BaseTempPresureProvider , ITempPressureProvider
    {
        public const string NAME = "AllaVoTempPresureProvider";
        static AllaVoTempPresureProvider()
        {
            FormatHelper.AddFormat(NAME, FormatHelper.GetWord("ZALTADEX"));
        }
        public AllaVoTempPresureProvider()
        {
            this.Name = NAME;
            this.Description = FormatHelper.GetWord(NAME);

            // Set in the constructor so the base provider has a protocol before start is called.
            this.SensorProtocol = new AllaVoTempPressureProtocol();
        }

        protected override Task<CommonExecuteResult<ICommManager>> start()
        {
            return new CommonExecuteResult<ICommManager>(new TSCommManager(TS)).ToResult();
        }

    }
}

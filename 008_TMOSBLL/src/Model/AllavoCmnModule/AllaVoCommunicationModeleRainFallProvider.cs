/*
 * Supplies a rain-fall provider named "ZALTADEX" that talks through a TSCommManager built from
 * this provider's TS and reads replies with a private protocol class. The constructor installs
 * that protocol, and start() only wraps a new manager in a CommonExecuteResult.
 */
using QuariLor;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TMOS_TsControl.Manager.RainGauge;
using TsControl.Manager.RainGauge;

namespace TMOS_BLL.Model.AllavoCmnModule
{
    public class AllaVoCommunicationModeleRainFallProvider: BaseRainFallProvider
    {
        public AllaVoCommunicationModeleRainFallProvider():base()
        {
            this.Name = "ZALTADEX";
            SensorProtocol = new AllavoTTempPresureProtocol();

        }

        protected override Task<CommonExecuteResult<TsControlor.ICommManager>> start()
        {
            return new CommonExecuteResult<TsControlor.ICommManager>(new TsControlor.TSCommManager(this.TS)).ToResult();
        }

        private class AllavoTTempPresureProtocol : TsControlor.BaseSensorProtocol<RainFall>, TsControlor.ISensorProtocol<RainFall>
        {


            /// <summary>
            /// Static, so all instances share one array, and ReadCmd hands out that same array. The
            /// CRLF ends the command line.
            /// </summary>
            private static byte[] cmd = Encoding.UTF8.GetBytes("get PT\r\n");


            public byte[] ReadCmd
            {
                get
                {
                    return cmd;
                }
            }

            protected override RainFall getValue(byte[] buffers, int bufferCount)
            {
                string str = Encoding.UTF8.GetString(buffers, 0, bufferCount);
                // The text must contain "PT:" then two signed decimals split by a comma, anywhere
                // in the buffer. For example, "PT:-12.5,23" gives pressure "-12.5" and temp "23".
                var matches = Regex.Match(str, "PT:(?<pressure>\\-?\\d+(\\.\\d+)?),(?<temp>\\-?\\d+(\\.\\d+)?)");
                // An empty, partial or unrelated reply yields null instead of a reading.
                if (!matches.Success)
                {
                    return null;
                }
                RainFall temperatureModlue = new RainFall()
                {
                    Value = 0
                };

                return temperatureModlue;
            }
        }

    }
}

/*
 * Wind speed protocol: ReadCmd is the query, and getValue finds "Response,WSD," in the received
 * bytes. It decodes from there to the end of the data, splits on commas and line ends, and reads
 * the third field as the speed. A missing marker, a short reply or an unparsable number yields
 * null.
 */
using System;
using System.Linq;
using System.Text;
using QuariLor;
using TMOS_TsControl.Manager.RainGauge;
using TsControl.Manager.RainGauge;
using TsControl.Manager.WindSpeedProvider;

namespace TsControlor.Manager
{
    /// <summary>
    /// 瑞得风速传感器协议。
    /// 包括查询命令和返回结果
    /// </summary>
    public class AllaVoWindSpeedProtocol : BaseSensorProtocol<WindSpeed>, IWindSpeedProtocol
    {
        private const string NAME = "AllaVoWindSpeedProtocol";
        static byte[] readCmd = System.Text.Encoding.UTF8.GetBytes("Request,WSD\r\n");
        static byte[] ResponseSymbol = System.Text.Encoding.UTF8.GetBytes("Response,WSD,");

        /// <summary>
        /// Calls GetWord(NAME); the static constructor below still runs first, so the format is
        /// already registered.
        /// </summary>
        public AllaVoWindSpeedProtocol()
        {
            this.Name = NAME;
            this.Alias = FormatHelper.GetWord(NAME);
        }

        static AllaVoWindSpeedProtocol()
        {
            FormatHelper.AddFormat(NAME, FormatHelper.GetWord("ZALTADEX"));
        }
        public byte[] ReadCmd => readCmd;

        protected override WindSpeed getValue(byte[] buffers, int bufferCount)
        {
            int idx;
            // Only the first bufferCount bytes are searched; idx is the marker's start.
            if (MathTool.Contains(buffers, bufferCount, ResponseSymbol, out idx))
            {
                // e.g. "Response,WSD,3.7\r\n" splits to ["Response","WSD","3.7"], giving a speed
                // of 3.7.
                string str = System.Text.Encoding.UTF8.GetString(buffers, idx, bufferCount - idx);
                var items = str.Split(new char[] { ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // Fewer than 3 items means the reply stopped right after the marker.
                if (items.Length < 3)
                {
                    return null;
                }
                else
                {
                    double value;
                    // TryParse uses the current culture's decimal separator.
                    if (!double.TryParse(items[2], out value))
                    {
                        return null;
                    }
                    else
                    {
                        return new WindSpeed()
                        {
                            Value = value
                        };
                    }
                }
            }
            return null;
        }
    }

}

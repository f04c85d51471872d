/*
 * Rain gauge protocol: ReadCmd is the query, and getValue finds the "Response,rainfall," marker in
 * the received bytes. It decodes from there to the end of the data, splits on commas and line
 * ends, and reads the third field as the value. A missing marker, a short reply or a number that
 * won't parse each yield null.
 */
using QuariLor;
using System;
using System.Linq;
using System.Text;
using QuataLor.Async;
using TMOS_TsControl.Manager.RainGauge;
using TsControl.Manager.RainGauge;

namespace TsControlor.Manager
{
    /// <summary>
    /// 瑞得雨量计协议。
    /// 包括查询命令和返回结果
    /// </summary>
    public class AllaVoRainFallProtocol : BaseSensorProtocol<RainFall>, IRainFallProtocol
    {
        private const string NAME = "AllaVoRainFallProtocol";
        static byte[] readCmd = System.Text.Encoding.UTF8.GetBytes("Request,rainfall\r\n");
        static byte[] ResponseSymbol = System.Text.Encoding.UTF8.GetBytes("Response,rainfall,");

        static AllaVoRainFallProtocol()
        {
            FormatHelper.AddFormat(NAME, FormatHelper.GetWord("ZALTADEX"));
        }

        public AllaVoRainFallProtocol()
        {
            this.Name = NAME;
            this.Alias = FormatHelper.GetWord(NAME);
        }
        public byte[] ReadCmd => readCmd;

        protected override RainFall getValue(byte[] buffers, int bufferCount)
        {
            int idx;
            // Searches only the first bufferCount bytes, so stale bytes after them are ignored;
            // idx is the start of the marker.
            if (MathTool.Contains(buffers, bufferCount, ResponseSymbol, out idx))
            {
                // Decoding starts at the marker, so items[0] is "Response" and items[1] is
                // "rainfall"; e.g. "Response,rainfall,12.5\r\n" gives
                // ["Response","rainfall","12.5"].
                string str = System.Text.Encoding.UTF8.GetString(buffers, idx, bufferCount - idx);
                var items = str.Split(new char[] { ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // RemoveEmptyEntries drops the empty pieces that CR LF leaves behind. Fewer than 3
                // items means the reply ended before a value.
                if (items.Length < 3)
                {
                    return null;
                }
                else
                {
                    double value;
                    // TryParse without a culture follows the current culture's number format.
                    if (!double.TryParse(items[2], out value))
                    {
                        return null;
                    }
                    else
                    {
                        return new RainFall() {  Value = value };
                    }
                }
            }
            return null;
        }
    }

}

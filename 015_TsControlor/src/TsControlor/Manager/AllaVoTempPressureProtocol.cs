/*
 * Temperature and pressure protocol: ReadCmd is the query, and getValue finds "Response,PT," in
 * the received bytes. It decodes from there, splits on commas and line ends, and reads
 * temperature, pressure and an optional humidity. Without the marker, or with temperature or
 * pressure missing or unparsable, the result is null.
 */
using QuariLor;
using System;
using System.Linq;
using System.Text;
using TMOS_TsControl.Manager.RainGauge;
using TsControl.Manager.RainGauge;
using TsControlor.Model;

namespace TsControlor.Manager
{
    /// <summary>
    /// 瑞得雨量计温度气压传感器协议。
    /// 包括查询命令和返回结果
    /// </summary>
    public class AllaVoTempPressureProtocol : BaseSensorProtocol<TempPressure>, ITempPresureProtocol
    {
        private const string NAME = "AllaVoTempPressureProtocol";
        static byte[] readCmd = System.Text.Encoding.UTF8.GetBytes("Request,PT\r\n");
        static byte[] ResponseSymbol = System.Text.Encoding.UTF8.GetBytes("Response,PT,");

        static AllaVoTempPressureProtocol()
        {
            FormatHelper.AddFormat(NAME, FormatHelper.GetWord("ZALTADEX"));
        }

        public AllaVoTempPressureProtocol()
        {
            this.Name = NAME;
            this.Alias = FormatHelper.GetWord(NAME);
        }
        public byte[] ReadCmd => readCmd;

        protected override TempPressure getValue(byte[] buffers, int bufferCount)
        {
            int idx;
            // Only the first bufferCount bytes are searched; idx marks where the marker starts.
            if (MathTool.Contains(buffers, bufferCount, ResponseSymbol, out idx))
            {
                string str = System.Text.Encoding.UTF8.GetString(buffers, idx, bufferCount - idx);
                var items = str.Split(new char[] { ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                // Items 0 and 1 are "Response" and "PT", so at least 4 items are needed for both
                // values.
                if (items.Length < 4)
                {
                    return null;
                }
                else
                {
                    double t;
                    if (!double.TryParse(items[2], out t))
                    {
                        return null;
                    }

                    double p;
                    // Unlike humidity, pressure must parse or the whole reading is dropped.
                    if (!double.TryParse(items[3], out p))
                    {
                        return null;
                    }

                    // Humidity is optional: with no fifth field, or one that fails to parse, it
                    // stays 0, since TryParse writes 0 on failure. The reading is still returned.
                    double h = 0;
                    if (items.Length >=5)
                    {
                        double.TryParse(items[4], out h);
                    }
                    // Pressure is divided by 100 while temperature passes through; e.g.
                    // "Response,PT,21.5,101325,45" gives T 21.5, P 1013.25, H 45.
                    return new TempPressure()
                    {
                        Pressure =  p/100.0,
                        Temperature = t,
                        Humidity=h
                    };
                }
            }
            return null;
        }
    }

}

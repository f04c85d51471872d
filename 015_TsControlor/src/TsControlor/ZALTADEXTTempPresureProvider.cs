/*
 * Reader for a built-in temperature and pressure sensor that sends "get PT" with CRLF and parses
 * replies carrying units. It reads over the instrument's link through a TSCommManager built on TS.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using QuariLor;
using TsControlor.Manager;
using static TsControlor.Sensor.BaseCommManager;

namespace TsControlor
{
    public class ZALTADEXTTempPresureProvider: BaseTempPresureProvider, ITempPressureProvider
    {
        public ZALTADEXTTempPresureProvider()
        {
            Name = "星瑞达内置温度气压读取器";
            SensorProtocol = new ZALTADEXTTempPresureProtocol();
        }
        private class ZALTADEXTTempPresureProtocol : BaseSensorProtocol<Model.TempPressure>, ISensorProtocol<Model.TempPressure>, ISensorProtocalDescription
        {
            /// <summary>
            /// Static, so every instance shares the same command bytes.
            /// </summary>
            private static byte[] cmd = Encoding.UTF8.GetBytes("get PT" + "\r\n");
            public byte[] ReadCmd => cmd;

            protected override Model.TempPressure getValue(byte[] bytes, int count)
            {

                string content = Encoding.UTF8.GetString(bytes, 0, count);
                // The units are required. "PT:101325Pa,23.5C" gives Pressure 101325 and
                // Temperature 23.5, but "PT:101325,23.5" does not match and returns null, which
                // leaves the bytes buffered for the next call.
                var m = Regex.Match(content, @"PT:(?<pressure>\-?\d+(\.\d+)?)Pa,(?<temp>\-?\d+(\.\d+)?)C");
                
                if (!m.Success)
                {
                    return null;
                }
                var tp = new Model.TempPressure()
                {
                    Pressure = Convert.ToDouble(m.Groups["pressure"].Value),
                    Temperature = Convert.ToDouble(m.Groups["temp"].Value)
                };
                return tp;
            }
        }


        /// <summary>
        /// The returned manager wraps the instrument TS rather than a separate link.
        /// </summary>
        protected override Task<CommonExecuteResult<ICommManager>> start()
        {
            return new CommonExecuteResult<ICommManager>(new TSCommManager(TS)).ToResult();
        }
    }
}

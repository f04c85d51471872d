/*
 * Temperature and pressure reader that sends "get PT" with CRLF and parses replies of the form
 * "PT:pressure,temperature" without units. It reads over the instrument's link through a
 * TSCommManager built on TS rather than opening its own.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TsControlor.Manager;
using static TsControlor.Sensor.BaseCommManager;
using QuariLor;

namespace TsControlor
{
    /// <summary>
    /// 艾控气压温度读取器
    /// </summary>
    public class IControlTTempPresureProvider : BaseTempPresureProvider, ITempPressureProvider
    {
        public IControlTTempPresureProvider()
        {
            Name = FormatHelper.GetWord("In_IControlT_temperature_and_pressure_reader");
            SensorProtocol = new IControlTTempPresureProtocol();
        }

        private class IControlTTempPresureProtocol : BaseSensorProtocol<Model.TempPressure>, ISensorProtocol<Model.TempPressure>, ISensorProtocalDescription
        {
            /// <summary>
            /// Static, so every instance shares one command byte array.
            /// </summary>
            private static byte[] cmd = Encoding.UTF8.GetBytes("get PT" + "\r\n");
            public byte[] ReadCmd => cmd;

            protected override Model.TempPressure getValue(byte[] bytes, int count)
            {

                string content = Encoding.UTF8.GetString(bytes, 0, count);
                // Both numbers may be negative and may have a fraction. For example,
                // "PT:101325.5,-3.2" gives Pressure 101325.5 and Temperature -3.2, while text
                // without a match returns null and the base class keeps buffering.
                var m = Regex.Match(content, @"PT:(?<pressure>\-?\d+(\.\d+)?),(?<temp>\-?\d+(\.\d+)?)");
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
        /// The returned manager wraps the instrument TS, so this reader shares the instrument's
        /// link.
        /// </summary>
        protected override Task<CommonExecuteResult<ICommManager>> start()
        {
            return new CommonExecuteResult<ICommManager>(new TSCommManager(TS)).ToResult();
        }
    }

}

/*
 * Parses this instrument's full-measurement reply. A regex takes the return code, angles,
 * inclinations, distance and temperature from a %R1P,0,0: line, and the angles are converted from
 * radians to degrees. Is_GetFullMeas also accepts a plain execute-result reply, which receives
 * only SR.
 */
using QuariLor;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using TsControlor.CMD;

namespace TMOS_TsControl.CMD
{
    public class CMD_ALLAVO : CMD_NS10
    {
        #region 获取全测距结果需要接收的字符
        /// <summary>
        /// The ref values are filled only on a match and otherwise keep what they had. Har, Var,
        /// CrossIncl, LenIncl and AngleAcc go through RadToDeg, while SD and temp are kept as sent.
        /// The incl and time groups are matched but never read.
        /// </summary>
        protected Match isGetFullMeas(string Receive,
            ref double Har, ref double Var, ref double CrossIncl, ref double LenIncl,
            ref double AngleAcc, ref double SD, ref int SR, ref float temp)
        {
            Match Mc = Regex.Match(Receive, MatchIsGetFullMeas);
            if (Mc.Success)
            {
                // Values are parsed with the invariant culture, as the reply always uses a period
                // as the decimal separator.
                SR = Convert.ToInt32(Mc.Groups["RC"].Value, CultureInfo.InvariantCulture);
                Har = MathTool.RadToDeg(Convert.ToDouble(Mc.Groups["har"].Value, CultureInfo.InvariantCulture));
                Var = MathTool.RadToDeg(Convert.ToDouble(Mc.Groups["var"].Value, CultureInfo.InvariantCulture));
                CrossIncl = MathTool.RadToDeg(Convert.ToDouble(Mc.Groups["crossincl"].Value, CultureInfo.InvariantCulture));
                LenIncl = MathTool.RadToDeg(Convert.ToDouble(Mc.Groups["lenincl"].Value, CultureInfo.InvariantCulture));
                AngleAcc = MathTool.RadToDeg(Convert.ToDouble(Mc.Groups["angleacc"].Value, CultureInfo.InvariantCulture));
                SD = Convert.ToDouble(Mc.Groups["sd"].Value, CultureInfo.InvariantCulture);
                temp = Convert.ToSingle(Mc.Groups["temp"].Value, CultureInfo.InvariantCulture);
            }
            return Mc;
        }

        /// <summary>
        /// 判断接收字符是否有距离等
        /// </summary>
        /// <param name="Receive">接收到的字符</param>
        /// <param name="Har">水平角,度</param>
        /// <param name="Var">垂直角,度</param>
        /// <param name="CrossIncl">x倾角,度</param>
        /// <param name="LenIncl">y倾角,度</param>
        /// <param name="AngleAcc">度盘精度,度</param>
        /// <param name="SD">斜距/平距/高差,米</param>
        /// <returns></returns>
        public bool Is_GetFullMeas(string Receive, ref double Har, ref double Var, ref double CrossIncl, ref double LenIncl, ref double AngleAcc, ref double SD, ref int SR, ref float temp)
        {
            // If the reply is not a full measurement, one that isExecuteResult recognises still
            // counts as handled, with only SR passed to it.
            bool result = isGetFullMeas(Receive, ref Har, ref Var, ref CrossIncl, ref LenIncl, ref AngleAcc, ref SD, ref SR, ref temp).Success;
            if (!result)
            {
                if (isExecuteResult(Receive, ref SR).Success)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Request text with two placeholders that the caller fills.
        /// </summary>
        protected override string CMDGetFullMeasFormat { get; } = "%R1Q,200007:{0},{1}";

        /// <summary>
        /// Ten comma-separated fields after the header, in the order return code, har, var,
        /// angleacc, crossincl, lenincl, incl, sd, time, temp. Each number is an optional minus,
        /// digits and an optional fraction, so exponent notation does not match.
        /// </summary>
        protected override string MatchIsGetFullMeas { get; } = @"%R1P,0,0:(?<RC>\d+),(?<har>\-?\d+(\.\d+)?),(?<var>\-?\d+(\.\d+)?),(?<angleacc>\-?\d+(\.\d+)?),(?<crossincl>\-?\d+(\.\d+)?),(?<lenincl>\-?\d+(\.\d+)?),(?<incl>\-?\d+(\.\d+)?),(?<sd>\-?\d+(\.\d+)?),(?<time>\-?\d+(\.\d+)?),(?<temp>\-?\d+(\.\d+)?)";

        #endregion
    }
}

/*
 * Parses the reply to a full-measurement request into return code, angles, inclinations, angle
 * accuracy, slope distance and temperature. Is_GetFullMeas tries the full pattern first. If that
 * fails, it falls back to the inherited result matcher, so a reply that carries only a return code
 * is still recognised.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using QuariLor;
using TsControlor.CMD;

namespace TMOS_TsControl.CMD
{
   public class CMD_ALLAVO : CMD_NS10
   {
      protected Match isGetFullMeas(string Receive, ref double Har, ref double Var, ref double CrossIncl,
ref double LenIncl, ref double AngleAcc, ref double SD, ref int SR, ref float temp)
      {
         // When the reply does not match, every ref argument keeps its old value and the failed
         // Match is returned.
         var match = Regex.Match(Receive, MatchIsGetFullMeas);
         if (match.Success)
         {
            SR = Convert.ToInt32(match.Groups["RC"].Value, CultureInfo.InvariantCulture);
            // The five angular fields arrive in radians; for example 1.5707963 becomes about 90
            // degrees.
            Har = MathTool.RadToDeg(Convert.ToDouble(match.Groups["har"].Value, CultureInfo.InvariantCulture));
            Var = MathTool.RadToDeg(Convert.ToDouble(match.Groups["var"].Value, CultureInfo.InvariantCulture));
            CrossIncl = MathTool.RadToDeg(Convert.ToDouble(match.Groups["crossincl"].Value, CultureInfo.InvariantCulture));
            LenIncl = MathTool.RadToDeg(Convert.ToDouble(match.Groups["lenincl"].Value, CultureInfo.InvariantCulture));
            AngleAcc = MathTool.RadToDeg(Convert.ToDouble(match.Groups["angleacc"].Value, CultureInfo.InvariantCulture));
            SD = Convert.ToDouble(match.Groups["sd"].Value, CultureInfo.InvariantCulture);
            temp = Convert.ToSingle(match.Groups["temp"].Value, CultureInfo.InvariantCulture);
         }
         return match;
      }
      public bool Is_GetFullMeas(string Receive, ref double Har, ref double Var, ref double CrossIncl, ref double LenIncl, ref double AngleAcc, ref double SD, ref int SR, ref float temp)
      {
         var recognised = isGetFullMeas(Receive, ref Har, ref Var, ref CrossIncl, ref LenIncl, ref AngleAcc, ref SD, ref SR, ref temp).Success;
         if (!recognised)
         {
            // A reply matched here sets only SR and leaves the measurement values as they were.
            if (isExecuteResult(Receive, ref SR).Success)
            {
               recognised = true;
            }
         }
         return recognised;
      }

      protected override string CMDGetFullMeasFormat { get; } = "%R1Q,200007:{0},{1}";

      /// <summary>
      /// Fields are read in the order RC, har, var, angleacc, crossincl, lenincl, incl, sd, time,
      /// temp; incl and time are captured but not used. A number written in exponent form does not
      /// match, so the whole reply fails.
      /// </summary>
      protected override string MatchIsGetFullMeas { get; } = @"%R1P,0,0:(?<RC>\d+),(?<har>\-?\d+(\.\d+)?),(?<var>\-?\d+(\.\d+)?),(?<angleacc>\-?\d+(\.\d+)?),(?<crossincl>\-?\d+(\.\d+)?),(?<lenincl>\-?\d+(\.\d+)?),(?<incl>\-?\d+(\.\d+)?),(?<sd>\-?\d+(\.\d+)?),(?<time>\-?\d+(\.\d+)?),(?<temp>\-?\d+(\.\d+)?)"; 
   }
}

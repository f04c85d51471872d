/*
 * Extension methods that reduce several distance-and-angle readings of one target to a single
 * averaged SDdata of the chosen subtype, with spread measures. The two methods differ only in how
 * they treat angles: one averages them as read, the other first converts every reading to
 * face-left values.
 */
using QuariLor;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TsControlor.Model
{
    public static class SDDataExtend
    {
        [Description("输入的数据，只能是盘左或者盘右的数据，不能盘左盘右混合")]
        public static T GetSaveFaceAvgSd<T>(this List<SDdata> sdDatas) where T : SDdata, new()
        {
            // Every field is averaged over the same readings. An empty list makes Average throw
            // InvalidOperationException. Har goes through AvgHar instead of a plain mean.
            var sds = sdDatas.Select(c => c.SD).ToArray();
            var hars = sdDatas.Select(c => c.Har).ToArray();
            var vars = sdDatas.Select(c => c.Var).ToArray();
            var CrossIncls = sdDatas.Select(c => c.CrossIncl).ToArray();
            var LenIncls = sdDatas.Select(c => c.LenIncl).ToArray();
            var HDs = sdDatas.Select(c => c.HD).ToArray();

            // SD is multiplied by 1000 before the standard deviation, so SDAcc is in thousandths
            // of SD's unit; HDAcc uses HD unscaled.
            return new T
            {
                SD = sds.Average(),
                Har = AngCoordCaculater.AvgHar(hars),
                Var = vars.Average(),
                CrossIncl = CrossIncls.Average(),
                LenIncl = LenIncls.Average(),
                HarAcc = MathTool.AngMeanError(hars),
                VarAcc = MathTool.AngMeanError(vars),
                HDAcc = MathTool.StandardDeviation(HDs),
                TimeSpent = sdDatas.Select(c => c.TimeSpent).Average(),
                Temperature = sdDatas.Average(t => t.Temperature),
                SDAcc = MathTool.StandardDeviation(sds.Select(s => s * 1000).ToArray())
            };
        }

        [Description("输入的数据可以是盘左盘右的数据")]
        public static T GetDiffFaceAvgSd<T>(this List<SDdata> sdDatas) where T : SDdata, new()
        {
            var sds = sdDatas.Select(c => c.SD).ToArray();
            var hars = sdDatas.Select(c => c.Har).ToArray();
            var vars = sdDatas.Select(c => c.Var).ToArray();
            // The conversion overwrites the arrays in place, so the averages and HarAcc and VarAcc
            // all use face-left values; SD, HD and the inclinations stay as read.
            for (int i = 0; i < hars.Length; i++)
            {
                hars[i] = AngCoordCaculater.GetLeftHar(hars[i], vars[i]);
                vars[i] = AngCoordCaculater.GetLeftVar(vars[i]);
            }
            var CrossIncls = sdDatas.Select(c => c.CrossIncl).ToArray();
            var LenIncls = sdDatas.Select(c => c.LenIncl).ToArray();
            var HDs = sdDatas.Select(c => c.HD).ToArray();



            return new T
            {
                SD = sds.Average(),
                Har = AngCoordCaculater.AvgHar(hars),
                Var = vars.Average(),
                CrossIncl = CrossIncls.Average(),
                LenIncl = LenIncls.Average(),
                HarAcc = MathTool.AngMeanError(hars),
                VarAcc = MathTool.AngMeanError(vars),
                HDAcc = MathTool.StandardDeviation(HDs),
                TimeSpent = sdDatas.Select(c => c.TimeSpent).Average(),
                Temperature = sdDatas.Average(t => t.Temperature),
                SDAcc = MathTool.StandardDeviation(sds.Select(s => s * 1000).ToArray())
            };
        }
    }
}

/*
 * Folds a list of repeated sightings into one averaged record with spread figures for the angles,
 * HD and SD.
 */
using QuariLor;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TsControlor.CMD;

namespace TsControlor.Model
{
    public static class SDDataExtend
    {

        /// <summary>
        /// Sightings must all be on one face. SD, Var, inclinations, time and temperature are plain
        /// means, Har goes through AvgHar, and the accuracies come from MathTool; an empty list
        /// makes the LINQ Average calls throw.
        /// </summary>
        [Description("输入的数据，只能是盘左或者盘右的数据，不能盘左盘右混合")]
        public static T GetSaveFaceAvgSd<T>(this List<SDdata> sdDatas) where T : SDdata, new()
        {

            var SD = sdDatas.Select(c => c.SD).ToArray();
            var Har = sdDatas.Select(c => c.Har).ToArray();
            var Var = sdDatas.Select(c => c.Var).ToArray();
            var CrossIncl = sdDatas.Select(c => c.CrossIncl).ToArray();
            var LenIncl = sdDatas.Select(c => c.LenIncl).ToArray();

            var hd = sdDatas.Select(c => c.HD).ToArray();
            var result = new T
            {
                SD = SD.Average(),
                Har = AngCoordCaculater.AvgHar(Har),
                Var = Var.Average(),
                CrossIncl = CrossIncl.Average(),
                LenIncl = LenIncl.Average(),
                HarAcc = MathTool.AngMeanError(Har),
                VarAcc = MathTool.AngMeanError(Var),
                HDAcc = MathTool.StandardDeviation(hd),
                TimeSpent = sdDatas.Select(c => c.TimeSpent).ToArray().Average(),
                Temperature = sdDatas.Average(t => t.Temperature),
            };
            // The SD copies are scaled by 1000 only after the mean is taken, so SD keeps the input
            // unit while SDAcc is the spread of the scaled values; sdDatas itself is unchanged. HD
            // is not averaged, and only its spread goes into HDAcc.
            for (int i = 0; i < SD.Length; i++)
            {
                SD[i] *= 1000;
            }
            result.SDAcc = MathTool.StandardDeviation(SD);
            return result;
        }


        /// <summary>
        /// Accepts both faces by first turning each sighting into its left-face Har and Var, then
        /// averaging as GetSaveFaceAvgSd does.
        /// </summary>
        [Description("输入的数据可以是盘左盘右的数据")]
        public static T GetDiffFaceAvgSd<T>(this List<SDdata> sdDatas) where T : SDdata, new()
        {
            var SD = sdDatas.Select(c => c.SD).ToArray();
            var Har = sdDatas.Select(c => c.Har).ToArray();
            var Var = sdDatas.Select(c => c.Var).ToArray();
            for (int i = 0; i < Har.Length; i++)
            {
                // Har is converted before Var is overwritten, because GetLeftHar needs the
                // sighting's original Var.
                Har[i] = AngCoordCaculater.GetLeftHar(Har[i], Var[i]);
                Var[i] = AngCoordCaculater.GetLeftVar(Var[i]);
            }
            var CrossIncl = sdDatas.Select(c => c.CrossIncl).ToArray();
            var LenIncl = sdDatas.Select(c => c.LenIncl).ToArray();

            var hd = sdDatas.Select(c => c.HD).ToArray();
            var result = new T
            {
                SD = SD.Average(),
                Har = AngCoordCaculater.AvgHar(Har),
                Var = Var.Average(),
                CrossIncl = CrossIncl.Average(),
                LenIncl = LenIncl.Average(),
                HarAcc = MathTool.AngMeanError(Har),
                VarAcc = MathTool.AngMeanError(Var),
                HDAcc = MathTool.StandardDeviation(hd),
                TimeSpent = sdDatas.Select(c => c.TimeSpent).ToArray().Average(),
                Temperature = sdDatas.Average(t => t.Temperature)
            };
            for (int i = 0; i < SD.Length; i++)
            {
                SD[i] *= 1000;
            }
            result.SDAcc = MathTool.StandardDeviation(SD);
            return result;
        }
    }
}

/*
 * Holds the outcome of a traverse adjustment in a flat form: a success flag, an error message, a
 * log, the closure-error figures and a list of adjusted coordinates. The first SetValue copies
 * each figure from the adjustment library's ClosureError into the closureError_ instance created
 * with this object. The second builds the coordinates array from CulCyc rows, one entry per point
 * name. coordinates stays null until that second overload runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    public class TraverseApiResult
    {
        public bool isSuccess { get; set; }
        public string errorMsg { get; set; }
        public string log { get; set; }
        public closureError_ closureError { get; set; } = new closureError_();

        /// <summary>
        /// Copies each of the fourteen doubles one by one, so later changes to the argument do not
        /// show here; a null argument throws NullReferenceException.
        /// </summary>
        public void SetValue(QuariLor.TraverseNet.Adjust.ClosureError closureError)
        {
            this.closureError.AngleClosureError = closureError.AngleClosureError;
            this.closureError.dNSumNc = closureError.dNSumNc;
            this.closureError.dESumNc = closureError.dESumNc;
            this.closureError.dNSum = closureError.dNSum;
            this.closureError.dESum = closureError.dESum;
            this.closureError.dNClosureError = closureError.dNClosureError;
            this.closureError.dEClosureError = closureError.dEClosureError;
            this.closureError.SumOfLenght = closureError.SumOfLenght;
            this.closureError.AvgLenght = closureError.AvgLenght;
            this.closureError.HarMeanError = closureError.HarMeanError;
            this.closureError.TotalLenRelaCloErr = closureError.TotalLenRelaCloErr;
            this.closureError.AvgHdMeanError = closureError.AvgHdMeanError;
            this.closureError.UnitPHdMeanError = closureError.UnitPHdMeanError;
            this.closureError.RelativeHdMeanError = closureError.RelativeHdMeanError;
        }
        /// <summary>
        /// Keeps only the first row for each POINT_NAME, so rows A, B, A give two coordinates, A
        /// and B, with A taken from the first row. AccX becomes NAcc and AccY becomes EAcc.
        /// </summary>
        public void SetValue(List<CulCyc> culCycs)
        {
            List<string> points = new List<string>(culCycs.Count);
            List<coordinate_> ets = new List<coordinate_>(culCycs.Count);
            foreach (var item in culCycs)
            {
                // List.Contains is a linear scan, so the cost grows with the square of the row
                // count.
                if (points.Contains(item.POINT_NAME))
                    continue;
                points.Add(item.POINT_NAME);
                ets.Add(new coordinate_()
                {
                    N = item.N,
                    E = item.E,
                    NAcc = item.AccX,
                    EAcc = item.AccY,
                    PointName = item.POINT_NAME,
                });
            }
            // Replaces any earlier array; an empty input list gives an empty array, not null.
            this.coordinates = ets.ToArray();
        }
        public class closureError_
        {
            public double AngleClosureError { get; set; }
            public double dNSumNc { get; set; }
            public double dESumNc { get; set; }
            public double dNSum { get; set; }
            public double dESum { get; set; }
            public double dNClosureError { get; set; }
            public double dEClosureError { get; set; }
            public double SumOfLenght { get; set; }
            public double AvgLenght { get; set; }
            public double HarMeanError { get; set; }
            public double TotalLenRelaCloErr { get; set; }
            public double AvgHdMeanError { get; set; }
            public double UnitPHdMeanError { get; set; }
            public double RelativeHdMeanError { get; set; }
        }

        public class coordinate_
        {
            public string PointName { get; set; }
            public double N { get; set; }
            public double E { get; set; }
            public double NAcc { get; set; }
            public double EAcc { get; set; }
        }
        public coordinate_[] coordinates { get; set; }
    }
}

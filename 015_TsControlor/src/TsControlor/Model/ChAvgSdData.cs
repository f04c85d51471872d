/*
 * Adds two-face results to the averaged measurement record: DoubleC, the index error and the SD
 * difference between the two faces.
 */
using System.Runtime.CompilerServices;

namespace TsControlor.Model
{
    public class ChAvgSdData : AvgSdData
    {
        public double DoubleC { get; set; }
        /// <summary>
        /// 盘左盘右求得的指标差
        /// </summary>
        public double IndexError { get; set; }
        public double TwoFaceSdDiff { get; set; }
    }
}

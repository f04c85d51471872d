/*
 * Describes one raw observation joined with its N, E, Z coordinates and the differences derived
 * from it. It carries horizontal and vertical angles, slant distance, collimation and index
 * errors, accuracies, tilt and time cost. BaseOriginalData copies a subset of these through its
 * copy constructor.
 */
using System;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Model
{
    public interface IOriginalData : ICoordinate, INE
    {
        int CH { get; set; }
        /// <summary>
        /// 通过原始测值得到的结果
        /// </summary>
        double dN { get; set; }
        /// <summary>
        /// 通过原始测值得到的结果
        /// </summary>
        double dE { get; set; }
        /// <summary>
        /// 通过原始测值得到的结果
        /// </summary>
        double dZ { get; set; }
        /// <summary>
        /// 通过原始测值得到的结果
        /// </summary>
        double dSD { get; set; }
        string POINT_NAME { get; set; }
        /// <summary>
        /// Numeric angle, while POINT_HAR holds a string form. Implementers must keep the two in
        /// agreement.
        /// </summary>
        double Har { get; set; }
        double Var { get; set; }
        double DoubleC { get; set; }
        double IndexError { get; set; }
        double LRdSd { get; set; }
        double SD { get; set; }
        /// <summary>
        /// 水平角中误差，秒
        /// </summary>
        double HarAcc { get; set; }
        /// <summary>
        /// 垂直角中误差，秒
        /// </summary>
        double VarAcc { get; set; }
        double SdAcc { get; set; }
        double CrossIncl { get; set; }
        double LenIncl { get; set; }
        DateTime SEARCH_TIME { get; set; }
        string StationName { get; set; }
        double TargetHeight { get; set; }
        string POINT_HAR { get; set; }
        string POINT_VAR { get; set; }
        /// <summary>
        /// The three Max values hold the largest spread found in each measured quantity.
        /// </summary>
        double MaxHarDiff { get; set; }
        double MaxVarDiff { get; set; }
        double MaxSdDiff { get; set; }
        [Description("时间消耗，单位(ms)")]
        double TimeSpent { get; set; }
    }
}

/*
 * Collects the outcome of a height adjustment: the iteration count, point results, approximate
 * values, appended constraints and any exception. X, Sigma, Dxx and the other statistics are read
 * from WokingMatrixs, which must be set before they are read.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;

namespace QuariLor.TraverseNet.Adjust
{
    public class ZAdjResultPackage
    {
        public Int32 IterationTimes { get; set; }
        public Matrix<Double> X { get { return WokingMatrixs.X; } }
        public Matrix<Double> FirstIntX { get { return WokingMatrixs.FirstX; } }
        public Int32 ParameterCount { get { return WokingMatrixs.ParameterCount; } }
        public WokingMatrixs WokingMatrixs { get; set; }
        /// <summary>
        /// Starts false; nothing in this class sets it.
        /// </summary>
        public bool IsAvaliable { get; set; } = false;
        public double Sigma { get { return WokingMatrixs.Sigma; } }
        public int FunctionCount { get { return this.WokingMatrixs.FunctionCount; } }
        public List<ElevationAdjustResult> ZResult { get; } = new List<ElevationAdjustResult>();
        public List<BaseApproximateValue> ApproximateValues { get; } = new List<BaseApproximateValue>();
        public List<TNAppendConstrain> AppendConstrains { get; } = new List<TNAppendConstrain>();
        public Exception InnerException { get; set; }
        public Matrix<double> Dxx { get { return WokingMatrixs.Dxx; } }
        public int F { get { return this.WokingMatrixs.F; } }
    }
}

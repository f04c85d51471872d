/*
 * Bundles the outcome of a plane (N/E) adjustment. Most statistics are read-only views onto the
 * WokingMatrixs object, while the iteration count, the covariance Dxx, the point results and the
 * per-station angle values are stored here. The derived getters dereference WokingMatrixs, so it
 * must be assigned before F, X, VPV and the like are read. Clone and SetProperites let a subclass
 * be filled from an existing package.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    public class NEAdjResultPackage : CommonExecuteResult
    {
        [Description("自由度")]
        public int F { get { return this.WokingMatrixs.F; } }
        [Description("首次迭代坐标参数改正数")]
        public Matrix<double> FirstIntX { get { return this.WokingMatrixs.FirstX; } }
        [Description("坐标参数改正数")]
        public Matrix<double> X { get { return this.WokingMatrixs.X; } }
        [Description(" 平面观测值改正矩阵V，乘以权矩阵P，求观测值改正数加权平方和")]
        public double VPV { get { return this.WokingMatrixs.VPV; } }
        [Description(" 平面后验单位权中误差")]
        public double PlaneMeanError { get { return this.WokingMatrixs.Sigma; } }
        [Description(" 参数个数")]
        public int ParameterCount { get { return this.WokingMatrixs.ParameterCount; } }
        [Description("方程个数")]
        public int FunctionCount { get { return this.WokingMatrixs.FunctionCount; } }
        [Description(" 实际迭代次数")]
        public int PlaneIterationTimes { get; set; }
        [Description("未平差时的坐标")]
        public List<BaseApproximateValue> ApproximateValues { get; } = new List<BaseApproximateValue>(3000);
        [Description("控制点、学习点、测站点的坐标平差成果，如果是已知点，那么精度那些都为0")]
        public List<BaseAdjResult> AdjResults { get; } = new List<BaseAdjResult>(3000);
        [Description("坐标参数协方差阵，仅仅后方交会平差用，不包括角度参数协方差")]
        public Matrix<double> Dxx { get; set; }
        [Description("各个测站的夹角参数平差值")]
        public Dictionary<String, double> StZos { get; } = new Dictionary<string, double>(15);
        public WokingMatrixs WokingMatrixs { get; set; }
        /// <summary>
        /// Builds a derived package through its parameterless constructor and fills it via
        /// SetProperites, so the copy shares the same WokingMatrixs and Dxx references with this
        /// package.
        /// </summary>
        public T Clone<T>() where T : NEAdjResultPackage, new()
        {
            var t = new T();
            t.SetProperites(this);
            return t;
        }

        public void SetProperites(NEAdjResultPackage package)
        {
            // Appends rather than replaces, so calling this on a package that already holds
            // results keeps both sets.
            AdjResults.AddRange(package.AdjResults);
            Dxx = package.Dxx;
            PlaneIterationTimes = package.PlaneIterationTimes;
            WokingMatrixs = package.WokingMatrixs;
            foreach (var item in package.StZos)
            {
                // Dictionary.Add throws if a station key already exists in this package's StZos.
                StZos.Add(item.Key, item.Value);
            }
        }

    }
}

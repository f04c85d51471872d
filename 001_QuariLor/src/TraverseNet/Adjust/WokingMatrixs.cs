/*
 * Holds the matrices of a least-squares adjustment by indirect observations: the weight matrix P,
 * the coefficient matrix B and the constant vector l, all sized in the constructor, plus the
 * solved corrections and precision results. Callers fill B and l row by row through the SetB and
 * SetL overloads, then solve with SolveXV or SolveByPseudo, which set X, V and VPV. Setting VPV
 * derives the unit-weight variance and its root. CulAdjustAcc turns that variance into covariance
 * matrices, so it must follow a solve.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.ComponentModel;
using System.Linq;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 存储平差过程中所必要的矩阵，同时还可存储评定最弱点相关信息；
    /// </summary>
    public class WokingMatrixs
    {
        [Description("《误差理论与测量平差基础》P156，Vpv的单位是秒²")]
        public double VPV
        {
            get { return this.vpv; }
            set
            {
                this.vpv = value;
                // F is n minus t, so a VPV of 12 with an F of 4 gives a SigmaSq of 3 and a Sigma
                // of about 1.732; with an F of 0 the division gives infinity, or NaN when VPV is
                // also 0.
                this.SigmaSq = value / this.F;
            }
        }

        /// <param name="searchDataCount">要搜索的列的个数（一般为观测值个数+非观测值的方程个数）</param>
        /// <param name="parameterCount">非观测值的方程个数</param>
        public WokingMatrixs(int searchDataCount, int parameterCount)
        {
            FunctionCount = searchDataCount;
            ParameterCount = parameterCount;
            // With 10 equations and 4 parameters, F is 6, P is 10x10, B is 10x4 and l is 10x1, and
            // all three start sparse and zero-filled.
            F = FunctionCount - ParameterCount;

            P = Matrix<double>.Build.Sparse(FunctionCount, FunctionCount);
            B = Matrix<double>.Build.Sparse(FunctionCount, ParameterCount);
            l = Matrix<double>.Build.Sparse(FunctionCount, 1);
        }

        /// <summary>
        /// 方程数
        /// </summary>
        [Description("方程数")]
        public int FunctionCount { get; private set; }

        /// <summary>
        /// 参数个数
        /// </summary>
        [Description("参数个数")]
        public int ParameterCount { get; private set; }

        /// <summary>
        /// 权矩阵。《误差理论与测量平差基础》P151，对于角度的权，是无量纲。而对于长度的权，单位是：秒²/ mm
        /// </summary>
        [Description("权矩阵。《误差理论与测量平差基础》P151，对于角度的权，是无量纲。而对于长度的权，单位是：秒²/ mm")]
        public Matrix<double> P { get; private set; }

        /// <summary>
        /// 系数矩阵
        /// </summary>
        [Description("系数矩阵")]
        public Matrix<double> B { get; private set; }

        /// <summary>
        /// 常数矩阵
        /// </summary>
        [Description("常数矩阵")]
        public Matrix<double> l { get; private set; }

        /// <summary>
        /// 一次迭代的参数改正数矩阵
        /// </summary>
        [Description("第一次迭代的X")]
        public Matrix<double> FirstX { get; internal set; }
        /// <summary>
        /// 参数改正数矩阵
        /// </summary>
        [Description("参数改正数矩阵")]
        public Matrix<double> X { get; private set; }
        /// <summary>
        /// 观测值改正数矩阵
        /// </summary>
        [Description("观测值改正数矩阵")]
        public Matrix<double> V { get; private set; }

        /// <summary>
        /// Bt * P * B 的逆，或伪逆
        /// </summary>
        [Description("Bt * P * B 的逆，或伪逆")]
        public Matrix<double> NbbInv { get; private set; }
        /// <summary>
        /// 所有参数的协因数阵
        /// </summary>
        [Description("所有参数的协因数阵")]
        public Matrix<double> Qxx => this.NbbInv;

        /// <summary>
        /// 计算得到的单位权方差
        /// </summary>
        [Description("单位权方差σ²")]
        public double SigmaSq
        {
            get { return this.sigmaSq; }
            private set
            {
                this.sigmaSq = value;
                this.sigma = Math.Sqrt(value);
                // An infinite variance, such as one from an F of 0, gives a Sigma of 0 while
                // SigmaSq keeps the infinity; a NaN passes through unchanged.
                if (double.IsInfinity(this.sigma))
                {
                    this.sigma = 0.0;
                }
            }
        }

        private double sigmaSq = 0;
        private double sigma = 0;

        /// <summary>
        /// 计算得到的单位均方差中误差
        /// 《误差理论与测量平差基础》P156，单位：秒
        /// </summary>
        [Description("单位权中误差σ。《误差理论与测量平差基础》P156，单位：秒")]
        public double Sigma
        {
            get { return this.sigma; }
        }



        private double vpv = 0;

        /// <summary>
        /// 观测值协方差
        /// </summary>
        [Description("观测值协方差")]
        public Matrix<double> Dll { get; set; }

        /// <summary>
        /// 自由度，f = n - t = n - Rank(B),t为参数个数，n为观测值个数
        /// </summary>
        [Description("自由度，f = n - t = n - Rank(B),t为参数个数，n为观测值个数")]
        public int F { get; private set; }
        /// <summary>
        /// 所有参数的协方差阵
        /// </summary>
        [Description("所有参数的协方差阵")]
        public Matrix<double> Dxx { get; private set; }

        public void SetDxx(WokingMatrixs wokingMatrixs)
        {
            // References are copied, not cloned, so both objects then share these three matrices;
            // X, V, VPV and the variance are not copied.
            this.Dxx = wokingMatrixs.Dxx;
            this.NbbInv = wokingMatrixs.NbbInv;
            this.Dll = wokingMatrixs.Dll;
        }

        /// <summary>
        /// 改正数与相应的协因数和方差
        /// </summary>
        /// <param name="userInteration">使用迭代法计算</param>
        /// <returns></returns>
        public CommonExecuteResult SolveXV(bool userInteration)
        {
            CommonExecuteResult rlt = new CommonExecuteResult();

            Matrix<double> X = null;
            Matrix<double> V = null;
            Matrix<double> NbbInv = null;

            try
            {

                // GetXV returns the parameter and observation corrections; if it throws, the
                // exception is stored in the result and returned without setting IsSuccess, and X,
                // V and VPV stay as they were.
                Matrix_Method.GetXV(this.B, this.P, this.l, out X, out V, userInteration);
            }
            catch (Exception ex)
            {
                rlt.InnerException = ex; return rlt;
            }

            this.X = X;
            this.V = V;
            // The local NbbInv is never assigned, so after this method NbbInv and Qxx are null
            // until CulAdjustAcc or SolveByPseudo fills them.
            this.NbbInv = NbbInv;

            // V transposed times P times V is a 1x1 matrix, and assigning its single element to
            // VPV also recomputes SigmaSq and Sigma.
            this.VPV = (this.V.Transpose() * this.P * this.V)[0, 0];
            rlt.IsSuccess = true;

            return rlt;
        }

        /// <summary>
        /// 计算平差精度
        /// </summary>
        /// <returns></returns>
        [Description("计算平差精度")]
        public CommonExecuteResult CulAdjustAcc()
        {
            CommonExecuteResult rlt = new CommonExecuteResult();
            var Bt = this.B.Transpose();
            var Nbb = Bt * this.P * this.B;
            try
            {
                // Dxx and Dll scale the inverse by the current SigmaSq, so this must run after a
                // solve; without one, SigmaSq is 0 and both come out zero.
                this.NbbInv = Nbb.Inverse();

                this.Dxx = this.SigmaSq * this.NbbInv;

                var BNxxBt = this.B * this.NbbInv * Bt;
                this.Dll = this.SigmaSq * BNxxBt;
            }
            catch (Exception ex)
            {
                rlt.InnerException = ex; return rlt;
            }

            rlt.IsSuccess = true;
            return rlt;
        }

        /// <summary>
        /// 伪逆的解法
        /// </summary>
        /// <returns></returns>
        public CommonExecuteResult SolveByPseudo()
        {
            CommonExecuteResult rlt = new CommonExecuteResult();
            var Bt = this.B.Transpose();
            var Nbb = Bt * this.P * this.B;
            var Nbl = Bt * this.P * this.l;

            try
            {
                // The pseudo-inverse still yields a solution when Nbb is singular, and that
                // solution is the minimum-norm X.
                this.NbbInv = Nbb.PseudoInverse();

                this.X = this.NbbInv * Nbl;
                this.V = this.B * this.X - this.l;
                // VPV is set before Dxx so that Dxx uses the variance from this solution; Dll is
                // not recomputed here.
                this.VPV = (V.Transpose() * this.P * this.V)[0, 0];

                this.Dxx = this.SigmaSq * this.NbbInv;

            }
            catch (Exception ex)
            {
                rlt.InnerException = ex; return rlt;
            }

            rlt.IsSuccess = true;
            return rlt;
        }

        /// <summary>
        /// 获取Bt * P * B 的条件数（方法：计算Bt * P * B 的条件数（特征值），如果包含0，则条件数无穷大，即奇异矩阵，反之如果条件数远大于1，则值越小，矩阵越稳定，即结果越稳定），因为是对称矩阵，因此可以按此法计算。
        /// </summary>
        /// <returns></returns>
        public double GetConditionNumber()
        {
            var Bt = this.B.Transpose();
            var Nbb = Bt * this.P * this.B;
            // Nbb is rebuilt from the current B and P on each call, so the number reflects any
            // edits made since the last solve.
            return Nbb.ConditionNumber();
        }

        #region 设计矩阵L

        public void SetL(HarData t)
        {
            // Each observation writes its residual into the row given by its Index, so that Index
            // must be below FunctionCount, and a duplicate Index overwrites the earlier row.
            this.l[t.Index, 0] = t.HarResidual;
        }
        public void SetL(HDData t)
        {
            this.l[t.Index, 0] = t.HDResidual;
        }
        public void SetL(VDData t)
        {
            this.l[t.Index, 0] = t.VDResidual;
        }
        public void SetL(TNAppendConstrain t)
        {
            // A constraint fills consecutive rows starting at its Index: with an Index of 7 and
            // three residuals, rows 7, 8 and 9 of l are written.
            var resis = t.GetResiduals();
            for (int i = 0; i < resis.Length; i++)
            {
                this.l[t.Index + i, 0] = resis[i];
            }
        }


        #endregion
        #region 系数矩阵

        public void SetB(TsMeasureData t)
        {
            var taylorFullyPartialDerivative = t.CalFirstFullyPartialDerivative();
            // Where the derivative lands in B, by row and column, is left to BaseAdjustor.SetB.
            BaseAdjustor.SetB(this.B, taylorFullyPartialDerivative);
        }
        public void SetB(TNAppendConstrain t)
        {
            var derivativs = t.GetTaylorFullyPartialDerivatives();
            foreach (var item in derivativs)
            {
                BaseAdjustor.SetB(this.B, item);
            }
        }


        #endregion

        #region 克隆

        public WokingMatrixs Clone()
        {
            WokingMatrixs newMatrix = (WokingMatrixs)this.MemberwiseClone();
            // MemberwiseClone shares every matrix, so B, l, Dxx, V and NbbInv are replaced with
            // copies, while P, X, FirstX and Dll stay shared with the original.
            if (newMatrix.B != null) newMatrix.B = this.B.Clone();
            if (newMatrix.l != null) newMatrix.l = this.l.Clone();
            if (newMatrix.Dxx != null) newMatrix.Dxx = this.Dxx.Clone();
            if (newMatrix.V != null) newMatrix.V = this.V.Clone();
            if (newMatrix.NbbInv != null) newMatrix.NbbInv = this.NbbInv.Clone();
            return newMatrix;
        }

        #endregion
    }
}

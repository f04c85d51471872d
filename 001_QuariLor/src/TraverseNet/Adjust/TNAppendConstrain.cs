/*
 * Contract for extra constraint equations in the adjustment. Each constraint owns FuncCount rows
 * starting at Index, supplies the residuals, partial derivatives and weights for them, and
 * rescales its length targets through LenghtMultipy.
 */
using MathNet.Numerics.LinearAlgebra;
using System.ComponentModel;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 距离约束，主要是不含方程约束，如已知边长
    /// </summary>
    public abstract class TNAppendConstrain : IConstrainPair
    {
        public abstract void UpdateResidual();

        #region 定义为阿尔法约束

        [Description("残差")]
        public abstract double[] GetResiduals();

        [Description("获取泰勒展开式")]
        public abstract TaylorFullyPartialDerivative[] GetTaylorFullyPartialDerivatives();

        public abstract void SetP(Matrix<double> P, double referP);

        public abstract void LenghtMultipy(double k);

        #endregion

        /// <summary>
        /// 约束描述
        /// </summary>
        public abstract string GetDetail();

        /// <summary>
        /// 要列立的方程数
        /// </summary>
        [Description("要列立的方程数")]
        public int FuncCount { get; protected set; }

        /// <summary>
        /// First row in the B, L and P matrices; a two-equation constraint also uses Index + 1.
        /// </summary>
        public int Index { get; internal set; }

        public BaseApproximateValue P1 { get; set; }

        public BaseApproximateValue P2 { get; set; }

        /// <summary>
        /// Read through P1 and P2, so both must be set first.
        /// </summary>
        public string P1Name
        {
            get
            {
                return this.P1.POINT_NAME;
            }
        }

        public string P2Name
        {
            get
            {
                return this.P2.POINT_NAME;
            }
        }

        public virtual TNAppendConstrain Clone()
        {
            // MemberwiseClone copies field values, so the points are replaced with their own Clone
            // results and the copy does not share them.
            TNAppendConstrain result = (TNAppendConstrain)this.MemberwiseClone();
            result.P1 = this.P1.Clone();
            result.P2 = this.P2.Clone();
            return result;
        }


        /// <summary>
        /// 约束描述
        /// </summary>
        public string ConstrainDescription { get; protected set; }
    }
}

/*
 * Constrains the absolute height difference between two points, giving one equation row whose only
 * columns are the two Z parameters. Initial sets the target as the absolute value of dZRestrict
 * and the precision from both points' Z variances. UpdateResidual measures the current absolute
 * height difference each iteration, and the derivatives read that value, so it must run before
 * them.
 */
using MathNet.Numerics.LinearAlgebra;
using System;

namespace QuariLor.TraverseNet.Adjust
{
    public class VerDistanceConstrain : LenghtConstrain, IVerConstrain
    {
        public virtual double FstIntDisResidual { get; internal set; } = double.NaN;
        public VerDistanceConstrain()
        {
            this.FuncCount = 1;
            this.ConstrainDescription = "固定垂直距离约束";
        }
        /// <summary>
        /// 距离约束值
        /// </summary>
        public double DistanceRestrict { get; protected set; }
        public override string GetDetail()
        {
            return String.Format("固定垂直距离距离：{0:F3}", this.DistanceRestrict);
        }

        private double distanceResidual;
        public double DistanceResidual
        {
            get { return distanceResidual; }
            internal set
            {
                distanceResidual = value;
                // NaN is the unset marker, so FstIntDisResidual keeps the first residual assigned.
                if (Double.IsNaN(FstIntDisResidual))
                {
                    this.FstIntDisResidual = value;
                }
            }
        }
        public double DistanceApproximate { get; internal set; }
        #region 平差额外约束需要添加的
        public override double[] GetResiduals()
        {
            return new double[] { this.DistanceResidual };
        }

        public override TaylorFullyPartialDerivative[] GetTaylorFullyPartialDerivatives()
        {
            // The coefficients are dH/|dH|, that is ±1. For dH = -2.5 the approximate distance is
            // 2.5, so P2 gets -1 and P1 gets +1; equal heights give 0/0.
            var dH = P2.Z - P1.Z;
            TaylorFullyPartialDerivative result = new TaylorFullyPartialDerivative(Index)
            {
                IndexOfX1 = -1,
                IndexOfY1 = -1,
                IndexOfZ1 = P1.IndexOfZ,
                IndexOfX2 = -1,
                IndexOfY2 = -1,
                IndexOfZ2 = P2.IndexOfZ,
            };
            // Control points keep coefficient 0, so their heights are not adjusted through this
            // row.
            if (!P1.IsControlPoint)
            {
                result.fdZ1 = -1 * dH / this.DistanceApproximate;
            }
            if (!P2.IsControlPoint)
            {
                result.fdZ2 = dH / DistanceApproximate;
            }
            return new TaylorFullyPartialDerivative[] { result };
        }

        public override void LenghtMultipy(double k)
        {
            // Only the target is scaled; Precision is unchanged.
            this.DistanceRestrict *= k;
        }
        /// <summary>
        /// 距离平差精度标准差
        /// </summary>
        public double Precision { get; set; }
        /// <summary>
        /// 将此约束条件参数的权的比例因子放到 权矩阵P中。
        /// </summary>
        /// <param name="P"></param>
        /// <param name="referP">已知边比例因子</param>
        public override void SetP(Matrix<double> P, double referP)
        {
            double pValue;
            // Same rule as the horizontal distance: three times the reference weight for known
            // edges or zero precision, otherwise 1/σ². For example, σ 0.01 gives 10000.
            if (this.Precision == 0 || this.Constrain.IsKnowEdge)
            {
                pValue = referP * 3;
            }
            else
            {
                pValue = 1 / (this.Precision * this.Precision);
            }
            P[Index, Index] = pValue;
        }
        public override void Initial()
        {
            base.Initial();
            // Taking the square root of the square makes the target non-negative; for example,
            // dZRestrict -1.2 gives 1.2.
            this.DistanceRestrict = Math.Sqrt(dZRestrict * dZRestrict);
            // Example: P1dZZ 0.0001 and P2dZZ 0.0003 give sqrt(0.0004) = 0.02.
            this.Precision = Math.Sqrt( this.Constrain.P1dZZ + this.Constrain.P2dZZ);
        }

        public override void UpdateResidual()
        {
            var dH = P1.Z - P2.Z;
            this.DistanceApproximate = Math.Sqrt(dH * dH);
            this.DistanceResidual = this.DistanceRestrict - this.DistanceApproximate;
        }

        public override TNAppendConstrain Clone()
        {
            TNAppendConstrain t = (TNAppendConstrain)this.MemberwiseClone();
            t.P1 = this.P1.Clone();
            t.P2 = this.P2.Clone();
            (t as LenghtConstrain).Constrain = this.Constrain.Clone();
            return t;
        }
        #endregion 平差额外约束需要添加的
    }
}

/*
 * Constrains the horizontal distance between two points. Initial derives the target length and its
 * precision from the stored coordinates and covariances, UpdateResidual measures the current plane
 * distance each iteration, and the derivative, residual and weight methods supply one row of the
 * adjustment. The abstract base is shared with the spatial distance constraint, which overrides
 * most of it; TwoDDistanceConstrian adds only its description text.
 */
using MathNet.Numerics.LinearAlgebra;
using System;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 二维坐标距离约束 
    /// </summary>
    public abstract class twoDDistanceConstrian : LenghtConstrain
    {
        /// <summary>
        /// Starts as NaN and takes the first residual ever assigned through DistanceResidual.
        /// </summary>
        public virtual double FstIntDisResidual { get; internal set; } = double.NaN;
        public twoDDistanceConstrian()
        {
            this.FuncCount = 1;
            this.ConstrainDescription = "固定水平距离约束";
        }
        /// <summary>
        /// 距离约束值
        /// </summary>
        public double DistanceRestrict { get; protected set; }
        /// <summary>
        /// 两端点的距离中误差
        /// </summary>
        public double Precision { get; protected set; }
        public override void Initial()
        {
            base.Initial();
            // Uses dNRestrict and dERestrict as they stand after base.Initial; for example, 30 and
            // 40 give 50.
            this.DistanceRestrict = Math.Sqrt(dNRestrict * dNRestrict + dERestrict * dERestrict);

            // Each point's 2×2 N/E covariance is built symmetrically from its stored variances and
            // covariance.
            var matw1 = Matrix<double>.Build.Sparse(2, 2);
            var matw2 = Matrix<double>.Build.Sparse(2, 2);
            matw1[0, 0] =  Constrain.P1dNN; ;
            matw1[1, 1] = Constrain.P1dEE;
            matw1[1, 0] = matw1[0, 1] = Constrain.P1dNE;
            matw2[0, 0] = Constrain.P2dNN; ;
            matw2[1, 1] = Constrain.P2dEE;
            matw2[1, 0] = matw2[0, 1] = Constrain.P2dNE;
            this.Precision = BaseAdjustor.GetTwoPointDistAcc2D(matw1, matw2, Constrain.P1N, Constrain.P1E,
                 Constrain.P2N, Constrain.P2E);
        }
      
        public override TNAppendConstrain Clone()
        {
            // Points and constraint data are replaced by their Clone() results after the shallow
            // copy.
            TNAppendConstrain t = (TNAppendConstrain)this.MemberwiseClone();
            t.P1 = this.P1.Clone();
            t.P2 = this.P2.Clone();
            (t as LenghtConstrain).Constrain = this.Constrain.Clone();
            return t;
        }
        #region 平近差
        /// <summary>
        /// 距离近似值，每次迭代重新计算。
        /// </summary>
        public double DistanceApproximate { get; internal set; }
        private double distanceResidual;
        public double DistanceResidual
        {
            get { return distanceResidual; }
            internal set
            {
                distanceResidual = value;
                // NaN is the unset marker, so only the first assignment reaches FstIntDisResidual.
                if (Double.IsNaN(FstIntDisResidual))
                {
                    FstIntDisResidual = value;
                }
            }
        }
        #endregion
        #region 平差额外约束条件需要实现的方法

        public override void UpdateResidual()
        {
            // The sign of the differences does not matter because they are squared.
            var dN = P1.N - P2.N;
            var dE = P1.E - P2.E;
            DistanceApproximate = Math.Sqrt(dN * dN + dE * dE);
            DistanceResidual = DistanceRestrict - DistanceApproximate;
        }

        public override TaylorFullyPartialDerivative[] GetTaylorFullyPartialDerivatives()
        {

            var con = this;
            TaylorFullyPartialDerivative result = new TaylorFullyPartialDerivative(con.Index)
            {
                IndexOfX1 = con.P1.IndexOfX,
                IndexOfY1 = con.P1.IndexOfY,
                IndexOfX2 = con.P2.IndexOfX,
                IndexOfY2 = con.P2.IndexOfY,
            };

            var dN = con.P2.N - con.P1.N;
            var dE = con.P2.E - con.P1.E;

            // Control points keep zero coefficients. Free points get -dN/D and -dE/D for P1 and
            // the positive values for P2, using DistanceApproximate from the last UpdateResidual.
            if (!con.P1.IsControlPoint)
            {
                result.fdX1 = -1 * dN / con.DistanceApproximate;
                result.fdY1 = -1 * dE / con.DistanceApproximate;
            }
            if (!con.P2.IsControlPoint)
            {
                result.fdX2 = dN / con.DistanceApproximate;
                result.fdY2 = dE / con.DistanceApproximate;
            }
            result.fdAngP = 0;
            // The Z coefficients are zero and their indices stay -1, so the row has no height
            // columns.
            result.fdZ1 = 0;
            result.fdZ2 = 0;
            return new TaylorFullyPartialDerivative[] { result };
        }

        public override double[] GetResiduals()
        {
            return new double[] { this.DistanceResidual };
        }

        public override void SetP(Matrix<double> P, double referP)
        {
            double pValue;
            // Known edges and a zero precision use three times the reference weight. Otherwise the
            // weight is 1/σ²; for example, σ 0.002 gives 250000.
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

        public override void LenghtMultipy(double k)
        {
            DistanceRestrict *= k;
        }

        #endregion 平差额外约束条件需要实现的方法
    }
    /// <summary>
    /// 水平距离约束
    /// </summary>
    public class TwoDDistanceConstrian : twoDDistanceConstrian
    {
        public override string GetDetail()
        {
            return string.Format("固定水平距离：{0:F3}", this.DistanceRestrict);
        }
    }
}

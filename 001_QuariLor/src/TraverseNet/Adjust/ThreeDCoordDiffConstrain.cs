/*
 * Extends the horizontal coordinate-difference constraint with a third equation for the height
 * difference, so each instance fills three consecutive rows starting at Index. Initial derives the
 * height precision, UpdateResidual recomputes the dZ misclosure from the current point heights
 * each iteration, and GetTaylorFullyPartialDerivatives and SetP fill the design and weight rows.
 * It can also be split into separate horizontal and vertical constraints that share its points.
 */
using System;
using MathNet.Numerics.LinearAlgebra;

namespace QuariLor.TraverseNet.Adjust
{
    public class ThreeDCoordDiffConstrain : twoDCoordDiffConstrain, IThreeDConstrain
    {
        public virtual double FstIntdZResidual { get; private set; } = double.NaN;
        public ThreeDCoordDiffConstrain()
        {
            this.FuncCount = 3;
            this.ConstrainDescription = "三维固定坐标差约束";
        }
        private double dzResidual;
        /// <summary>
        /// dZ平近差，每次迭代都会重算。
        /// </summary>
        public double dZResidual
        {
            get { return dzResidual; }
            set { dzResidual = value;
                // NaN acts as an unset marker, so the first value ever assigned is kept as the
                // first-iteration residual and later iterations do not overwrite it.
                if (Double.IsNaN(this.FstIntdZResidual))
                {
                    FstIntdZResidual = value;
                }
            }
        }

        public double dZAppro { get; internal set; }
        public override void LenghtMultipy(double k)
        {
            base.LenghtMultipy(k);
            // The height difference is scaled together with the inherited horizontal differences.
            this.dZRestrict *= k;
        }

        public override TNAppendConstrain Clone()
        {
            // After the shallow copy, the points and the constraint data are replaced by their own
            // Clone() results rather than left pointing at this instance's objects.
            TNAppendConstrain t = (TNAppendConstrain)this.MemberwiseClone();
            t.P1 = this.P1.Clone();
            t.P2 = this.P2.Clone();
            (t as LenghtConstrain).Constrain = this.Constrain.Clone();
            return t;
        }

        public override TaylorFullyPartialDerivative[] GetTaylorFullyPartialDerivatives()
        {

            var fstcoord = base.GetTaylorFullyPartialDerivatives();
            // The first two rows come from the base class. The dZ row is Z2 - Z1, so its
            // derivatives are -1 for P1's height and +1 for P2's.
            return new TaylorFullyPartialDerivative[]{
                fstcoord[0],fstcoord[1],
                new TaylorFullyPartialDerivative(Index+2)
                {
                    IndexOfZ1 = this.P1.IndexOfZ, fdZ1 = -1,
                    IndexOfZ2 = this.P2.IndexOfZ,fdZ2 = 1,
                }
            };
        }

        public override double[] GetResiduals()
        {
            return new double[] { dNResidual, dEResidual, dZResidual };
        }

        public override void SetP(Matrix<double> P, double referP)
        {
            base.SetP(P, referP);
            double pValue;
            // Known edges and a zero dZ precision both fall back to three times the reference
            // weight. Otherwise the weight is 1/σ²; for example, P1dZZ 0.0004 and P2dZZ 0.0005
            // give σ 0.03 and a weight of about 1111.
            if (this.Constrain.IsKnowEdge)
            {
                pValue = referP * 3;
            }
            else if (this.dZPrecision != 0)
            {
                pValue = 1 / (this.dZPrecision * this.dZPrecision);
            }
            else
            {
                pValue = referP *3;
            }
            P[Index+2, Index+2] = pValue;
        }

        public override void UpdateResidual()
        {
            base.UpdateResidual();
            this.dZAppro = this.P2.Z - this.P1.Z;
            // Example: a fixed dZ of 1.250 with current heights differing by 1.240 gives a
            // residual of 0.010.
            this.dZResidual = this.dZRestrict - this.dZAppro;
        }
        /// <summary>
        /// 固定边两端点存储的点差中误差 S = sqrt（P1dZZ + P2dZZ）
        /// </summary>
        public double dZPrecision { get; set; }
        public override void Initial()
        {
            base.Initial();
            this.dZPrecision = Math.Sqrt(this.Constrain.P1dZZ + this.Constrain.P2dZZ);
        }
        public override string GetDetail()
        {
            return string.Format("dN：{0:F3} dE：{1:F3} dZ：{2:F3}",
                this.dNRestrict, this.dERestrict, this.dZRestrict);
        }
        public virtual TNAppendConstrain GetTowDConstrain()
        {
            // The new constraint shares this instance's points and constraint data instead of
            // cloning them.
            var constrain = new TwoDCoordDiffConstrain()
            {
                P1 = this.P1,
                P2 = this.P2,
                Constrain = this.Constrain
            };
            constrain.Initial();
            return constrain;
        }
        public virtual TNAppendConstrain GetVerConstrain()
        {
            var constrain = new DzConstrain()
            {
                P1 = this.P1,
                P2 = this.P2,
                Constrain = this.Constrain
            };
            constrain.Initial();
            return constrain;
        }
    }
}

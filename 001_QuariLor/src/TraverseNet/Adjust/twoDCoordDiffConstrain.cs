/*
 * Fixes the N and E differences between P1 and P2 as two extra equations, at rows Index and Index
 * + 1. Initial takes the targets from Constrain and the standard deviations from the summed end
 * variances. UpdateResidual compares the targets with the current differences,
 * GetTaylorFullyPartialDerivatives gives unit derivatives and SetP gives the weights. The first
 * value of each residual is kept.
 */
using System;

namespace QuariLor.TraverseNet.Adjust
{
    public abstract class twoDCoordDiffConstrain : LenghtConstrain, IConstrainPair
    {
        /// <summary>
        /// Latest residuals behind dNResidual and dEResidual.
        /// </summary>
        private double dnResidual;
        private double deResidual;

        /// <summary>
        /// 第一次迭代之后的残差
        /// </summary>
        public virtual double FstIntdNResidual { get; private set; } = double.NaN;

        /// <summary>
        /// 第一次迭代之后的残差
        /// </summary>
        public virtual double FstIntdEResidual { get; private set; } = double.NaN;

        public twoDCoordDiffConstrain()
        {
            this.FuncCount = 2;
            this.ConstrainDescription = "平面固定坐标差约束";
        }

        /// <summary>
        /// Filled by Initial; a value of 0 makes SetP use the fallback weight.
        /// </summary>
        public double dNPrecision { get; set; }

        public double dEPrecision { get; set; }

        public double dNResidual
        {
            get { return dnResidual; }
            // The first value written while FstIntdNResidual is NaN is also kept there, and later
            // writes change only the current residual. MemberwiseClone carries the kept value into
            // copies.
            internal set
            {
                dnResidual = value;
                if (double.IsNaN(FstIntdNResidual))
                {
                    this.FstIntdNResidual = value;
                }
            }
        }

        public double dEResidual
        {
            get { return deResidual; }
            internal set
            {
                deResidual = value;
                if (double.IsNaN(FstIntdEResidual))
                {
                    this.FstIntdEResidual = value;
                }
            }
        }

        public double dNAppro { get; internal set; }

        public double dEAppro { get; internal set; }

        /// <summary>
        /// Scales only the targets, e.g. k 0.001 turns 150.5 into 0.1505; the precisions are left
        /// as they are.
        /// </summary>
        public override void LenghtMultipy(double k)
        {
            this.dNRestrict *= k;
            this.dERestrict *= k;
        }

        public override TaylorFullyPartialDerivative[] GetTaylorFullyPartialDerivatives()
        {
            // X columns carry N and Y columns carry E; dN = N2 - N1 differentiates to -1 and +1.
            TaylorFullyPartialDerivative p1 = new TaylorFullyPartialDerivative(this.Index)
            {
                IndexOfX1 = this.P1.IndexOfX,
                fdX1 = -1,
                IndexOfX2 = this.P2.IndexOfX,
                fdX2 = 1
            };

            TaylorFullyPartialDerivative p2 = new TaylorFullyPartialDerivative(this.Index + 1)
            {
                IndexOfY1 = this.P1.IndexOfY,
                fdY1 = -1,
                IndexOfY2 = this.P2.IndexOfY,
                fdY2 = 1
            };

            return new TaylorFullyPartialDerivative[] { p1, p2 };
        }

        public override double[] GetResiduals()
        {
            return new double[]
            {
                this.dNResidual,
                this.dEResidual
            };
        }

        public override void SetP(MathNet.Numerics.LinearAlgebra.Matrix<double> P, double referP)
        {
            double pN, pE;
            // A known edge gets 3 × referP on both rows whatever the precisions. Otherwise each
            // row uses 1 / precision², or 3 × referP when its precision is 0.
            if (this.Constrain.IsKnowEdge)
            {
                pN = referP * 3;
                pE = referP * 3;
            }
            else
            {
                if (dNPrecision != 0)
                {
                    pN = 1 / (this.dNPrecision * this.dNPrecision);
                }
                else
                {
                    pN = referP * 3;
                }


                if (dEPrecision != 0)
                {
                    pE = 1 / (this.dEPrecision * this.dEPrecision);
                }
                else
                {
                    pE = referP * 3;
                }
            }

            // The dN weight goes on row Index and the dE weight on Index + 1, matching the
            // residual order.
            P[this.Index, this.Index] = pN;
            P[this.Index + 1, this.Index + 1] = pE;
        }

        public override void UpdateResidual()
        {
            this.dNAppro = this.P2.N - this.P1.N;
            // E.g. target 150.500 and current 150.496 give dNResidual 0.004.
            this.dNResidual = dNRestrict - this.dNAppro;

            this.dEAppro = this.P2.E - this.P1.E;
            this.dEResidual = dERestrict - this.dEAppro;
        }

        public override void Initial()
        {
            base.Initial();
            // E.g. P1dNN 0.0004 and P2dNN 0.0005 give sqrt(0.0009) = 0.03 and a weight of about
            // 1111.
            this.dNPrecision = Math.Sqrt((this.Constrain.P1dNN + this.Constrain.P2dNN));
            this.dEPrecision = Math.Sqrt(this.Constrain.P1dEE + this.Constrain.P2dEE);
        }

        public override TNAppendConstrain Clone()
        {
            // The copy gets P1, P2 and Constrain from their own Clone calls.
            TNAppendConstrain baseClone = base.Clone();
            baseClone.P1 = base.P1.Clone();
            baseClone.P2 = base.P2.Clone();
            (baseClone as LenghtConstrain).Constrain = (base.Constrain.Clone() as BaseLenghtConstrain);
            return baseClone;
        }
    }
}

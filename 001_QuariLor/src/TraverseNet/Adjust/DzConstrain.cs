/*
 * Fixes the height difference between P1 and P2 as one extra equation. Initial takes the target
 * from Constrain and a standard deviation from the two Z variances, UpdateResidual compares the
 * target with P2.Z - P1.Z, and SetP weights the row.
 */
using System;

namespace QuariLor.TraverseNet.Adjust
{
    public class DzConstrain : LenghtConstrain, IVerConstrain
    {
        public DzConstrain()
        {
            this.FuncCount = 1;
            this.ConstrainDescription = "固定高差约束";
        }

        private double dzResidual;

        /// <summary>
        /// The first value written while FstIntdZResidual is NaN is also kept there, which records
        /// the residual from the first UpdateResidual call.
        /// </summary>
        public double dZResidual
        {
            get { return dzResidual; }
            set
            {
                dzResidual = value;
                if (double.IsNaN(FstIntdZResidual))
                {
                    this.FstIntdZResidual = value;
                }
            }
        }

        public virtual double FstIntdZResidual { get; private set; } = double.NaN;

        public double dZAppro { get; internal set; }

        public override string GetDetail()
        {
            return $"dZ：{this.dZRestrict:F3}";
        }

        public override double[] GetResiduals()
        {
            return new double[] { this.dZResidual };
        }

        public override TaylorFullyPartialDerivative[] GetTaylorFullyPartialDerivatives()
        {
            // Since dZ = Z2 - Z1, the Z1 column gets -1 and the Z2 column gets +1.
            TaylorFullyPartialDerivative p1 = new TaylorFullyPartialDerivative(this.Index)
            {
                IndexOfZ1 = this.P1.IndexOfZ,
                fdZ1 = -1,
                IndexOfZ2 = this.P2.IndexOfZ,
                fdZ2 = 1
            };

            return new TaylorFullyPartialDerivative[] { p1 };
        }

        public override void LenghtMultipy(double k)
        {
            // Only the target is scaled; dZPrecision keeps its unit.
            this.dZRestrict *= k;
        }

        public double dZPrecision { get; set; }
        public override void Initial()
        {
            base.Initial();
            // E.g. P1dZZ 0.0004 and P2dZZ 0.0005 give sqrt(0.0009) = 0.03, so SetP uses 1/0.0009 ≈
            // 1111.
            this.dZPrecision = Math.Sqrt((this.Constrain.P1dZZ + this.Constrain.P2dZZ));
        }

        public override void SetP(MathNet.Numerics.LinearAlgebra.Matrix<double> P, double referP)
        {
            double p;
            // A known edge gets 3 × referP whatever the variances, and a zero dZPrecision falls
            // back to the same value instead of dividing by zero.
            if (this.Constrain.IsKnowEdge)
            {
                p = referP * 3;
            }
            else
            {
                if (dZPrecision != 0)
                {
                    p = 1 / (this.dZPrecision * this.dZPrecision);
                }
                else
                {
                    p = referP * 3;
                }
            }
            P[this.Index, this.Index] = p;
        }

        public override void UpdateResidual()
        {
            this.dZAppro = this.P2.Z - this.P1.Z;

            // E.g. target 1.250 and current 1.243 give a residual of 0.007.
            this.dZResidual = dZRestrict - this.dZAppro;
        }

        public override TNAppendConstrain Clone()
        {
            // The copy gets P1, P2 and Constrain from their own Clone calls, not the original's
            // references.
            TNAppendConstrain baseClone = base.Clone();
            baseClone.P1 = base.P1.Clone();
            baseClone.P2 = base.P2.Clone();
            (baseClone as LenghtConstrain).Constrain = (base.Constrain.Clone() as BaseLenghtConstrain);
            return baseClone;
        }
    }
}

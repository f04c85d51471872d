/*
 * Turns a known azimuth between P1 and P2 into one extra adjustment equation: UpdateResidual
 * compares it with the azimuth of the current coordinates, GetTaylorFullyPartialDerivatives gives
 * the linearized row and SetP gives its weight.
 */
using System;

namespace QuariLor.TraverseNet.Adjust
{
    public class AzimuthConstrain : TNAppendConstrain
    {
        /// <summary>
        /// 方位角约束
        /// </summary>
        /// <param name="knowAzimuth">已知方位角</param>
        /// <param name="precision">方向精度</param>
        public AzimuthConstrain(double knowAzimuth, double precision)
        {
            this.KnowAzimuth = knowAzimuth;
            this.Precision = precision;
            this.FuncCount = 1;
            this.ConstrainDescription = "固定方位角约束";
        }

        /// <summary>
        /// 已知方位角
        /// </summary>
        public double KnowAzimuth { get; set; }

        /// <summary>
        /// Azimuth in degrees from the current P1 and P2 coordinates, refreshed by UpdateResidual.
        /// </summary>
        public double AzimuthApproximate { get; set; }

        /// <summary>
        /// Known minus computed azimuth, converted from degrees to arc-seconds.
        /// </summary>
        public double AzimuthResidual { get; set; }

        public double Precision { get; set; } = 1;

        public override string GetDetail()
        {
            return string.Format("方位角约束：{0:F4}", this.KnowAzimuth);
        }

        public override double[] GetResiduals()
        {
            return new double[] { this.AzimuthResidual };
        }

        public override TaylorFullyPartialDerivative[] GetTaylorFullyPartialDerivatives()
        {
            TaylorFullyPartialDerivative result = new TaylorFullyPartialDerivative(this.Index)
            {
                IndexOfX1 = this.P1.IndexOfX,
                IndexOfY1 = this.P1.IndexOfY,
                IndexOfX2 = this.P2.IndexOfX,
                IndexOfY2 = this.P2.IndexOfY
            };
            // These are the derivatives of atan(dE/dN): the X columns take the N terms and the Y
            // columns take the E terms. If the two points coincide, m2 is 0 and the values become
            // NaN.
            double dN = this.P2.N - this.P1.N;
            double dE = this.P2.E - this.P1.E;
            double m = Math.Sqrt(dN * dN + dE * dE);
            double m2 = m * m;

            // No derivative is assigned for an end that is a control point.
            if (!this.P1.IsControlPoint)
            {
                result.fdX1 = dE / m2 * BaseAdjustor.UnitParam;
                result.fdY1 = -1.0 * dN / m2 * BaseAdjustor.UnitParam;
            }
            if (!this.P2.IsControlPoint)
            {
                result.fdX2 = -1.0 * dE / m2 * BaseAdjustor.UnitParam;
                result.fdY2 = dN / m2 * BaseAdjustor.UnitParam;
            }
            return new TaylorFullyPartialDerivative[] { result };
        }

        /// <summary>
        /// An azimuth does not change when lengths are rescaled, so nothing is scaled.
        /// </summary>
        public override void LenghtMultipy(double k)
        {
        }

        public override void SetP(MathNet.Numerics.LinearAlgebra.Matrix<double> P, double referP)
        {
            // The weight is the inverse square of Precision; e.g. Precision 2 gives 0.25.
            P[this.Index, this.Index] = 1.0 / (this.Precision * Precision);
        }

        public override void UpdateResidual()
        {
            this.AzimuthApproximate = AngCoordCaculater.GetAzimuth(this.P1.N, this.P1.E, this.P2.N, this.P2.E, OutPutFormat.Degree);
            // E.g. known 45.0010 and computed 45.0000 give 0.0010 × 3600 = 3.6 arc-seconds.
            this.AzimuthResidual = ( this.KnowAzimuth - this.AzimuthApproximate)*3600;
        }
    }
}

/*
 * Constrains the spatial distance between two points to a fixed value computed from the stored
 * coordinates of both ends. Initial sets the target distance and its precision, UpdateResidual
 * measures the current distance each iteration, and GetTaylorFullyPartialDerivatives turns that
 * distance into one design-matrix row; the weight comes from the inherited SetP. GetTowDConstrain
 * and GetVerConstrain split it into horizontal and vertical constraints on the same points.
 */
using MathNet.Numerics.LinearAlgebra;
using System;

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 三维坐标距离约束 
    /// </summary>
    public class ThreeDDistanceConstrian : twoDDistanceConstrian, IThreeDConstrain
    {
        public ThreeDDistanceConstrian()
        {
            this.FuncCount = 1;
            this.ConstrainDescription = "固定空间距离约束";
        }
        public override TNAppendConstrain Clone()
        {
            TNAppendConstrain t = (TNAppendConstrain)this.MemberwiseClone();
            t.P1 = this.P1.Clone();
            t.P2 = this.P2.Clone();
            (t as LenghtConstrain).Constrain = this.Constrain.Clone();
            return t;
        }

        public override void UpdateResidual()
        {
            // Example: a fixed distance of 13.000 and a current distance of 12.995 give a residual
            // of 0.005.
            var d = VectorTool.GetTwoCoordinateDistance(P1, P2);
            this.DistanceApproximate = d;
            this.DistanceResidual = this.DistanceRestrict - d;
        }

        public override TaylorFullyPartialDerivative[] GetTaylorFullyPartialDerivatives()
        {

            var con = this;
            // Uses DistanceApproximate from the latest UpdateResidual, so that must run first.
            // Coincident points make it zero, and then the quotients are not finite.
            TaylorFullyPartialDerivative result = new TaylorFullyPartialDerivative(con.Index)
            {
                IndexOfX1 = con.P1.IndexOfX,
                IndexOfY1 = con.P1.IndexOfY,
                IndexOfZ1 = con.P1.IndexOfZ,
                IndexOfX2 = con.P2.IndexOfX,
                IndexOfY2 = con.P2.IndexOfY,
                IndexOfZ2 = con.P2.IndexOfZ,
            };

            var dN = con.P2.N - con.P1.N;
            var dE = con.P2.E - con.P1.E;
            var dH = con.P2.Z - con.P1.Z;

            // Control points keep coefficient 0 (the default), so their coordinates are held fixed
            // in this row. The other points get the direction cosines; for example, dN 3, dE 4 and
            // dH 12 over a distance of 13 give 3/13, 4/13 and 12/13 for P2, and the negatives for
            // P1.
            if (!con.P1.IsControlPoint)
            {
                result.fdX1 = -1 * dN / con.DistanceApproximate;
                result.fdY1 = -1 * dE / con.DistanceApproximate;
                result.fdZ1 = -1 * dH / con.DistanceApproximate;
            }
            if (!con.P2.IsControlPoint)
            {
                result.fdX2 = dN / con.DistanceApproximate;
                result.fdY2 = dE / con.DistanceApproximate;
                result.fdZ2 = dH / con.DistanceApproximate;
            }
            result.fdAngP = 0;
            return new TaylorFullyPartialDerivative[] { result };
        }

        public override double[] GetResiduals()
        {
            return new double[] { this.DistanceResidual };
        }

        public override void LenghtMultipy(double k)
        {
            // Only the target distance is scaled; the stored coordinate differences are left as
            // they are.
            DistanceRestrict *= k;
        }

        public override void Initial()
        {
            this.dNRestrict = Constrain.P2N - Constrain.P1N;
            this.dERestrict = Constrain.P2E - Constrain.P1E;
            this.dZRestrict = Constrain.P2Z - Constrain.P1Z;
            this.DistanceRestrict = Math.Sqrt(dNRestrict * dNRestrict + dERestrict * dERestrict + dZRestrict * dZRestrict);
            // Each point's 3×3 covariance is assembled symmetrically from its stored variances and
            // covariances before the distance precision is derived.
            var matw1 = Matrix<double>.Build.Sparse(3, 3);
            var matw2 = Matrix<double>.Build.Sparse(3, 3);
            matw1[0, 0] = Constrain.P1dNN; ;
            matw1[1, 1] = Constrain.P1dEE;
            matw1[2, 2] = Constrain.P1dZZ;
            double v;
            matw1[1, 0] = matw1[0, 1] = v = Constrain.P1dNE;
            matw1[2, 0] = matw1[0, 2] = v = Constrain.P1dNZ;
            matw1[2, 1] = matw1[1, 2] = v = Constrain.P1dEZ;
            matw2[0, 0] = Constrain.P2dNN; ;
            matw2[1, 1] = Constrain.P2dEE;
            matw2[2, 2] = Constrain.P2dZZ;
            matw2[1, 0] = matw2[0, 1] = v = Constrain.P2dNE;
            matw2[2, 0] = matw2[0, 2] = v = Constrain.P2dNZ;
            matw2[2, 1] = matw2[1, 2] = v = Constrain.P2dEZ;


            this.Precision = BaseAdjustor.GetTwoPointDistAcc3D(matw1, matw2,
                new Coordinate(Constrain.P1N, Constrain.P1E, Constrain.P1Z),
                new Coordinate(Constrain.P2N, Constrain.P2E, Constrain.P2Z));
        }
        public override string GetDetail()
        {
            return string.Format("固定空间距离：{0:F3}", this.DistanceRestrict);
        }
        public virtual TNAppendConstrain GetTowDConstrain()
        {
            var constrain = new TwoDDistanceConstrian()
            {
                P1 = this.P1,
                P2 = this.P2,
                Constrain = this.Constrain
            };
            constrain.Initial();
            return constrain;
        }
        public TNAppendConstrain GetVerConstrain()
        {
            var constrain = new VerDistanceConstrain()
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

/*
 * Estimates a seven-parameter 3D similarity transform from points known in both a source and a
 * target system, and applies a fitted result to new points. The transform has three shifts, a
 * scale term and three rotations. Each fitting routine linearizes target = t + scale·R·source and
 * stacks three equations per point into a design matrix A with misclosures L. It then solves the
 * normal equations with MathNet. The fitted scale is returned in parts per million and the
 * rotations in arcseconds, and LargeAnlge_CulCoordBySevenParam expects those same units back when
 * it rebuilds the rotation through GetR. The only shared state is the public static sample list
 * ps0.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.CoorConvert
{
    /// <summary>
	/// 七参数工具
	/// </summary>
	public class SevenParmeterTool
    {
        /// <summary>
        /// Get the seven parameters from the Source coordinates system to the target coordinates system
        /// by a large angle least squares adjustment
        /// </summary>
        /// <param name="Point">common points in both systems</param>
        /// <param name="SevenParameter">the resulting seven parameters</param>
        public static void LargeAnlge_SevenParameter_Adjustment(List<CommonCoord> Point,out SevenParameter SevenParameter)
        {
            // All seven unknowns start at zero and this overload makes a single correction step,
            // so A is evaluated with every rotation matrix equal to identity and a scale factor 1
            // + k = 1; the result is only the first linearized estimate.
            double dx = 0, dy = 0, dz = 0, k = 0, α = 0, β = 0, γ = 0;
            // Three rows per common point (X, Y, Z) and seven columns: 0–2 translation, 3 scale,
            // 4–6 the three rotation partials.
            double[,] a = new double[Point.Count * 3, 7];
            double[,] L = new double[Point.Count * 3, 1];
            // The diagonal is set to ones below, so the adjustment is unweighted; the matrix is
            // 3n×3n, so 100 points give a 300×300 matrix.
            double[,] wigth = new double[Point.Count * 3, Point.Count * 3];
            MathNet.Numerics.LinearAlgebra.Matrix<double> a1;
            MathNet.Numerics.LinearAlgebra.Matrix<double> AT;
            MathNet.Numerics.LinearAlgebra.Matrix<double> Wigth;
            MathNet.Numerics.LinearAlgebra.Matrix<double> L1;
            MathNet.Numerics.LinearAlgebra.Matrix<double> X;

            for (int i = 0; i < Point.Count; i++)
            {
                MathNet.Numerics.LinearAlgebra.Matrix<double> X1 = DenseMatrix.OfArray(new double[,]
                {
                    {Point[i].SourceX },
                    {Point[i].SourceY },
                    {Point[i].SourceZ}
                }
                );

                MathNet.Numerics.LinearAlgebra.Matrix<double> X2 = DenseMatrix.OfArray(new double[,]
                {
                    {Point[i].TargetX },
                    {Point[i].TargetY },
                    {Point[i].TargetZ}
                }
                );

                MathNet.Numerics.LinearAlgebra.Matrix<double> t = DenseMatrix.OfArray(new double[,]
                {
                    {dx },
                    {dy },
                    {dz }
                }
                );

                // cosA1 holds sin α and cosA2 holds cos α; Rα below is the rotation about the X
                // axis built from them.
                double cosA1 = Math.Sin(α);
                double cosA2 = Math.Cos(α);
                MathNet.Numerics.LinearAlgebra.Matrix<double> Rα = DenseMatrix.OfArray(new double[,]
                {
                     {1,0,0 },
                     {0,cosA2,cosA1 },
                     {0,-cosA1,cosA2 }

                });

                // dRα is Rα differentiated element by element with respect to α; dRβ and dRγ below
                // do the same for their own angles.
                MathNet.Numerics.LinearAlgebra.Matrix<double> dRα = DenseMatrix.OfArray(new double[,]
                {
                     { 0, 0, 0 },
                     { 0, -cosA1, cosA2},
                     { 0, -cosA2, -cosA1 }

                });

                double cosB = Math.Sin(β);
                double cosB1 = Math.Cos(β);
                MathNet.Numerics.LinearAlgebra.Matrix<double> Rβ = DenseMatrix.OfArray(new double[,]
                {
                     { cosB1, 0, -cosB},
                     {0 , 1, 0},
                     { cosB , 0, cosB1}

                });

                MathNet.Numerics.LinearAlgebra.Matrix<double> dRβ = DenseMatrix.OfArray(new double[,]
                {
                     { -cosB , 0, -cosB1},
                     {0 , 0, 0 },
                     { cosB1 , 0, -cosB }
                });

                double cosr = Math.Sin(γ);
                double cosr1 = Math.Cos(γ);
                MathNet.Numerics.LinearAlgebra.Matrix<double> Rγ = DenseMatrix.OfArray(new double[,]
                {
                    { cosr1 , cosr, 0},
                    { -cosr , cosr1 , 0 },
                    {0 , 0, 1 }
                });

                MathNet.Numerics.LinearAlgebra.Matrix<double> dRγ = DenseMatrix.OfArray(new double[,]
                {
                    { -cosr , cosr1, 0},
                    { -cosr1 , -cosr , 0 },
                    {0 , 0, 0 }
                });

                // temp1 = R·X1 is the partial of the model with respect to k and fills column 3.
                MathNet.Numerics.LinearAlgebra.Matrix<double> temp1 = Rα * Rβ * Rγ * X1;
                // These three products use dRα, dRβ and dRγ in turn, so columns 4, 5 and 6 hold
                // the partials for α, β and γ, the order in which X[4..6] are added to α, β and γ.
                MathNet.Numerics.LinearAlgebra.Matrix<double> dX_dk = (1 + k) * dRα * Rβ * Rγ * X1;
                MathNet.Numerics.LinearAlgebra.Matrix<double> dX_dα = (1 + k) * Rα * dRβ * Rγ * X1;
                MathNet.Numerics.LinearAlgebra.Matrix<double> dX_dβ = (1 + k) * Rα * Rβ * dRγ * X1;

                // Misclosure is the observed target minus the target predicted by the current
                // estimates; at the zero start this is simply X2 − X1.
                MathNet.Numerics.LinearAlgebra.Matrix<double> w = X2 - t - (1 + k) * Rα * Rβ * Rγ * X1;
                // Point i owns rows 3i to 3i+2; for example the third point (i = 2) fills rows 6,
                // 7 and 8.
                int row = i * 3;
                a[row, 0] = 1;
                a[row, 3] = temp1[0, 0];
                a[row, 4] = dX_dk[0, 0];
                a[row, 5] = dX_dα[0, 0];
                a[row, 6] = dX_dβ[0, 0];

                a[row + 1, 1] = 1;
                a[row + 1, 3] = temp1[1, 0];
                a[row + 1, 4] = dX_dk[1, 0];
                a[row + 1, 5] = dX_dα[1, 0];
                a[row + 1, 6] = dX_dβ[1, 0];

                a[row + 2, 2] = 1;
                a[row + 2, 3] = temp1[2, 0];
                a[row + 2, 4] = dX_dk[2, 0];
                a[row + 2, 5] = dX_dα[2, 0];
                a[row + 2, 6] = dX_dβ[2, 0];

                L[row, 0] = w[0, 0];
                L[row + 1, 0] = w[1, 0];
                L[row + 2, 0] = w[2, 0];

                wigth[row, row] = 1;
                wigth[row + 1, row + 1] = 1;
                wigth[row + 2, row + 2] = 1;
            }

            // The 2D arrays go through MathTool.ToMulArray into row arrays so MathNet can build
            // sparse matrices from them.
            a1 = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(a));
            AT = a1.Transpose();
            Wigth = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(wigth));
            L1 = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(L));
            // X = (AᵀPA)⁻¹AᵀPL with a 7×7 normal matrix; fewer than three points give at most six
            // equations, which leaves that matrix rank-deficient.
            X = (AT * Wigth * a1).Inverse() * (AT * Wigth * L1);

            // Corrections are added to the starting values; with the zero start they are the
            // parameters themselves.
            dx += X[0, 0];
            dy += X[1, 0];
            dz += X[2, 0];
            k += X[3, 0];
            α += X[4, 0];
            β += X[5, 0];
            γ += X[6, 0];

            // Converts radians to arcseconds: 180·3600/π ≈ 206264.806, so a rotation of 1e-5 rad
            // is reported as about 2.063″.
            double toSecond = 180 * 3600 / Math.PI;
            SevenParameter = new SevenParameter();
            SevenParameter.dx = dx;
            SevenParameter.dy = dy;
            SevenParameter.dz = dz;
            // The scale correction is reported in parts per million: k = 3.5e-6 becomes 3.5.
            SevenParameter.k = k * 1e6;
            SevenParameter.α = α * toSecond;
            SevenParameter.β = β * toSecond;
            SevenParameter.γ = γ * toSecond;
        }

        /// <summary>
        /// Uses the same model and column layout as the first overload but iterates. Each pass
        /// rebuilds A and L at the current estimates and adds the corrections. Q returns the
        /// unit-weight standard error of the last pass.
        /// </summary>
        public static void LargeAnlge_SevenParameter_Adjustment(List<CommonCoord> Point, out SevenParameter SevenParameter,out double Q)
        {
            double dx = 0, dy = 0, dz = 0, k = 0, α = 0, β = 0, γ = 0;
            Q = 0;
            int count = 0;

            MathNet.Numerics.LinearAlgebra.Matrix<double> X = Matrix<double>.Build.Sparse(7, 1);
            MathNet.Numerics.LinearAlgebra.Matrix<double> W = Matrix<double>.Build.Sparse(Point.Count * 3, 1);
            // The cap of 10⁴ passes keeps the loop bounded if the corrections never reach the
            // tolerance; either way the estimates of the last pass are returned.
            while (count < Math.Pow(10, 4))
            {
                count++;
                MathNet.Numerics.LinearAlgebra.Matrix<double> A = Matrix<double>.Build.Sparse(Point.Count * 3, 7);
                MathNet.Numerics.LinearAlgebra.Matrix<double> L = Matrix<double>.Build.Sparse(Point.Count * 3, 1);
                MathNet.Numerics.LinearAlgebra.Matrix<double> weigth = Matrix<double>.Build.Sparse(Point.Count * 3, Point.Count * 3);

                Matrix<double> w = Matrix<double>.Build.Sparse(3, 1);
                for (int i = 0; i < Point.Count; i++)
                {
                    var X1 = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(
                    new double[,]
                    {
                        {Point[i].SourceX },
                        {Point[i].SourceY },
                        {Point[i].SourceZ}
                    }
                    ));

                    var X2 = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(
                    new double[,]
                    {
                        {Point[i].TargetX },
                        {Point[i].TargetY },
                        {Point[i].TargetZ}
                    }
                    ));

                    var t = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(
                    new double[,]
                    {
                        {dx },
                        {dy },
                        {dz }
                    }
                    ));

                    double cosA1 = Math.Sin(α);
                    double cosA2 = Math.Cos(α);
                    Matrix<double> Rα = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,]
                    {
                     {1,0,0 },
                     {0,cosA2,cosA1 },
                     {0,-cosA1,cosA2 }

                    }));

                    var dRα = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,]
                    {
                     { 0, 0, 0 },
                     { 0, -cosA1, cosA2},
                     { 0, -cosA2, -cosA1 }

                    }));

                    double cosB = Math.Sin(β);
                    double cosB1 = Math.Cos(β);
                    Matrix<double> Rβ = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,]
                    {
                     { cosB1, 0, -cosB},
                     {0 , 1, 0},
                     { cosB , 0, cosB1}

                    }));

                    var dRβ = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,]
                    {
                     { -cosB , 0, -cosB1},
                     {0 , 0, 0 },
                     { cosB1 , 0, -cosB }
                    }));

                    double cosr = Math.Sin(γ);
                    double cosr1 = Math.Cos(γ);
                    Matrix<double> Rγ = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,]
                    {
                    { cosr1 , cosr, 0},
                    { -cosr , cosr1 , 0 },
                    {0 , 0, 1 }
                    }));

                    var dRγ = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,]
                    {
                    { -cosr , cosr1, 0},
                    { -cosr1 , -cosr , 0 },
                    {0 , 0, 0 }
                    }));

                    var temp1 = Rα * Rβ * Rγ * X1;
                    var dX_dk = (1 + k) * dRα * Rβ * Rγ * X1;
                    var dX_dα = (1 + k) * Rα * dRβ * Rγ * X1;
                    var dX_dβ = (1 + k) * Rα * Rβ * dRγ * X1;

                    // w is overwritten for each point; only its rows copied into L are used
                    // afterwards.
                    w = X2 - t - (1 + k) * Rα * Rβ * Rγ * X1;
                    int row = i * 3;
                    A[row, 0] = 1;
                    A[row, 3] = temp1[0, 0];
                    A[row, 4] = dX_dk[0, 0];
                    A[row, 5] = dX_dα[0, 0];
                    A[row, 6] = dX_dβ[0, 0];

                    A[row + 1, 1] = 1;
                    A[row + 1, 3] = temp1[1, 0];
                    A[row + 1, 4] = dX_dk[1, 0];
                    A[row + 1, 5] = dX_dα[1, 0];
                    A[row + 1, 6] = dX_dβ[1, 0];

                    A[row + 2, 2] = 1;
                    A[row + 2, 3] = temp1[2, 0];
                    A[row + 2, 4] = dX_dk[2, 0];
                    A[row + 2, 5] = dX_dα[2, 0];
                    A[row + 2, 6] = dX_dβ[2, 0];

                    L[row, 0] = w[0, 0];
                    L[row + 1, 0] = w[1, 0];
                    L[row + 2, 0] = w[2, 0];

                    weigth[row, row] = 1;
                    weigth[row + 1, row + 1] = 1;
                    weigth[row + 2, row + 2] = 1;
                }

                Matrix<double> AT = A.Transpose();
                X = (AT * weigth * A).Inverse() * (AT * weigth * L);

                // Residuals V = A·X − L of this pass's linearization, taken before the corrections
                // are applied.
                W = A * X - L;
                Matrix<double> WT = W.Transpose();
                Matrix<double> VTPV = WT * weigth * W;
                // Q = sqrt(VᵀPV / (3n − 7)), where 3n − 7 is the redundancy: n = 3 gives 2, while
                // n = 2 makes the denominator −1.
                Q = Math.Sqrt(VTPV[0, 0] / (3 * Point.Count - 7));
				dx += X[0, 0];
                dy += X[1, 0];
                dz += X[2, 0];
                k += X[3, 0];
                α += X[4, 0];
                β += X[5, 0];
                γ += X[6, 0];
                // Convergence is tested on the corrections, not on the residuals: all seven must
                // be below 1e-12 in absolute value, otherwise another pass runs.
                if (Math.Abs(X[0, 0]) < 1e-12 && Math.Abs(X[1, 0]) < 1e-12 && Math.Abs(X[2, 0]) < 1e-12 && Math.Abs(X[3, 0]) < 1e-12 && Math.Abs(X[4, 0]) < 1e-12 && Math.Abs(X[5, 0]) < 1e-12 && Math.Abs(X[6, 0]) < 1e-12)
                {
                    break;
                }
            }

            double toSecond = 180 * 3600 / Math.PI;
            SevenParameter = new SevenParameter();
            SevenParameter.dx = dx;
            SevenParameter.dy = dy;
            SevenParameter.dz = dz;
            SevenParameter.k = k * 1e6;
            SevenParameter.α = α * toSecond;
            SevenParameter.β = β * toSecond;
            SevenParameter.γ = γ * toSecond;
        }
        /// <summary>
        /// Culculate the target coordinate base on the seven parameter and the original coordinate
        /// </summary>
        /// <param name="SevenParameter">the seven parameters</param>
        /// <param name="Points">points whose target coordinates are set</param>
        public static void LargeAnlge_CulCoordBySevenParam(SevenParameter SevenParameter, params CommonCoord[] Points)
        {
            // R0 is one arcsecond taken through MathTool.DegToRad; multiplying the stored
            // arcsecond angles by it gives the radians GetR passes to Sin and Cos, undoing the
            // toSecond factor of the fitting routines.
            double R0 = MathTool.DegToRad(1.0 / 3600);
            double Wx = SevenParameter.α * R0;
            double Wy = SevenParameter.β * R0;
            double Wz = SevenParameter.γ * R0;
            //Calculate
            foreach (var item in Points)
            {
                //all the transfrmation parameters have ben culculated ,so it's time to change the position
                Matrix<double> T = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(
                    new double[,] { { SevenParameter.dx }, { SevenParameter.dy }, { SevenParameter.dz } }
                ));

                Matrix<double> P_Start = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(
                    new double[,] { { item.SourceX }, { item.SourceY }, { item.SourceZ } }
                ));

                // R depends only on the parameters, so every point gets the same rotation.
                Matrix<double> R = GetR(Wx, Wy, Wz);

                // Forward transform target = T + (1 + k/10⁶)·R·source; with k = 2 ppm the rotated
                // source is multiplied by 1.000002 before the shift is added.
                Matrix<double> R_P_Start = T + (1 + (SevenParameter.k / 1000000)) * R * P_Start;

                // Results are written into the passed CommonCoord objects, replacing any target
                // values they held.
                item.TargetX = R_P_Start[0, 0];
                item.TargetY = R_P_Start[1, 0];
                item.TargetZ = R_P_Start[2, 0];
            }
        }

        /// <summary>
        /// Builds the combined rotation Rα·Rβ·Rγ from angles in radians, using the same three
        /// matrices as the fitting routines, so fitted parameters round-trip into the forward
        /// transform; zero angles give the identity.
        /// </summary>
        private static Matrix<double> GetR(double Wx, double Wy, double Wz)
        {
            double cosA1 = Math.Cos(Wx);
            double cosA2 = Math.Sin(Wx);
            double cosB1 = Math.Cos(Wy);
            double cosB2 = Math.Sin(Wy);
            double cosR1 = Math.Cos(Wz);
            double cosR2 = Math.Sin(Wz);
            Matrix<double> Rα = Matrix<double>.Build.SparseOfArray(new double[,]
                    {
                     {1,0,0},
                     {0,cosA1,cosA2},
                     {0,-1*cosA2,cosA1}
                    });
            Matrix<double> Rβ = Matrix<double>.Build.SparseOfArray(new double[,]
                    {
                     {cosB1,0,-1*cosB2},
                     {0,1,0},
                     {cosB2,0,cosB1}
                    });
            Matrix<double> Rγ = Matrix<double>.Build.SparseOfArray(new double[,]
                    {
                     {cosR1,cosR2,0},
                     {-1*cosR2,cosR1,0 },
                     {0,0,1}
                    });

            return Rα * Rβ * Rγ;
        }

        public static void PreciseSevenParameterAdjustment(List<CommonCoord> Point, out SevenParameter SevenParameter)
        {
            // This routine carries the scale as a factor k starting at 1 rather than as an offset.
            // It solves one unweighted linearized step from zero rotations and shifts, without
            // iterating.
            double dx = 0, dy = 0, dz = 0, k = 1, α = 0, β = 0, γ = 0;
            double? Sigma0 = null;

            // Sines and cosines are taken once at the start values (0 and 1 here), so the analytic
            // partials below are evaluated at zero rotation.
            double sinα = Math.Sin(α);
            double cosα = Math.Cos(α);

            double sinβ = Math.Sin(β);
            double cosβ = Math.Cos(β);

            double sinγ = Math.Sin(γ);
            double cosγ = Math.Cos(γ);

            Matrix<double> R = GetR(α, β, γ);

            Matrix<double> A = Matrix<double>.Build.Sparse(Point.Count * 3, 7);
            Matrix<double> L = Matrix<double>.Build.Sparse(Point.Count * 3, 1);
            Matrix<double> W = Matrix<double>.Build.Sparse(Point.Count * 3, 1);
            Matrix<double> Parameter = Matrix<double>.Build.Sparse(3, 1);

            Parameter[0, 0] = dx;
            Parameter[1, 0] = dy;
            Parameter[2, 0] = dz;

            for (int i = 0; i < Point.Count; i++)
            {
                double X1 = Point[i].SourceX;
                double Y1 = Point[i].SourceY;
                double Z1 = Point[i].SourceZ;

                Matrix<double> source_XYZ = Matrix<double>.Build.Sparse(3, 1);
                source_XYZ[0, 0] = X1;
                source_XYZ[1, 0] = Y1;
                source_XYZ[2, 0] = Z1;

                var X_1 = R * source_XYZ;
                // R_XYZ = −t − k·R·source; added to the target held in W, it forms the misclosure
                // target − t − k·R·source.
                var R_XYZ = -1 * Parameter - k * R * source_XYZ;

                A[i * 3, 0] = 1;
                A[i * 3 + 1, 1] = 1;
                A[i * 3 + 2, 2] = 1;

                // Columns 3, 4 and 5 hold analytic rotation partials whose corrections are later
                // added to γ, β and α in that order; column 6 holds R·source, the partial for the
                // scale factor.
                A[i * 3, 3] = k * (cosγ * (Y1 * cosα + Z1 * sinα) - X1 * sinγ * cosβ + sinγ * sinβ * (Z1 * cosα - Y1 * sinα));
                A[i * 3, 4] = k * (cosγ * cosβ * (Y1 * sinα - Z1 * cosα) - X1 * cosγ * sinβ);
                A[i * 3, 5] = k * (cosγ * sinβ * (Y1 * cosα + Z1 * sinα) + sinγ * (Z1 * cosα - Y1 * sinα));
                A[i * 3, 6] = X_1[0, 0];

                //below is the 1 line of the Arrty
                A[i * 3 + 1, 3] = k * (-1 * sinγ * (Z1 * sinα + Y1 * cosα) - X1 * cosγ * cosβ + cosγ * sinβ * (Z1 * cosα - Y1 * sinα));
                A[i * 3 + 1, 4] = k * (sinγ * cosβ * (Z1 * cosα - Y1 * sinα) + X1 * sinγ * sinβ);
                A[i * 3 + 1, 5] = k * (-1 * sinγ * sinβ * (Y1 * cosα + Z1 * sinα) + cosγ * (Z1 * cosα - Y1 * sinα));
                A[i * 3 + 1, 6] = X_1[1, 0];

                ////below is the 2 line of the Arry
                A[i * 3 + 2, 3] = 0;
                A[i * 3 + 2, 4] = k * (sinβ * (Y1 * sinα - Z1 * cosα) + X1 * cosβ);
                A[i * 3 + 2, 5] = k * (-1 * cosβ * (Y1 * cosα + Z1 * sinα));
                A[i * 3 + 2, 6] = X_1[2, 0];

                L[i * 3, 0] = R_XYZ[0, 0];
                L[i * 3 + 1, 0] = R_XYZ[1, 0];
                L[i * 3 + 2, 0] = R_XYZ[2, 0];

                W[i * 3, 0] = Point[i].TargetX;
                W[i * 3 + 1, 0] = Point[i].TargetY;
                W[i * 3 + 2, 0] = Point[i].TargetZ;
            }

            // WL is the misclosure vector used as the observation side of the normal equations.
            Matrix<double> WL = W + L;
            Matrix<double> AT = A.Transpose();
            // Unweighted least squares X = (AᵀA)⁻¹AᵀWL, a single step with no iteration.
            Matrix<double> X = (AT * A).Inverse() * AT * WL;
            Matrix<double> V = A * X - WL;

            // Standard error of unit weight for this step, with redundancy 3n − 7 (n = 3 gives 2).
            double TempSigma0 = Math.Sqrt((V.Transpose() * V)[0, 0] / (3 * Point.Count - 7));

            dx += X[0, 0];
            dy += X[1, 0];
            dz += X[2, 0];
            // X[3..5] go to γ, β and α, the reverse of the α, β, γ order of the other routines,
            // and X[6] is the scale correction.
            γ += X[3, 0];
            β += X[4, 0];
            α += X[5, 0];
            k += X[6, 0];

            Sigma0 = TempSigma0;

            // Arcseconds per radian, the same factor as toSecond in the other routines.
            double localR = 206264.80624709636;
            SevenParameter = new SevenParameter();
            SevenParameter.dx = dx;
            SevenParameter.dy = dy;
            SevenParameter.dz = dz;
            // Subtracting 1 turns the scale factor into an offset before the ppm conversion: k =
            // 1.0000035 is reported as 3.5.
            SevenParameter.k = (k - 1) * 1e6;
            SevenParameter.α = α * localR;
            SevenParameter.β = β * localR;
            SevenParameter.γ = γ * localR;
            // sqrt_vpv_r receives the unit-weight standard error of the single step.
            SevenParameter.sqrt_vpv_r = Sigma0.Value;
        }

        /// <summary>
        /// Five common points with source and target XYZ, held in a public static mutable list;
        /// passing its entries to LargeAnlge_CulCoordBySevenParam overwrites their target
        /// coordinates for every later user of the list.
        /// </summary>
        public static List<CommonCoord> ps0 = new List<CommonCoord>()
        {
            new CommonCoord
            {
                SourceX =-2066241.5001,SourceY=5360801.8835,SourceZ=2761896.3022,
                TargetX=-2066134.4896,TargetY=5360847.0595,TargetZ=2761895.597
            },
            new CommonCoord
            {
                SourceX =-1983936.0407,SourceY=5430615.7282,SourceZ=2685375.7214,
                TargetX=-1983828.7084,TargetY=5430658.9827,TargetZ=2685374.6681
            },
            new CommonCoord
            {
                SourceX =-1887112.7302,SourceY=5468749.1994,SourceZ=2677688.9806,
                TargetX=-1887005.1714,TargetY=5468790.6487,TargetZ=2677687.268
            },
            new CommonCoord
            {
                SourceX =-1808505.4212,SourceY=5512502.2716,SourceZ=2642356.572,
                TargetX=-1808397.726,TargetY=5512542.0921,TargetZ=2642354.455
            },
            new CommonCoord
            {
                 SourceX =-1847017.067,SourceY=5573542.7934,SourceZ=2483802.9904,
                    TargetX=-1846909.0036,TargetY=5573582.6511,TargetZ=2483801.6147
            },
        };
    }
}

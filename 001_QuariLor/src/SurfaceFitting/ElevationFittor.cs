/*
 * Estimates the height anomaly at target points by fitting a weighted least-squares polynomial
 * surface to source points whose height anomaly is known. Calculate stores both lists and picks
 * the polynomial form from the number of sources. It then either fits once for all targets or
 * refits around each target in turn. Each fit shifts OrglX/OrglY into local X/Y on the shared
 * objects and builds weights P, design matrix B and observations L from those local values. It
 * solves through Matrix_Method.GetXV and writes CalHeightAnomaly on the target, and the per-target
 * path raises ProcessChangeEvent after each target.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;

namespace QuariLor.SurfaceFitting
{
    public class ElevationFittor
    {
        /// <summary>
        /// Chosen in Calculate and read by both GetB and the evaluation switch, so the
        /// design-matrix columns and the terms summed at the target always come from the same
        /// choice.
        /// </summary>
        private CalMethod CalMethod;
        /// <summary>
        /// Raised only by the per-target path, with the target count, the zero-based index of the
        /// finished target and an empty string.
        /// </summary>
        public event Action<int, int, string> ProcessChangeEvent;

        /// <summary>
        /// 是否设置P矩阵--------迭代时，大部分值取1，有少部分为0，该过程又要求P阵要为可逆阵，因此如果没有1的元素时，迭代过程将报错
        /// </summary>
        public bool SetP { get; set; } = true;
        /// <summary>
        /// 是否逐个元素计算，还是一起算
        /// </summary>
        public bool Ergodic { get; set; } = true;

        /// <summary>
        /// Held by reference: both fitting paths overwrite X and Y on these caller-owned items, and
        /// results are written back as CalHeightAnomaly on the target items.
        /// </summary>
        private List<ElvaData> SouceCoordinates;
        private List<ElvaData> TargetCoordinates;
        public void Calculate(List<ElvaData> souceCoordinates, List<ElvaData> targetCoordinates)
        {
            this.SouceCoordinates = souceCoordinates;
            this.TargetCoordinates = targetCoordinates;
            // Fewer than four sources returns with the lists stored but no target changed. Because
            // the branches overlap, the first match wins: 4 to 6 sources use the four-term form
            // and 7 or more use the six-term form. For example, 6 gives OneTm, and 10 or 20 give
            // TwoTm.
            var count = SouceCoordinates.Count;
            if (count < 4)
            {
                return;
            }
            else if (count >= 4 && count <= 6)
            {
                CalMethod = CalMethod.OneTm;
            }
            else if (count >= 6 && count <= 16)
            {
                CalMethod = CalMethod.TwoTm;
            }
            else if (count >= 16)
            {
                CalMethod = CalMethod.TwoTm;
            }
            // Ergodic, the default, refits around every target; otherwise one fit serves all
            // targets.
            if (Ergodic)
                ergodicCalculate();
            else
                calculate();

        }
        private void calculate()
        {
            // The source nearest the coordinate origin becomes the local origin, which keeps the
            // squared and product terms small. Nearest means the smallest OrglX²+OrglY², taking
            // the first in list order on ties.
            var firstSource = SouceCoordinates.OrderBy(p => p.OrglX * p.OrglX + p.OrglY * p.OrglY).First();
            foreach (var item in SouceCoordinates)
            {
                item.X = item.OrglX - firstSource.OrglX;
                item.Y = item.OrglY - firstSource.OrglY;
            }
            foreach (var item in TargetCoordinates)
            {
                item.X = item.OrglX - firstSource.OrglX;
                item.Y = item.OrglY - firstSource.OrglY;
            }
            // P, B and L read the shifted X/Y, so they must be built after the shift above; their
            // row i always refers to source i.
            var P = GetP();
            var B = GetB();
            var L = GetL();
            // X receives the coefficients read by calculate_1/2/3, in the same order as the
            // columns of B; V and RCB are not used here.
            Matrix_Method.GetXV(B, P, L, out Matrix<double> X, out Matrix<double> V, out Matrix<double> RCB);
            foreach (var item in TargetCoordinates)
            {
                switch (CalMethod)
                {
                    case CalMethod.OneTm:
                        calculate_1(X, item);
                        break;
                    case CalMethod.ThreeTm:
                        calculate_3(X, item);
                        break;
                    default:
                        calculate_2(X, item);
                        break;

                }
            }

        }
        /// <summary>
        /// For each target the local origin moves onto the target itself, so the target's X and Y
        /// are 0 and the fitted value reduces to the constant coefficient. The inverse-distance
        /// weights from GetP then favour the sources closest to this target.
        /// </summary>
        private void ergodicCalculate()
        {
            int index = 0;
            int total = TargetCoordinates.Count;
            foreach (var item in TargetCoordinates)
            {
                // Reset so that evaluation at the origin gives X[0,0] directly.
                item.X = 0;
                item.Y = 0;
                foreach (var s in SouceCoordinates)
                {
                    s.X = s.OrglX - item.OrglX;
                    s.Y = s.OrglY - item.OrglY;
                }
                var P = GetP();
                var B = GetB();
                var L = GetL();
                Matrix_Method.GetXV(B, P, L, out Matrix<double> X, out Matrix<double> V, out Matrix<double> RCB);
                switch (CalMethod)
                {
                    case CalMethod.OneTm:
                        calculate_1(X, item);
                        break;
                    case CalMethod.ThreeTm:
                        calculate_3(X, item);
                        break;
                    default:
                        calculate_2(X, item);
                        break;

                }
                if (ProcessChangeEvent != null)
                {

                    // index++ passes the value before incrementing, so the first report is 0 and
                    // the last is total − 1.
                    ProcessChangeEvent(total, index++, "");
                }
            }
        }
        private void calculate_3(Matrix<double> X, ElvaData Target)
        {
            var c1 = new double[,] {
                { X[0,0], X[1,0],  X[2,0], X[3,0]},
                { X[4,0], X[5,0],  X[6,0], X[7,0]},
                { X[8,0], X[9,0],  X[10,0], X[11,0]},
                { X[12,0], X[13,0],  X[14,0], X[15,0]},

            };
            var c2 = new double[,]
            {
                {1},
                {Target.X},
                {Target.X*Target.X},
                {Target.X*Target.X*Target.X},
            };
            var c3 = new double[,]
            {
                {1},
                {Target.Y},
                {Target.Y*Target.Y},
                {Target.Y*Target.Y*Target.Y},
            };
            var BigX = Matrix<double>.Build.SparseOfRowArrays(c1.ToMulArray());
            var littleX = Matrix<double>.Build.SparseOfRowArrays(c2.ToMulArray());
            var littleY = Matrix<double>.Build.SparseOfRowArrays(c3.ToMulArray());
            Target.CalHeightAnomaly = (littleX * BigX * littleY).ToArray()[0, 0];
        }
        /// <summary>
        /// Terms follow the columns of B_2builder: 1, x, y, xy, x², y². Example with x=2, y=1: X0 +
        /// 2·X1 + X2 + 2·X3 + 4·X4 + X5.
        /// </summary>
        private void calculate_2(Matrix<double> X, ElvaData Target)
        {
            Target.CalHeightAnomaly = (X[0, 0] + X[1, 0] * Target.X + X[2, 0] * Target.Y
                  + X[3, 0] * Target.X * Target.Y + X[4, 0] * Target.X * Target.X + X[5, 0] * Target.Y * Target.Y);
        }
        /// <summary>
        /// Bilinear form matching B_1builder's columns 1, x, y, xy.
        /// </summary>
        private void calculate_1(Matrix<double> X, ElvaData Target)
        {
            Target.CalHeightAnomaly = (X[0, 0] + X[1, 0] * Target.X + X[2, 0] * Target.Y
                  + X[3, 0] * Target.X * Target.Y);
        }
        /// <summary>
        /// One row per source in list order, holding the known height anomaly that the fit must
        /// reproduce.
        /// </summary>
        private Matrix<double> GetL()
        {
            var matrix_L = Matrix<double>.Build.Sparse(SouceCoordinates.Count, 1);
            for (int i = 0; i < SouceCoordinates.Count; i++)
            {
                matrix_L[i, 0] = SouceCoordinates[i].KnownHeightAnomaly;
            }
            return matrix_L;
        }
        /// <summary>
        /// The diagonal weight per source is 1/(X²+Y²), the inverse squared distance from the
        /// current local origin; a source at (3,4) gets 1/25 = 0.04. A source lying exactly on the
        /// origin gets 1, avoiding division by zero. With SetP off, P is the identity and the fit
        /// is unweighted.
        /// </summary>
        private Matrix<double> GetP()
        {
            var matrix_P = Matrix<double>.Build.Sparse(SouceCoordinates.Count, SouceCoordinates.Count);
            for (int i = 0; i < SouceCoordinates.Count; i++)
            {
                if (SetP)
                {
                    var d = (SouceCoordinates[i].X * SouceCoordinates[i].X + SouceCoordinates[i].Y * SouceCoordinates[i].Y);
                    if (d == 0)
                    {
                        matrix_P[i, i] = 1;
                    }
                    else
                    {
                        matrix_P[i, i] = 1 / d;
                    }
                }
                else
                {
                    matrix_P[i, i] = 1;
                }

            }
            return matrix_P;
        }
        /// <summary>
        /// Picks the design matrix matching CalMethod: 4 columns for OneTm, 16 for ThreeTm and 6
        /// otherwise.
        /// </summary>
        private Matrix<double> GetB()
        {
            switch (CalMethod)
            {
                case CalMethod.OneTm:
                    return B_1builder();
                case CalMethod.ThreeTm:
                    return B_3builder();
                default:
                    return B_2builder();
            }
        }

        /// <summary>
        /// Row i is [1, x, y, xy] for source i.
        /// </summary>
        private Matrix<double> B_1builder()
        {
            var Matrix_B = Matrix<double>.Build.Sparse(SouceCoordinates.Count, 4);
            for (int i = 0; i < SouceCoordinates.Count; i++)
            {
                Matrix_B[i, 0] = 1;
                Matrix_B[i, 1] = SouceCoordinates[i].X;
                Matrix_B[i, 2] = SouceCoordinates[i].Y;
                Matrix_B[i, 3] = SouceCoordinates[i].X * SouceCoordinates[i].Y;
            }
            return Matrix_B;
        }
        /// <summary>
        /// Row i is [1, x, y, xy, x², y²] for source i; the column order must match calculate_2.
        /// </summary>
        private Matrix<double> B_2builder()
        {
            var Matrix_B = Matrix<double>.Build.Sparse(SouceCoordinates.Count, 6);
            for (int i = 0; i < SouceCoordinates.Count; i++)
            {
                Matrix_B[i, 0] = 1;
                Matrix_B[i, 1] = SouceCoordinates[i].X;
                Matrix_B[i, 2] = SouceCoordinates[i].Y;
                Matrix_B[i, 3] = SouceCoordinates[i].X * SouceCoordinates[i].Y;
                Matrix_B[i, 4] = SouceCoordinates[i].X * SouceCoordinates[i].X;
                Matrix_B[i, 5] = SouceCoordinates[i].Y * SouceCoordinates[i].Y;
            }
            return Matrix_B;
        }
        private Matrix<double> B_3builder()
        {
            // Holds the powers of x for each source: 1, x, x², x³.
            var Matrix_1_4 = Matrix<double>.Build.Sparse(SouceCoordinates.Count, 4);
            for (int i = 0; i < SouceCoordinates.Count; i++)
            {
                Matrix_1_4[i, 0] = 1;
                Matrix_1_4[i, 1] = SouceCoordinates[i].X;
                Matrix_1_4[i, 2] = SouceCoordinates[i].X * SouceCoordinates[i].X;
                Matrix_1_4[i, 3] = SouceCoordinates[i].X * SouceCoordinates[i].X * SouceCoordinates[i].X;
            }
            var Matrix_B = Matrix<double>.Build.Sparse(SouceCoordinates.Count, 16);
            for (int i = 0; i < SouceCoordinates.Count; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    Matrix_B[i, j] = Matrix_1_4[i, j];
                }
                for (int j = 4, k = 0; i < 8; j++, k++)
                {
                    Matrix_B[i, j] = Matrix_1_4[i, k] * SouceCoordinates[i].Y;
                }
                for (int j = 8, k = 0; i < 12; j++, k++)
                {

                    Matrix_B[i, j] = Matrix_1_4[i, k] * SouceCoordinates[i].Y * SouceCoordinates[i].Y;

                }
                for (int j = 12, k = 0; i < 16; j++, k++)
                {
                    Matrix_B[i, j] = Matrix_1_4[i, k] * SouceCoordinates[i].Y * SouceCoordinates[i].Y * SouceCoordinates[i].Y;
                }
            }
            return Matrix_B;
        }

    }
}

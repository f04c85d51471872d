/*
 * Least-squares routines on Math.NET matrices. The normal equations N = BᵀPB and W = BᵀPl are
 * solved by explicit inverse, direct solve or the iterative TFQMR solver, and residuals V = Bx − l
 * follow. Solve borders N with constraint rows C and right-hand side Wx before solving
 * iteratively. A hand-written Cholesky factorization with forward and back substitution is
 * compared in TextCholeskySolve against Math.NET LU and the iterative solver. PointinTriangle
 * tests a 2-D point with barycentric coordinates.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double.Solvers;
using MathNet.Numerics.LinearAlgebra.Factorization;
using MathNet.Numerics.LinearAlgebra.Solvers;
using System;
using System.Linq;

namespace QuariLor
{
    public static class Matrix_Method
    {
        /// <summary>
        /// Limits shared by every IterationSolve call: the residual threshold and the iteration
        /// cap.
        /// </summary>
        const double ConvergenceBoundary = 1e-10;
        const int MaximumIterations = 1500;

        /// <summary>
        /// 最小二乘方程方程求解
        /// </summary>
        public static void GetXV(Matrix<double> B, Matrix<double> P, Matrix<double> l, out Matrix<double> x, out Matrix<double> V, out Matrix<double> Nbbni)
        {
            Matrix<double> BT = B.Transpose();
            Matrix<double> N = BT * P * B;
            Matrix<double> W = BT * P * l;
            // Nbbni, the inverse of the normal matrix, is returned alongside x so the caller also
            // has it; x is then Nbbni·W.
            Nbbni = N.Inverse();
            x = Nbbni * W;
            V = B * x - l;
        }

        /// <summary>
        /// 最小二乘方程方程求解
        /// </summary>
        public static void GetXV(Matrix<double> B, Matrix<double> P, Matrix<double> l, out Matrix<double> x, out Matrix<double> V, bool userInteration)
        {
            Matrix<double> BT = B.Transpose();
            Matrix<double> Pbb = BT * P;
            Matrix<double> N = Pbb * B;
            Matrix<double> W = Pbb * l;
            // True sends the normal equations to TFQMR through IterationSolve; false uses
            // Math.NET's direct Matrix.Solve.
            if (userInteration)
                x = IterationSolve(N, W);
            else
                x = N.Solve(W);
            V = B * x - l;
        }
        /// <summary>
        /// 最小二乘求解
        /// </summary>
        public static Matrix<double> LQSolve(Matrix<double> B, Matrix<double> l)
        {
            // The unweighted case, equal to GetXV with P as the identity.
            Matrix<double> BT = B.Transpose();
            Matrix<double> A = BT * B;
            Matrix<double> W = BT * l;
            return A.Solve(W);
        }
        public static void TextCholeskySolve()
        {
            // Symmetric test system; the hand-written cholesky reads only the lower triangle of A.
            double[][] array = { new double[] { 2, 1, -1, 1 }, new double[] { 1, 5, 2, 7 }, new double[] { -1, 2, 10, 1 }, new double[] { 1, 7, 1, 11 } };
            double[] values = { 13, -9, 6, 0 };

            Matrix<double> A = Matrix<double>.Build.DenseOfRowArrays(array);
            Matrix<double> b = Matrix<double>.Build.DenseOfColumnArrays(new double[][] { values });
            Matrix<double> x = CholeskySolve(A, b);
            Console.WriteLine("Cholesky x：");
            ShowMatrixOnConsole(x);

            x = LUSolve(A, b);
            Console.WriteLine("LU x：");
            ShowMatrixOnConsole(x);

            x = IterationSolve(A, b);
            Console.WriteLine("IterationSolve x：");
            ShowMatrixOnConsole(x);
        }

        private static Matrix<double> LUSolve(Matrix<double> A, Matrix<double> b)
        {
            var lu = A.LU();
            return lu.Solve(b);
        }

        private static Matrix<double> choleskySolve(Matrix<double> A, Matrix<double> b)
        {
            var cholesky = A.Cholesky();
            return cholesky.Solve(b);
        }
        /// <summary>
        /// Factors A = L·Lᵀ, solves L·y = b by forward substitution, then Lᵀ·x = y by back
        /// substitution.
        /// </summary>
        private static Matrix<double> CholeskySolve(Matrix<double> A, Matrix<double> b)
        {
            Matrix<double> L = cholesky(A);
            Matrix<double> y = SolveOne(L, b);
            return SolveTwo(L, y);
        }

        /// <summary>
        /// Cholesky分解，L.LT
        /// </summary>
        private static Matrix<double> cholesky(Matrix<double> a)
        {
            // Fills a lower-triangular l column by column. Each diagonal is l[i,i] = √(a[i,i] − Σ
            // l[i,k]²), and each entry below it is l[j,i] = (a[j,i] − Σ l[j,k]·l[i,k]) / l[i,i].
            // Example: a[0,0] = 4 and a[1,0] = 2 give l[0,0] = 2 and l[1,0] = 1. A pivot that
            // turns negative makes Math.Sqrt return NaN.
            int row = a.RowCount;
            int col = a.ColumnCount;
            Matrix<double> l = Matrix<double>.Build.Dense(col, row);
            for (int i = 0; i < row; i++)
            {
                for (int j = i; j < col; j++)
                {
                    if (j == i)
                    {
                        double sum = 0;
                        for (int k = 0; k < i; k++)
                        {
                            sum = sum + l[i, k] * l[i, k];
                        }
                        l[j, i] = Math.Sqrt(a[j, i] - sum);
                    }
                    else
                    {
                        double sum = 0;
                        for (int k = 0; k < i; k++)
                        {
                            sum = sum + l[j, k] * l[i, k];
                        }
                        l[j, i] = (a[j, i] - sum) / l[i, i];
                    }
                }
            }
            return l;
        }

        /// <summary>
        /// Back substitution with Lᵀ done without building the transpose: reading L[k,i] for k &gt;
        /// i walks column i of L, which is row i of Lᵀ. Only column 0 of y is used.
        /// </summary>
        private static Matrix<double> SolveTwo(Matrix<double> L, Matrix<double> y)
        {
            int row = L.RowCount;
            int col = L.ColumnCount;
            double[] result = new double[col];
            result[col - 1] = y[col - 1, 0] / L[row - 1, row - 1];
            for (int i = col - 2; i >= 0; i--)
            {
                double sum = 0;
                for (int k = i + 1; k < col; k++)
                {
                    sum = sum + L[k, i] * result[k];
                }
                result[i] = (y[i, 0] - sum) / L[i, i];
            }
            return Matrix<double>.Build.DenseOfColumnArrays(new double[][] { result });
        }

        /// <summary>
        /// Forward substitution on L, using only column 0 of b.
        /// </summary>
        private static Matrix<double> SolveOne(Matrix<double> L, Matrix<double> b)
        {
            int row = L.ColumnCount;
            double[] result = new double[L.RowCount];
            result[0] = b[0, 0] / L[0, 0];
            for (int i = 1; i < row; i++)
            {
                double sum = 0;
                for (int k = 0; k < i; k++)
                {
                    sum = sum + L[i, k] * result[k];
                }
                result[i] = (b[i, 0] - sum) / L[i, i];
            }
            return Matrix<double>.Build.DenseOfColumnArrays(new double[][] { result });
        }

        /// <summary>
        /// A diagonal preconditioner is chosen only when no diagonal entry is zero and |max| /
        /// |min| of the signed diagonal extremes exceeds 100. Diagonal {1, 50, 200} gives 200 / 1 =
        /// 200, so it is preconditioned; otherwise no preconditioner is passed.
        /// </summary>
        public static Matrix<double> IterationSolve(Matrix<double> A, Matrix<double> b)
        {
            IPreconditioner<double> its = null;
            Vector<double> diag = A.Diagonal();
            if (!diag.Contains(0))
            {
                var max = Math.Abs(diag.Max());
                var min = Math.Abs(diag.Min());
                if (max / min > 100)
                {
                    its = new DiagonalPreconditioner();
                }
            }
            Vector<double> B = b.Column(0);
            // Iteration ends on whichever criterion fires first: the iteration cap, the residual
            // threshold, a divergence check, or numerical failure.
            var iterator = new Iterator<double>(
           new IIterationStopCriterion<double>[]
            {
            new IterationCountStopCriterion<double>(MaximumIterations),
            new ResidualStopCriterion<double>(ConvergenceBoundary,0),
            new DivergenceStopCriterion<double>(0.08,10),
            new FailureStopCriterion<double>()
            }
            );
            Vector<double> x = A.SolveIterative(B, new TFQMR(), iterator, its);

            // The solution vector is returned as a one-column sparse matrix so that callers keep
            // working with matrices.
            return Matrix<double>.Build.SparseOfColumnVectors(new Vector<double>[] { x });

        }

        private static void ShowMatrixOnConsole(Matrix<double> A)
        {
            for (int i = 0; i < A.RowCount; i++)
            {
                for (int j = 0; j < A.ColumnCount; j++)
                {
                    Console.Write(A[i, j].ToString("F4") + " ");
                }
                Console.WriteLine();
            }
            Console.WriteLine();
        }

        /// <summary>
        /// Builds the bordered system [N Cᵀ; C 0]·[x; k] = [W; Wx], with P defaulting to the
        /// identity. With B of 5×3 and C of 1×3, N_bigger is 4×4 and the result is 4×1: three
        /// parameters, then one multiplier. The lower-right block stays zero, so whenever C has
        /// rows the diagonal contains 0 and IterationSolve uses no preconditioner.
        /// </summary>
        public static Matrix<double> Solve(Matrix<double> B, Matrix<double> l, Matrix<double> C, Matrix<double> Wx, Matrix<double> P = null)
        {
            if (P == null)
            {
                P = Matrix<double>.Build.SparseIdentity(B.RowCount, B.RowCount);
            }

            Matrix<double> BT = B.Transpose();
            Matrix<double> Pbb = BT * P;
            Matrix<double> N = Pbb * B;
            Matrix<double> W = Pbb * l;

            Matrix<double> CT = C.Transpose();
            Matrix<double> N_bigger = Matrix<double>.Build.Sparse(N.RowCount + C.RowCount, N.ColumnCount + CT.ColumnCount);
            Matrix<double> W_bigger = Matrix<double>.Build.Sparse(W.RowCount + Wx.RowCount, 1);

            N_bigger.SetSubMatrix(0, 0, N);
            N_bigger.SetSubMatrix(0, N.ColumnCount, CT);
            N_bigger.SetSubMatrix(N.RowCount, 0, C);

            W_bigger.SetSubMatrix(0, 0, W);
            W_bigger.SetSubMatrix(W.RowCount, 0, Wx);

            return IterationSolve(N_bigger, W_bigger);
        }

        /// <summary>
        /// 已知点是否在三角形内
        /// </summary>
        public static bool PointinTriangle(double[] A, double[] B, double[] C, double[] P)
        {
            // Expresses P − A as u·(C − A) + v·(B − A) and solves for u and v from dot products. P
            // is inside when u ≥ 0, v ≥ 0 and u + v ≤ 1, and edges count as inside. Example:
            // A(0,0), B(0,1), C(1,0), P(0.25,0.25) gives u = v = 0.25, whose sum of 0.5 returns
            // true.
            double[] v0 = new double[] { C[0] - A[0], C[1] - A[1] };
            double[] v1 = new double[] { B[0] - A[0], B[1] - A[1] };
            double[] v2 = new double[] { P[0] - A[0], P[1] - A[1] };

            double dot00 = v0.Dot(v0);
            double dot01 = v0.Dot(v1);
            double dot02 = v0.Dot(v2);
            double dot11 = v1.Dot(v1);
            double dot12 = v1.Dot(v2);

            double inverDeno = 1 / (dot00 * dot11 - dot01 * dot01);

            double u = (dot11 * dot02 - dot01 * dot12) * inverDeno;
            if (u < 0 || u > 1) // if u out of range, return directly
            {
                return false;
            }

            double v = (dot00 * dot12 - dot01 * dot02) * inverDeno;
            if (v < 0 || v > 1) // if v out of range, return directly
            {
                return false;
            }

            return u + v <= 1;
        }

    }
}

/*
 * Fits z as a cubic in E and N by ordinary least squares, with ten terms. Sample coordinates are
 * centred on their means, and one row of ten terms is built per point. The normal equations give
 * coefficients a to j, which are stored with the means in a TripleSurfaceParmeter. GetParmeter
 * rewraps that result as the interface type, keeping success, content and exception.
 */
using MathNet.Numerics.LinearAlgebra;
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.SurfaceFitting
{
    public class TripleSurfaceFiitor : BaseSurfaceFitter, ILQSurfaceFitter
    {
        public TripleSurfaceFiitor() : base()
        {
            // Ten coefficients are solved for, so ten points is the smallest set that can
            // determine them.
            MinSampleCount = 10;
        }
        public CommonExecuteResult<ISurfaceParmeter> GetParmeter<T>(IEnumerable<T> samplePoints) where T : ICoordinate
        {
            var parmeterResult = GetSurfaceParmeter(samplePoints);
            return new CommonExecuteResult<ISurfaceParmeter>()
            {
                IsSuccess = parmeterResult.IsSuccess,
                InnerException = parmeterResult.InnerException,
                Content = parmeterResult.Content
            };
        }
        public CommonExecuteResult<TripleSurfaceParmeter> GetSurfaceParmeter<T>(IEnumerable<T> samplePoints) where T : ICoordinate
        {
            TripleSurfaceParmeter parmeter = new TripleSurfaceParmeter();
            // avgB is the N mean and avgL the E mean. They are stored as avgY and avgX so that
            // GetZValue subtracts the same offsets. An empty sequence makes Average throw here,
            // before the try block.
            var avgB = samplePoints.Average(s => s.N);
            var avgL = samplePoints.Average(s => s.E);
            parmeter.avgX = avgL;
            parmeter.avgY = avgB;
            var listPoints = new List<T>(samplePoints);
            Matrix<double> matrix_X = Matrix<double>.Build.Sparse(listPoints.Count, 10);
            var matrix_L = Matrix<double>.Build.Sparse(listPoints.Count, 1);
            Coordinate avgCoord = new Coordinate(avgB, avgL);
           
            for (int i = 0; i < listPoints.Count; i++)
            {
                var data = listPoints[i];

                double y = data.N - avgB, x = data.E - avgL;
                // The columns x, y, x², y², xy, x³, y³, x²y, xy², 1 map in order to a to j, and
                // must match TripleSurfaceParmeter.GetZValue.
                matrix_X[i, 0] = x;
                matrix_X[i, 1] = y;
                matrix_X[i, 2] = x * x;
                matrix_X[i, 3] = y * y;
                matrix_X[i, 4] = x * y;
                matrix_X[i, 5] = x * x * x;
                matrix_X[i, 6] = y * y * y;
                matrix_X[i, 7] = x * x * y;
                matrix_X[i, 8] = x * y * y;
                matrix_X[i, 9] = 1;
                matrix_L[i, 0] = data.Z;
            }
            try
            {
                // Solves (XᵀX)·c = Xᵀz for the ten coefficients.
                var matrixCT = matrix_X.Transpose();
                var matrix_CB = matrixCT * matrix_X;
                var matrix_W = matrixCT * matrix_L;
                var vec_V = matrix_CB.Solve(matrix_W);

                parmeter.a = vec_V[0, 0];
                parmeter.b = vec_V[1, 0];
                parmeter.c = vec_V[2, 0];
                parmeter.d = vec_V[3, 0];
                parmeter.e = vec_V[4, 0];
                parmeter.f = vec_V[5, 0];
                parmeter.g = vec_V[6, 0];
                parmeter.h = vec_V[7, 0];
                parmeter.i = vec_V[8, 0];
                parmeter.j = vec_V[9, 0];
                return new CommonExecuteResult<TripleSurfaceParmeter>(parmeter);
            }
            catch (Exception ex)
            {
                // Exceptions from the solve come back as a failed result instead of being thrown.
                return new CommonExecuteResult<TripleSurfaceParmeter>().SetInnerExecption(ex);
            }
        }

    }
}

/*
 * Fits z as a full quadratic in E and N by ordinary least squares. Coordinates are centred on the
 * sample means, and each point gives one row of six terms. The normal equations are solved for
 * coefficients a to f, which are stored with the means in a SquareSurfaceParmeter. GetParmeter
 * only rewraps that typed result as the general surface-parameter interface.
 */
using MathNet.Numerics.LinearAlgebra;
using QuariLor.SurfaceFitting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.SurfaceFitting
{
    public class SquareSurfaceFittor : BaseSurfaceFitter, ILQSurfaceFitter
    {
        public SquareSurfaceFittor() : base()
        {

            // Six coefficients are solved for, so six points is the smallest set that can
            // determine them.
            this.MinSampleCount = 6;

        }

        /// <summary>
        /// 二次方曲面拟合：返回参数结果
        /// </summary>
        public CommonExecuteResult<ISurfaceParmeter> GetParmeter<T>(IEnumerable<T> samplePoints) where T : ICoordinate
        {
            var result = GetSurfaceParmeter<T>(samplePoints);
            return new CommonExecuteResult<ISurfaceParmeter>

            {
                IsSuccess = result.IsSuccess,
                Content = result.Content,
                InnerException = result.InnerException
            };

        }

        /// <summary>
        /// 二次方曲面拟合：返回参数结果
        /// </summary>
        public CommonExecuteResult<SquareSurfaceParmeter> GetSurfaceParmeter<T>(IEnumerable<T> samplePoints) where T : ICoordinate
        {
            SquareSurfaceParmeter parmeter = new SquareSurfaceParmeter();
            // The means of N and E become the local origin. An empty sequence makes Average throw
            // here, outside the try block, and the sequence is enumerated three times in total.
            double avgY = samplePoints.Average(s => s.N);
            double avgX = samplePoints.Average(s => s.E);
            parmeter.avgX = avgX;
            parmeter.avgY = avgY;
            List<T> listPoints = new List<T>(samplePoints);
            var m_X = Matrix<double>.Build.Sparse(listPoints.Count, 6);
            var m_L = Matrix<double>.Build.Sparse(listPoints.Count, 1);
            Coordinate avgCoord = new Coordinate(avgY, avgX);
            for (int i = 0; i < listPoints.Count; i++)
            {
                var coord = listPoints[i];
                var y = coord.N - avgY;
                var x = coord.E - avgX;
                // The column order x, y, x², y², xy, 1 fixes which coefficient lands in a to f,
                // and it must match GetZValue.
                m_X[i, 0] = x;
                m_X[i, 1] = y;
                m_X[i, 2] = x * x;
                m_X[i, 3] = y * y;
                m_X[i, 4] = x * y;
                m_X[i, 5] = 1;
                m_L[i, 0] = coord.Z;
            }
            try
            {
                // Solves the normal equations (XᵀX)·c = Xᵀz for the six coefficients.
                var m_XTranpose = m_X.Transpose();
                var m_CB = m_XTranpose * m_X;
                var m_W = m_XTranpose * m_L;
                var result_Vec = m_CB.Solve(m_W);

                parmeter.a = result_Vec[0, 0];
                parmeter.b = result_Vec[1, 0];
                parmeter.c = result_Vec[2, 0];
                parmeter.d = result_Vec[3, 0];
                parmeter.e = result_Vec[4, 0];
                parmeter.f = result_Vec[5, 0];

                return new CommonExecuteResult<SquareSurfaceParmeter>(parmeter);
            }
            catch (Exception ex)
            {
                // Any exception from the solve is returned as a failed result instead of being
                // thrown.
                return new CommonExecuteResult<SquareSurfaceParmeter>().SetInnerExecption(ex);
            }
        }
    }
}

/*
 * Extends the common execution result with a station adjustment result, a double HarPar and a
 * MathNet matrix named Dxyz.
 */
using QuariLor.TraverseNet.Adjust;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra;

namespace QuariLor.TraverseNet
{
    public class SimpleResectionResult : CommonExecuteResult
    {

        public BaseAdjResult St { get; set; }

        public double HarPar { get; set; }

        public Matrix<double> Dxyz { get; set; }
    }

}

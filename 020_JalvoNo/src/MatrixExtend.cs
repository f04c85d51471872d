/*
 * Converts a 4×4 MathNet matrix into a WPF transform.
 */
using System.Windows.Media.Media3D;
using MathNet.Numerics.LinearAlgebra;
using JalvoNo.Visual3DModel;
using System.Windows.Media;

namespace JalvoNo
{
    public static class MatrixExtend
    {
        /// <summary>
        /// WPF's Matrix3D works on row vectors and keeps translation in the Offset row, so T is
        /// read as a column-vector matrix and transposed: T[0,3]=5 becomes OffsetX 5, moving points
        /// by 5 along X. T must be at least 4×4.
        /// </summary>
        public static MatrixTransform3D ToTransform3D(this Matrix<double> T)
        {
            MatrixTransform3D mT = new MatrixTransform3D()
            {
                Matrix = new Matrix3D()
                {
                    M11 = T[0, 0],
                    M12 = T[1, 0],
                    M13 = T[2, 0],
                    M14 = T[3, 0],
                    M21 = T[0, 1],
                    M22 = T[1, 1],
                    M23 = T[2, 1],
                    M24 = T[3, 1],
                    M31 = T[0, 2],
                    M32 = T[1, 2],
                    M33 = T[2, 2],
                    M34 = T[3, 2],
                    OffsetX = T[0, 3],
                    OffsetY = T[1, 3],
                    OffsetZ = T[2, 3],
                    M44 = T[3, 3]
                }
            };

            return mT;
        }


    }
}

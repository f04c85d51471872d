/*
 * CoordSysBasic holds three axis direction vectors, and TMOSCoorsSys adds an origin. The
 * constructors build a frame from an explicit basis, from a 4×4 matrix, from two points, or from
 * axis points. The point-based constructors go through CalVector, which normalises and squares up
 * the axes around the Y direction. The matrix methods export the axes as columns, either as a 3×3
 * basis or as a 4×4 homogeneous transform, or as an origin-plus-tips table.
 */
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace QuariLor.Geometry
{
    public class CoordSysBasic
    {
        /// <summary>
        /// X轴方向的单位向量
        /// </summary>
        public XYZ XAxisVector { set; get; }

        /// <summary>
        /// Y轴方向的单位向量
        /// </summary>
        public XYZ YAxisVector { set; get; }

        /// <summary>
        /// Z轴方向的单位向量
        /// </summary>
        public XYZ ZAxisVector { set; get; }
    }

    public class TMOSCoorsSys : CoordSysBasic
    {
        /// <summary>
        /// 新坐标系的原点在原坐标系下的坐标值
        /// </summary>
        public XYZ Origin { set; get; }

        public TMOSCoorsSys() { }

        public TMOSCoorsSys(XYZ origin, XYZ xAxisUnitVector, XYZ yAxisUnitVector, XYZ zAxisUnitVector)
        {
            Origin = origin;
            this.XAxisVector = xAxisUnitVector;
            this.YAxisVector = yAxisUnitVector;
            this.ZAxisVector = zAxisUnitVector;
        }

        /// <summary>
        /// The first three columns are read as the X, Y and Z axes and the fourth as the origin.
        /// This matches the layout GetTransponseMatrix(true) writes.
        /// </summary>
        public TMOSCoorsSys(Matrix<double> t)
        {
            this.XAxisVector = new XYZ(t[0, 0], t[1, 0], t[2, 0]);
            this.YAxisVector = new XYZ(t[0, 1], t[1, 1], t[2, 1]);
            this.ZAxisVector = new XYZ(t[0, 2], t[1, 2], t[2, 2]);
            this.Origin = new XYZ(t[0, 3], t[1, 3], t[2, 3]);
        }

        /// <summary>
        /// The origin comes from XYExtend.GetCenter of the two points, and Y is the unit vector
        /// from pt1 to pt2. For example, pt1 (0,0,0) and pt2 (0,2,0) give Y=(0,1,0), X = Y×(0,0,1)
        /// = (1,0,0) and Z = X×Y = (0,0,1).
        /// </summary>
        public TMOSCoorsSys(XYZ pt1, XYZ pt2)
        {
            this.Origin = new XYZ(XYExtend.GetCenter(pt1, pt2));
            this.YAxisVector = (pt2 - pt1).GetUintVector();
            this.XAxisVector = this.YAxisVector.CrossProduct(new XYZ(0, 0, 1)).GetUintVector();
            this.ZAxisVector = this.XAxisVector.CrossProduct(this.YAxisVector);
        }
        /// <summary>
        /// 如果坐标系是类文件格式的，一般情况下Y轴的正方向都是竖直方向
        /// </summary>
        /// <param name="origin">坐标原点的绝对坐标</param>
        /// <param name="xAxisPoint">X轴上任意一点的绝对坐标</param>
        /// <param name="yAxisPoint">Y轴上任意一点的绝对坐标</param>
        public TMOSCoorsSys(ICoordinate origin, ICoordinate xAxisPoint, ICoordinate yAxisPoint)
            : this(origin.ToXYZ(), xAxisPoint.ToXYZ(), yAxisPoint.ToXYZ())
        {
        }

        /// <summary>
        /// 如果坐标系是类文件格式的，一般情况下Y轴的正方向都是竖直方向
        /// </summary>
        /// <param name="origin">坐标原点的绝对坐标</param>
        /// <param name="xAxisPoint">X轴上任意一点的绝对坐标</param>
        /// <param name="yAxisPoint">Y轴上任意一点的绝对坐标</param>
        public TMOSCoorsSys(XYZ origin, XYZ xAxisPoint, XYZ yAxisPoint)
        {
            // Only the directions from the origin matter here, since CalVector normalises both
            // vectors.
            XYZ yAxisVector = yAxisPoint - origin;
            XYZ xAxisVector = xAxisPoint - origin;
            CalVector(yAxisVector, xAxisVector);
            this.Origin = origin;
        }

        public TMOSCoorsSys(XYZ origin, XYZ yAxisP1, XYZ yAxisP2, XYZ xAxisP1, XYZ xAxisP2)
        {
            // Here the origin is independent of the axis points. Each axis direction runs from its
            // first point to its second.
            XYZ yAxisVector = yAxisP2 - yAxisP1;
            XYZ xAxisVector = xAxisP2 - xAxisP1;
            CalVector(yAxisVector, xAxisVector);
            this.Origin = origin;
        }

        /// <summary>
        /// Y keeps its given direction and is only scaled to unit length. Z = X×Y, normalised. X is
        /// then rebuilt as Y×Z, so all three axes are perpendicular and the given X only picks the
        /// side. For example, y=(0,2,0) and x=(1,1,0) give Y=(0,1,0), Z=(0,0,1) and X=(1,0,0).
        /// </summary>
        private void CalVector(XYZ yVector_, XYZ xVector_)
        {
           
            XYZ yVector = yVector_ / yVector_.Lenght();
            XYZ xVector = xVector_ / xVector_.Lenght();


            var tmp = VectorTool.CrossProduct(xVector.X, xVector.Y, xVector.Z, yVector.X, yVector.Y, yVector.Z);

            XYZ zVector = new XYZ(tmp[0], tmp[1], tmp[2]);
            zVector /= zVector.Lenght();

            var tmp1 = VectorTool.CrossProduct(yVector.X, yVector.Y, yVector.Z, zVector.X, zVector.Y, zVector.Z);

            xVector = new XYZ(tmp1[0], tmp1[1], tmp1[2]);
            xVector /= xVector.Lenght();

            this.XAxisVector = xVector;
            this.YAxisVector = yVector;
            this.ZAxisVector = zVector;
        }

        #region 相关矩阵

        /// <summary>
        /// 坐标系的基底矩阵
        /// </summary>
        /// <returns></returns>
        public Matrix<double> GetCoordBaseMastrix()
        {
            // The axes are placed as columns, so multiplying this matrix by local components gives
            // the same direction in the parent frame.
            Matrix<double> matrix = Matrix<double>.Build.Dense(3, 3);
            matrix[0, 0] = this.XAxisVector.X;
            matrix[1, 0] = this.XAxisVector.Y;
            matrix[2, 0] = this.XAxisVector.Z;
            matrix[0, 1] = this.YAxisVector.X;
            matrix[1, 1] = this.YAxisVector.Y;
            matrix[2, 1] = this.YAxisVector.Z;
            matrix[0, 2] = this.ZAxisVector.X;
            matrix[1, 2] = this.ZAxisVector.Y;
            matrix[2, 2] = this.ZAxisVector.Z;
            return matrix;
        }

        public Matrix<double> GetTransponseMatrix(bool isUseOrigin = true)
        {
            // This is a homogeneous transform with the axes as columns and the origin in the
            // fourth column. Passing false leaves the translation at zero, for a pure rotation.
            Matrix<double> matrix = Matrix<double>.Build.Dense(4, 4);
            matrix[0, 0] = this.XAxisVector.X;
            matrix[1, 0] = this.XAxisVector.Y;
            matrix[2, 0] = this.XAxisVector.Z;
            matrix[0, 1] = this.YAxisVector.X;
            matrix[1, 1] = this.YAxisVector.Y;
            matrix[2, 1] = this.YAxisVector.Z;
            matrix[0, 2] = this.ZAxisVector.X;
            matrix[1, 2] = this.ZAxisVector.Y;
            matrix[2, 2] = this.ZAxisVector.Z;
            if (isUseOrigin)
            {
                matrix[0, 3] = this.Origin.X;
                matrix[1, 3] = this.Origin.Y;
                matrix[2, 3] = this.Origin.Z;
            }
            else
            {
                matrix[0, 3] = 0;
                matrix[1, 3] = 0;
                matrix[2, 3] = 0;
            }
            matrix[3, 0] = 0;
            matrix[3, 1] = 0;
            matrix[3, 2] = 0;
            matrix[3, 3] = 1;
            return matrix;
        }

        public Matrix<double> GetOXY()
        {
            // Row 0 is the origin, and rows 1 to 3 are the origin plus the X, Y and Z axis
            // vectors, one point per row.
            Matrix<double> matrix = Matrix<double>.Build.Dense(4, 3);
            matrix[0, 0] = this.Origin.X;
            matrix[0, 1] = this.Origin.Y;
            matrix[0, 2] = this.Origin.Z;

            var o_x = this.Origin + this.XAxisVector;

            matrix[1, 0] = o_x.X;
            matrix[1, 1] = o_x.Y;
            matrix[1, 2] = o_x.Z;

            var o_y = this.Origin + this.YAxisVector;

            matrix[2, 0] = o_y.X;
            matrix[2, 1] = o_y.Y;
            matrix[2, 2] = o_y.Z;

            var o_z = this.Origin + this.ZAxisVector;

            matrix[3, 0] = o_z.X;
            matrix[3, 1] = o_z.Y;
            matrix[3, 2] = o_z.Z;

            return matrix;
        }

        /// <summary>
        /// 获得由单位向量组成的矩阵
        /// </summary>
        /// <returns></returns>
        public double[] GetE0()
        {
            // This is the GetCoordBaseMastrix layout flattened row by row: each row holds one
            // coordinate of the X, Y and Z axes.
            double[] e = new double[9];
            e[0] = this.XAxisVector.X; e[1] = this.YAxisVector.X; e[2] = this.ZAxisVector.X;
            e[3] = this.XAxisVector.Y; e[4] = this.YAxisVector.Y; e[5] = this.ZAxisVector.Y;
            e[6] = this.XAxisVector.Z; e[7] = this.YAxisVector.Z; e[8] = this.ZAxisVector.Z;
            return e;
        }
        #endregion
    }
}

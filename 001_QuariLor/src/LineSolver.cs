/*
 * Fits a straight 3D line to points: the centroid is the point on the line, and the direction is
 * the first right singular vector of the centred point matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    /// <summary>
    /// 直线参数
    /// 直线方向向量为[i,j,k]过点[x,y,z]点为[x,y,z]
    /// 直线方程:[x,y,z]+[i,j,k]*t
    /// </summary>
    public class LineSolver
    {
        public double x { get; set; }

        public double y { get; set; }

        public double z { get; set; }

        public double i { get; set; }

        public double j { get; set; }

        public double k { get; set; }

        public void Estimate(List<XYZ> datas)
        {
            double SX = 0, SY = 0, SZ = 0 ;
            foreach (XYZ p in datas)
            {
                SX += p.X;
                SY += p.Y;
                SZ += p.Z;
            }

            // An empty list gives 0/0 here, so the centroid components are NaN.
            SX /= datas.Count;
            SY /= datas.Count;
            SZ /= datas.Count;

            // Each row holds one point minus the centroid, so every column has zero mean.
            var dense = new MathNet.Numerics.LinearAlgebra.Double.DenseMatrix(datas.Count, 3);
            foreach (XYZ p in datas)
            {
                MathNet.Numerics.LinearAlgebra.Vector<double> v = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(3);
                v[0] = p.X - SX;
                v[1] = p.Y - SY;
                v[2] = p.Z - SZ;
                dense.SetRow(datas.IndexOf(p), v);
            }

            var svd=dense.Svd();

            //求 U矩阵
            var u= svd.U.SubMatrix(0, datas.Count,0,Math.Min(3, svd.U.ColumnCount));


            //求解 长度为3的 Q矩阵
            var q= new MathNet.Numerics.LinearAlgebra.Double.DiagonalMatrix(svd.S.Count,svd.S.Count, svd.S.ToArray());

            //求解 VT矩阵
            var transposeVt = svd.VT.Transpose();


            //求解直线方向向量
            MathNet.Numerics.LinearAlgebra.Vector<double> vR = new MathNet.Numerics.LinearAlgebra.Double.DenseVector(3);
            // VT transposed gives V; its first column pairs with the largest singular value, so it
            // is the unit direction of greatest spread. Its sign can come out either way.
            vR = transposeVt.Column(0);


            x = SX;
            y = SY;
            z = SZ;
            i = vR[0];
            j = vR[1];
            k = vR[2];
        }

    }
}

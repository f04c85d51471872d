/*
 * Represents a surveyed point with name, N/E/Z coordinates, role flags for control, station and
 * initial point, target and station heights, and six stored elements of a symmetric 3×3 matrix.
 * The matrix elements are written from and rebuilt into a MathNet matrix with index 0 for N, 1 for
 * E and 2 for Z. Arithmetic operators return plain Coordinate values rather than new points.
 */
using MathNet.Numerics.LinearAlgebra;
using QuariLor.Geometry;
using System.ComponentModel;

namespace QuariLor.TraverseNet
{
    /// <summary>
    /// 一个共生点，也可叫控制点
    /// </summary>
    public class BaseCsPoint : IPointInfo, ICoordinate, INE
    {
        public virtual string POINT_NAME { get; set; } = string.Empty;
        public virtual double N { get; set; } = 0;
        public virtual double E { get; set; } = 0;
        public virtual double Z { get; set; } = 0;
        
        [Description("作为水平控制点")]
        public virtual bool IsControlPoint { get; set; } = false;
        [Description("作为垂直控制点")]
        public virtual bool IsVerControlPoint { get; set; } = false;

        /// <summary>
        /// 是否是测站点
        /// 若水平与垂直均为false，则为碎部点
        /// 若水平为true，垂直为false，则为水平控制点
        /// 若水平为false，垂直为true，则为垂直控制点
        /// 若水平垂直都为true，则为最优先的水平与垂直的控制点
        /// </summary>
        public virtual bool IsStation { get; set; } = false;
        /// <summary>
        /// 初始点
        /// 当数据无法通过简单的循环平差解算时，必须给定该点作为起算点，该点的信息将不会再求得
        /// </summary>
        public virtual bool IsInitialPoint { get; set; } = false;
        /// <summary>
        /// 觇标中心点的高度
        /// </summary>
        public virtual double TargetHeight { get; set; } = 0;
        public virtual double STATION_HIGHT { get; set; } = 0;

        /// <summary>
        /// 不提供使用的yzx加权阵元素
        /// </summary>
        public virtual double Dnn { get; set; } = 0;
        public virtual double Dee { get; set; } = 0;
        public virtual double Dzz { get; set; } = 0;
        public virtual double Dne { get; set; } = 0;
        public virtual double Dnz { get; set; } = 0;
        public virtual double Dez { get; set; } = 0;

        public BaseCsPoint() { }
        public BaseCsPoint(ICoordinate c)
        {
            // Copies coordinate values through the SetValue extension.
            this.SetValue(c);
        }
        public BaseCsPoint(GeoPoint geoPoint)
        {
            POINT_NAME = geoPoint.Name;
            N = geoPoint.N;
            E = geoPoint.E;
            Z = geoPoint.Z;
        }

        /// <summary>
        /// 不是控制点且不是测站点的，为碎步点
        /// </summary>
        [Description("不是控制点且不是测站点的，为碎步点")]
        public virtual bool IsDetailPoint { get => !IsControlPoint && !IsStation; }

        /// <summary>
        /// MemberwiseClone copies all properties; each one here is a value type or an immutable
        /// string, so the copy shares no mutable state.
        /// </summary>
        public BaseCsPoint Clone()
        {
            return (BaseCsPoint)MemberwiseClone();
        }

        /// <summary>
        /// 不提供使用的YZX加权阵
        /// </summary>
        /// <param name="Dxyz"></param>
        public void SetDxyz(Matrix<double> Dxyz)
        {
            // A null or non-3×3 matrix is ignored and leaves the stored values unchanged. Only the
            // diagonal and upper triangle are read.
            if (Dxyz != null && Dxyz.RowCount == 3 && Dxyz.ColumnCount == 3)
            {
                Dnn = Dxyz[0, 0];
                Dee = Dxyz[1, 1];
                Dzz = Dxyz[2, 2];
                Dne = Dxyz[0, 1];
                Dnz = Dxyz[0, 2];
                Dez = Dxyz[1, 2];
            }
        }
        /// <summary>
        /// Rebuilds a symmetric matrix from the six stored values by mirroring each off-diagonal
        /// element, for example Dne fills both [0,1] and [1,0].
        /// </summary>
        public Matrix<double> GetDxyz()
        {
            var dxyz = Matrix<double>.Build.Sparse(3, 3);
            dxyz[0, 0] = Dnn;
            dxyz[0, 1] = Dne;
            dxyz[0, 2] = Dnz;

            dxyz[1, 0] = Dne;
            dxyz[1, 1] = Dee;
            dxyz[1, 2] = Dez;

            dxyz[2, 0] = Dnz;
            dxyz[2, 1] = Dez;
            dxyz[2, 2] = Dzz;
            return dxyz;
        }
        public Coordinate GetCoordinate()
        {
            return new Coordinate() { N = N, E = E, Z = Z };
        }

        /// <summary>
        /// Each component is computed separately, including Z. The result carries no name or flags.
        /// </summary>
        public static Coordinate operator -(BaseCsPoint p1, BaseCsPoint p2)
        {
            return new Coordinate() { N = p1.N - p2.N, E = p1.E - p2.E, Z = p1.Z - p2.Z };
        }
        public static Coordinate operator +(BaseCsPoint p1, BaseCsPoint p2)
        {
            return new Coordinate() { N = p1.N + p2.N, E = p1.E + p2.E, Z = p1.Z + p2.Z };
        }
        public static Coordinate operator /(BaseCsPoint p1, double value)
        {
            return new Coordinate() { N = p1.N / value, E = p1.E / value, Z = p1.Z / value };
        }
    }

}

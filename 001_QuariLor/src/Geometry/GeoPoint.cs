/*
 * A named 3D point built on XYZ, with constructors from arrays, from an ICoordinate (E, N and Z
 * become X, Y and Z), from other points, and from two or three numbers. The operators and
 * transforms return new GeoPoint objects; Add is the one method that changes the point in place.
 * All operators except GeoPoint + GeoPoint, and every transform, copy Name from the left or
 * receiving point, so a name follows a point through a chain of operations.
 */
using System;

using QuariLor;

using MathNet.Numerics.LinearAlgebra;

namespace QuariLor.Geometry
{
    /// <summary>
    /// 三维点
    /// </summary>
    public class GeoPoint : XYZ
    {
        /// <summary>
        /// 名字
        /// </summary>
        public string Name { get; set; }

        public GeoPoint()
        {
        }

        public GeoPoint(double [] xyz):base(xyz) { }
        public GeoPoint(ICoordinate p)
        {
            this.X = p.E;
            this.Y = p.N;
            this.Z = p.Z;
        }
        public GeoPoint(XYZ p )
        {
            // A null argument leaves the coordinates at their defaults instead of throwing; the
            // GeoPoint overload below reads p directly.
            if(p!=null)
            {
                X = p.X;
                Y = p.Y;
                Z = p.Z;
            }
        }
        public GeoPoint(GeoPoint p)
        {
            X = p.X;
            Y = p.Y;
            Z = p.Z;
        }
        /// <summary>
        /// 构造一个XOY平面上的点
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public GeoPoint(double x, double y)
        {
            // Z is not assigned here and keeps XYZ's default.
            X = x;
            Y = y;
        }
        public GeoPoint(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }


        public static GeoPoint operator *(GeoPoint xYZ, double value)
        {
            var xyz2 = new GeoPoint();
            xyz2.Name = xYZ.Name;
            xyz2.X = xYZ.X * value;
            xyz2.Y = xYZ.Y * value;
            xyz2.Z = xYZ.Z * value;
            return xyz2;
        }

        public static GeoPoint operator *(Matrix<double> T, GeoPoint localPt)
        {
            Matrix<double> local;
            // A 4-row matrix is treated as a homogeneous transform: the point gets a fourth entry
            // of 1, so the last column adds a translation. For example, an identity rotation with
            // last column (1,2,3) maps (0,0,0) to (1,2,3). Any other row count uses a 3-entry
            // column, so only the linear part applies.
            if (T.RowCount == 4)
            {
                local = Matrix<double>.Build.Dense(4, 1);
                local[3, 0] = 1d;
            }
            else
            {
                local = Matrix<double>.Build.Dense(3, 1);
            }
            local[0, 0] = localPt.X;
            local[1, 0] = localPt.Y;
            local[2, 0] = localPt.Z;

            Matrix<double> dest = T * local;
            return new GeoPoint(dest[0, 0], dest[1, 0], dest[2, 0]) { Name = localPt.Name };
        }

        public static GeoPoint operator +(GeoPoint xyz1, GeoPoint xyz2)
        {
            // Unlike the GeoPoint + XYZ overload, the result here carries no Name.
            var xyz3 = new GeoPoint();
            xyz3.X = xyz2.X + xyz1.X;
            xyz3.Y = xyz2.Y + xyz1.Y;
            xyz3.Z = xyz2.Z + xyz1.Z;
            return xyz3;
        }
        public static GeoPoint operator +(GeoPoint xyz1, XYZ xyz2)
        {
            var xyz3 = new GeoPoint();
            xyz3.Name = xyz1.Name;
            xyz3.X = xyz2.X + xyz1.X;
            xyz3.Y = xyz2.Y + xyz1.Y;
            xyz3.Z = xyz2.Z + xyz1.Z;
            return xyz3;
        }
        public static GeoPoint operator -(GeoPoint xyz1, XYZ xyz2)
        {
            var xyz3 = new GeoPoint();
            xyz3.Name = xyz1.Name;
            xyz3.X = xyz1.X - xyz2.X;
            xyz3.Y = xyz1.Y - xyz2.Y;
            xyz3.Z = xyz1.Z - xyz2.Z;
            return xyz3;
        }
        public static GeoPoint operator /(GeoPoint xyz1, double value)
        {
            var xyz3 = new GeoPoint();
            xyz3.Name = xyz1.Name;
            xyz3.X = xyz1.X / value;
            xyz3.Y = xyz1.Y / value;
            xyz3.Z = xyz1.Z / value;
            return xyz3;
        }
        public static GeoPoint operator -(GeoPoint xyz1, GeoPoint xyz2)
        {
            var xyz3 = new GeoPoint();
            xyz3.Name = xyz1.Name;
            xyz3.X = xyz1.X - xyz2.X;
            xyz3.Y = xyz1.Y - xyz2.Y;
            xyz3.Z = xyz1.Z - xyz2.Z;
            return xyz3;
        }
        /// <summary>
        /// 深度复制
        /// </summary>
        /// <returns></returns>
        public GeoPoint Clone()
        {
            // MemberwiseClone makes a shallow copy of the same runtime type. Cloning an FmosPoint
            // therefore yields an FmosPoint whose reference-type members, such as its ARGB array,
            // are shared with the source.
            return (GeoPoint)this.MemberwiseClone();
        }
        /// <summary>
        /// 转换为本地坐标系
        /// </summary>
        /// <param name="coorsSys"></param>
        public GeoPoint GetLocalCoord(TMOSCoorsSys coorsSys)
        {
            // The generic helper's result is given this point's Name explicitly, the same step
            // that follows every transform below.
            var p = this.GetLocalCoord<GeoPoint>(coorsSys);
            p.Name = this.Name;
            return p;
        }
        /// <summary>
        /// 全局坐标系下的移动
        /// </summary>
        /// <param name="Vector"></param>
        public GeoPoint Move(XYZ Vector)
        {
            // Resolves to the GeoPoint + XYZ operator, which returns a new point and keeps Name.
            return this + Vector;
        }
        public void Add(XYZ xyz)
        {
            // Changes this object in place, so every line or polygon holding it sees the new
            // coordinates.
            this.X = this.X + xyz.X;
            this.Y = this.Y + xyz.Y;
            this.Z = this.Z + xyz.Z;
        }
        public GeoPoint Rotate(Matrix<double> R)
        {
            GeoPoint p = this.Rotate<GeoPoint>(R);
            p.Name = Name;
            return p; 
        }

        public GeoPoint Rotate(XYZ basePoint, XYZ vector)
        {
           GeoPoint p=this.Rotate<GeoPoint>(basePoint, vector);
            p.Name = Name;
            return p;
        }

        public GeoPoint LinearCombination(CoordSysBasic coordSysBasic)
        {
            var p = XYZExtend.LinearCombination<GeoPoint>(this, coordSysBasic);
            p.Name = Name;
            return p;
        }

        public GeoPoint Move(double dx, double dy, double dz)
        {
            return this + new XYZ(dx, dy, dz);
        }

        public GeoPoint Convert(TMOSCoorsSys source, TMOSCoorsSys target)
        {
           var p = XYZExtend.Convert<GeoPoint>(this, source, target);
           p.Name = Name;
            return p;
        }
    }
}

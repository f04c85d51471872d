/*
 * Three-component vector used both as X, Y, Z and as a survey coordinate, where N reads and writes
 * Y and E reads and writes X, so both views share the same storage. Operators and helpers return
 * new instances and cover scaling, addition and subtraction with vectors or coordinates, dot and
 * cross products through VectorTool, matrix transforms, rotation about an axis, normalisation, and
 * conversion into and out of a TMOSCoorsSys frame through VectorTool and the XYZExtend methods.
 * PXYZ is a struct holding the same X, Y, Z with the same N and E aliases, and ToStruct produces
 * it.
 */
using MathNet.Numerics.LinearAlgebra;
using QuariLor.Geometry;
using System;
using System.Collections.Generic;

namespace QuariLor
{
    /// <summary>
    /// 三维向量
    /// </summary>
    public class XYZ : XY, IXYZ, ICoordinate
    {
        public XYZ()
        {

        }
        public XYZ(ICoordinate p)
        {
            this.X = p.E;
            this.Y = p.N;
            this.Z = p.Z;
        }
        /// <summary>
        /// Only X and Y come from the IXY; Z stays 0.
        /// </summary>
        public XYZ(IXY p)
        {
            this.X = p.X;
            this.Y = p.Y;
        }

        public XYZ(XYZ p)
        {
            this.X = p.X;
            this.Y = p.Y;
            this.Z = p.Z;
        }
        public XYZ(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }
        /// <summary>
        /// 构建一个新的向量
        /// </summary>
        /// <param name="x">x 分向量</param>
        /// <param name="y">y 分向量</param>
        /// <param name="z">z 分向量</param>
        public XYZ(double x, double y, double z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
        }
        /// <param name="xyz"></param>
        public XYZ(double[] xyz) 
        {
            // Array order is X, Y, Z, the order ToXYZArray writes; fewer than three entries throw
            // IndexOutOfRangeException.
            this.X = xyz[0];
            this.Y = xyz[1];
            this.Z = xyz[2];
        }

        /// <summary>
        ///  构建数组
        /// </summary>
        /// <returns></returns>
        public new double[] ToXYZArray() 
        {
            // Hides XY.ToXYZArray rather than overriding it, so a call through an XY reference
            // returns the base version with height 0.
            return new double[] { this.X, this.Y, this.Z}; 
        }
        /// <summary>
        /// 高程
        /// </summary>
        public virtual double Z
        {
            get;
            set;
        }
        /// <summary>
        /// Alias of Y; because Y is virtual, a subclass that overrides Y also changes what N
        /// returns.
        /// </summary>
        public virtual double N 
        {
            get
            {
                return Y;
            }
            set
            {
                Y = value;
            }
        }
        public virtual double E
        {
            get
            {
                return X;
            }
            set
            {
                X = value;
            }
        }

        /// <summary>
        /// 矩阵乘以坐标 转点
        /// </summary>
        /// <param name="T"></param>
        /// <param name="localPt"></param>
        /// <returns></returns>
        public static XYZ operator *(MathNet.Numerics.LinearAlgebra.Matrix<double> T, XYZ localPt)
        {
            MathNet.Numerics.LinearAlgebra.Matrix<double> matrix;
            // A 4-row matrix is treated as homogeneous: the point gets a fourth component of 1, so
            // a translation column is applied. Any other row count uses a plain 3x1 column. The
            // matrix column count must match the column height or MathNet throws, and only the
            // first three result rows are kept.
            if (T.RowCount == 4)
            {
                matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(4, 1);
                matrix[3, 0] = 1;
            }
            else {
               matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(3, 1);
            }
            matrix[0, 0] = localPt.X;
            matrix[1, 0] = localPt.Y;
            matrix[2, 0] = localPt.Z;
            var res = T * matrix;
            return new XYZ(res[0, 0], res[1, 0], res[2, 0]);
        }

        /// <summary>
        /// 三维向量乘以数值
        /// </summary>
        /// <param name="xYZ"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XYZ operator *(XYZ xYZ, Double value)
        {
            return new XYZ { X = xYZ.X * value, Y = xYZ.Y * value, Z = xYZ.Z * value };
        }
        /// <summary>
        /// 数值乘以三维向量
        /// </summary>
        /// <param name="value"></param>
        /// <param name="xYZ"></param>
        /// <returns></returns>
        public static XYZ operator *(Double value, XYZ xYZ)
        {
            return new XYZ { X = xYZ.X * value, Y = xYZ.Y * value, Z = xYZ.Z * value };
        }

        /// <summary>
        /// Z值增加一个增量值 1 0 0 变成1 0 dz
        /// </summary>
        /// <param name="dz"></param>
        /// <returns></returns>
        public XYZ ZAdd(Double dz) 
        {
            // Returns a new point shifted in height only, e.g. (1, 0, 0).ZAdd(2) gives (1, 0, 2).
            return new XYZ(this.X, this.Y, this.Z + dz);
        }

        /// <summary>
        /// 判断坐标是否相等
        /// </summary>
        /// <returns></returns>
        public bool CoordinateEqual(XYZ p2) 
        {
            // A null argument is simply unequal. Components are compared exactly, without the
            // 0.000001 tolerance of IsCoordinateSame.
            if (p2 == null) return false;
            return this.X == p2.X && this.Y == p2.Y && this.Z == p2.Z;
        }

        /// <summary>
        /// 设定值
        /// </summary>
        /// <param name="xyz"></param>
        public void SetArray(ref double[] xyz)
        {
            // Writes into the caller's array in X, Y, Z order; the array must hold at least three
            // entries.
            xyz[ 0] = this.X;
            xyz[ 1] = this.Y;
            xyz[ 2] = this.Z;
        }

        /// <summary>
        /// 三维向量除以数值
        /// </summary>
        /// <param name="xYZ"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XYZ operator /(XYZ xYZ, double value)
        {
            return new XYZ { X = xYZ.X / value, Y = xYZ.Y / value, Z = xYZ.Z / value };
        }

        /// <summary>
        /// 向量的点乘
        /// </summary>
        /// <param name="p2"></param>
        /// <returns></returns>
        public double DotProduct(XYZ p2)
        {
            return VectorTool.DotProduct(this.X, this.Y, this.Z, p2.X, p2.Y, p2.Z);
        }
        /// <summary>
        /// 向量点乘
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public double DotProduct(double x, double y, double z)
        {
            return VectorTool.DotProduct(this.X, this.Y, this.Z, x, y, z);
        }

        /// <summary>
        /// 向量叉乘
        /// </summary>
        /// <param name="p2"></param>
        /// <returns></returns>
        public XYZ CrossProduct(XYZ p2)
        {
            var crossProduct = VectorTool.CrossProduct(this.X, this.Y, this.Z, p2.X, p2.Y, p2.Z);
            return new XYZ(crossProduct[0], crossProduct[1], crossProduct[2]);
        }
        public XYZ CrossProduct(double x, double y, double z)
        {
            var crossProduct = VectorTool.CrossProduct(this.X, this.Y, this.Z, x, y, z);
            return new XYZ(crossProduct[0], crossProduct[1], crossProduct[2]);
        }

        #region 自定系下坐标分中系坐标系下坐标的转换

        /// <summary>
        /// 除4x4矩阵运算与向量加法
        /// </summary>
        /// <param name="xyz1"></param>
        /// <param name="xyz2"></param>
        /// <returns></returns>
        public static XYZ operator +(XYZ xyz1, XYZ xyz2)
        {
            // When both sides are XYZ this overload is chosen over the IXYZ one; both give the
            // same sum.
            return new XYZ { X = xyz2.X + xyz1.X, Y = xyz2.Y + xyz1.Y, Z = xyz2.Z + xyz1.Z };
        }
        /// <summary>
        /// 除4x4矩阵运算与向量减法
        /// </summary>
        /// <param name="xyz1"></param>
        /// <param name="xyz2"></param>
        /// <returns></returns>
        public static XYZ operator -(XYZ xyz1, XYZ xyz2)
        {
            return new XYZ { X = xyz1.X - xyz2.X, Y = xyz1.Y - xyz2.Y, Z = xyz1.Z - xyz2.Z };
        }
        /// <summary>
        /// 运算与向量加法
        /// </summary>
        /// <param name="xyz1"></param>
        /// <param name="xyz2"></param>
        /// <returns></returns>
        public static XYZ operator +(XYZ xyz1, IXYZ xyz2)
        {
            return new XYZ { X = xyz2.X + xyz1.X, Y = xyz2.Y + xyz1.Y, Z = xyz2.Z + xyz1.Z };
        }
        /// <summary>
        /// 向量减法
        /// </summary>
        /// <param name="xyz1"></param>
        /// <param name="xyz2"></param>
        /// <returns></returns>
        public static XYZ operator -(XYZ xyz1, IXYZ xyz2)
        {
            return new XYZ { X = xyz1.X - xyz2.X, Y = xyz1.Y - xyz2.Y, Z = xyz1.Z - xyz2.Z };
        }

        /// <summary>
        /// 坐标减法
        /// </summary>
        /// <param name="xyz1"></param>
        /// <param name="xyz2"></param>
        /// <returns></returns>
        public static XYZ operator -(XYZ xyz1, ICoordinate xyz2)
        {
            // Subtracts E from X and N from Y, so an ICoordinate is matched axis for axis with
            // this vector's east and north storage.
            return new XYZ { X = xyz1.X - xyz2.E, Y = xyz1.Y - xyz2.N, Z = xyz1.Z - xyz2.Z };
        }



        #endregion
        /// <summary>
        /// 转成方便计算的坐标
        /// </summary>
        /// <returns></returns>
        public Coordinate ToCoordinate() 
        {
            // Y goes to N and X goes to E, the reverse of the Coordinate(XYZ) constructor.
            return new Coordinate { N = this.Y, E = this.X, Z = this.Z,  };
        }
        /// <summary>
        ///线长度
        /// </summary>
        /// <returns></returns>
        public new double GetLenght()
        {
            // Hides XY.GetLenght, so through an XY reference the 2D length is used instead of this
            // 3D one.
            return Lenght();
        }
        /// <summary>
        /// 方位
        /// </summary>
        /// <param name="lookAt"></param>
        /// <returns></returns>
        public Double GetAzimuth(XYZ lookAt)
        {
            // Y is handed over as north and X as east, giving the azimuth in degrees from this
            // point toward lookAt.
            return AngCoordCaculater.GetAzimuth(this.Y, this.X, lookAt.Y, lookAt.X, OutPutFormat.Degree);
        }
        public Double GetAzimuth()
        {
            // Azimuth of the vector itself, measured from the origin.
            return AngCoordCaculater.GetAzimuth(0, 0, this.Y, this.X, OutPutFormat.Degree);
        }

        /// <summary>
        /// 获取平面长度
        /// </summary>
        /// <returns></returns>
        public Double GetXOYLenght()
        {
            return Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// 获取YOZ面长度
        /// </summary>
        /// <returns></returns>
        public Double GetYOZLenght()
        {
            return Math.Sqrt(Z * Z + Y * Y);
        }

        /// <summary>
        /// 获取XOZ面长度
        /// </summary>
        /// <returns></returns>
        public Double GetXOZLenght()
        {
            return Math.Sqrt(X * X + Z * Z);
        }


        /// <summary>
        /// 获取xyz的长度
        /// </summary>
        /// <returns></returns>
        public Double Lenght()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        /// <summary>
        /// 计算当前的矢量绕一个平行矢量的旋转。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="basePoint"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public T Rotate<T>(XYZ basePoint, XYZ vector) where T : XYZ, new()
        {
            // The vector carries both axis and angle: its direction is the axis and its length is
            // the angle in radians, converted to degrees for VectorTool. A zero vector returns an
            // unrotated copy.
            var length = vector.Lenght();
            if (length == 0)
            {
                return new T { X = X, Y = Y, Z = Z };
            }
            var current = new T
            {
                X = X,
                Y = Y,
                Z = Z
            };
            // Moves the point so that basePoint is the origin, rotates it, then moves it back, so
            // the rotation axis passes through basePoint. Example: vector (0, 0, π/2) has length
            // π/2, axis (0, 0, 1) and angle 90 degrees.
            current.X -= basePoint.X;
            current.Y -= basePoint.Y;
            current.Z -= basePoint.Z;
            var after = VectorTool.RotateAroundVector(new double[] { current.X, current.Y, current.Z }, new double[] { vector.X / length, vector.Y / length, vector.Z / length }, length / Math.PI * 180);
            current.X = after[0] + basePoint.X;
            current.Y = after[1] + basePoint.Y;
            current.Z = after[2] + basePoint.Z;
            return current;
        }

        public XYZ Clone()
        {
            // MemberwiseClone keeps the runtime type, so a subclass instance clones as that
            // subclass; all fields are doubles, so nothing is shared.
            return (XYZ)this.MemberwiseClone();
        }

        public T ToWorldCoord<T>(TMOSCoorsSys currentCoodSys) where T : XYZ, new()
        {
            // Inverse of GetLocalCoord: combines the local components with the system's axes and
            // then adds its origin.
            return this.ConvertBack<T>(currentCoodSys);
        }



        public XYZ DotProject(CoordSysBasic coordSysBasic)
        {
            // Each component is the dot product with one axis vector of coordSysBasic, giving the
            // point's components along those axes; with unit orthogonal axes this is a rotation
            // into that basis.
            return new XYZ(DotProduct(coordSysBasic.XAxisVector), DotProduct(coordSysBasic.YAxisVector), DotProduct(coordSysBasic.ZAxisVector));
        }

        public T GetLocalCoord<T>(TMOSCoorsSys coorsSys) where T : IXYZ, new()
        {
            return VectorTool.GetLocalCoord<T>(X, Y, Z, coorsSys);
        }

        public XYZ GetLocalCoord(TMOSCoorsSys coorsSys)
        {
            return VectorTool.GetLocalCoord<XYZ>(X, Y, Z, coorsSys);
        }

        public XYZ GetUintVector()
        {
            // Divides by the 3D length, so a zero vector yields NaN components; Normalization
            // below does the same through GetLenght.
            double l = this.Lenght();
            return this / l;
        }
        public T Rotate<T>(Matrix<double> R) where T :XYZ, new()
        {
            // R must have three columns, and only its first three rows are read back into the
            // result.
            MathNet.Numerics.LinearAlgebra.Matrix<double> matrix= MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.Dense(3, 1);
            matrix[0, 0] = this.X;
            matrix[1, 0] = this.Y;
            matrix[2, 0] = this.Z;
            var matrix1 = R * matrix;
            return new T{ X= matrix1[0,0],Y= matrix1[1,0], Z = matrix1[2, 0] };
        }

        public XYZ Move(IXYZ Vector) 
        {
            // Adds the vector to this point through the XYZ plus IXYZ operator.
            return this + Vector;
        }

        public T Move<T>(IXYZ Vector) where T : IXYZ, new ()
        {
            var post = this + Vector;
            return new T { X= post.X,Y= post.Y,Z = post.Z};
        }
        public XYZ Move(double dx, double dy, double dz)
        {
            return this + new XYZ(dx,dy,dz);
        }
        public XYZ Normalization()
        {
            var lenght = this.GetLenght();
            return new XYZ(this.X/ lenght,this.Y/ lenght,this.Z / lenght);
        }

        public override string ToString()
        {
            // Four decimals joined by commas and formatted with the current culture, e.g.
            // (1.23456, 2, 3) gives "1.2346,2.0000,3.0000" where the decimal mark is a point.
            return $"{this.X:F4},{this.Y:F4},{this.Z:F4}";
        }

        /// <summary>
        /// 获取离当前最近的点
        /// </summary>
        /// <param name="others"></param>
        /// <returns></returns>
        public (XYZ Nearest, double Distance) GetNearest(IEnumerable<XYZ> others)
        {
            // Same scan as Coordinate.GetNearest: empty input returns (null, double.MaxValue) and
            // ties keep the first candidate.
            var minDistance = double.MaxValue;
            XYZ nearest = null;
            foreach (var candidate in others)
            {
                var distance = XYExtend.DistanceTo(this, candidate);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearest = candidate;
                }
            }
            return (nearest, minDistance);
        }

        public PXYZ ToStruct()
        {
            return new PXYZ { X = this.X, Y = this.Y, Z = this.Z };
        }
    }
    /// <summary>
    /// Value-type form of XYZ that is copied on assignment; N and E share storage with Y and X as
    /// in the class.
    /// </summary>
    public struct PXYZ : IXYZ, IXY
    {
        double x, y, z;
        public double X { get => x; set => x=value; }
        public double Y { get => y; set => y=value; }
        public double Z { get => z; set => z=value; }
        public double N { get => y; set => y=value; }
        public double E { get => x; set => x=value; }

        public static PXYZ operator +(PXYZ xyz1, IXYZ xyz2)
        {
            return new PXYZ() { X = xyz2.X + xyz1.X, Y = xyz2.Y + xyz1.Y, Z = xyz2.Z + xyz1.Z };
        }
        /// <summary>
        /// 向量减法
        /// </summary>
        /// <param name="xyz1"></param>
        /// <param name="xyz2"></param>
        /// <returns></returns>
        public static PXYZ operator -(PXYZ xyz1, IXYZ xyz2)
        {
            return new PXYZ() { X = xyz1.X - xyz2.X, Y = xyz1.Y - xyz2.Y, Z = xyz1.Z - xyz2.Z };
        }

        /// <summary>
        /// 坐标减法
        /// </summary>
        /// <param name="xyz1"></param>
        /// <param name="xyz2"></param>
        /// <returns></returns>
        public static PXYZ operator -(PXYZ xyz1, ICoordinate xyz2)
        {
            // Matches east and north the same way as the class version.
            return new PXYZ() { X = xyz1.X - xyz2.E, Y = xyz1.Y - xyz2.N, Z = xyz1.Z - xyz2.Z };
        }

        public PXYZ GetLocalCoord(TMOSCoorsSys coorsSys)
        {
            // Casting this to IXYZ boxes a copy and picks the IXYZ overload of
            // VectorTool.GetLocalCoord; the three values it yields are unpacked into a fresh PXYZ.
            var xyz = new PXYZ();
            (xyz.X, xyz.Y, xyz.Z) = VectorTool.GetLocalCoord((IXYZ)this, coorsSys);
            return xyz;
        }
    }

}

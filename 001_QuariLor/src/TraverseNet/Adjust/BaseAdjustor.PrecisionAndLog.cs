/*
 * Turns total-station errors in slope distance, vertical angle and horizontal angle into variances
 * and precisions of derived quantities, and renders adjustment inputs and results as titled text
 * tables. Single-point propagation is first-order, F·Σ·Fᵀ. The two-point overloads stack two
 * per-point covariance matrices block-diagonally, then apply either a distance gradient or a
 * difference operator. GetSdAcc is the distance-error model that GetDHdVdHar and
 * GetTwoPointDistAccII build on. Each table method fills one ConsoleTable, and several change
 * column count, title and headers mid-way to put multiple sections into one string. Log text
 * reaches listeners only through AdjustLogMsgEvent, and only while PauseBroadCastLog is false.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
namespace QuariLor.TraverseNet.Adjust
{
    public sealed partial class BaseAdjustor
    {
        /// <summary>
        /// Listeners get each log line with a newline already appended, and the object argument is
        /// always the adjustor instance raising the event.
        /// </summary>
        public event Action<string, object> AdjustLogMsgEvent;

        /// <summary>
        /// Both overloads behave alike: they return silently while PauseBroadCastLog is set,
        /// otherwise append Environment.NewLine and raise the event with this as sender. The sender
        /// parameter here is not used. A call with only a string binds to the overload below, which
        /// has no optional parameter.
        /// </summary>
        private void AdjustLogMsgBroadCast(string str, object sender = null)
        {
            if (PauseBroadCastLog) { return; }
            AdjustLogMsgEvent?.Invoke(str + Environment.NewLine, this);
        }

        private void AdjustLogMsgBroadCast(string str)
        {
            if (PauseBroadCastLog) { return; }
            AdjustLogMsgEvent?.Invoke(str + Environment.NewLine, this);
        }
        /// <summary>
        /// 获取综合方差的计算方法
        /// </summary>
        /// <param name="precision">全站仪精度</param>
        /// <param name="hAng">水平角</param>
        /// <param name="vAng">竖直角</param>
        /// <param name="sd">斜距</param>
        /// <param name="time">用的图的个数</param>
        /// <returns>3阶协方差阵，对应H,V,R</returns>
        public static Matrix<double> GetDHdVdHar(InstrumentPrecision precision, double hAng, double vAng, double sd, int time = 1)
        {
            // A zero count would divide every variance below by zero, so it is treated as a single
            // observation.
            if (time == 0) { time = 1; }
            //计算每公里精度值、固定误差、每千米观测值中误差
            double sdAcc = GetSdAcc(sd, precision.InstruFixSdError, precision.InstruProSdError, time);
            // The scaling by 1000 comes after GetSdAcc, which takes the unscaled distance; the
            // scaled value only feeds the angular partials below.
            sd = sd * 1000;
            //获取竖直角度数
            vAng = MathTool.DegToRad(vAng);
            // f is the Jacobian of (horizontal distance, vertical distance, horizontal angle) with
            // respect to (slope distance, vertical angle, horizontal angle). Row 0 differentiates
            // sd·sin v, row 1 differentiates sd·cos v, and row 2 passes the horizontal angle
            // through unchanged. The angle columns are divided by UnitParam, the scale every
            // angular partial in this file uses. Example: at v = 90° row 0 is (1, 0, 0) and row 1
            // is (0, −sd/UnitParam, 0), so horizontal distance then carries only the distance
            // error.
            Matrix<double> f = Matrix<double>.Build.Sparse(3, 3);
            f[0, 0] = Math.Sin(vAng);
            f[0, 1] = sd * Math.Cos(vAng) / UnitParam;
            f[0, 2] = 0;
            f[1, 0] = Math.Cos(vAng);
            f[1, 1] = -1 * sd * Math.Sin(vAng) / UnitParam;
            f[1, 2] = 0;
            f[2, 0] = 0;
            f[2, 1] = 0;
            f[2, 2] = 1;
            // g is diagonal, so the three raw observations are taken as uncorrelated. The angle
            // variances are divided by time here, while the distance term already had time applied
            // inside GetSdAcc.
            Matrix<double> g = Matrix<double>.Build.Sparse(3, 3);
            //对角阵赋值
            g[0, 0] = sdAcc * sdAcc;
            g[1, 1] = precision.InstruVarAcc * precision.InstruVarAcc / time;
            g[2, 2] = precision.InstruHarAcc * precision.InstruHarAcc / time;
            // 调用数学库的方法计算求得精度矩阵，返回二维数组
            return f * g * f.Transpose();
        }

        /// <summary>
        /// Propagates the errors of sides b and a into the N and E variances of a point at distance
        /// b and direction r. f is the derivative of arccos K, and g and h are the partials of (b²
        /// + c² − a²)/(2bc) with respect to b and a. So i and j are the partials of the angle
        /// arccos K with respect to b and a. K must lie strictly between −1 and 1, otherwise f is
        /// infinite or NaN. The outputs are variances, not square roots.
        /// </summary>
        private static void GetNEAcc(double bAcc, double aAcc, double K, double a, double c, double b, double r, out double NAcc, out double EAcc)
        {
            // The three sides are scaled by 1000 before use, matching the sd·1000 scaling in
            // GetDHdVdHar, and r arrives in degrees.
            a = a * 1000;
            b = b * 1000;
            c = c * 1000;
            r = MathTool.DegToRad(r);
            double f = -1 / Math.Sqrt(1 - K * K);
            double g = 1 / (2 * c) - c / (2 * b * b) + a * a / (2 * b * b * c);
            double h = -1 * a / (b * c);
            double i = f * g;
            double j = f * h;
            // k is the standard error of the angle from the two independent side errors,
            // √(i²·bAcc² + j²·aAcc²). This is the only place aAcc enters.
            double k = Math.Sqrt(i * i * bAcc * bAcc + j * j * aAcc * aAcc);
            // Covariance of (b, angle). The off-diagonal i·bAcc² couples the angle to b, because b
            // enters the angle through g.
            Matrix<double> l = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { bAcc * bAcc, i * bAcc * bAcc },
                                                                                                            {i * bAcc * bAcc,  k * k } }));
            // m and n are the gradients of N = b·cos r and E = b·sin r with respect to (b, angle),
            // with the angle column divided by UnitParam. Each quadratic form below therefore
            // yields one scalar variance.
            Matrix<double> m = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { Math.Cos(r), -1 * Math.Sin(r) * b / UnitParam } }));
            Matrix<double> n = Matrix<double>.Build.SparseOfRowArrays(MathTool.ToMulArray(new double[,] { { Math.Sin(r), Math.Cos(r) * b / UnitParam } }));

            NAcc = (m * l * m.Transpose())[0, 0];
            EAcc = (n * l * n.Transpose())[0, 0];
        }

        /// <summary>
        /// 获取距离方差的方法
        /// </summary>
        /// <param name="dAvgSD">距离值</param>
        /// <param name="instruFixSdError">固定误差</param>
        /// <param name="instruProSdError">比例误差</param>
        /// <returns>距离方差的值</returns>
        public static double GetSdAcc(double dAvgSD, double instruFixSdError, double instruProSdError)
        {
            // Delegates with time = 1, a single observation.
            return GetSdAcc(dAvgSD, instruFixSdError, instruProSdError, 1);
        }

        /// <summary>
        /// 获取距离方差的方法
        /// </summary>
        /// <param name="dAvgSD">距离值</param>
        /// <param name="instruFixSdError">固定误差</param>
        /// <param name="instruProSdError">比例误差</param>
        /// <returns>距离方差的值</returns>
        public static double GetSdAcc(double dAvgSD, double instruFixSdError, double instruProSdError, int time)
        {
            //每公里观测值中误差
            double nc;
            // The error is a fixed part plus a proportional part scaled by distance/1000. Example:
            // distance 100, fixed 1, proportional 2 gives nc = 1 + 2·100/1000 = 1.2.
            nc = instruFixSdError + instruProSdError * dAvgSD / 1000;
            // The result is a standard error, not a variance: √(nc²/time) = |nc|/√time. With nc =
            // 1.2 and time 4 it returns 0.6. A time of 0 gives infinity, or NaN when nc is also
            // zero.
            return Math.Sqrt(nc * nc / time);
        }

        /// <summary>
        /// 获取平距方差
        /// </summary>
        /// <param name="InstruAngleAcc">全站仪标称测角精度</param>
        public static double GetHdAcc(double sdAcc, double InstruAngleAcc, double dAvgSD, double dAvgVar, int Time = 1)
        {
            // Scalar form of row 0 of GetDHdVdHar: the horizontal distance sd·sin v has partial
            // sin v for the distance and sd·1000·cos v/UnitParam for the angle. Time divides both
            // terms here, including the sdAcc term. Example: at v = 90° the angle term vanishes
            // and the result is sdAcc/√Time.
            double df = Math.Sin(MathTool.DegToRad(dAvgVar));
            double dj = Math.Cos(MathTool.DegToRad(dAvgVar));
            double df0 = df;
            double dj0 = dAvgSD * 1000 * dj / UnitParam;
            return Math.Sqrt((df0 * df0 * sdAcc * sdAcc + dj0 * dj0 * InstruAngleAcc * InstruAngleAcc) / Time);
        }

        /// <summary>
        /// 获取垂距方差
        /// </summary>
        /// <param name="InstruAngleAcc">全站仪标称测角精度</param>
        public static double GetVdAcc(double sdAcc, double InstruAngleAcc, double dAvgSD, double dAvgVar, int Time = 1)
        {
            // Mirror of GetHdAcc for the vertical distance sd·cos v, with the roles of sin and cos
            // swapped. The minus sign of ∂(cos v)/∂v disappears because the partial is squared.
            // Example: at v = 90° the distance term vanishes and only the angle term,
            // sd·1000/UnitParam·InstruAngleAcc, divided by √Time, remains.
            double df = Math.Sin(MathTool.DegToRad(dAvgVar));
            double dj = Math.Cos(MathTool.DegToRad(dAvgVar));
            double df0 = dj;
            double dj0 = dAvgSD * 1000 * df / UnitParam;
            return Math.Sqrt((df0 * df0 * sdAcc * sdAcc + dj0 * dj0 * InstruAngleAcc * InstruAngleAcc) / Time);
        }
        /// <summary>
        /// 获取两点间距离的先验精度
        /// </summary>
        /// <param name="Precision">全站仪精度</param>
        /// <param name="har1">第一点水平角</param>
        /// <param name="var1">第一点天顶距</param>
        /// <param name="sd1">第一点斜距</param>
        /// <param name="har2">第二点水平角</param>
        /// <param name="var2">第二点天顶距</param>
        /// <param name="sd2">第二点斜距</param>
        public static double GetTwoPointDistAcc(InstrumentPrecision Precision, double har1, double var1, double sd1, double har2, double var2, double sd2)
        {
            // Each point's covariance comes from GetDnez and its coordinates from CulCoordinate
            // with the same 0 argument. The pair is handed to the matrix overload of
            // GetTwoPointDistAcc3D, so this method gives the same result as the
            // GetTwoPointDistAcc3D overload with the same parameters.
            var d1 = GetDnez(Precision, har1, var1, sd1);
            var d2 = GetDnez(Precision, har2, var2, sd2);
            Coordinate point1 = new Coordinate();
            AngCoordCaculater.CulCoordinate(point1, 0, sd1, har1, var1);
            Coordinate point2 = new Coordinate();
            AngCoordCaculater.CulCoordinate(point2, 0, sd2, har2, var2);
            return GetTwoPointDistAcc3D(d1, d2, point1, point2);
        }

        /// <summary>
        /// 获取两点的空间距离的精度
        /// </summary>
        [Description(" 获取两点的空间距离的精度")]
        public static double GetTwoPointDistAcc3D(InstrumentPrecision Precision, double har1, double var1, double sd1, double har2, double var2, double sd2)
        {
            // Same sequence as GetTwoPointDistAcc. Only the order of the CulCoordinate calls
            // differs, which cannot change the result because each call fills its own Coordinate.
            var d1 = GetDnez(Precision, har1, var1, sd1);
            var d2 = GetDnez(Precision, har2, var2, sd2);
            Coordinate point1 = new Coordinate();
            Coordinate point2 = new Coordinate();
            AngCoordCaculater.CulCoordinate(point1, 0, sd1, har1, var1);
            AngCoordCaculater.CulCoordinate(point2, 0, sd2, har2, var2);
            return GetTwoPointDistAcc3D(d1, d2, point1, point2);
        }

        /// <summary>
        /// 获取两点的空间距离的精度
        /// </summary>
        [Description(" 获取两点的空间距离的精度")]
        public static double GetTwoPointDistAcc3D(Matrix<double> dnez1, Matrix<double> dnez2, Coordinate Point1, Coordinate Point2)
        {
            // The two point covariances are placed on the diagonal of a 6×6 matrix with zero
            // off-diagonal blocks, so the points are treated as uncorrelated. Each input must be
            // at most 3×3; a larger one would spill into the other block or past index 5.
            var jointCovariance = Matrix<double>.Build.Sparse(6, 6);

            for (int i = 0; i < dnez1.RowCount; i++)
            {
                for (int j = 0; j < dnez1.ColumnCount; j++)
                {
                    jointCovariance[i, j] = dnez1[i, j];
                }
            }

            for (int i = 0; i < dnez2.RowCount; i++)
            {
                for (int j = 0; j < dnez2.ColumnCount; j++)
                {
                    jointCovariance[3 + i, 3 + j] = dnez2[i, j];
                }
            }
            // L is the gradient of the spatial distance √(dn² + de² + dz²) with respect to (N1,
            // E1, Z1, N2, E2, Z2): the unit direction components, negated for the first point.
            // Example: points (0,0,0) and (3,4,0) give dl = 5 and L = (−0.6, −0.8, 0, 0.6, 0.8,
            // 0). Coincident points make dl zero and the result NaN.
            var L = Matrix<double>.Build.Sparse(1, 6);

            double dn, de, dz, dl;
            dn = Point2.N - Point1.N;
            de = Point2.E - Point1.E;
            dz = Point2.Z - Point1.Z;

            dl = Math.Sqrt(dn * dn + de * de + dz * dz);

            L[0, 0] = -1 * dn / dl; L[0, 1] = -1 * de / dl; L[0, 2] = -1 * dz / dl;
            L[0, 3] = 1 * dn / dl; L[0, 4] = 1 * de / dl; L[0, 5] = 1 * dz / dl;

            // The quadratic form L·Σ·Lᵀ is the distance variance, and its square root, a standard
            // error, is returned.
            return Math.Sqrt((L * jointCovariance * L.Transpose())[0, 0]);
        }

        /// <summary>
        /// 获取平距方差
        /// </summary>
        [Description("获取平距方差")]
        public static double GetTwoPointDistAcc2D(InstrumentPrecision Precision, double har1, double var1, double sd1, double har2, double var2, double sd2)
        {
            // Same preparation as the 3D variant, but only the N and E values of each point are
            // passed on, along with the full matrices from GetDnez.
            var d1 = GetDnez(Precision, har1, var1, sd1);
            var d2 = GetDnez(Precision, har2, var2, sd2);

            Coordinate point1 = new Coordinate();
            Coordinate point2 = new Coordinate();
            AngCoordCaculater.CulCoordinate(point1, 0, sd1, har1, var1);
            AngCoordCaculater.CulCoordinate(point2, 0, sd2, har2, var2);

            return GetTwoPointDistAcc2D(d1, d2, point1.N, point1.E, point2.N, point2.E);
        }

        /// <summary>
        /// 获取平距精度
        /// </summary>
        [Description("获取平距精度")]
        public static double GetTwoPointDistAcc2D(Matrix<double> dne1, Matrix<double> dne2, double n1, double e1, double n2, double e2)
        {
            // Only the top-left 2×2 block of each input is copied, the rows and columns the 3D
            // overload pairs with N and E. So 3×3 N/E/Z matrices can be passed unchanged, and
            // their Z terms are ignored. The blocks again sit on the diagonal with no correlation
            // between the points.
            var jointCovariance = Matrix<double>.Build.Sparse(4, 4);

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    jointCovariance[i, j] = dne1[i, j];
                }
            }

            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    jointCovariance[2 + i, 2 + j] = dne2[i, j];
                }
            }

            // Horizontal counterpart of the 3D gradient: −(dn, de)/dl for the first point and
            // +(dn, de)/dl for the second. Example: (0,0) to (6,8) gives dl = 10 and L = (−0.6,
            // −0.8, 0.6, 0.8). Equal N and E for both points make dl zero and the result NaN.
            var L = Matrix<double>.Build.Sparse(1, 4);
            double dn, de, dl;
            dn = n2 - n1;
            de = e2 - e1;
            dl = Math.Sqrt(dn * dn + de * de);
            L[0, 0] = -1 * dn / dl; L[0, 1] = -1 * de / dl;
            L[0, 2] = 1 * dn / dl; L[0, 3] = 1 * de / dl;
            return Math.Sqrt((L * jointCovariance * L.Transpose())[0, 0]);
        }

        #region 坐标差的方差
        /// <summary>
        /// 获取坐标差的协方差阵
        /// </summary>
        [Description("获取坐标差的协方差阵")]
        public static Matrix<double> GetdNEZAcc(Matrix<double> dnez1, Matrix<double> dnez2)
        {
            // Builds the same block-diagonal joint covariance as GetTwoPointDistAcc3D, with the
            // same limit of 3×3 per input.
            var jointCovariance = Matrix<double>.Build.Sparse(6, 6);

            for (int i = 0; i < dnez1.RowCount; i++)
            {
                for (int j = 0; j < dnez1.ColumnCount; j++)
                {
                    jointCovariance[i, j] = dnez1[i, j];
                }
            }

            for (int i = 0; i < dnez2.RowCount; i++)
            {
                for (int j = 0; j < dnez2.ColumnCount; j++)
                {
                    jointCovariance[3 + i, 3 + j] = dnez2[i, j];
                }
            }

            // L maps the six coordinates to point1 − point2 on each axis. Because the joint matrix
            // has no cross blocks, L·Σ·Lᵀ works out to dnez1 + dnez2: the covariance of a
            // difference of uncorrelated points is the sum of their covariances.
            var L = Matrix<double>.Build.Sparse(3, 6);
            L[0, 0] = 1; L[0, 3] = -1;
            L[1, 1] = 1; L[1, 4] = -1;
            L[2, 2] = 1; L[2, 5] = -1;

            return L * jointCovariance * L.Transpose();
        }

        /// <summary>
        /// 求两个点空间距离的先验精度，返回单位为mm
        /// </summary>
        [Description(" 求两个点空间距离的先验精度，返回单位为mm")]
        public static double GetTwoPointDistAccII(InstrumentPrecision Precision, double har1, double var1, double sd1, double har2, double var2, double sd2)
        {
            // This method differentiates the distance directly with respect to the six raw
            // observations, rather than going through per-point covariances.
            Coordinate point1 = new Coordinate();
            Coordinate point2 = new Coordinate();
            AngCoordCaculater.CulCoordinate(point1, 0, sd1, har1, var1);
            AngCoordCaculater.CulCoordinate(point2, 0, sd2, har2, var2);
            //两点间的距离
            double distance = VectorTool.GetTwoCoordinateDistance(point1, point2);

            // Both angles of both points are needed in sine and cosine form for the partials
            // below, converted from degrees by hand.
            double HarRad1 = har1 / 180 * Math.PI;
            double VarRad1 = var1 / 180 * Math.PI;
            double HarRad2 = har2 / 180 * Math.PI;
            double VarRad2 = var2 / 180 * Math.PI;
            double CHAR1, CVAR1, SHAR1, SVAR1;
            double CHAR2, CVAR2, SHAR2, SVAR2;
            CHAR1 = Math.Cos(HarRad1);
            CHAR2 = Math.Cos(HarRad2);
            CVAR1 = Math.Cos(VarRad1);
            CVAR2 = Math.Cos(VarRad2);
            SHAR1 = Math.Sin(HarRad1);
            SHAR2 = Math.Sin(HarRad2);
            SVAR1 = Math.Sin(VarRad1);
            SVAR2 = Math.Sin(VarRad2);

            double X1, Y1, X2, Y2;
            X1 = point1.N;
            Y1 = point1.E;
            X2 = point2.N;
            Y2 = point2.E;

            double dx, dy, dz;
            dx = X2 - X1;
            dy = Y2 - Y1;
            dz = point2.Z - point1.Z;

            var vd1 = AngCoordCaculater.GetVD(sd1, var1);
            var hd1 = AngCoordCaculater.GetHD(sd1, var1);
            var vd2 = AngCoordCaculater.GetVD(sd2, var2);
            var hd2 = AngCoordCaculater.GetHD(sd2, var2);
            // Each entry is ∂distance/∂observation by the chain rule, (dx·∂N + dy·∂E +
            // dz·∂Z)/distance, using N = sd·sin v·cos h, E = sd·sin v·sin h and Z = sd·cos v. The
            // horizontal-angle columns have no Z term because Z does not depend on h. Angle
            // columns are divided by UnitParam; distance columns are not. The first point's
            // columns are negated because dx, dy and dz are point 2 minus point 1.
            Matrix<double> dmatrix = Matrix<double>.Build.Sparse(1, 6);
            //每三列依次为水平角、竖直角、距离，前三列为第二点，后三列为第一点
            dmatrix[0, 0] = dx * sd2 * SVAR2 * -1 * SHAR2 / (distance * UnitParam) + dy * sd2 * SVAR2 * CHAR2 / (distance * UnitParam);
            dmatrix[0, 1] = dx * sd2 * CVAR2 * CHAR2 / (distance * UnitParam) + dy * sd2 * CVAR2 * SHAR2 / (distance * UnitParam) + dz * sd2 * -1 * SVAR2 / (distance * UnitParam);
            dmatrix[0, 2] = dx * SVAR2 * CHAR2 / distance + dy * SVAR2 * SHAR2 / distance + dz * CVAR2 / distance;

            dmatrix[0, 3] = -1 * (dx * sd1 * SVAR1 * -1 * SHAR1 / (distance * UnitParam) + dy * sd1 * SVAR1 * CHAR1 / (distance * UnitParam));
            dmatrix[0, 4] = -1 * (dx * sd1 * CVAR1 * CHAR1 / (distance * UnitParam) + dy * sd1 * CVAR1 * SHAR1 / (distance * UnitParam) + dz * sd1 * -1 * SVAR1 / (distance * UnitParam));
            dmatrix[0, 5] = -1 * (dx * SVAR1 * CHAR1 / distance + dy * SVAR1 * SHAR1 / distance + dz * CVAR1 / distance);

            // The observation weights are diagonal. The four angle entries are set to 1, and only
            // the two slope-distance entries take their point's squared GetSdAcc error, in the
            // same order as dmatrix (point 2 first).
            var ClAB = Matrix<double>.Build.Sparse(6, 6);
            ClAB[0, 0] = 1;
            ClAB[1, 1] = 1;
            ClAB[2, 2] = Math.Pow(GetSdAcc(sd2, Precision.InstruFixSdError, Precision.InstruProSdError), 2);
            ClAB[3, 3] = 1;
            ClAB[4, 4] = 1;
            ClAB[5, 5] = Math.Pow(GetSdAcc(sd1, Precision.InstruFixSdError, Precision.InstruProSdError), 2);

            // Returns the standard error √(J·C·Jᵀ). Identical points make distance zero and every
            // partial NaN.
            return Math.Sqrt((dmatrix * ClAB * dmatrix.Transpose())[0, 0]);
        }

        #endregion

        /// <summary>
        /// Assignments of 18 or less are ignored and the previous width is kept. The property is
        /// static, so the width is shared by every adjustor.
        /// </summary>
        public static int LogColumnWidth
        {
            get => logColumnWidth;
            set
            {
                if (value > 18)
                {
                    logColumnWidth = value;
                }
            }
        }

        #region 检验信息的表格格式化

        /// <summary>
        /// 显示近似坐标
        /// </summary>
        public static string DisplayCpInfo(IEnumerable<BaseApproximateValue> OneCYCPoints)
        {
            // The second constructor argument matches the four columns set below. Only points
            // flagged IsControlPoint become rows, showing adjusted N, E and Z at four decimals.
            ConsoleTable tb = new ConsoleTable(30, 4);
            tb.SetTitle(FormatHelper.GetWord("Control_point_coordinates"));
            tb.SetColumns(
                   FormatHelper.GetWord("PointName"),
                  @"N(m)",
                  @"E(m)",
                  @"Z(m)"
                );

            foreach (var item in OneCYCPoints.Where(t => t.IsControlPoint))
            {
                tb.AddRow(item.POINT_NAME,
                          item.N.ToString("F4"),
                          item.E.ToString("F4"),
                          item.Z.ToString("F4")
                          );
            }
            return tb.ToString();
        }

        /// <summary>
        /// One string holds three sections, and each section sets ColumnCount, title and headers
        /// before its own rows. The first section lists IsControlPoint points and the second lists
        /// IsVerControlPoint points. The third shows unadjusted NoAdj coordinates with one-decimal
        /// prior accuracies.
        /// </summary>
        public static string DisplayCpsInfo(List<BaseApproximateValue> OneCYCPoints)
        {
            ConsoleTable tb = new ConsoleTable(OneCYCPoints.Count * 3, 3);
            tb.SetTitle(FormatHelper.GetWord("Coordinates_of_plane_control_points"));
            tb.SetColumns(FormatHelper.GetWord("PointName"),
                  @"N(m)",
                  @"E(m)"
                );

            foreach (var item in OneCYCPoints.Where(t => t.IsControlPoint))
            {
                tb.AddRow(item.POINT_NAME,
                          item.N.ToString("F4"),
                          item.E.ToString("F4")
                          );
            }

            tb.ColumnCount = 2;
            tb.SetTitle(FormatHelper.GetWord("Coordinates_of_elevation_control_points"));
            tb.SetColumns(FormatHelper.GetWord("PointName"), @"Z(m)"
                );

            foreach (var item in OneCYCPoints.Where(t => t.IsVerControlPoint))
            {
                tb.AddRow(item.POINT_NAME,
                          item.Z.ToString("F4")
                          );
            }


            // The monitoring section skips only IsControlPoint points. A point flagged
            // IsVerControlPoint but not IsControlPoint therefore appears both in the height
            // section and here.
            tb.ColumnCount = 7;
            tb.SetTitle(FormatHelper.GetWord("Approximate_coordinates_of_monitoring_points"));
            tb.SetColumns(FormatHelper.GetWord("PointName"),
                  @"N(m)",
                  @"E(m)",
                  @"Z(m)",
                  FormatHelper.GetWord("NPriorAccuracyMn"),
                  FormatHelper.GetWord("Prior_accuracy_E_mm"),
                  FormatHelper.GetWord("Prior_accuracy_Z_mm")
                );
            foreach (var item in OneCYCPoints)
            {
                if (item.IsControlPoint) { continue; }
                tb.AddRow(item.POINT_NAME,
                          item.NNoAdj.ToString("F4"),
                          item.ENoAdj.ToString("F4"),
                          item.ZNoAdj.ToString("F4"),
                          item.NPrioriAccuracy.ToString("F1"),
                          item.EPrioriAccuracy.ToString("F1"),
                          item.ZPrioriAccuracy.ToString("F1")
                        );
            }
            return tb.ToString();
        }

        /// <summary>
        /// Plane-only form of DisplayCpsInfo: the height section and every Z column are left out,
        /// giving two sections instead of three.
        /// </summary>
        private string DisplayCpsNEInfo(List<BaseApproximateValue> OneCYCPoints)
        {
            ConsoleTable tb = new ConsoleTable(OneCYCPoints.Count * 3, 3);
            tb.SetTitle(FormatHelper.GetWord("Coordinates_of_plane_control_points"));
            tb.SetColumns(FormatHelper.GetWord("PointName"),
                  @"N(m)",
                  @"E(m)"
                );

            foreach (var item in OneCYCPoints.Where(t => t.IsControlPoint))
            {
                tb.AddRow(item.POINT_NAME,
                          item.N.ToString("f4"),
                          item.E.ToString("f4")
                          );
            }

            tb.ColumnCount = 5;
            tb.SetTitle(FormatHelper.GetWord("Approximate_coordinates_of_monitoring_points"));
            tb.SetColumns(FormatHelper.GetWord("PointName"),
                  @"N(m)",
                  @"E(m)",
                  FormatHelper.GetWord("NPriorAccuracyMn"),
                  FormatHelper.GetWord("Prior_accuracy_E_mm")
                );
            foreach (var item in OneCYCPoints)
            {
                if (item.IsControlPoint) { continue; }
                tb.AddRow(item.POINT_NAME,
                          item.NNoAdj.ToString("F4"),
                          item.ENoAdj.ToString("F4"),
                          item.NPrioriAccuracy.ToString("F1"),
                          item.EPrioriAccuracy.ToString("F1")
                        );
            }
            return tb.ToString();
        }

        /// <summary>
        /// Instance wrapper around the static LogInversedNEZ. DisplayCoordInferInfo and
        /// DisplayTraverseOppHdDiff below forward to their static Log methods in the same way.
        /// </summary>
        private string DisplayInversedNEZ(List<BaseApproximateValue> Cps, string stName)
        {
            return LogInversedNEZ(Cps, stName);
        }

        /// <summary>
        /// 展示已知点反算结果差异信息
        /// </summary>
        public static string LogInversedNEZ(List<BaseApproximateValue> Cps, string stName)
        {
            // Every point in Cps is listed without filtering, with its InversedN/E/Z residuals at
            // one decimal. stName is inserted into the localized title through the format word.
            ConsoleTable tb = new ConsoleTable(Cps.Count * 3, 4);
            tb.SetTitle(FormatHelper.GetWord("Resection_residual_format", stName));
            tb.SetColumns(FormatHelper.GetWord("PointName"),
                  @"dN(mm)",
                  @"dE(mm)",
                  @"dZ(mm)"
                );

            foreach (var item in Cps)
            {
                tb.AddRow(item.POINT_NAME,
                          item.InversedN.ToString("F1"),
                          item.InversedE.ToString("F1"),
                          item.InversedZ.ToString("F1")
                          );
            }
            return tb.ToString();
        }

        private string DisplayCoordInferInfo(TraverseDatas trav, IEnumerable<BaseApproximateValue> OneCYCPoints)
        {
            return LogCoordInferInfo(trav, OneCYCPoints);
        }

        public static string LogCoordInferInfo(TraverseDatas trav, IEnumerable<BaseApproximateValue> OneCYCPoints)
        {
            // An empty sequence yields an empty string and no table. The sequence is enumerated
            // several times (Count twice, then a lookup per row), so it must return the same items
            // on each pass.
            if (OneCYCPoints.Count() < 1) { return string.Empty; }
            ConsoleTable tb = new ConsoleTable(OneCYCPoints.Count() * 3, 9);
            tb.SetTitle(FormatHelper.GetWord("Coordinate_calculation_results"));
            tb.SetColumns(
                    FormatHelper.GetWord("Measurement_station_or_starting_point"),
                    FormatHelper.GetWord("PointName"),
                  @"N(m)",
                  @"E(m)",
                  @"Z(m)",
                  FormatHelper.GetWord("DNToStudyValueMn"),
                  FormatHelper.GetWord("Compared_to_the_learning_value_dE_mm"),
                  FormatHelper.GetWord("Compared_to_study_dZ_mm"),
                  FormatHelper.GetWord("Calculation_method")
                );

            // Rows follow the station order of trav.OrderStDatas and the observations within each
            // station, not the order of OneCYCPoints. Every observed name must exist in
            // OneCYCPoints, since a missing one leaves p null and the row access throws. With
            // duplicate names the first match is used.
            foreach (var item in trav.OrderStDatas)
            {
                foreach (var itemp in item.Datas)
                {
                    var p = OneCYCPoints.FirstOrDefault(t => t.POINT_NAME == itemp.POINT_NAME);

                    tb.AddRow(p.InferBySt,
                          p.POINT_NAME,
                          p.N.ToString("f4"),
                          p.E.ToString("f4"),
                          p.Z.ToString("f4"),
                          p.SpdN.ToString("f4"),
                          p.SpdE.ToString("f4"),
                          p.SpdZ.ToString("f4"),
                          p.InferRemark
                          );
                }
            }

            // The second section has one row per recorded difference of each point. The remark
            // column gets a warning when the plane difference √(dN² + dE²) exceeds 3. For example,
            // dN = 2 and dE = 2.5 give about 3.20 and trigger it, while dN = dE = 2 give about
            // 2.83 and do not.
            tb.ColumnCount = 8;
            tb.SetTitle(FormatHelper.GetWord("Poor_coordinate_calculation"));
            tb.SetColumns(
                      FormatHelper.GetWord("PointName"),
                      FormatHelper.GetWord("Pre_testing_station_or_starting_point"),
                      FormatHelper.GetWord("BackStation"),
                      FormatHelper.GetWord("DNDifferenceMm"),
                      FormatHelper.GetWord("DeDifferencemm"),
                      FormatHelper.GetWord("Dz_difference_mm"),
                    FormatHelper.GetWord("Type"),
                     FormatHelper.GetWord("Remark")
                );

            foreach (var item in OneCYCPoints)
            {
                foreach (var p in item.InferDiffs)
                {
                    var sum = Math.Sqrt(p.InferNDiff * p.InferNDiff + p.InferEDiff * p.InferEDiff);
                    tb.AddRow(
                           item.POINT_NAME,
                          item.InferBySt,
                          p.InferByPoint,
                          p.InferNDiff.ToString("F2"),
                          p.InferEDiff.ToString("F2"),
                          p.InferZDiff.ToString("F2"),
                          p.Remark,
                          sum > 3 ? FormatHelper.GetWord("Check_prism_constant_or_station_center_and_resection_acc") : string.Empty
                        );
                }
            }

            // The third section derives plane precision as √(N² + E²) of the prior accuracies; for
            // example, 1.2 and 1.6 give 2.00.
            tb.ColumnCount = 5;
            tb.SetTitle(FormatHelper.GetWord("Coordinate_infer_accuracy"));
            tb.SetColumns(FormatHelper.GetWord("PointName"),
                      FormatHelper.GetWord("NPrecisionMm"),
                      FormatHelper.GetWord("EPrecisionmm"),
                      FormatHelper.GetWord("FlatPrecisionmm"),
                    FormatHelper.GetWord("ZPrecisionmm")
                );
            foreach (var item in OneCYCPoints)
            {
                tb.AddRow(
                       item.POINT_NAME,
                      item.NPrioriAccuracy.ToString("F2"),
                      item.EPrioriAccuracy.ToString("F2"),
                      Math.Sqrt(
                      Math.Pow(item.EPrioriAccuracy, 2) + Math.Pow(item.NPrioriAccuracy, 2)).ToString("F2"),
                      item.ZPrioriAccuracy.ToString("F2")
                    );
            }
            return tb.ToString();
        }

        private string DisplayTraverseOppHdDiff(List<HdOppTeam> hdOppTeams)
        {
            return LogTraverseOppHdDiff(hdOppTeams);
        }
        /// <summary>
        /// 已知边展示结果
        /// </summary>
        public static string LogKnowEdge(List<KnowEdge> knowEdges)
        {
            // An empty list returns an empty string rather than an empty table.
            if (knowEdges.Count < 1) { return string.Empty; }
            ConsoleTable tb = new ConsoleTable(knowEdges.Count, 5);
            tb.SetTitle(FormatHelper.GetWord("Fixed_edge_observation_vs_poor_coordinate_inverse_calculation_of_horizontal_distance"));
            tb.SetColumns(
                FormatHelper.GetWord("Station"),
                FormatHelper.GetWord("MeasurePoint"),
                FormatHelper.GetWord("Actual_measurement_of_HD"),
                FormatHelper.GetWord("Coordinate_inverse_calculation_HD"),
                FormatHelper.GetWord("DifferenceMm")
                );

            for (int i = 0; i < knowEdges.Count; i++)
            {
                var item = knowEdges[i];
                // The difference column multiplies measured minus known horizontal distance by
                // 1000 to match the mm header. For example, 100.0025 − 100.0010 = 0.0015 prints as
                // 1.5000.
                tb.AddRow(
                    item.Pt1,
                    item.Pt2,
                    item.MeasureHD.ToString("F4"),
                    item.KnownHD.ToString("F4"),
                    ((item.MeasureHD - item.KnownHD) * 1000).ToString("F4")
                    );
            }
            return tb.ToString();
        }

        /// <summary>
        /// 对向观测水平距离
        /// </summary>
        public static string LogTraverseOppHdDiff(List<HdOppTeam> hdOppTeams)
        {
            // An empty list returns an empty string. Each row shows both directions of one station
            // pair, and the difference is forward minus backward times 1000 at two decimals;
            // 25.4312 and 25.4297 give 1.50.
            if (hdOppTeams.Count < 1) { return string.Empty; }
            ConsoleTable tb = new ConsoleTable(hdOppTeams.Count, 5);
            tb.SetTitle(FormatHelper.GetWord("Opposite_observation_HD_Diff"));
            tb.SetColumns(FormatHelper.GetWord("Station"),
                "HD1",
                FormatHelper.GetWord("Station"),
                "HD2",
                FormatHelper.GetWord("DifferenceMm"));
            for (int i = 0; i < hdOppTeams.Count; i++)
            {
                var item = hdOppTeams[i];

                tb.AddRow(
                    item.St1 + " -> " + item.St2,
                    item.St1ToSt2Hd.ToString("F4"),
                    item.St2 + " -> " + item.St1,
                    item.St2ToSt1Hd.ToString("F4"),
                    ((item.St1ToSt2Hd - item.St2ToSt1Hd) * 1000).ToString("F2")
                    );
            }
            return tb.ToString();
        }

        public static string LogTraverseInferDiff(List<StationInferDiffs> diffs)
        {
            // There is no empty-list check here, so an empty list still yields a titled table.
            // diffs.Count() counts stations, but rows come from every PointInferDiffs entry of
            // every station, so the row count can differ. IsOverFlow is printed as its bool text.
            ConsoleTable tb = new ConsoleTable(diffs.Count(), 9);
            tb.SetTitle(FormatHelper.GetWord("Maximum_difference_in_coordinate_calculation_between_two_periods"));
            tb.SetColumns(
                FormatHelper.GetWord("Station"),
                FormatHelper.GetWord("PointName"),
                FormatHelper.GetWord("Plane_difference"),
                FormatHelper.GetWord("Previous_prior_accuracy_of_the_plane"),
                FormatHelper.GetWord("Current_prior_accuracy_of_the_plane"),
                FormatHelper.GetWord("Prior_accuracy_of_the_plane_difference"),
                FormatHelper.GetWord("Greater_than") + " 2√2 " + FormatHelper.GetWord("Prior_accuracy"),
                FormatHelper.GetWord("Elevation_difference"),
                FormatHelper.GetWord("Starting_station")
                );

            foreach (var item in diffs)
            {
                foreach (var p in item.PointInferDiffs)
                {
                    tb.AddRow(item.StationName,
                    p.PointName,
                    p.dNE.ToString("F2"),
                    p.NE1Acc.ToString("F2"),
                    p.NE2Acc.ToString("F2"),
                    p.dNEAcc.ToString("F2"),
                    p.IsOverFlow.ToString(),
                    p.dZ.ToString("F2"),
                    p.FirstSt
                    );
                }
            }
            return tb.ToString();
        }

        public static string DiplayOrglData(List<IAdjData> OneCYCPoints)
        {
            // One row per observation, with every value at five decimals.
            ConsoleTable tb = new ConsoleTable(OneCYCPoints.Count(), 7);
            tb.SetTitle(FormatHelper.GetWord("Mean_data"));
            tb.SetColumns(
                FormatHelper.GetWord("Station"),
                FormatHelper.GetWord("PointName"),
                FormatHelper.GetWord("To_Zero_Angle"),
                FormatHelper.GetWord("Used_for_calculating_values"),
                FormatHelper.GetWord("AvgHarDeg"),
                FormatHelper.GetWord("AvgVarDeg"),
               "Sd");
            foreach (var item in OneCYCPoints)
            {
                tb.AddRow(item.StationName,
                    item.POINT_NAME,
                    item.dAvgZeroAng.ToString("f5"),
                    item.AdjustAngle.ToString("f5"),
                    item.dAvgHar.ToString("f5"),
                    item.dAvgVar.ToString("f5"),
                    item.dAvgSD.ToString("f5")
                    );
            }

            return tb.ToString();
        }

        /// <summary>
        /// 动画展示Summy表
        /// </summary>
        private static string DisplaySummy(int obsCount, int ParameterCount, int r, double sqrtDo, int interationTimes)
        {
            // A single-row summary: the posterior error is shown at one decimal and the other
            // values as integers.
            ConsoleTable tb = new ConsoleTable(1, 5);
            tb.SetTitle(FormatHelper.GetWord("Overview_Table"));
            tb.SetColumns(FormatHelper.GetWord("Measure_count"),
                FormatHelper.GetWord("Number_of_parameters"),
                FormatHelper.GetWord("Freedom"),
                FormatHelper.GetWord("Posterior_mean_square_error"),
                FormatHelper.GetWord("Iteration_count"));
            tb.AddRow(obsCount.ToString(),
                ParameterCount.ToString(),
                r.ToString(),
                sqrtDo.ToString("F1"),
                interationTimes.ToString());
            return tb.ToString();
        }

        /// <summary>
        /// 展示附加条件信息
        /// </summary>
        private static string DisplayAppendConstrian(List<TNAppendConstrain> oneCYCPoints)
        {
            // Returns an empty string when there are no constraints. Each row reads P1 and P2, so
            // both must be non-null, and GetDetail supplies the description column.
            if (oneCYCPoints.Count < 1) { return string.Empty; }
            ConsoleTable tb = new ConsoleTable(oneCYCPoints.Count, 4);
            tb.SetTitle(FormatHelper.GetWord("Additional_constraints"));
            tb.SetColumns(FormatHelper.GetWord("Point") + "1",
                FormatHelper.GetWord("Point") + "2",
                FormatHelper.GetWord("Additional_condition_type"),
                FormatHelper.GetWord("Description"));
            foreach (var item in oneCYCPoints)
            {
                tb.AddRow(item.P1.POINT_NAME,
                    item.P2.POINT_NAME,
                    item.ConstrainDescription,
                    item.GetDetail());
            }
            return tb.ToString();
        }
        #endregion
    }
}

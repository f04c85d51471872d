/*
 * Static and extension helpers for angle conversion, statistics, arrays, byte and text parsing,
 * colour generation, index combinations, plane and space geometry, least-squares circle and sphere
 * fits, a best-fit coordinate frame and the chaining of line segments. Most methods stand alone,
 * but a few build on others: GetCircle wraps GetLqCircle, GetGroup collects what CnmAction yields,
 * ProjectSort uses GetMajorBaseVector, WallBorderPointsOrderByClockWise uses GetFastestGroup, and
 * the segment methods share Dist. The only shared state is the Random used by GetRandomError,
 * which draws from it under a lock.
 */
using MathNet.Numerics.LinearAlgebra;
using QuariLor.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor
{
    /// <summary>
    /// 常用数学工具：角度换算、平均值与中误差、拟合、组合、平面几何。
    /// </summary>
    public static class MathTool
    {
        /// <summary>
        /// A single instance is shared by all callers; System.Random is not safe for concurrent
        /// use, so GetRandomError reads it only inside a lock.
        /// </summary>
        private static readonly Random random = new Random();

        #region 角度
        /// <summary>
        /// 度转弧度
        /// </summary>
        public static double DegToRad(this double deg)
        {
            return deg * Math.PI / 180.0;
        }

        /// <summary>
        /// 弧度转度
        /// </summary>
        public static double RadToDeg(this double rad)
        {
            return rad * 180.0 / Math.PI;
        }

        /// <summary>
        /// 弧度转秒
        /// </summary>
        public static double RadToSec(this double rad)
        {
            // One radian is about 206264.8 arc seconds, so 1e-5 rad gives about 2.06″.
            return rad * 180.0 / Math.PI * 3600.0;
        }

        /// <summary>
        /// 保留小数位
        /// </summary>
        public static double Round(this double value, int digits)
        {
            return Math.Round(value, digits);
        }

        /// <summary>
        /// 两个向量(N,E)的夹角，单位度
        /// </summary>
        public static double GetAngle(ICoordinate v1, ICoordinate v2)
        {
            // The lengths and the dot product use all three components N, E and Z.
            double l1 = Math.Sqrt(v1.N * v1.N + v1.E * v1.E + v1.Z * v1.Z);
            double l2 = Math.Sqrt(v2.N * v2.N + v2.E * v2.E + v2.Z * v2.Z);
            double cos = (v1.N * v2.N + v1.E * v2.E + v1.Z * v2.Z) / (l1 * l2);
            // Rounding can push the cosine slightly past ±1 for parallel vectors, and Acos would
            // then return NaN; clamping keeps the angle at 0° or 180°.
            cos = Math.Max(-1, Math.Min(1, cos));
            return RadToDeg(Math.Acos(cos));
        }
        #endregion

        #region 统计
        /// <summary>
        /// 递推平均：已有平均值 avg，加入新值 value 后共 count 个
        /// </summary>
        public static double GetAvg(double avg, double value, int count)
        {
            // With a count of 1 or less, the new value becomes the whole average. Example: an
            // average of 10 over three values, new value 14 and count 4 give 10 + 4/4 = 11.
            if (count <= 1)
            {
                return value;
            }
            return avg + (value - avg) / count;
        }

        /// <summary>
        /// 加权递推：新值 value 以权 factor (0~1) 并入已有值 avg
        /// </summary>
        public static double GetAvg(double avg, double value, double factor)
        {
            // A factor of 0 keeps avg and a factor of 1 replaces it; avg 10, value 20 and factor
            // 0.25 give 12.5.
            return avg + (value - avg) * factor;
        }

        /// <summary>
        /// 正态分布随机误差，sigma 为中误差
        /// </summary>
        public static double GetRandomError(double sigma)
        {
            double u1, u2;
            lock (random)
            {
                // NextDouble lies in [0, 1), so 1 - NextDouble lies in (0, 1] and Log never
                // receives zero.
                u1 = 1.0 - random.NextDouble();
                u2 = random.NextDouble();
            }
            // Box–Muller transform: a standard normal sample scaled by sigma.
            return sigma * Math.Sqrt(-2.0 * Math.Log(u1)) * Math.Cos(2.0 * Math.PI * u2);
        }

        /// <summary>
        /// 样本标准差(n-1)
        /// </summary>
        public static double StandardDeviation(IEnumerable<double> values)
        {
            var arr = values.ToArray();
            // Fewer than two values return 0 instead of dividing by zero in n - 1.
            if (arr.Length < 2) return 0;
            double avg = arr.Average();
            return Math.Sqrt(arr.Sum(v => (v - avg) * (v - avg)) / (arr.Length - 1));
        }

        /// <summary>
        /// 角度(度)的中误差，单位秒
        /// </summary>
        public static double AngMeanError(IEnumerable<double> angles)
        {
            var arr = angles.ToArray();
            if (arr.Length < 2) return 0;
            // 以第一个值为参考，避免 0/360 跳变
            double first = arr[0];
            // Each difference is wrapped into [-180, 180] so that angles on either side of north
            // stay close: a first value of 359.9 and a value of 0.1 give 0.2, not -359.8. Shifting
            // does not change the spread, so the deviation of the differences is that of the
            // angles, and multiplying by 3600 turns degrees into seconds.
            var diffs = arr.Select(a =>
            {
                double d = a - first;
                if (d > 180) d -= 360;
                if (d < -180) d += 360;
                return d;
            });
            return StandardDeviation(diffs) * 3600.0;
        }

        /// <summary>
        /// 按距离倒数平方定权，权和为1；距离为0的点独得全部权
        /// </summary>
        public static double[] GetWeights(double[] distances)
        {
            double[] ws = new double[distances.Length];
            // Only the first zero distance found gets weight 1; every other weight, including any
            // further zeros, stays 0.
            int zeroIndex = Array.FindIndex(distances, d => d == 0);
            if (zeroIndex >= 0)
            {
                ws[zeroIndex] = 1;
                return ws;
            }
            double sum = 0;
            // Example: distances 1 and 2 give raw weights 1 and 0.25, which sum to 1.25 and
            // normalise to 0.8 and 0.2.
            for (int i = 0; i < distances.Length; i++)
            {
                ws[i] = 1.0 / (distances[i] * distances[i]);
                sum += ws[i];
            }
            for (int i = 0; i < ws.Length; i++)
            {
                ws[i] /= sum;
            }
            return ws;
        }
        #endregion

        #region 数组
        /// <summary>
        /// 二维数组转交错数组
        /// </summary>
        public static double[][] ToMulArray(this double[,] array)
        {
            // Copies row by row; row i of the result is a new array of cols values.
            int rows = array.GetLength(0), cols = array.GetLength(1);
            double[][] ret = new double[rows][];
            for (int i = 0; i < rows; i++)
            {
                ret[i] = new double[cols];
                for (int j = 0; j < cols; j++)
                {
                    ret[i][j] = array[i, j];
                }
            }
            return ret;
        }

        /// <summary>
        /// 坐标转 [E,N,Z] 数组
        /// </summary>
        public static double[] ToXYZArray(this ICoordinate coordinate)
        {
            return new double[] { coordinate.E, coordinate.N, coordinate.Z };
        }

        public static Coordinate ToCoordinate(ICoordinate coordinate)
        {
            // Values are passed to the Coordinate constructor in N, E, Z order.
            return new Coordinate(coordinate.N, coordinate.E, coordinate.Z);
        }

        public static double Dot(this double[] v1, double[] v2)
        {
            double sum = 0;
            // The loop runs over v1's length, so v2 must be at least as long.
            for (int i = 0; i < v1.Length; i++)
            {
                sum += v1[i] * v2[i];
            }
            return sum;
        }

        public static double DotProduct(ICoordinate v1, ICoordinate v2)
        {
            return v1.N * v2.N + v1.E * v2.E + v1.Z * v2.Z;
        }

        /// <summary>
        /// 冒泡排序，needSwap(前,后) 为真时交换
        /// </summary>
        public static void BubbleSort<T>(T[] array, Func<T, T, bool> needSwap)
        {
            // Each outer pass carries the element that keeps winning needSwap to the end, so the
            // inner range shrinks by one each time. needSwap = (a, b) => a > b sorts ascending,
            // and elements for which needSwap is false keep their relative order.
            for (int i = 0; i < array.Length - 1; i++)
            {
                for (int j = 0; j < array.Length - 1 - i; j++)
                {
                    if (needSwap(array[j], array[j + 1]))
                    {
                        T t = array[j];
                        array[j] = array[j + 1];
                        array[j + 1] = t;
                    }
                }
            }
        }

        /// <summary>
        /// 对象执行动作后返回自身
        /// </summary>
        public static T Apply<T>(this T obj, Action<T> action)
        {
            // Runs action on obj and returns obj, so the call can be chained inside an expression.
            action(obj);
            return obj;
        }

        /// <summary>
        /// buffer 前 length 个字节中是否含有 pattern
        /// </summary>
        public static bool Contains(byte[] buffer, int length, byte[] pattern, out int startIndex)
        {
            startIndex = -1;
            // A null or empty pattern reports no match, with startIndex -1.
            if (pattern == null || pattern.Length == 0) return false;
            // The bound keeps the whole match inside the first length bytes. Example: buffer [1,
            // 2, 3, 4] with length 4 and pattern [3, 4] gives startIndex 2; with length 3 there is
            // no match.
            for (int i = 0; i + pattern.Length <= length; i++)
            {
                int j = 0;
                while (j < pattern.Length && buffer[i + j] == pattern[j]) j++;
                if (j == pattern.Length)
                {
                    startIndex = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 取 prefix 之后以 splitChar 分隔的数值，最多 cmdCount 个写入 ptr，返回读到的个数
        /// </summary>
        public static unsafe int GetValues(string str, string prefix, double* ptr, int cmdCount, char splitChar = ',')
        {
            if (str == null) return 0;
            // Only the first ordinal occurrence of prefix counts; the text after it is trimmed and
            // split.
            int start = str.IndexOf(prefix, StringComparison.Ordinal);
            if (start < 0) return 0;
            var parts = str.Substring(start + prefix.Length).Trim().Split(splitChar);
            int count = 0;
            foreach (var part in parts)
            {
                // Parsing stops at cmdCount values or at the first part that is not a number, so
                // ptr must have room for cmdCount doubles. Example: "P:1.5, 2,x" with prefix "P:"
                // writes 1.5 and 2 and returns 2.
                if (count >= cmdCount) break;
                // Invariant culture makes '.' the decimal separator whatever the system settings
                // are; surrounding double quotes are stripped before parsing.
                if (!double.TryParse(part.Trim().Trim('"'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double v))
                {
                    break;
                }
                ptr[count++] = v;
            }
            return count;
        }

        /// <summary>
        /// 生成 count 个色相均匀分布的颜色 [count,3] (R,G,B)
        /// </summary>
        public static byte[,] GetColors(int count)
        {
            // A zero or negative count yields an empty array, and the loop does not run.
            byte[,] colors = new byte[Math.Max(count, 0), 3];
            for (int i = 0; i < count; i++)
            {
                // Hues are spread over [0°, 300°) rather than a full circle, which keeps the last
                // colour away from the red at the start. Example: a count of 2 gives hues 0 and
                // 150.
                double h = 300.0 * i / Math.Max(count, 1);
                // HSV-to-RGB conversion with full saturation and value, where x is the rising or
                // falling channel within each 60° sector. For h = 150, the sector is 2 and x =
                // 0.5, giving (0, 255, 127).
                double x = 1 - Math.Abs(h / 60 % 2 - 1);
                double r = 0, g = 0, b = 0;
                switch ((int)(h / 60))
                {
                    case 0: r = 1; g = x; break;
                    case 1: r = x; g = 1; break;
                    case 2: g = 1; b = x; break;
                    case 3: g = x; b = 1; break;
                    case 4: r = x; b = 1; break;
                    default: r = 1; b = x; break;
                }
                // The cast truncates, so 0.5 × 255 becomes 127.
                colors[i, 0] = (byte)(r * 255);
                colors[i, 1] = (byte)(g * 255);
                colors[i, 2] = (byte)(b * 255);
            }
            return colors;
        }
        #endregion

        #region 组合
        /// <summary>
        /// 从 n 个索引中取 m 个的所有组合，逐个交给 action；action 返回 false 时停止
        /// </summary>
        public static void CnmAction(int m, int n, Func<int[], bool> action)
        {
            // Returns without calling action when m is not in 1..n.
            if (m <= 0 || m > n) return;
            // Combinations are visited in lexicographic order starting from [0, 1, …, m-1]; m = 2,
            // n = 3 yields [0,1], [0,2] and [1,2].
            int[] idx = Enumerable.Range(0, m).ToArray();
            while (true)
            {
                // Each call receives a copy, so action may keep the array while idx keeps
                // advancing.
                if (!action((int[])idx.Clone())) break;
                int i = m - 1;
                while (i >= 0 && idx[i] == n - m + i) i--;
                if (i < 0) break;
                idx[i]++;
                for (int j = i + 1; j < m; j++) idx[j] = idx[j - 1] + 1;
            }
        }

        /// <summary>
        /// 列表中取 count 个元素的所有组合
        /// </summary>
        public static List<List<T>> GetGroup<T>(List<T> list, int count)
        {
            List<List<T>> ret = new List<List<T>>();
            CnmAction(count, list.Count, idx =>
            {
                // Collects every combination, C(n, count) lists in all; a count outside
                // 1..list.Count gives an empty list.
                ret.Add(idx.Select(i => list[i]).ToList());
                return true;
            });
            return ret;
        }

        /// <summary>
        /// 两个序列的元素逐个相等（个数与顺序一致）
        /// </summary>
        public static bool IsElementsEqual<T>(IEnumerable<T> list1, IEnumerable<T> list2)
        {
            // Uses the default equality for T.
            return list1.SequenceEqual(list2);
        }
        #endregion

        #region 平面几何
        /// <summary>
        /// 两点水平距离
        /// </summary>
        public static double GetHorizontalDistanceBetweenTwoPoint(ICoordinate p1, ICoordinate p2)
        {
            double dn = p2.N - p1.N, de = p2.E - p1.E;
            return Math.Sqrt(dn * dn + de * de);
        }

        /// <summary>
        /// 两点空间距离
        /// </summary>
        public static double GetDistanceBetweenTwoPoint(ICoordinate p1, ICoordinate p2)
        {
            double dn = p2.N - p1.N, de = p2.E - p1.E, dz = p2.Z - p1.Z;
            return Math.Sqrt(dn * dn + de * de + dz * dz);
        }

        /// <summary>
        /// 点集中两两之间的最小距离
        /// </summary>
        public static double GetMinDistance(this IEnumerable<IXYZ> points)
        {
            // Checks every pair, which is O(n²); with fewer than two points the result stays
            // double.MaxValue.
            var ps = points.ToList();
            double min = double.MaxValue;
            for (int i = 0; i < ps.Count; i++)
            {
                for (int j = i + 1; j < ps.Count; j++)
                {
                    double dx = ps[i].X - ps[j].X, dy = ps[i].Y - ps[j].Y, dz = ps[i].Z - ps[j].Z;
                    min = Math.Min(min, Math.Sqrt(dx * dx + dy * dy + dz * dz));
                }
            }
            return min;
        }

        /// <summary>
        /// 过两点的直线 y = a·x + b；两点 x 相同时失败
        /// </summary>
        public static bool GetAB(double x1, double y1, double x2, double y2, out double a, out double b)
        {
            // Equal x values mean a vertical line with no finite slope, reported as NaN and false.
            if (x1 == x2)
            {
                a = double.NaN;
                b = double.NaN;
                return false;
            }
            a = (y2 - y1) / (x2 - x1);
            b = y1 - a * x1;
            return true;
        }

        /// <summary>
        /// 最小二乘直线 y = k·x + b
        /// </summary>
        public static bool GetKb(double[] xs, double[] ys, out double k, out double b)
        {
            k = double.NaN;
            b = double.NaN;
            // ys is read using xs's length, so it must have at least as many elements.
            int n = xs.Length;
            if (n < 2) return false;
            double mx = xs.Average(), my = ys.Average();
            double sxx = 0, sxy = 0;
            for (int i = 0; i < n; i++)
            {
                sxx += (xs[i] - mx) * (xs[i] - mx);
                sxy += (xs[i] - mx) * (ys[i] - my);
            }
            // When all x values are equal the slope is undefined. Example: xs 0, 1, 2 and ys 1, 3,
            // 5 give a mean of (1, 3), sxx = 2 and sxy = 4, so k = 2 and b = 1.
            if (sxx == 0) return false;
            k = sxy / sxx;
            b = my - k * mx;
            return true;
        }

        /// <summary>
        /// 点(x,y)到直线 y = a·x + b 的距离
        /// </summary>
        public static double GetPointToLineDis(double x, double y, double a, double b)
        {
            // The line is rewritten as a·x - y + b = 0, and the standard point-to-line formula is
            // applied.
            return Math.Abs(a * x - y + b) / Math.Sqrt(a * a + 1);
        }

        /// <summary>
        /// 点(x,y)到过(x1,y1)、(x2,y2)两点的直线的距离
        /// </summary>
        public static double GetPointToLineDis(double x, double y, double x1, double y1, double x2, double y2)
        {
            return VectorTool.GetPointToLineDistance(new[] { x, y }, new[] { x1, y1 }, new[] { x2, y2 });
        }

        /// <summary>
        /// 点到直线 y = k·x + b 的垂足（x 为 E，y 为 N）
        /// </summary>
        public static T GetFootOfPerpendicular<T>(double k, double b, ICoordinate p) where T : ICoordinate, new()
        {
            // Minimises (x - E)² + (k·x + b - N)² over x. Example: k = 1, b = 0 and a point at E
            // 2, N 0 give a foot at E 1, N 1; Z is copied from p.
            double x = (p.E + k * p.N - k * b) / (1 + k * k);
            return new T { E = x, N = k * x + b, Z = p.Z };
        }

        /// <summary>
        /// 点集中相距最远的两个点
        /// </summary>
        public static void GetFastestGroup(List<ICoordinate> coords, out ICoordinate start, out ICoordinate end)
        {
            // The defaults are the first and last points, or null for an empty list; strict >
            // keeps the first pair found among equal distances.
            start = coords.FirstOrDefault();
            end = coords.LastOrDefault();
            double max = -1;
            for (int i = 0; i < coords.Count; i++)
            {
                for (int j = i + 1; j < coords.Count; j++)
                {
                    double d = GetDistanceBetweenTwoPoint(coords[i], coords[j]);
                    if (d > max)
                    {
                        max = d;
                        start = coords[i];
                        end = coords[j];
                    }
                }
            }
        }

        /// <summary>
        /// 点 p 在直线 p1-p2 上的投影点
        /// </summary>
        public static Coordinate GetPointOnVectorProjection(ICoordinate p, ICoordinate p1, ICoordinate p2)
        {
            double vn = p2.N - p1.N, ve = p2.E - p1.E, vz = p2.Z - p1.Z;
            double len2 = vn * vn + ve * ve + vz * vz;
            // t is not clamped, so the projection may fall outside the segment p1-p2; a
            // zero-length segment returns p1.
            double t = len2 == 0 ? 0 : ((p.N - p1.N) * vn + (p.E - p1.E) * ve + (p.Z - p1.Z) * vz) / len2;
            return new Coordinate(p1.N + t * vn, p1.E + t * ve, p1.Z + t * vz);
        }

        /// <summary>
        /// 三角形面积
        /// </summary>
        public static double GetTriangleArea(IXY a, IXY b, IXY c)
        {
            // Half the absolute cross product: (0,0), (4,0) and (0,3) give 6.
            return Math.Abs((b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y)) / 2;
        }

        /// <summary>
        /// 边 a-b 上高程为 z 的内插点；z 不在两端高程之间时为 null
        /// </summary>
        public static XYZ GetZInterPoint(XYZ a, XYZ b, double z)
        {
            // A level edge has no single crossing, so it returns null. Example: a.Z = 0, b.Z = 10
            // and z = 2.5 give t = 0.25, a quarter of the way from a to b.
            if (a.Z == b.Z) return null;
            double t = (z - a.Z) / (b.Z - a.Z);
            if (t < 0 || t > 1) return null;
            return new XYZ(a.X + t * (b.X - a.X), a.Y + t * (b.Y - a.Y), z);
        }

        /// <summary>
        /// 点(x,y)是否在多边形内（射线法）
        /// </summary>
        public static bool IsPointInPolygon<T>(IList<T> polygon, double x, double y) where T : IXY
        {
            bool inside = false;
            // j trails i, so each pass tests edge j–i, and the first pass tests the closing edge
            // from the last vertex to the first.
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                double xi = polygon[i].X, yi = polygon[i].Y, xj = polygon[j].X, yj = polygon[j].Y;
                // A ray from the point toward +x crosses edge j–i when the edge straddles y and
                // the crossing's x lies to the right. The straddle test also skips horizontal
                // edges, so yj - yi is never zero in the division. An odd number of crossings
                // means the point is inside.
                if (((yi > y) != (yj > y)) && (x < (xj - xi) * (y - yi) / (yj - yi) + xi))
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// 取位于边界多边形(N,E)内的点
        /// </summary>
        public static T[] GetPointInBorders<T>(IEnumerable<T> points, List<ICoordinate> borders) where T : ICoordinate
        {
            // The polygon and the tested points both use E as X and N as Y.
            var polygon = borders.Select(b => new XY(b.E, b.N)).ToList();
            return points.Where(p => IsPointInPolygon(polygon, p.E, p.N)).ToArray();
        }

        /// <summary>
        /// 按各点相对于中心的方位角升序排列（就地排序并返回该列表）
        /// </summary>
        public static List<T> OrderByCenterAzimuthAsc<T>(this List<T> points) where T : ICoordinate
        {
            if (points.Count == 0) return points;
            // The centre is the mean N, E of the points; OrderBy is stable, so points with equal
            // azimuth keep their order.
            double cn = points.Average(p => p.N), ce = points.Average(p => p.E);
            var sorted = points.OrderBy(p => AngCoordCaculater.GetAzimuth(cn, ce, p.N, p.E)).ToList();
            // The same list instance is cleared and refilled, so existing references see the new
            // order.
            points.Clear();
            points.AddRange(sorted);
            return points;
        }

        /// <summary>
        /// 墙面边界点按顺时针排列：在墙面的竖直平面内，以水平方向与高程为坐标，绕中心按角度降序
        /// </summary>
        public static void WallBorderPointsOrderByClockWise<T>(List<T> points) where T : ICoordinate
        {
            // Fewer than three points, or a farthest pair with no horizontal separation, leave the
            // list unchanged.
            if (points.Count < 3) return;
            double cn = points.Average(p => p.N), ce = points.Average(p => p.E), cz = points.Average(p => p.Z);
            // 墙面水平方向：相距最远的两点的平面方向
            GetFastestGroup(points.Cast<ICoordinate>().ToList(), out ICoordinate s, out ICoordinate e);
            double dn = e.N - s.N, de = e.E - s.E;
            double len = Math.Sqrt(dn * dn + de * de);
            if (len == 0) return;
            dn /= len;
            de /= len;
            // Each point becomes (offset along the horizontal direction, height above the mean),
            // and the points are ordered by descending atan2 angle. This is clockwise when viewed
            // with that direction to the right and Z up.
            var sorted = points.OrderByDescending(p => Math.Atan2(p.Z - cz, (p.N - cn) * dn + (p.E - ce) * de)).ToList();
            points.Clear();
            points.AddRange(sorted);
        }

        /// <summary>
        /// 点集的主方向（主成分）：返回 [平均点, 平均点 + 主方向单位向量]
        /// </summary>
        public static XY[] GetMajorBaseVector(double[] xs, double[] ys)
        {
            double mx = xs.Average(), my = ys.Average();
            double sxx = 0, syy = 0, sxy = 0;
            for (int i = 0; i < xs.Length; i++)
            {
                double dx = xs[i] - mx, dy = ys[i] - my;
                sxx += dx * dx;
                syy += dy * dy;
                sxy += dx * dy;
            }
            // Orientation of the major principal axis from the 2×2 covariance. Example: points on
            // y = x give sxx = syy = sxy, so atan2(2s, 0) = 90° and θ = 45°.
            double theta = 0.5 * Math.Atan2(2 * sxy, sxx - syy);
            // The second point lies exactly one unit from the mean.
            return new XY[] { new XY(mx, my), new XY(mx + Math.Cos(theta), my + Math.Sin(theta)) };
        }

        /// <summary>
        /// 按主方向上的投影值对点升序排列
        /// </summary>
        public static KeyValuePair<T, double>[] ProjectSort<T>(List<T> points, out XY majorVector, out XY center) where T : IXY
        {
            var xys = GetMajorBaseVector(points.Select(t => t.X).ToArray(), points.Select(t => t.Y).ToArray());
            center = xys[0];
            // majorVector is a unit vector, so each value is the signed distance of the point's
            // projection from the centre.
            majorVector = xys[1] - xys[0];
            var c = center;
            var v = majorVector;
            return points.Select(p => new KeyValuePair<T, double>(p, (p.X - c.X) * v.X + (p.Y - c.Y) * v.Y))
                .OrderBy(t => t.Value).ToArray();
        }
        #endregion

        #region 圆与球
        /// <summary>
        /// 最小二乘圆 (x-cx)²+(y-cy)²=r²
        /// </summary>
        public static CommonExecuteResult GetLqCircle(double[] xs, double[] ys, out double cx, out double cy, out double r)
        {
            cx = cy = r = 0;
            int n = xs.Length;
            if (n < 3)
            {
                return new CommonExecuteResult(new Exception("拟合圆的点数不能少于3个"));
            }
            // x²+y² = 2cx·x + 2cy·y + c
            var A = Matrix<double>.Build.Dense(n, 3);
            var L = Vector<double>.Build.Dense(n);
            for (int i = 0; i < n; i++)
            {
                A[i, 0] = 2 * xs[i];
                A[i, 1] = 2 * ys[i];
                A[i, 2] = 1;
                L[i] = xs[i] * xs[i] + ys[i] * ys[i];
            }
            var N = A.TransposeThisAndMultiply(A);
            // A near-zero determinant of the normal matrix, as with collinear points, is reported
            // as a failure instead of being solved.
            if (Math.Abs(N.Determinant()) < 1e-12)
            {
                return new CommonExecuteResult(new Exception("点共线，不能拟合圆"));
            }
            var X = N.Solve(A.TransposeThisAndMultiply(L));
            cx = X[0];
            cy = X[1];
            // c = r² - cx² - cy², so r is recovered by adding the centre terms back. Example:
            // (1,0), (0,1) and (-1,0) give cx = cy = 0 and c = 1, so r = 1.
            r = Math.Sqrt(X[2] + cx * cx + cy * cy);
            return new CommonExecuteResult() { IsSuccess = true };
        }

        /// <summary>
        /// 最小二乘圆，成功返回 true
        /// </summary>
        public static bool GetCircle(double[] xs, double[] ys, ref double cx, ref double cy, ref double r)
        {
            // On failure the ref arguments keep their incoming values.
            var res = GetLqCircle(xs, ys, out double x, out double y, out double rr);
            if (!res.IsSuccess) return false;
            cx = x;
            cy = y;
            r = rr;
            return true;
        }

        /// <summary>
        /// 最小二乘球
        /// </summary>
        public static CommonExecuteResult GetLqBall(ICoordinate[] coords, out Coordinate center, out double radius)
        {
            center = null;
            radius = 0;
            int n = coords.Length;
            if (n < 4)
            {
                return new CommonExecuteResult(new Exception("拟合球的点数不能少于4个"));
            }
            // Same linearisation as the circle, in three dimensions: N² + E² + Z² = 2·N₀·N +
            // 2·E₀·E + 2·Z₀·Z + c. The radius is recovered as sqrt(c + N₀² + E₀² + Z₀²).
            var A = Matrix<double>.Build.Dense(n, 4);
            var L = Vector<double>.Build.Dense(n);
            for (int i = 0; i < n; i++)
            {
                A[i, 0] = 2 * coords[i].N;
                A[i, 1] = 2 * coords[i].E;
                A[i, 2] = 2 * coords[i].Z;
                A[i, 3] = 1;
                L[i] = coords[i].N * coords[i].N + coords[i].E * coords[i].E + coords[i].Z * coords[i].Z;
            }
            var N = A.TransposeThisAndMultiply(A);
            if (Math.Abs(N.Determinant()) < 1e-12)
            {
                return new CommonExecuteResult(new Exception("点共面，不能拟合球"));
            }
            var X = N.Solve(A.TransposeThisAndMultiply(L));
            // The centre values are passed in the same N, E, Z order in which the columns were
            // built.
            center = new Coordinate(X[0], X[1], X[2]);
            radius = Math.Sqrt(X[3] + X[0] * X[0] + X[1] * X[1] + X[2] * X[2]);
            return new CommonExecuteResult() { IsSuccess = true };
        }

        /// <summary>
        /// 一元二次方程 A·x² + B·x + C = 0 的实根
        /// </summary>
        public static CommonExecuteResult<double[]> SolveX(double A, double B, double C)
        {
            // A = 0 falls back to the linear equation; A = B = 0 is a failure.
            if (A == 0)
            {
                if (B == 0)
                {
                    return new CommonExecuteResult<double[]>(new Exception("方程无解"));
                }
                return new CommonExecuteResult<double[]>(new double[] { -C / B });
            }
            double delta = B * B - 4 * A * C;
            if (delta < 0)
            {
                return new CommonExecuteResult<double[]>(new Exception("方程无实数解"));
            }
            double sq = Math.Sqrt(delta);
            // Example: A = 1, B = -3 and C = 2 give a delta of 1 and roots 2 and 1; a delta of 0
            // yields the same root twice.
            return new CommonExecuteResult<double[]>(new double[] { (-B + sq) / (2 * A), (-B - sq) / (2 * A) });
        }
        #endregion

        #region 坐标系
        /// <summary>
        /// 点集的最佳坐标系：原点为重心，Z 轴为最佳拟合平面的法向，X 轴为点集的主方向
        /// </summary>
        public static CommonExecuteResult<TMOSCoorsSys> GetBestCoorsSys(List<ICoordinate> coords)
        {
            if (coords == null || coords.Count < 3)
            {
                return new CommonExecuteResult<TMOSCoorsSys>(new Exception("点数不能少于3个"));
            }
            // X is built from E and Y from N; the origin is the centroid.
            double cx = coords.Average(c => c.E), cy = coords.Average(c => c.N), cz = coords.Average(c => c.Z);
            var M = Matrix<double>.Build.Dense(coords.Count, 3);
            for (int i = 0; i < coords.Count; i++)
            {
                M[i, 0] = coords[i].E - cx;
                M[i, 1] = coords[i].N - cy;
                M[i, 2] = coords[i].Z - cz;
            }
            // MᵀM is the 3×3 scatter matrix; for this symmetric matrix the columns of U are its
            // principal directions, ordered by decreasing singular value.
            var svd = M.TransposeThisAndMultiply(M).Svd(true);
            // 奇异值降序：第一列为主方向，第三列为法向
            var u = svd.U;
            // A second singular value near zero means the points spread along one line only, so no
            // plane is defined.
            if (svd.S[1] < 1e-12)
            {
                return new CommonExecuteResult<TMOSCoorsSys>(new Exception("点共线，不能确定坐标系"));
            }
            XYZ xAxis = new XYZ(u[0, 0], u[1, 0], u[2, 0]).GetUintVector();
            XYZ zAxis = new XYZ(u[0, 2], u[1, 2], u[2, 2]).GetUintVector();
            // The decomposition leaves the normal's sign arbitrary; flipping it to point upward
            // makes the frame's Z independent of that sign.
            if (zAxis.Z < 0)
            {
                zAxis = zAxis * -1;
            }
            // z × x completes a right-handed frame, with y perpendicular to both.
            XYZ yAxis = zAxis.CrossProduct(xAxis).GetUintVector();
            return new CommonExecuteResult<TMOSCoorsSys>(new TMOSCoorsSys(new XYZ(cx, cy, cz), xAxis, yAxis, zAxis));
        }
        #endregion

        #region 线段
        /// <summary>
        /// 两条线段端点间的最小距离
        /// </summary>
        public static double GetLineDistance(Tuple<XYZ, XYZ> l1, Tuple<XYZ, XYZ> l2)
        {
            // Only the endpoints are compared, so two crossing segments can still report a
            // positive distance.
            return new[]
            {
                Dist(l1.Item1, l2.Item1), Dist(l1.Item1, l2.Item2),
                Dist(l1.Item2, l2.Item1), Dist(l1.Item2, l2.Item2)
            }.Min();
        }

        private static double Dist(XYZ a, XYZ b)
        {
            double dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// 线段首尾相接是否闭合：每个端点都能在 ths 内找到另一线段的端点
        /// </summary>
        public static bool IsCloseLine(List<Tuple<XYZ, XYZ>> lines, double ths)
        {
            // Fewer than three segments cannot close. Each endpoint must lie within ths of an
            // endpoint of some other segment.
            if (lines.Count < 3) return false;
            for (int i = 0; i < lines.Count; i++)
            {
                foreach (var p in new[] { lines[i].Item1, lines[i].Item2 })
                {
                    bool found = false;
                    for (int j = 0; j < lines.Count && !found; j++)
                    {
                        if (i == j) continue;
                        found = Dist(p, lines[j].Item1) <= ths || Dist(p, lines[j].Item2) <= ths;
                    }
                    if (!found) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 将线段按首尾相接排成一条折线
        /// </summary>
        public static List<XYZ> SortLine(List<Tuple<XYZ, XYZ>> lines, double ths)
        {
            var rest = lines.ToList();
            var ret = new List<XYZ>();
            if (rest.Count == 0) return ret;
            // 从一个只有一端相接的线段开始
            var first = rest.FirstOrDefault(l => !rest.Any(o => o != l && (Dist(l.Item1, o.Item1) <= ths || Dist(l.Item1, o.Item2) <= ths))) ?? rest[0];
            rest.Remove(first);
            ret.Add(first.Item1);
            ret.Add(first.Item2);
            while (rest.Count > 0)
            {
                var last = ret[ret.Count - 1];
                // Appends the far end of the first remaining segment that touches the last point,
                // whichever way round the segment is stored.
                var next = rest.FirstOrDefault(l => Dist(l.Item1, last) <= ths || Dist(l.Item2, last) <= ths);
                // Stops when nothing connects; segments still left in rest are not part of the
                // result.
                if (next == null) break;
                rest.Remove(next);
                ret.Add(Dist(next.Item1, last) <= ths ? next.Item2 : next.Item1);
            }
            return ret;
        }
        #endregion
    }
}

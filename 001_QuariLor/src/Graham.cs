/*
 * Finds the outer boundary of a planar point set. Both public GetOutLine overloads hand an array
 * to OutlineByAzimuthWalk, which starts at a lowest point and repeatedly steps to a neighbour
 * chosen by azimuth bucket and largest azimuth until it reaches the start object again. XYN
 * wrapping lets the ICoordinate overload return boundary elements that still point at their
 * sources. The file also holds a monotone-chain hull sorted by Y, a pairwise side test and a
 * recursive far-point split, built on signed-area helpers and comparers that sort arrays in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace QuariLor
{
    /// <summary>
    /// 格林汉姆算法(边界坐标计算器)
    /// </summary>
    public class Graham
    {
        /// <summary>
        /// 外边框
        /// </summary>
        /// <param name="coordinates"></param>
        /// <returns></returns>
        [Description("找出点集外轮廓，轮廓要包裹所有点，格林汉姆算法变种")]
        public static List<XYN> GetOutLine(IEnumerable<ICoordinate> coordinates)
        {
            List<XYN> points = new List<XYN>();
            foreach(var c in coordinates)
            {
                // E becomes X and N becomes Y; Src keeps the original coordinate so each outline
                // element can be mapped back to it.
                points.Add(new XYN() { X = c.E, Y = c.N, Src = c });
            }

            // OutlineByAzimuthWalk keeps the element type, so the outline comes back as the same XYN
            // objects.
            return OutlineByAzimuthWalk(points.ToArray());
        }

        public static List<XY> GetOutLine(IEnumerable<XY> coordinates)
        {
            // The caller's XY instances are walked directly, so the outline holds those same
            // objects and the walk's end test compares references.
            return OutlineByAzimuthWalk(coordinates.ToArray());
        }

        private static List<XY> OutlineByGrahamScan(XY[] points)
        {
            return GrahamScan(points);
        }

        /// <summary>
        /// Monotone-chain hull over points sorted by Y then X; the array is reordered in place.
        /// Fewer than three points come back unchanged.
        /// </summary>
        private static List<XY> GrahamScan(XY[] points)
        {
            int n = points.Length;
            if (n < 3)
                return new List<XY>(points);
            Array.Sort(points, new YThenXComparer());
            int[] res = new int[n + 2];
            int k = 0;
            // 构建下边界
            for (int i = 0; i < n; ++i)
            {
                // Pops the last kept index while cross > 0, that is while the second-to-last kept,
                // the last kept and the new point turn clockwise; collinear points are kept.
                while (k >= 2 && cross(points[res[k - 2]], points[i], points[res[k - 1]]) > 0)
                    k--;
                res[k++] = i;
            }

            // 构建上边界
            int t = k + 1;
            // t = k + 1 stops this second pass from popping into the first chain; it walks back
            // from n-2 to 0, so index 0 is appended again at the end.
            for (int i = n - 2; i >= 0; i--)
            {
                // Skips a point with exactly the same coordinates as the second-to-last kept
                // point.
                if (equal(points[res[k - 2]], points[i]))
                     continue;
                while (k >= t && cross(points[res[k - 2]], points[i], points[res[k - 1]]) > 0)
                    k--;
                res[k++] = i;
            }

            // The final entry repeats index 0, so it is dropped. Example: (0,0), (1,0), (0,1),
            // (1,1) give (0,0), (1,0), (1,1), (0,1).
            int len = Math.Max(k - 1, 1);
            List<XY> list = new List<XY>();
            for (int i = 0; i < len; i++)
            {
                list.Add(points[res[i]]);
            }
            return list;
        }

        /// <summary>
        /// 向量叉乘
        ///  3个点 p,p1,p2
        /// 算法是 叉乘 （p1-p）x(p2-p)
        /// </summary>
        /// <param name="o">o</param>
        /// <param name="a">first</param>
        /// <param name="b">second</param>
        /// <returns></returns>
        private static double cross(XY o, XY a, XY b)
        {
            // Twice the signed area of o, a, b; positive when b lies counterclockwise of a around
            // o. Example: o=(0,0), a=(1,0), b=(0,1) gives 1.
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }

        private static bool equal(XY a, XY b)
        {
            // Exact equality on doubles, with no tolerance.
            return a.X == b.X && a.Y == b.Y;
        }


        private class YThenXComparer : IComparer<XY>
        {
            public int Compare(XY o1, XY o2)
            {
                // Orders by Y, breaking ties by X, so index 0 is the lowest, then leftmost, point.
                return o1.Y != o2.Y ? o1.Y.CompareTo(o2.Y) : o1.X.CompareTo(o2.X);
            }
        }


        /**
         * 求点集外轮廓，轮廓要包裹所有点
         * 解决方案：找出所有外边界点
         * 1 找出所有向量(i,j)使得剩余点都在向量(i,j)同侧或者(j,i)同侧
         * 2 上述情况中该向量的起始点和结束点为外边界点
         * */
        private static List<XY> OutlineByPointPairs(XY[] points)
        {
            List<XY> list = new List<XY>();

            // A single point is its own outline; an empty array falls through the loops and
            // returns an empty list.
            if (points.Length == 1)
            {
                list.Add(points[0]);
                return new List<XY>(list);
            }


            for (int i = 0; i < points.Length; i++)
            {
                // Each unordered pair is tested once, with a full pass over the rest, so the cost
                // grows with the cube of the count.
                for (int j = i + 1; j < points.Length; j++)
                {
                    int count1 = 0;//在向量(i,j)同方向点个数
                    for (int k = 0; k < points.Length; k++)
                    {
                        if (k == i || k == j)
                            continue;

                        if (calcuTriangle(points[i], points[j], points[k]) > 0)//向量i j 面积： k在左侧
                        {
                            count1++;
                        }


                    }

                    // No point strictly left of i→j, or every other point strictly left, marks i
                    // and j as outline points; points on the line count as neither side.
                    if (count1 == points.Length - 2  || count1 == 0)
                    {
                        list.Add(points[i]);
                        list.Add(points[j]);
                    }

                    int count2 = 0;//在向量(i,j)反方向点个数
                    for (int k = 0; k < points.Length; k++)
                    {
                        if (k == i || k == j)
                            continue;

                        if (calcuTriangle(points[i], points[j], points[k]) < 0)//向量i j 面积： k在右侧
                        {
                            count2++;
                        }
                    }

                    // Same test on the right side; a pair passing both tests is added twice, so
                    // the list is unordered and repeats points.
                    if (count2 == points.Length - 2 || count2 == 0)
                    {
                        list.Add(points[i]);
                        list.Add(points[j]);
                    }

                }
            }

            return new List<XY>(list);

        }

        private static double calcuTriangle(XY a1, XY a2, XY a3)
        {
            // Shoelace determinant, equal to (a2 − a1) × (a3 − a1): positive when a3 is left of
            // a1→a2. Example: (0,0), (1,0), (0,1) give 1.
            return (a1.X * a2.Y + a3.X * a1.Y + a2.X * a3.Y
                                  - a3.X * a2.Y - a2.X * a1.Y - a1.X * a3.Y);
        }


        /**
       * 求点集外轮廓，轮廓要包裹所有点
       * 解决方案：找出所有外边界点
       * */
        private static List<XY> OutlineByQuickHull(XY[] points)
        {
            // helper sorts the array in place by X then Y, so the returned list holds the input
            // points in that order.
            helper(points, true);
            helper(points, false);

            return new List<XY>(points);
        }

        //首个点为A，末尾点为B
        //上凸包, 要求这个点在向量AB的左侧
        //下凸包, 要求这个点在向量AB的右侧
        private static List<XY> helper(XY[] points, bool calcuConvex)
        {
            List<XY> helper_list = new List<XY>();

            if (points.Length == 0)
                return helper_list;

            // Sorting by X then Y reorders this array in place; the first and last elements become
            // the baseline A→B.
            Array.Sort(points, new XThenYComparer());
            int start = 0;
            int end = points.Length - 1;

            helper_list.Add(points[start]);
            helper_list.Add(points[end]);

            if (points.Length == 2)
                return helper_list;

            bool flagPointsInLine = true;
            for (int i = 0; i < points.Length; i++)
            {
                if (i == start || i == end)
                    continue;

                if (calcuTriangle(points[start], points[end], points[i]) != 0)
                {
                    flagPointsInLine = false;
                    break;

                }
            }

            // If every other point has zero area with the baseline, the set is a line: the whole
            // array is appended after the two ends, which then appear twice.
            if (flagPointsInLine)
            {
                helper_list.AddRange(points);
                return helper_list;
            }

            int max_index = -1;
            // max starts at 0, so only points strictly on the requested side can be chosen.
            double max = 0;

            for (int i = 0; i < points.Length; i++)
            {
                if (i == start || i == end)
                    continue;

                // calcuConvex true looks for the largest positive area (left of A→B), false for
                // the largest negative one (right).
                if (calcuConvex == true && calcuTriangle(points[start], points[end], points[i]) > max)//求上凸包
                {
                    max_index = i;
                    max = calcuTriangle(points[start], points[end], points[i]);
                    continue;
                }

                if (calcuConvex == false && -calcuTriangle(points[start], points[end], points[i]) > max)//求下凸包
                {
                    max_index = i;
                    max = -calcuTriangle(points[start], points[end], points[i]);
                    continue;
                }
            }

            if (max_index == -1)//只有2个点或者已经接近直线，不足以构成凸包
                return helper_list;
            else
            {
                //构建左侧分块
                List<XY> point_left = new List<XY>();

                //分割区块1
                split(start, max_index, points.ToList(), point_left, calcuConvex);
                //继续分块
                helper(point_left.ToArray(), calcuConvex);

                //构建右侧分块
                List<XY> point_right = new List<XY>();

                //分割区块2
                split(end, max_index, points.ToList(), point_right, !calcuConvex);
                //继续分块
                helper(point_right.ToArray(), calcuConvex);

                return helper_list;
            }
        }

        private static void split(int a1, int a2, List<XY> points, List<XY> part1, bool isConvex)
        {
            // Indices refer to the sorted order, since points.ToList() keeps it. Both ends are
            // always included; other points join when their area against a1→a2 is ≥ 0 (isConvex)
            // or ≤ 0, so points on the dividing line go in.
            for (int i = 0; i < points.Count; i++)
            {
                //分割区块
                if (i == a1 || i == a2)//已有
                {
                    part1.Add(points[i]);
                    continue;
                }

                if (isConvex == true && calcuTriangle(points[a1], points[a2], points[i]) >= 0)//区块1
                {
                    part1.Add(points[i]);
                }

                if (isConvex == false && calcuTriangle(points[a1], points[a2], points[i]) <= 0)
                {
                    part1.Add(points[i]);
                }

            }
        }


        private class XThenYComparer : IComparer<XY>
        {
            public int Compare(XY o1, XY o2)
            {
                // Orders by X, breaking ties by Y.
                return o1.X != o2.X ? o1.X.CompareTo(o2.X) : o1.Y.CompareTo(o2.Y);
            }
        }

        [Description("找出点集外轮廓，轮廓要包裹所有点，格林汉姆算法变种")]
        private static List<T> OutlineByAzimuthWalk<T>(T[] points) 
            where T:XY
        {
            // Fewer than three points are returned unchanged, without a walk.
            int n = points.Length;
            if (n < 3)
                return new List<T>(points);

            double minY = points.Min(t => t.Y);
            List<T> result = new List<T>();
            // Starts at the first point in array order whose Y equals the minimum.
            result.Add(points.First(t => t.Y == minY));

            bool isInverse = false;
            while (true)
            {
                var p = result[result.Count - 1];
                // Buckets are rebuilt for every step, so each step looks at all points again.
                Dictionary<double, T> azimuth0To90 = new Dictionary<double, T>();//第一象限，以p为原点
                Dictionary<double, T> azimuth270To360 = new Dictionary<double, T>();
                Dictionary<double, T> azimuth180To270 = new Dictionary<double, T>();
                Dictionary<double, T> azimuth90To180 = new Dictionary<double, T>();
                foreach (var v in points)
                {
                    // Only the current object is skipped; earlier outline points stay candidates,
                    // so the walk can come back to the start.
                    if (object.ReferenceEquals(p, v)) continue;

                    // Y values are passed before X, for both p and v.
                    double azimuthPToV = AngCoordCaculater.GetAzimuth(p.Y, p.X, v.Y, v.X, OutPutFormat.Degree);
                    if (azimuthPToV >= 0 && azimuthPToV <= 90)//坐标轴第一象限，距离较大dic中的谁就是 out line坐标
                    {
                        // Within a bucket, the first point in array order at a given exact azimuth
                        // wins; later points in the same direction are ignored however far they
                        // lie.
                        if (!azimuth0To90.ContainsKey(azimuthPToV))
                        {
                            azimuth0To90.Add(azimuthPToV, v);
                        }
                    }
                    else if (azimuthPToV >= 270 && azimuthPToV < 360)
                    {
                        if (!azimuth270To360.ContainsKey(azimuthPToV))
                        {
                            azimuth270To360.Add(azimuthPToV, v);
                        }
                    }
                    else if (azimuthPToV >= 180 && azimuthPToV < 270)
                    {
                        if (!azimuth180To270.ContainsKey(azimuthPToV))
                        {
                            azimuth180To270.Add(azimuthPToV, v);
                        }
                    }
                    else
                    {
                        if (!azimuth90To180.ContainsKey(azimuthPToV))
                        {
                            azimuth90To180.Add(azimuthPToV, v);
                        }
                    }
                }

                if (!isInverse)
                {
                    //选取下一个搜索方向
                    Dictionary<double, T> dic;
                    // Next vertex is the largest azimuth in the first non-empty bucket, searched
                    // in the order azimuth0To90, azimuth270To360, azimuth180To270, azimuth90To180.
                    if (azimuth0To90.Count > 0)
                    {
                        dic = azimuth0To90;
                    }
                    else if (azimuth270To360.Count > 0)
                    {
                        dic = azimuth270To360;
                    }
                    else if (azimuth180To270.Count > 0)
                    {
                        dic = azimuth180To270;
                    }
                    else
                    {
                        dic = azimuth90To180;
                    }

                    var maxKey1 = dic.Keys.Max();
                    result.Add(dic[maxKey1]);
                } 
                else
                { 
                    Dictionary<double, T> dic;
                    // After a step to strictly lower Y (or west at the same Y), azimuth180To270 and
                    // azimuth90To180 are searched; when both are empty the walk stands at the west
                    // end of a level bottom edge, and azimuth0To90 holds the step east along it.
                    if (azimuth180To270.Count > 0)
                    {
                        dic = azimuth180To270;
                    }
                    else if (azimuth90To180.Count > 0)
                    {
                        dic = azimuth90To180;
                    }
                    else
                    {
                        dic = azimuth0To90;
                    }

                    var maxKey = dic.Keys.Max();
                    result.Add(dic[maxKey]);
                }

                // A step west along a level top edge also turns the walk back: searching the first
                // bucket again would step east to the point just left, and the walk would not end.
                isInverse = result[result.Count - 1].Y < result[result.Count - 2].Y
                    || (result[result.Count - 1].Y == result[result.Count - 2].Y && result[result.Count - 1].X < result[result.Count - 2].X);

                // The walk ends when it reaches the start object again, so the start appears at
                // both ends of the returned list.
                if(object.ReferenceEquals( result[0], result[result.Count - 1]))
                {
                    break;
                }
            }

            return result;


        }

    }
}

/*
 * Builds a Delaunay triangulation by incremental insertion and wraps it in generic Triangle and
 * Edge objects over the caller's own points. GetTriangleNet works on indexes into coordinate
 * arrays: it starts from one super triangle around all points. For each point it removes every
 * triangle whose circumcircle holds that point and joins the cavity's boundary edges to it.
 * Triangles still using a super vertex are dropped, and the rest are mapped back to the input
 * objects. Triangle and Edge compare vertices by object identity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuariLor.TIN
{
    /// <summary>
    /// 平面点（X、Y），供构网的点继承。
    /// </summary>
    public class Point : IXY
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// 三角形的一条边，端点为 pa、pb。
    /// </summary>
    public class Edge<T> where T : IXY
    {
        public T pa;
        public T pb;

        public Edge(T pa, T pb)
        {
            this.pa = pa;
            this.pb = pb;
        }

        /// <summary>
        /// 另一个三角形也有这条边（两端点都是它的顶点）
        /// </summary>
        public bool IsCloseTo(Triangle<T> other)
        {
            // Matching goes through ContainPoint, so a separate object with the same X and Y does
            // not count.
            return other.ContainPoint(pa) && other.ContainPoint(pb);
        }

        /// <summary>
        /// 边的中点 [X,Y,0]
        /// </summary>
        public double[] GetCenter()
        {
            // Z is always 0, and unlike Triangle.GetCenter the array has three elements.
            return new double[] { (pa.X + pb.X) / 2, (pa.Y + pb.Y) / 2, 0 };
        }
    }

    /// <summary>
    /// 三角网中的三角形，顶点为 A、B、C，边 Edge1=AB、Edge2=BC、Edge3=CA。
    /// </summary>
    public class Triangle<T> : IEnumerable<T> where T : IXY
    {
        public T A { get; }
        public T B { get; }
        public T C { get; }

        /// <summary>
        /// 在三角网中的序号
        /// </summary>
        public int Index { get; set; } = -1;

        public Edge<T> Edge1 { get; }
        public Edge<T> Edge2 { get; }
        public Edge<T> Edge3 { get; }

        public Triangle(T a, T b, T c)
        {
            A = a;
            B = b;
            C = c;
            Edge1 = new Edge<T>(a, b);
            Edge2 = new Edge<T>(b, c);
            Edge3 = new Edge<T>(c, a);
        }

        /// <summary>
        /// 是否以 p 为顶点
        /// </summary>
        public bool ContainPoint(IXY p)
        {
            return ReferenceEquals(A, p) || ReferenceEquals(B, p) || ReferenceEquals(C, p);
        }

        /// <summary>
        /// 重心 [X,Y]
        /// </summary>
        public double[] GetCenter()
        {
            return new double[] { (A.X + B.X + C.X) / 3, (A.Y + B.Y + C.Y) / 3 };
        }

        /// <summary>
        /// 最大内角（度）及其顶点；pointA、pointB 为另外两个顶点
        /// </summary>
        public (double angle, T point) GetMaxInnerAngle(out IXY pointA, out IXY pointB)
        {
            var vs = new[] { A, B, C };
            double max = -1;
            int maxIndex = 0;
            for (int i = 0; i < 3; i++)
            {
                var p = vs[i];
                var p1 = vs[(i + 1) % 3];
                var p2 = vs[(i + 2) % 3];
                // This is the angle at vertex i between the vectors to the other two vertices. For
                // A(0,0), B(1,0), C(0,1) the angles are 90°, 45° and 45°, so (90, A) is returned
                // with pointA = B and pointB = C; strict > keeps the first vertex on ties.
                double ang = VectorTool.GetAngle(p1.X - p.X, p1.Y - p.Y, p2.X - p.X, p2.Y - p.Y);
                if (ang > max)
                {
                    max = ang;
                    maxIndex = i;
                }
            }
            pointA = vs[(maxIndex + 1) % 3];
            pointB = vs[(maxIndex + 2) % 3];
            return (max, vs[maxIndex]);
        }

        public IEnumerator<T> GetEnumerator()
        {
            yield return A;
            yield return B;
            yield return C;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// 三角网
    /// </summary>
    public class TriangleList<T> : List<Triangle<T>> where T : IXY
    {
        public TriangleList()
        {
        }

        public TriangleList(int capacity) : base(capacity)
        {
        }
    }

    /// <summary>
    /// 构建 Delaunay 三角网（逐点插入法）
    /// </summary>
    public static class Construction_TIN
    {
        /// <summary>
        /// Working triangle: indexes into xs/ys plus the cached circumcenter and squared radius, so
        /// the in-circle test at each insertion needs no recomputation.
        /// </summary>
        private class Tri
        {
            public int P0, P1, P2;
            public double Cx, Cy, R2;
        }

        public static TriangleList<T> GetTriangleNet<T>(IEnumerable<T> points) where T : IXY
        {
            var ps = points.ToList();
            var result = new TriangleList<T>();
            if (ps.Count < 3)
            {
                return result;
            }
            double minX = ps.Min(p => p.X), maxX = ps.Max(p => p.X);
            double minY = ps.Min(p => p.Y), maxY = ps.Max(p => p.Y);
            double d = Math.Max(maxX - minX, maxY - minY);
            // d is zero when all points coincide; setting it to 1 keeps the super triangle from
            // collapsing.
            if (d == 0) d = 1;
            double midX = (minX + maxX) / 2, midY = (minY + maxY) / 2;
            // 超级三角形的三个顶点放在 xs、ys 的末尾
            int n = ps.Count;
            // Super vertices sit at indexes n, n+1 and n+2. For points filling the unit square, d
            // = 1 and mid = (0.5, 0.5), giving (-19.5, -0.5), (0.5, 20.5) and (20.5, -0.5), well
            // around the box.
            var xs = ps.Select(p => p.X).Concat(new[] { midX - 20 * d, midX, midX + 20 * d }).ToArray();
            var ys = ps.Select(p => p.Y).Concat(new[] { midY - d, midY + 20 * d, midY - d }).ToArray();

            var tris = new List<Tri> { Make(n, n + 1, n + 2, xs, ys) };
            for (int i = 0; i < n; i++)
            {
                double x = xs[i], y = ys[i];
                var bad = tris.Where(t =>
                {
                    double dx = x - t.Cx, dy = y - t.Cy;
                    // <= counts a point on the circle as inside. A collinear triangle carries R2 =
                    // double.MaxValue, so it is taken as bad at every insertion while the squared
                    // distance stays finite.
                    return dx * dx + dy * dy <= t.R2;
                }).ToList();
                // 坏三角形的边界边（只属于一个坏三角形的边）
                var edges = new List<(int, int)>();
                foreach (var t in bad)
                {
                    foreach (var e in new[] { (t.P0, t.P1), (t.P1, t.P2), (t.P2, t.P0) })
                    {
                        // An edge lies on the cavity boundary when no other bad triangle has both
                        // its endpoints; HasEdge ignores direction.
                        int shared = bad.Count(o => o != t && HasEdge(o, e.Item1, e.Item2));
                        if (shared == 0)
                        {
                            edges.Add(e);
                        }
                    }
                }
                // Removal waits until all boundary edges are found, because the sharing test looks
                // at the whole bad set.
                foreach (var t in bad)
                {
                    tris.Remove(t);
                }
                foreach (var e in edges)
                {
                    tris.Add(Make(e.Item1, e.Item2, i, xs, ys));
                }
            }
            foreach (var t in tris)
            {
                // Any index ≥ n is a super vertex, and triangles using one are not part of the
                // net.
                if (t.P0 >= n || t.P1 >= n || t.P2 >= n) continue;
                // Index takes result.Count before the Add, numbering the triangles 0, 1, 2, ... in
                // output order.
                result.Add(new Triangle<T>(ps[t.P0], ps[t.P1], ps[t.P2]) { Index = result.Count });
            }
            return result;
        }

        private static bool HasEdge(Tri t, int a, int b)
        {
            bool ha = t.P0 == a || t.P1 == a || t.P2 == a;
            bool hb = t.P0 == b || t.P1 == b || t.P2 == b;
            return ha && hb;
        }

        private static Tri Make(int p0, int p1, int p2, double[] xs, double[] ys)
        {
            double ax = xs[p0], ay = ys[p0], bx = xs[p1], by = ys[p1], cx = xs[p2], cy = ys[p2];
            // dd is zero exactly when the three points are collinear. For A(0,0), B(2,0), C(0,2):
            // dd = 8, a2 = 0 and b2 = c2 = 4, so the center is (1, 1) and R2 = 2.
            double dd = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            var t = new Tri { P0 = p0, P1 = p1, P2 = p2 };
            if (dd == 0)
            {
                // 三点共线：外接圆无穷大
                t.Cx = 0;
                t.Cy = 0;
                t.R2 = double.MaxValue;
                return t;
            }
            double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
            t.Cx = (a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / dd;
            t.Cy = (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / dd;
            t.R2 = (ax - t.Cx) * (ax - t.Cx) + (ay - t.Cy) * (ay - t.Cy);
            return t;
        }
    }
}

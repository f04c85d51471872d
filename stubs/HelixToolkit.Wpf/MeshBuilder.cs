// Stand-in for HelixToolkit.Wpf (not served): builds triangle meshes (WPF MeshGeometry3D) for the shapes the
// program adds: polygon, pipe, cylinder, arrow, cone, box, sphere and quad. Positions and triangle indices only.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public class MeshBuilder
    {
        private readonly Point3DCollection positions = new Point3DCollection();
        private readonly Int32Collection triangleIndices = new Int32Collection();

        /// <summary>
        /// tangentSpace is dropped, and no normals, texture coordinates or tangents are ever filled
        /// in this stub. HelixToolkit's MeshBuilder fills these collections when it is asked to.
        /// </summary>
        public MeshBuilder(bool generateNormals = true, bool generateTextureCoordinates = true, bool tangentSpace = false)
        {
            GenerateNormals = generateNormals;
            GenerateTextureCoordinates = generateTextureCoordinates;
        }

        /// <summary>
        /// Kept as given: WPF works the normals out itself and no texture is mapped.
        /// </summary>
        public bool GenerateNormals { get; }
        public bool GenerateTextureCoordinates { get; }

        public Point3DCollection Positions => positions;
        public Int32Collection TriangleIndices => triangleIndices;

        private void AddTriangle(int a, int b, int c)
        {
            triangleIndices.Add(a);
            triangleIndices.Add(b);
            triangleIndices.Add(c);
        }

        /// <summary>
        /// Two unit vectors at right angles to dir (and to each other).
        /// </summary>
        private static void GetFrame(Vector3D dir, out Vector3D u, out Vector3D v)
        {
            dir.Normalize();
            var other = Math.Abs(dir.Z) < 0.9 ? new Vector3D(0, 0, 1) : new Vector3D(1, 0, 0);
            u = Vector3D.CrossProduct(dir, other);
            u.Normalize();
            v = Vector3D.CrossProduct(dir, u);
            v.Normalize();
        }

        private int AddRing(Point3D center, Vector3D u, Vector3D v, double radius, int thetaDiv)
        {
            int start = positions.Count;
            for (int i = 0; i < thetaDiv; i++)
            {
                double t = 2 * Math.PI * i / thetaDiv;
                positions.Add(center + (u * Math.Cos(t) + v * Math.Sin(t)) * radius);
            }
            return start;
        }

        private void JoinRings(int ring1, int ring2, int thetaDiv, bool reverse)
        {
            for (int i = 0; i < thetaDiv; i++)
            {
                int j = (i + 1) % thetaDiv;
                if (reverse)
                {
                    AddTriangle(ring1 + i, ring2 + j, ring2 + i);
                    AddTriangle(ring1 + i, ring1 + j, ring2 + j);
                }
                else
                {
                    AddTriangle(ring1 + i, ring2 + i, ring2 + j);
                    AddTriangle(ring1 + i, ring2 + j, ring1 + j);
                }
            }
        }

        private void AddDisc(Point3D center, Vector3D u, Vector3D v, double radius, int thetaDiv, bool reverse)
        {
            int c = positions.Count;
            positions.Add(center);
            int ring = AddRing(center, u, v, radius, thetaDiv);
            for (int i = 0; i < thetaDiv; i++)
            {
                int j = (i + 1) % thetaDiv;
                if (reverse) AddTriangle(c, ring + j, ring + i);
                else AddTriangle(c, ring + i, ring + j);
            }
        }

        /// <summary>
        /// A cone frustum from origin along direction, closed by discs where asked.
        /// </summary>
        public void AddCone(Point3D origin, Vector3D direction, double baseRadius, double topRadius, double height, bool baseCap, bool topCap, int thetaDiv)
        {
            GetFrame(direction, out var u, out var v);
            var dir = direction;
            dir.Normalize();
            var top = origin + dir * height;
            int r1 = AddRing(origin, u, v, baseRadius, thetaDiv);
            int r2 = AddRing(top, u, v, topRadius, thetaDiv);
            JoinRings(r1, r2, thetaDiv, false);
            if (baseCap && baseRadius > 0) AddDisc(origin, u, v, baseRadius, thetaDiv, true);
            if (topCap && topRadius > 0) AddDisc(top, u, v, topRadius, thetaDiv, false);
        }

        public void AddCylinder(Point3D p1, Point3D p2, double diameter, int thetaDiv = 32, bool cap1 = true, bool cap2 = true)
        {
            var dir = p2 - p1;
            AddCone(p1, dir, diameter / 2, diameter / 2, dir.Length, cap1, cap2, thetaDiv);
        }

        /// <summary>
        /// A tube with a hole: outer and inner walls joined by rings at both ends.
        /// </summary>
        public void AddPipe(Point3D point1, Point3D point2, double innerDiameter, double diameter, int thetaDiv)
        {
            var dir = point2 - point1;
            GetFrame(dir, out var u, out var v);
            double ro = diameter / 2, ri = Math.Max(innerDiameter, 0) / 2;
            int o1 = AddRing(point1, u, v, ro, thetaDiv);
            int o2 = AddRing(point2, u, v, ro, thetaDiv);
            JoinRings(o1, o2, thetaDiv, false);
            if (ri > 0)
            {
                int i1 = AddRing(point1, u, v, ri, thetaDiv);
                int i2 = AddRing(point2, u, v, ri, thetaDiv);
                JoinRings(i1, i2, thetaDiv, true);
                JoinRings(o1, i1, thetaDiv, false);
                JoinRings(o2, i2, thetaDiv, true);
            }
            else
            {
                AddDisc(point1, u, v, ro, thetaDiv, true);
                AddDisc(point2, u, v, ro, thetaDiv, false);
            }
        }

        /// <summary>
        /// A shaft of the given diameter ending in a cone of twice the diameter, headLength diameters long.
        /// </summary>
        public void AddArrow(Point3D point1, Point3D point2, double diameter, double headLength = 3, int thetaDiv = 18)
        {
            var dir = point2 - point1;
            double length = dir.Length;
            double head = Math.Min(diameter * headLength, length);
            dir.Normalize();
            var neck = point1 + dir * (length - head);
            AddCone(point1, dir, diameter / 2, diameter / 2, length - head, true, false, thetaDiv);
            AddCone(neck, dir, diameter, 0, head, true, false, thetaDiv);
        }

        /// <summary>
        /// All six faces share the eight corners, so the normals WPF works out are averaged across
        /// the edges and the box shades rounded. HelixToolkit's AddBox gives each face its own four
        /// vertices, which keeps the faces flat.
        /// </summary>
        public void AddBox(Point3D center, double xlength, double ylength, double zlength)
        {
            double dx = xlength / 2, dy = ylength / 2, dz = zlength / 2;
            int s = positions.Count;
            for (int i = 0; i < 8; i++)
            {
                positions.Add(new Point3D(center.X + ((i & 1) == 0 ? -dx : dx), center.Y + ((i & 2) == 0 ? -dy : dy), center.Z + ((i & 4) == 0 ? -dz : dz)));
            }
            int[][] faces =
            {
                new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 },
                new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 }
            };
            foreach (var f in faces)
            {
                AddTriangle(s + f[0], s + f[1], s + f[2]);
                AddTriangle(s + f[0], s + f[2], s + f[3]);
            }
        }

        public void AddSphere(Point3D center, double radius, int thetaDiv = 20, int phiDiv = 10)
        {
            int s = positions.Count;
            for (int p = 0; p <= phiDiv; p++)
            {
                double phi = Math.PI * p / phiDiv;
                for (int t = 0; t < thetaDiv; t++)
                {
                    double theta = 2 * Math.PI * t / thetaDiv;
                    positions.Add(new Point3D(center.X + radius * Math.Sin(phi) * Math.Cos(theta), center.Y + radius * Math.Sin(phi) * Math.Sin(theta), center.Z + radius * Math.Cos(phi)));
                }
            }
            for (int p = 0; p < phiDiv; p++)
            {
                JoinRings(s + p * thetaDiv, s + (p + 1) * thetaDiv, thetaDiv, true);
            }
        }

        public void AddQuad(Point3D p0, Point3D p1, Point3D p2, Point3D p3)
        {
            int s = positions.Count;
            positions.Add(p0);
            positions.Add(p1);
            positions.Add(p2);
            positions.Add(p3);
            AddTriangle(s, s + 1, s + 2);
            AddTriangle(s, s + 2, s + 3);
        }

        /// <summary>
        /// A planar polygon given in 2D (x along xAxis, y along yAxis from origin), cut into triangles by ear
        /// clipping, so concave outlines are filled correctly.
        /// </summary>
        public void AddPolygon(IList<Point> points, Vector3D xAxis, Vector3D yAxis, Point3D origin)
        {
            int s = positions.Count;
            foreach (var p in points)
            {
                positions.Add(origin + xAxis * p.X + yAxis * p.Y);
            }
            foreach (var t in Triangulate(points))
            {
                AddTriangle(s + t[0], s + t[1], s + t[2]);
            }
        }

        private static List<int[]> Triangulate(IList<Point> points)
        {
            var result = new List<int[]>();
            var index = new List<int>();
            for (int i = 0; i < points.Count; i++) index.Add(i);
            double area = 0;
            for (int i = 0; i < points.Count; i++)
            {
                var a = points[i];
                var b = points[(i + 1) % points.Count];
                area += a.X * b.Y - b.X * a.Y;
            }
            if (area < 0) index.Reverse();
            int guard = 0;
            while (index.Count > 3 && guard++ < 10000)
            {
                bool clipped = false;
                for (int i = 0; i < index.Count; i++)
                {
                    int ia = index[(i + index.Count - 1) % index.Count], ib = index[i], ic = index[(i + 1) % index.Count];
                    Point a = points[ia], b = points[ib], c = points[ic];
                    if (Cross(a, b, c) <= 0) continue;
                    bool inside = false;
                    foreach (int k in index)
                    {
                        if (k == ia || k == ib || k == ic) continue;
                        var p = points[k];
                        if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
                        {
                            inside = true;
                            break;
                        }
                    }
                    if (inside) continue;
                    result.Add(new[] { ia, ib, ic });
                    index.RemoveAt(i);
                    clipped = true;
                    break;
                }
                if (!clipped) break;
            }
            if (index.Count == 3)
            {
                result.Add(new[] { index[0], index[1], index[2] });
            }
            return result;
        }

        private static double Cross(Point a, Point b, Point c)
        {
            return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
        }

        /// <summary>
        /// The mesh has only Positions and TriangleIndices, whatever flags the builder was given.
        /// HelixToolkit's ToMesh also copies the normals and texture coordinates it generated.
        /// </summary>
        public MeshGeometry3D ToMesh(bool freeze = false)
        {
            var mesh = new MeshGeometry3D
            {
                Positions = positions.Clone(),
                TriangleIndices = triangleIndices.Clone()
            };
            if (freeze)
            {
                mesh.Freeze();
            }
            return mesh;
        }
    }
}

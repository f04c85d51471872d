/*
 * Builds small ASCII DXF documents in memory and checks what Dxf2PlyConverter.GetPolylines returns
 * for them. Each document has one block named PART and one INSERT of that block in model space.
 * Line and Face turn coordinates into group-code/value pairs, and Dxf joins them into the block.
 * One test writes the DXF to a temporary file and also reads back the PLY written beside it. The
 * other tests load the text with netDxf and pass the resulting document to the converter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using netDxf;
using NetDxfExtend;
using Xunit;

namespace Viewers.Tests
{
    public class Dxf2PlyTests
    {
        /// <summary>
        /// An ASCII DXF with one block of the given entities (each a list of group code/value pairs) inserted once.
        /// </summary>
        private static string Dxf(params (int, object)[][] blockEntities)
        {
            var sb = new StringBuilder();
            // Each DXF pair is a code line followed by a value line. The invariant culture keeps
            // doubles written with a '.' decimal separator whatever the machine locale.
            void Pair(int code, object value) => sb.Append(code).Append('\n').Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append('\n');
            Pair(0, "SECTION"); Pair(2, "HEADER"); Pair(9, "$ACADVER"); Pair(1, "AC1015"); Pair(0, "ENDSEC");
            // The block gets flag value 0 and then the caller's entities. No base point is
            // written.
            Pair(0, "SECTION"); Pair(2, "BLOCKS"); Pair(0, "BLOCK"); Pair(2, "PART"); Pair(70, 0);
            foreach (var entity in blockEntities)
                foreach (var (code, value) in entity) Pair(code, value);
            Pair(0, "ENDBLK"); Pair(0, "ENDSEC");
            // The insert sits on layer 0 at the origin.
            // BlockFacesAndLinesAreMovedToTheInsertPosition and
            // ModelSpaceEntitiesOutsideInsertsAreIgnored find this exact text with string.Replace,
            // so changing these pairs or their order breaks those tests.
            Pair(0, "SECTION"); Pair(2, "ENTITIES"); Pair(0, "INSERT"); Pair(8, "0"); Pair(2, "PART"); Pair(10, 0); Pair(20, 0); Pair(30, 0); Pair(0, "ENDSEC");
            Pair(0, "EOF");
            return sb.ToString();
        }

        private static (int, object)[] Line(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            // Codes 10/20/30 carry the start point and 11/21/31 the end point.
            return new (int, object)[] { (0, "LINE"), (8, "0"), (10, x1), (20, y1), (30, z1), (11, x2), (21, y2), (31, z2) };
        }

        private static (int, object)[] Face(params double[][] v)
        {
            var pairs = new List<(int, object)> { (0, "3DFACE"), (8, "0") };
            // A 3DFACE always gets four corners, so v needs at least four points. A triangle is
            // given by repeating its last corner.
            for (int i = 0; i < 4; i++)
            {
                // Corner i uses codes 10+i, 20+i and 30+i, so the fourth corner is 13/23/33.
                pairs.Add((10 + i, v[i][0]));
                pairs.Add((20 + i, v[i][1]));
                pairs.Add((30 + i, v[i][2]));
            }
            return pairs.ToArray();
        }

        [Fact]
        public void DxfWithALineAndA3DFaceBecomesAPlyOfTheFace()
        {
            // A fresh directory per run keeps the PLY written next to the input from clashing with
            // other runs. The finally block removes it even when an assertion fails.
            var dir = Path.Combine(Path.GetTempPath(), "viewers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var dxfFile = Path.Combine(dir, "part.dxf");
                File.WriteAllText(dxfFile, Dxf(
                    Line(0, 0, 0, 5, 0, 0),
                    Face(new[] { 0.0, 0, 1 }, new[] { 2.0, 0, 1 }, new[] { 2.0, 3, 1 }, new[] { 0.0, 3, 1 })));

                var faces = new Dxf2PlyConverter().GetPolylines(dxfFile);

                // The lone line closes no loop, so only the 3D face comes back.
                Assert.Single(faces);
                var ply = File.ReadAllLines(Path.Combine(dir, "part.ply"));
                Assert.Equal("ply", ply[0]);
                Assert.Contains("element vertex 4", ply);
                Assert.Contains("element face 1", ply);
                // The PLY body starts after end_header. Its first four lines are the vertices in
                // face order, and the face line follows at body + 4.
                int body = Array.IndexOf(ply, "end_header") + 1;
                var vertices = ply.Skip(body).Take(4)
                    .Select(l => l.Split(' ').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray()).ToArray();
                Assert.Equal(new[] { 0.0, 0, 1 }, vertices[0]);
                Assert.Equal(new[] { 2.0, 0, 1 }, vertices[1]);
                Assert.Equal(new[] { 2.0, 3, 1 }, vertices[2]);
                Assert.Equal(new[] { 0.0, 3, 1 }, vertices[3]);
                Assert.Equal("4 0 1 2 3", ply[body + 4]);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ChainedLinesCloseIntoAFaceAndLargeFacesAreSplitIntoTriangles()
        {
            // A convex pentagon drawn as five connected lines, and a triangle given as a four-vertex face.
            var pentagon = new[] { new[] { 0.0, 0 }, new[] { 4.0, 0 }, new[] { 5.0, 3 }, new[] { 2.0, 5 }, new[] { -1.0, 3 } };
            var entities = new List<(int, object)[]>();
            // (i + 1) % 5 makes the fifth line run back to the first point, closing the outline.
            for (int i = 0; i < 5; i++)
            {
                var p = pentagon[i];
                var q = pentagon[(i + 1) % 5];
                entities.Add(Line(p[0], p[1], 0, q[0], q[1], 0));
            }
            entities.Add(Face(new[] { 0.0, 0, 7 }, new[] { 1.0, 0, 7 }, new[] { 0.0, 1, 7 }, new[] { 0.0, 1, 7 }));
            var doc = DxfDocument.Load(new MemoryStream(Encoding.ASCII.GetBytes(Dxf(entities.ToArray()))));

            var faces = new Dxf2PlyConverter { IsSuppleFace = false }.GetPolylines(doc);

            // The triangle keeps three points; the pentagon becomes three triangles covering its area.
            Assert.Equal(4, faces.Count);
            Assert.All(faces, f => Assert.Equal(3, f.Points.Count));
            Assert.Single(faces, f => f.Points.All(p => p.Z == 7));
            // Each triangle's area is half the absolute cross product of two edges. The shoelace
            // formula gives 21 for the pentagon: the terms 0, 12, 19, 11 and 0 sum to 42, and 42 /
            // 2 = 21.
            double area = faces.Where(f => f.Points.All(p => p.Z == 0))
                .Sum(f => Math.Abs((f.Points[1].X - f.Points[0].X) * (f.Points[2].Y - f.Points[0].Y) - (f.Points[2].X - f.Points[0].X) * (f.Points[1].Y - f.Points[0].Y)) / 2);
            // The last argument compares to 9 decimal places.
            Assert.Equal(21, area, 9);
        }

        [Fact]
        public void AFaceWithAVertexMidwayOnItsFirstEdgeIsSplitIntoTrianglesCoveringIt()
        {
            // A 4 x 3 rectangle drawn as five lines, its second point halfway along the first edge.
            var outline = new[] { new[] { 0.0, 0 }, new[] { 2.0, 0 }, new[] { 4.0, 0 }, new[] { 4.0, 3 }, new[] { 0.0, 3 } };
            var entities = new List<(int, object)[]>();
            for (int i = 0; i < 5; i++)
                entities.Add(Line(outline[i][0], outline[i][1], 0, outline[(i + 1) % 5][0], outline[(i + 1) % 5][1], 0));
            var doc = DxfDocument.Load(new MemoryStream(Encoding.ASCII.GetBytes(Dxf(entities.ToArray()))));

            var faces = new Dxf2PlyConverter { IsSuppleFace = false }.GetPolylines(doc);

            // The triangles must cover the 4 x 3 area of 12, and a degenerate triangle adds 0. A
            // split that skipped part of the rectangle would fall short of 12.
            double area = faces.Sum(f => Math.Abs((f.Points[1].X - f.Points[0].X) * (f.Points[2].Y - f.Points[0].Y) - (f.Points[2].X - f.Points[0].X) * (f.Points[1].Y - f.Points[0].Y)) / 2);
            Assert.Equal(12, area, 9);
        }

        [Fact]
        public void TheMissingTopOfABoxOfLineAnd3DFacesIsInferred()
        {
            // A unit box without its top: the bottom drawn as four lines, the four sides as 3D faces.
            var c = new[] { new[] { 0.0, 0 }, new[] { 1.0, 0 }, new[] { 1.0, 1 }, new[] { 0.0, 1 } };
            var entities = new List<(int, object)[]>();
            for (int i = 0; i < 4; i++)
                entities.Add(Line(c[i][0], c[i][1], 0, c[(i + 1) % 4][0], c[(i + 1) % 4][1], 0));
            for (int i = 0; i < 4; i++)
            {
                var p = c[i];
                var q = c[(i + 1) % 4];
                // Each side runs bottom p, bottom q, top q, top p. The tops reach z = 1, but no
                // face closes z = 1.
                entities.Add(Face(new[] { p[0], p[1], 0 }, new[] { q[0], q[1], 0 }, new[] { q[0], q[1], 1 }, new[] { p[0], p[1], 1 }));
            }
            var doc = DxfDocument.Load(new MemoryStream(Encoding.ASCII.GetBytes(Dxf(entities.ToArray()))));

            // This test uses the converter's default settings, unlike the tests that turn
            // IsSuppleFace off.
            var faces = new Dxf2PlyConverter().GetPolylines(doc);

            // The only way to get a four-point face at z = 1 is for the converter to build it from
            // the top edges of the sides.
            Assert.Contains(faces, f => f.Points.Count == 4 && f.Points.All(p => p.Z == 1));
        }

        [Fact]
        public void BlockFacesAndLinesAreMovedToTheInsertPosition()
        {
            // The Replace moves the insert point from (0, 0, 0) to (10, 20, 30). The face at z = 1
            // should then come back at z = 31, and the unit square of lines at z = 30.
            var dxf = Dxf(Face(new[] { 0.0, 0, 1 }, new[] { 2.0, 0, 1 }, new[] { 2.0, 3, 1 }, new[] { 0.0, 3, 1 }),
                Line(0, 0, 0, 1, 0, 0), Line(1, 0, 0, 1, 1, 0), Line(1, 1, 0, 0, 1, 0), Line(0, 1, 0, 0, 0, 0))
                .Replace("2\nPART\n10\n0\n20\n0\n30\n0\n", "2\nPART\n10\n10\n20\n20\n30\n30\n");
            var doc = DxfDocument.Load(new MemoryStream(Encoding.ASCII.GetBytes(dxf)));

            var faces = new Dxf2PlyConverter { IsSuppleFace = false }.GetPolylines(doc);

            // The face comes first, then the closed loop of lines, each point shifted by the
            // insert offset.
            Assert.Equal(new[] { "10,20,31 12,20,31 12,23,31 10,23,31", "10,20,30 11,20,30 11,21,30 10,21,30" },
                faces.Select(f => string.Join(" ", f.Points.Select(p => FormattableString.Invariant($"{p.X},{p.Y},{p.Z}")))));
        }

        [Fact]
        public void ModelSpaceEntitiesOutsideInsertsAreIgnored()
        {
            // With no block entities, the insert is replaced by a 3DFACE written straight into
            // model space.
            var dxf = Dxf().Replace("0\nINSERT\n8\n0\n2\nPART\n10\n0\n20\n0\n30\n0\n",
                "0\n3DFACE\n8\n0\n10\n0\n20\n0\n30\n0\n11\n1\n21\n0\n31\n0\n12\n1\n22\n1\n32\n0\n13\n0\n23\n1\n33\n0\n");
            var doc = DxfDocument.Load(new MemoryStream(Encoding.ASCII.GetBytes(dxf)));

            // netDxf does load that face, so the empty result shows the converter reads only
            // entities reached through inserts.
            Assert.Single(doc.Entities.All);
            Assert.Empty(new Dxf2PlyConverter().GetPolylines(doc));
        }
    }
}

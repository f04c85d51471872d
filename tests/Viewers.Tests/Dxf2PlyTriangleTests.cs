/*
 * Writes a DXF file whose block holds one 3DFACE at height 1 with corners (0,0), (2,0) and (2,3),
 * its fourth vertex equal to the third. It converts the file and checks both the returned face and
 * the PLY written beside it.
 */
using System;
using System.IO;
using System.Linq;
using NetDxfExtend;
using Xunit;

namespace Viewers.Tests
{
    /// <summary>
    /// A DXF 3DFACE triangle (its fourth vertex repeating the third) becomes a three-vertex face of the PLY.
    /// </summary>
    public class Dxf2PlyTriangleTests
    {
        [Fact]
        public void A_3DFACE_triangle_becomes_a_three_vertex_face()
        {
            var dir = Path.Combine(Path.GetTempPath(), "viewers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var dxfFile = Path.Combine(dir, "tri.dxf");
                // The layout matches the Dxf helper in Dxf2PlyTests, written out in full. The
                // trailing empty string makes the file end with a newline.
                File.WriteAllText(dxfFile, string.Join("\n",
                    "0", "SECTION", "2", "HEADER", "9", "$ACADVER", "1", "AC1015", "0", "ENDSEC",
                    "0", "SECTION", "2", "BLOCKS", "0", "BLOCK", "2", "PART", "70", "0",
                    "0", "3DFACE", "8", "0", "10", "0", "20", "0", "30", "1", "11", "2", "21", "0", "31", "1", "12", "2", "22", "3", "32", "1", "13", "2", "23", "3", "33", "1",
                    "0", "ENDBLK", "0", "ENDSEC",
                    "0", "SECTION", "2", "ENTITIES", "0", "INSERT", "8", "0", "2", "PART", "10", "0", "20", "0", "30", "0", "0", "ENDSEC", "0", "EOF", ""));

                var faces = new Dxf2PlyConverter().GetPolylines(dxfFile);

                Assert.Equal(3, faces.Single().Points.Count);
                var ply = File.ReadAllLines(Path.Combine(dir, "tri.ply"));
                Assert.Contains("element vertex 3", ply);
                // Three vertex lines follow end_header, so the fourth line after it is the face: a
                // count of 3 and indices 0 to 2.
                Assert.Equal("3 0 1 2", ply[Array.IndexOf(ply, "end_header") + 4]);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}

/*
 * Reads a DXF drawing and turns the lines and 3D faces inside its block inserts into polygon
 * faces, then writes them as an ASCII PLY mesh. Top-level inserts are walked recursively, with
 * each insert's position added to the block coordinates beneath it. Line segments are chained into
 * outlines, and each 3D face becomes one polygon. Optionally, closed loops formed from edges of
 * several faces are added as extra faces, and polygons with more than four vertices are
 * triangulated in their own plane. The final face list goes to SaveToPLY, which numbers the
 * vertices and writes the header, vertex and face sections.
 */
using netDxf;
using netDxf.Entities;
using QuariLor;
using QuariLor.TIN;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Linq;
using MathNet.Numerics.Random;
using netDxf.Tables;
using netDxf.Header;

namespace NetDxfExtend
{
    public class Dxf2PlyConverter
    {
        /// <summary>
        /// Loads the file and converts it through the DxfDocument overload. The result is written
        /// beside the input with the extension swapped, so "site/model.dxf" yields
        /// "site/model.ply". The polylines are returned whatever the outcome of the write.
        /// </summary>
        public List<Polyline> GetPolylines(string file)
        {
            FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read);
            DxfDocument dxfDoc = DxfDocument.Load(stream);
            DxfVersion dxfVersion=DxfDocument.CheckDxfFileVersion(stream);
            List<Polyline> polylines = GetPolylines(dxfDoc);
            stream.Close();

            string extension = Path.GetExtension(file);
            string newFileName = file.Replace(extension, ".ply");
            SaveToPLY(polylines, newFileName);
            return polylines;
        }

        /// <summary>
        /// When true, getPolylines adds faces built from chains of edges of neighbouring faces via
        /// GetExtraFace.
        /// </summary>
        public bool IsSuppleFace { get; set; } = true;

        /// <summary>
        /// When true, faces with five or more vertices are replaced by triangles once all inserts
        /// are converted.
        /// </summary>
        public bool IsSplitToTraingles { get; set; } = true;

        /// <summary>
        /// Gathers each distinct ToString() text of the block entities visited; a text is added
        /// once only.
        /// </summary>
        private List<string> names = new List<string>(10);

        /// <summary>
        /// Only top-level Insert entities are converted; other top-level entities are skipped. Each
        /// insert gets fresh lists, so its faces precede its extra faces, and face Index values
        /// restart at zero for each top-level insert.
        /// </summary>
        public List<Polyline> GetPolylines(DxfDocument dxfDoc)
        {
            List<Polyline> polylines = new List<Polyline>(1000);
            var entites = dxfDoc.Entities.All;
            foreach (var entityObject in entites)
            {
                if (entityObject is Insert insert)
                {
                    var blockPolylines = new List<Polyline>(100);
                    var extraPolylines = new List<Polyline>(100);
                    // Top-level inserts start at the zero origin; each insert's position is
                    // added to its block's coordinates.
                    getPolylines(insert, new Vector3(), blockPolylines, extraPolylines);
                    polylines.AddRange(blockPolylines);
                    polylines.AddRange(extraPolylines);
                }
            }
            // Splitting runs after the extra faces are merged in, so long extra faces are
            // triangulated as well.
            if (IsSplitToTraingles)
            {
                SplitToTriangles(polylines);
            }
         
            return polylines;
        }

        /// <summary>
        /// For every edge of every face, starts a new outline from that edge and tries to close it
        /// with edges of the other faces. Only outlines that close and have at least four vertices
        /// are returned. The input faces come from one top-level insert, so their Index values are
        /// distinct, which iterationAppendLine needs in order to skip faces already used.
        /// </summary>
        private List<Polyline> GetExtraFace(Polyline[] allPolyLines)
        {
            var polylines = new List<Polyline>(100);

            for (int i = 0; i < allPolyLines.Length; i++)
            {
                var poly = allPolyLines[i];
                for (int j = 0; j < poly.Points.Count; j++)
                {
                    Vector3 point1 = poly.Points[j];
                    Vector3 point2 = poly.Points[(j + 1) % poly.Points.Count];
                    // The chain starts with the face owning the starting edge, so that face's
                    // edges are not taken again.
                    var chainPolys = new List<Polyline>(100);
                    chainPolys.Add(poly);
                    Polyline newPolyline = new Polyline();
                    newPolyline.AddPoint(point1, point2,out _,out _);
                    newPolyline.Color = getRandomColor();
                    // iterationAppendLine extends newPolyline in place and reports whether the
                    // outline closed.
                    if (iterationAppendLine(newPolyline, chainPolys, allPolyLines)&&newPolyline.Points.Count>3)
                    {
                        polylines.Add(newPolyline);
                    }
                }
            }
            return polylines;
        }


        /// <summary>
        /// Replaces faces of five or more vertices in place, while faces of three or four vertices
        /// are kept. Each face's vertices are projected into its own 2D plane frame and
        /// triangulated there. A triangle is kept only when its center lies inside the projected
        /// outline. The new triangles are appended at the end and copy just the block name and
        /// color.
        /// </summary>
        private void SplitToTriangles(List<Polyline> polylines)
        {
            var newPolylines = new List<Polyline>(polylines.Count);

            int i = 0;
            while (i<polylines.Count)
            {
                var polyline = polylines[i];
                // i is not incremented after a removal, because RemoveAt shifts the next face into
                // index i.
                if (polyline.Points.Count <= 4)
                {
                    i++;
                    continue;
                }
                vec[] arrayVecs = new vec[polyline.Points.Count];
                // The plane frame is computed on demand; its Origin, XAxis and YAxis give each
                // vertex 2D coordinates.
                if (polyline.Normal==null) polyline.CalNormal();
                for (int j = 0; j < polyline.Points.Count; j++)
                {
                    var pt = polyline.Points[j];
                    // Example: with Origin (1,0,0), XAxis (1,0,0) and YAxis (0,1,0), the point
                    // (3,2,0) gets X = 2 and Y = 2.
                    double[] vecPt = new double[] { pt.X - polyline.Origin[0], pt.Y - polyline.Origin[1], pt.Z - polyline.Origin[2] };
                   
                    arrayVecs[j] = new vec()
                    {
                        Point=polyline.Points[j],
                        X = VectorTool.DotProduct(polyline.XAxis,vecPt),
                        Y = VectorTool.DotProduct(polyline.YAxis, vecPt)
                    };
                }
                var triangles = Construction_TIN.GetTriangleNet(arrayVecs);
                for (int j = 0; j < triangles.Count; j++)
                {
                    var triangle = triangles[j];
                    var center = triangle.GetCenter();
                    if (MathTool.IsPointInPolygon(arrayVecs, center[0], center[1]))
                    {
                        Polyline newPolyline = new Polyline() { BlockName = polyline.BlockName, Color = polyline.Color };
                        // Triangle corners are vec items, so the original 3D points are written
                        // back, not the 2D coordinates.
                        newPolyline.Points.Add(triangle.A.Point);
                        newPolyline.Points.Add(triangle.B.Point);
                        newPolyline.Points.Add(triangle.C.Point);
                        newPolylines.Add(newPolyline);
                    }
                }
                // The source face is removed even when no triangle passed the inside test.
                polylines.RemoveAt(i);
            }
            polylines.AddRange(newPolylines);
        }

        /// <returns>true：完整 false：破碎</returns>
        private bool iterationAppendLine(Polyline newPolyline, List<Polyline> sourcePolylines, Polyline[] allPolylines)
        {           
            // Makes one pass over all faces. From each face not yet in sourcePolylines, it takes
            // at most one edge that extends newPolyline, and a face whose edge is taken joins
            // sourcePolylines. Returns true as soon as an added edge closes the outline, and false
            // if the pass ends first.
            for (int i = 0; i < allPolylines.Length; i++)
            {              
                bool is_continue = false;
                for (int j = 0; j < sourcePolylines.Count; j++)
                {
                    // Faces are compared by Index, which getPolylines sets for every face it
                    // stores.
                    if (sourcePolylines[j].Index == allPolylines[i].Index)
                    {
                        is_continue = true;
                        break;
                    }
                }
                if (is_continue) continue;
                var poly = allPolylines[i];
                for (int j = 0; j < poly.Points.Count; j++)
                {
                    Vector3 point1 = poly.Points[j];
                    Vector3 point2 = poly.Points[(j + 1) % poly.Points.Count];
                    // Until the outline has a plane, any edge may attach; once it has one, edges
                    // leaving that plane are ignored.
                    if (newPolyline.Normal != null)
                    {
                        if (!newPolyline.IsPointOnFace(point1) || !newPolyline.IsPointOnFace(point2))
                        {
                            continue;
                        }
                    }
                    bool isExist = false;
                    for (int k = 0; k < sourcePolylines.Count; k++)
                    {
                        // An edge counts as used when both of its ends are vertices of some face
                        // already in the chain.
                        isExist = sourcePolylines[k].IsLineExist(point1, point2);
                        if (isExist)
                        {
                            break;
                        }
                    }
                    if (isExist) continue;
                    // After the first edge of a face attaches, the loop moves on to the next face.
                    var isAdded=newPolyline.AddPoint(point1, point2,out _,out var isClosed);
                    if (isAdded)
                    {                  
                        sourcePolylines.Add(poly);
                        if (isClosed)
                        {
                            return true;
                        }                      
                        break;
                    }
                }
                // CalNormal leaves Normal null while the outline has fewer than three points or
                // only straight corners, so this retries after each face.
                if (newPolyline.Normal==null) newPolyline.CalNormal();
            }            
            return false;
        }

        /// <summary>
        /// A new generator seeded from a Guid is made on each call; each channel lies between 0 and
        /// 254, since Next(255) excludes 255.
        /// </summary>
        private AciColor getRandomColor()
        {
            Random random = new Random(MathNet.Numerics.Random.RandomSeed.Guid());
            return new AciColor((byte)random.Next(255), (byte)random.Next(255), (byte)random.Next(255));
        }

        /// <summary>
        /// Walks one insert's block, adding faces to polylines and extra faces to extralPolylines.
        /// Nested inserts recurse with the accumulated origin, so their faces land in the same
        /// lists. Lines are chained into one running outline in entity order. A stored face's Index
        /// is its position in polylines.
        /// </summary>
        private void getPolylines(Insert insert, Vector3 origin, List<Polyline> polylines, List<Polyline> extralPolylines)
        {
            // These counts separate what this insert and its nested inserts add from what was
            // there before.
            int start_index = polylines.Count;
            int extra_start_index = extralPolylines.Count;
            // Only the insert position is applied. Example: a parent at (10,0,0) and this insert
            // at (0,5,0) shift this block's points by (10,5,0).
            Vector3 newOrigin = origin + insert.Position;
            Polyline polyline = new Polyline()
            {
                Insert = insert,
                BlockName = insert.Block.Name,
                Color = getRandomColor()
            };
            foreach (var entityObject in insert.Block.Entities)
    
            {
                if (!names.Contains(entityObject.ToString())) names.Add(entityObject.ToString());
                if (entityObject is Insert child_insert)
                {
                    // This block's origin is passed on, so nested blocks are offset from it.
                    getPolylines(child_insert, newOrigin, polylines, extralPolylines);
                    continue;
                }

                if (entityObject is netDxf.Entities.Line line)
                {
                    var startPoint = line.StartPoint + newOrigin;
                    var endPoint = line.EndPoint + newOrigin;
                    // AddPoint fails for a segment shorter than 1e-5 or for one touching neither
                    // end of the running outline.
                    var isLineAdded = polyline.AddPoint(startPoint, endPoint, out var lineDis, out var isLineClose);
                    if (!isLineAdded)
                    {
                        // A degenerate segment is ignored without ending the current outline.
                        if (lineDis < 1e-5) continue;
                        // A non-connecting segment ends the outline, which is kept only with four
                        // or more vertices, so three-line loops are dropped; the segment then
                        // seeds a new outline.
                        if (polyline.Points.Count > 3)
                        {
                            polyline.Index = polylines.Count;
                            polylines.Add(polyline);
                        }
                        polyline = new Polyline() { Insert = insert, BlockName = insert.Block.Name, Color = getRandomColor() };
                        polyline.AddPoint(startPoint, endPoint, out _,out _);
                    }
                    else
                    {
                        // A closing segment adds no point, so the stored outline holds each corner
                        // once.
                        if (isLineClose)
                        {
                            if (polyline.Points.Count > 3)
                            {
                                polyline.Index = polylines.Count;
                                polylines.Add(polyline);
                            }
                            polyline = new Polyline() { Insert = insert, BlockName = insert.Block.Name, Color = getRandomColor() };
                        }
                    }
                    continue;
                }

                if (entityObject is netDxf.Entities.Polyline3D polyline3D)
                {
                    continue;
                }

                if (entityObject is netDxf.Entities.Face3D face3D)
                {
                    // Faces from Face3D get their own Index, like faces built from lines.
                    var facePolyline = GetPolyline(face3D, insert.Block.Name);
                    // Face3D vertices are in block coordinates and get the same accumulated origin
                    // as lines.
                    facePolyline.Points = facePolyline.Points.Select(t => t + newOrigin).ToList();
                    facePolyline.Index = polylines.Count;
                    polylines.Add(facePolyline);
                    continue;
                }
            }
            // The last outline is stored even if it never closed, provided it has at least four
            // vertices.
            if (polyline.Points.Count > 3)
            {
                polyline.Index = polylines.Count;
                polylines.Add(polyline);
            }
      
            if (IsSuppleFace == false) return;

            // This call has added no extras yet, so any found here came from nested inserts.
            int extra_count = extralPolylines.Count - extra_start_index;
            // Extra faces are searched only where nested inserts found none; the range then
            // includes the faces of nested inserts too.
            if (extra_count == 0)
            {
                int count = polylines.Count - start_index;
                if (count > 1)
                {
                    var tempPolys = new Polyline[count];
                    polylines.CopyTo(start_index, tempPolys, 0, count);
                    extralPolylines.AddRange(GetExtraFace(tempPolys));

                }
            }
            else
            {
                // Extras found by nested inserts are regrouped under one new Guid block name with
                // fresh colors when this insert has an owner.
                if (insert.Owner!=null)
                {
                    string blockName = Guid.NewGuid().ToString();
                    for (int i = extra_start_index; i < extralPolylines.Count; i++)
                    {
                        extralPolylines[i].BlockName = blockName;
                        extralPolylines[i].Color = getRandomColor();
                    }
                }
            }
        }

       

        /// <summary>
        /// A fourth vertex lying on the third is read as a triangle given as a four-vertex face.
        /// </summary>
        public Polyline GetPolyline(Face3D face3D, string blockName)
        {
            // Vertices stay in block coordinates, and the caller adds the insert origin. Example:
            // a fourth vertex equal to the third gives a three-point polygon.
            Polyline polyline = new Polyline() { BlockName = blockName, Color = getRandomColor() };
            polyline.Points.Add(face3D.FirstVertex);
            polyline.Points.Add(face3D.SecondVertex);
            polyline.Points.Add(face3D.ThirdVertex);
            var lineLength = VectorTool.GetLenght(face3D.FourthVertex.X - face3D.ThirdVertex.X, face3D.FourthVertex.Y - face3D.ThirdVertex.Y, face3D.FourthVertex.Z - face3D.ThirdVertex.Z);
            if (lineLength > 1e-5)
            {
                polyline.Points.Add(face3D.FourthVertex);
            }
            return polyline;
        }
        /// <summary>
        /// Pairs a face vertex with its 2D coordinates in the face plane, so triangulation and the
        /// inside test work in 2D while triangles keep the 3D points.
        /// </summary>
        private class vec: QuariLor.IXY
        {
            public Vector3 Point { get; set; }
            public double X { get; set; }

            public double Y { get; set; }
        }

        /// <summary>
        /// Each polyline becomes one PLY face listing its vertices in order. Without isCompress,
        /// every face gets its own copies of its vertices, so shared corners appear several times.
        /// With it, a point within 1e-5 of an earlier point reuses that point's index, at the cost
        /// of a linear scan per vertex. Returns success, or a result wrapping the exception thrown
        /// while creating the directory or writing the file.
        /// </summary>
        public static CommonExecuteResult SaveToPLY(List<Polyline> polylines,string fileName, bool isCompress=false)
        {
            var allFaces = new List<int[]>(polylines.Count);
            var allPoints = new List<Vector3>(polylines.Sum(t => t.Points.Count));
            for (int i=0;i<polylines.Count;i++)
            {
                var polyline = polylines[i];
                int[] faceIndexs = new int[polyline.Points.Count];
                for (int j=0;j< polyline.Points.Count;j++)
                {
                    if (isCompress)
                    {
                        faceIndexs[j] = GetPointIndex_Compress(allPoints, polyline.Points[j]);
                    }
                    else
                    {
                        faceIndexs[j] = GetPointIndex(allPoints, polyline.Points[j]);
                    }
                }
                allFaces.Add(faceIndexs);
            }
            StringBuilder stringBuilder = new StringBuilder(10000);
            stringBuilder.AppendLine("ply");
            stringBuilder.AppendLine("format ascii 1.0");
            stringBuilder.AppendLine("comment made by alexmorgan");
            stringBuilder.AppendLine("comment convert from dxf");
            stringBuilder.AppendLine($"element vertex {allPoints.Count}");
            stringBuilder.AppendLine("property float32 x");
            stringBuilder.AppendLine("property float32 y");
            stringBuilder.AppendLine("property float32 z");
            stringBuilder.AppendLine($"element face {allFaces.Count}");
            // Face sizes are declared as uint8, so a face can list at most 255 vertices.
            stringBuilder.AppendLine("property list uint8 int32 vertex_indices");
            stringBuilder.AppendLine("end_header");
            for (int i = 0; i < allPoints.Count; i++)
            {
                var pt = allPoints[i];
                // The numbers are written using the invariant culture, so the decimal separator
                // is always a dot.
                stringBuilder.AppendLine(string.Join(" ",pt.X.ToString(CultureInfo.InvariantCulture),pt.Y.ToString(CultureInfo.InvariantCulture),pt.Z.ToString(CultureInfo.InvariantCulture)));
            }
            for (int i=0;i<allFaces.Count;i++)
            {
                var indexs = allFaces[i];
                // Example: a triangle using vertices 4, 5 and 6 is written as "3 4 5 6".
                stringBuilder.Append(indexs.Length.ToString()+" ");
                stringBuilder.AppendLine(string.Join(" ", indexs));
            }
            try
            {
                var dir = Path.GetDirectoryName(fileName);
                // A bare file name has no directory part, so no directory is created for it.
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(fileName, stringBuilder.ToString(), Encoding.ASCII);
                return CommonExecuteResult.Success;
            }
            catch (Exception e)
            {
                return new CommonExecuteResult(e);
            }           
        }

        /// <summary>
        /// Returns the index of the first stored point within 1e-5 of pt, or appends pt and returns
        /// its new index. Example: stored [(0,0,0)] and pt (0,0,0.000001) give 0 with no append.
        /// </summary>
        private static int GetPointIndex_Compress(List<Vector3> points, Vector3 pt)
        {
            if (points.Count == 0)
            {
                points.Add(pt);
                return 0;
            }
            int index = 0;
            for (; index < points.Count; index++)
            {
                var dis = VectorTool.GetLenght(pt.X - points[index].X, pt.Y - points[index].Y, pt.Z - points[index].Z);
                if (dis < 1e-5)
                {
                    break;
                }
            }
            if (index == points.Count)
            {
                points.Add(pt);
            }
            return index;
        }

        /// <summary>
        /// The index is the count before the add, so every call yields a new index.
        /// </summary>
        private static int GetPointIndex(List<Vector3> points, Vector3 pt)
        {
            var index = points.Count;
            points.Add(pt);
            return index;
        }
    }
}

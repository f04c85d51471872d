/*
 * Extension methods bridge the geometry types used here and WPF 3D types: they convert between
 * XYZ, PXYZ, ICoordinate, Point3D and Vector3D, and between four-element uint arrays and Colors.
 * The GetGeometry overloads turn pipe, cylinder, arrow and polygon records into HelixToolkit
 * meshes, which visuals such as PolygonVisual3D wrap in models. ConvertToPLYs loads a model file,
 * gathers its top-level triangle meshes by solid diffuse colour and writes one PLY file per
 * colour. SetTransform applies a matrix, converted by MatrixExtend.ToTransform3D, to a set of
 * group visuals.
 */
using QuariLor;
using QuariLor.Geometry;
using HelixToolkit.Wpf;
using AlveTix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using JalvoNo.Visual3DModel;
using FmosGeometryGroupViusal3D = JalvoNo.Visual3DModel.TaldefenGeometryGroupViusal3D;

namespace JalvoNo
{
    public static class ExtendTool
    {
        /// <summary>
        /// 转换为使用Point3D来确定空间位置
        /// </summary>
        /// <param name="xyz"></param>
        /// <returns></returns>
        public static Point3D ToPoint3D(this XYZ xyz)
        {
            return new Point3D(xyz.X, xyz.Y, xyz.Z);
        }

        public static PXYZ ToPointXYZ(this XYZ xyz)
        {
            return new PXYZ { X = xyz.X, Y = xyz.Y, Z = xyz.Z };
        }

        public static XYZ ToXYZ(this Point3D xyz)
        {
            return new XYZ(xyz.X, xyz.Y, xyz.Z);
        }

        /// <summary>
        /// E goes to X, N to Y and Z to Z.
        /// </summary>
        public static Point3D ToPoint3D(this ICoordinate coord)
        {
            return new Point3D(coord.E, coord.N, coord.Z);
        }

        public static Point3D ToPoint3D(this PXYZ coord)
        {
            return new Point3D(coord.X, coord.Y, coord.Z);
        }

        public static Vector3D ToVector3D(this XYZ xyz)
        {
            return new Vector3D(xyz.X, xyz.Y, xyz.Z);
        }

        /// <summary>
        /// The array is read in A, R, G, B order and needs at least four elements; each value is
        /// cast to byte, so only 0–255 keeps its meaning. ToUnit gives the same order back.
        /// </summary>
        public static SolidColorBrush ToColorBrush(this uint[] argb)
        {
            return new SolidColorBrush(Color.FromArgb((byte)argb[0], (byte)argb[1], (byte)argb[2], (byte)argb[3]));
        }

        public static Color ToColor(this uint[] argb)
        {
            return Color.FromArgb((byte)argb[0], (byte)argb[1], (byte)argb[2], (byte)argb[3]);
        }

        public static void Reset(this LinesVisual3D line, params Point3D[] pts)
        {
            line.Points.Clear();
            foreach (var pt in pts)
            {
                line.Points.Add(pt);
            }
        }

        /// <summary>
        /// Color is a struct, so this changes only the parameter's copy; the caller must use the
        /// returned value, because the original keeps its alpha.
        /// </summary>
        public static Color SetA(this Color color, uint a)
        {
            color.A = (byte)a;
            return color;
        }

        public static XYZ ToXYZ(this Vector3D vector)
        {
            return new XYZ(vector.X, vector.Y, vector.Z);
        }

        #region 获取模型
        /// <summary>
        /// 获取管线的Geometry3D
        /// </summary>
        /// <param name="fmosPipe"></param>
        /// <returns></returns>
        public static Geometry3D GetGeometry(this FmosPipe fmosPipe)
        {
            MeshBuilder builder = new MeshBuilder(false, false, false);
            // AddPipe takes diameters, so both radii are doubled; the surface is divided 36 times
            // around the axis.
            builder.AddPipe(fmosPipe.P1.ToPoint3D(), fmosPipe.P2.ToPoint3D(), fmosPipe.InnerR * 2, fmosPipe.R * 2, 36);
            // ToMesh(false) leaves the mesh unfrozen so it can still be changed; the other
            // overloads do the same.
            return builder.ToMesh(false);
        }

        public static Geometry3D GetGeometry(this FmosCylinder fmosCylinder)
        {
            MeshBuilder builder = new MeshBuilder(false, false, false);
            // The diameter is twice Radius, the surface is divided 32 times around, and both ends
            // are capped.
            builder.AddCylinder(new Point3D(fmosCylinder.P1.X, fmosCylinder.P1.Y, fmosCylinder.P1.Z), new Point3D(fmosCylinder.P2.X, fmosCylinder.P2.Y, fmosCylinder.P2.Z), fmosCylinder.Radius * 2, 32, true, true);
            return builder.ToMesh(false);
        }

        /// <summary>
        /// FmosArrow goes through the FmosLine overload below, using its own Diameter.
        /// </summary>
        public static Geometry3D GetGeometry(this FmosArrow fmosCylinder)
        {
            return GetArrowGeometry(fmosCylinder, fmosCylinder.Diameter);
        }

        public static Geometry3D GetArrowGeometry(this FmosLine arrow,double diameter)
        {
            MeshBuilder builder = new MeshBuilder(false, false, false);
            // The head length 3 is relative to the diameter, and the shaft is divided 18 times
            // around.
            builder.AddArrow(arrow.P1.ToPoint3D(), arrow.P2.ToPoint3D(), diameter, 3, 6 * 3);
            return builder.ToMesh(false);
        }


        /// <summary>
        /// 获取多边形的Geometry3D  如果顶点少于3个 则返回null
        /// </summary>
        /// <param name="fmosPolygon"></param>
        /// <returns></returns>
        public static Geometry3D GetGeometry(this FmosPolygon fmosPolygon)
        {
            List<GeoPoint> lstPt = fmosPolygon.Points;
            if (lstPt.Count < 3) { return null; }
            var pt0 = lstPt[0];
            // The polygon is flattened into a 2D frame in its own plane: the origin is the first
            // vertex, the u axis runs along the first edge, and the plane normal comes from a
            // cross product with a later vertex.
            var vec1 = lstPt[1] - pt0;
            XYZ vec2 = lstPt[2] - pt0;
            double[] s = VectorTool.CrossProduct(vec1.X, vec1.Y, vec1.Z, vec2.X, vec2.Y, vec2.Z);
            // A zero cross product means the third vertex lies on the first edge's line, so later
            // vertices are tried until one gives a non-zero normal.
            if (s[0] == 0 && s[1] == 0 && s[2] == 0)
            {
                for (int i = 3; i < lstPt.Count; i++)
                {
                    vec2 = lstPt[i] - pt0;
                    s = VectorTool.CrossProduct(vec1.X, vec1.Y, vec1.Z, vec2.X, vec2.Y, vec2.Z);
                    if (!(s[0] == 0 && s[1] == 0 && s[2] == 0))
                    {
                        break;
                    }
                }
            }
            var normalXYZ = new XYZ(s);
            normalXYZ /= normalXYZ.GetLenght();
            // normal × u lies in the plane at right angles to u and becomes the v axis. Example:
            // vertices (0,0,0), (2,0,0), (2,3,0) give u=(1,0,0), normal (0,0,1) and v=(0,1,0).
            var normalvec2XYZ = new XYZ(VectorTool.CrossProduct(normalXYZ.X, normalXYZ.Y, normalXYZ.Z, vec1.X, vec1.Y, vec1.Z));
            var normalvec1XYZ = vec1 / vec1.GetLenght();
            var x = normalvec2XYZ / normalvec2XYZ.GetLenght();

            var Xs = new List<System.Windows.Point>(lstPt.Count);
            foreach (var item in lstPt)
            {
                // Each vertex's 2D coordinates are its offset from the first vertex projected on u
                // and v; in the example, (2,3,0) becomes (2,3).
                var ppt = item - pt0;
                Xs.Add(new System.Windows.Point(VectorTool.DotProduct(ppt, normalvec1XYZ), VectorTool.DotProduct(ppt, x)));
            }
            MeshBuilder builder = new MeshBuilder(false, false, false);
            // AddPolygon triangulates the 2D points and maps them back into 3D through the same
            // axes and origin.
            builder.AddPolygon(Xs, normalvec1XYZ.ToVector3D(), x.ToVector3D(), pt0.ToPoint3D());

            return builder.ToMesh(false);
        }



        /// <summary>
        /// Inverse of ToColor: returns A, R, G, B in that order.
        /// </summary>
        public static uint[] ToUnit(this Color color)
        {
            return new uint[] { color.A, color.R, color.G, color.B };
        }
        #endregion


        /// <summary>
        /// 将模型按颜色拆分并导出为PLY文件
        /// </summary>
        /// <param name="modelFileName">模型的绝对路径</param>
        /// <param name="saveFileName">保存的路径（各部分文件以其名称加序号命名）</param>
        /// <returns></returns>
        public static CommonExecuteResult<string[]> ConvertToPLYs(string modelFileName, string saveFileName)
        {
            // A failing directory check ends the conversion with its exception before the model is
            // loaded.
            string directory = Path.GetDirectoryName(saveFileName);
            var check = FileHelper.CheckDirectory(directory);
            if (!check.IsSuccess)
            {
                return new CommonExecuteResult<string[]>(check.InnerException);
            }
            ModelImporter border = new ModelImporter();
            // The model is loaded without a dispatcher and without freezing. Only the group's
            // direct children are examined, so meshes inside nested groups are skipped.
            var group = border.Load(modelFileName, null, false);
            List<Tuple<Color, List<double[]>, List<int[]>>> lstData = new List<Tuple<Color, List<double[]>, List<int[]>>>();
            foreach (var chil in group.Children)
            {
                if (chil == null) { continue; }
                if (!(chil is GeometryModel3D model)) { continue; }
                if (!(model.Geometry is MeshGeometry3D gmt)) { continue; }
                if (gmt.Positions.Count == 0) { continue; }
                if (!(model.Material is DiffuseMaterial material)) { continue; }
                if (!(material.Brush is SolidColorBrush brush)) { continue; }
                // Meshes are merged by exact colour, and the order in which colours are first met
                // sets each part number.
                var find = lstData.FirstOrDefault(t => t.Item1 == brush.Color);
                if (find == null)
                {
                    find = new Tuple<Color, List<double[]>, List<int[]>>(brush.Color, new List<double[]>(1000), new List<int[]>(1000));
                    lstData.Add(find);
                }
                var lstPoints = find.Item2;
                var lstFaces = find.Item3;
                int corner = 0;
                // Vertices are not shared: each triangle index appends its own point, so a mesh
                // with 4 positions and 6 indices gives 6 points and 2 faces. The variable corner
                // counts 0, 1, 2 within the current face.
                for (int i = 0; i < gmt.TriangleIndices.Count; i++)
                {
                    int newIndex = lstPoints.Count;
                    var triIndex = gmt.TriangleIndices[i];
                    var pt = gmt.Positions[triIndex];
                    lstPoints.Add(new double[] { pt.X, pt.Y, pt.Z });
                    if (corner == 0)
                    {
                        lstFaces.Add(new int[3]);
                    }
                    int[] face = lstFaces[lstFaces.Count - 1];
                    face[corner++] = newIndex;
                    if (corner == 3)
                    {
                        corner = 0;
                    }
                }
                // When the index count is not a multiple of three, the last face is unfinished and
                // is dropped.
                if (corner == 1 || corner == 2)
                {
                    lstFaces.RemoveAt(lstFaces.Count - 1);
                }
            }
            List<string> lstFiles = new List<string>();
            int partNo = 1;
            string baseName = Path.GetFileNameWithoutExtension(saveFileName);
            foreach (var item in lstData)
            {
                // Each point is named by its index in the list; arrays compare by reference, so
                // IndexOf finds that point's own position. The colour, in WPF's #AARRGGBB text
                // form, is passed as extra header text.
                string pstring = ModelFileHelper.GetPLYString(item.Item2.Select(t => new GeoPoint(t) { Name = item.Item2.IndexOf(t).ToString() }).ToList(), item.Item3, new string[] { $"color {item.Item1}" });
                string fileName = Path.Combine(directory, $"{baseName}_part{partNo++}.ply");
                // A failed write is skipped and left out of the result, but partNo has already
                // advanced, so the numbers can have gaps, for example _part1 and _part3.
                try
                {
                    File.WriteAllText(fileName, pstring, Encoding.ASCII);
                    lstFiles.Add(fileName);
                }
                catch
                {

                }
            }
            return new CommonExecuteResult<string[]>(lstFiles.ToArray());
        }

        /// <summary>
        /// 开始进行变换
        /// </summary>
        /// <param name="T"></param>
        /// <param name="models"></param>
        public static void SetTransform(this FmosGeometryGroupViusal3D[] models, MathNet.Numerics.LinearAlgebra.Matrix<double> T)
        {
            // The matrix is converted once, and the same Transform3D instance is assigned to every
            // model, replacing any earlier transform.
            var transform = T.ToTransform3D();
            foreach (var item in models)
            {
                item.Transform = transform;
            }
        }
    }
}

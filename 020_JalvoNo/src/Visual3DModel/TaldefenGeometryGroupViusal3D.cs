/*
 * Builds a WPF 3D element from a geometry group. Each polygon, cylinder, arrow and pipe becomes a
 * GeometryModel3D with one material on both faces. These are gathered into one Model3DGroup that
 * becomes the element's Visual3DModel, and a dictionary maps each source geometry to its model.
 * Optional Y and X axes are drawn as red and blue arrows whose size comes from the group's feature
 * points. Both SetColor overloads and the query methods work on that same group after
 * construction, reading Visual3DModel as a Model3DGroup. TextBlockPoint is a separate plain holder
 * for a labelled 3D marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using HelixToolkit.Wpf;
using QuariLor;
using QuariLor.Geometry;
using TaldefenGeometryGroup = QuariLor.Geometry.FmosGeometryGroup;
using BaseTaldefenGeometry = QuariLor.Geometry.BaseFmosGeometry;

namespace JalvoNo.Visual3DModel
{
    /// <summary>
    /// 形体组的三维可视化模型
    /// </summary>
    public class TaldefenGeometryGroupViusal3D : UIElement3D
    {
 
 

        /// <summary>
        /// Wraps an existing group as is. Geometries stays empty, so Remove finds nothing for an
        /// element built this way.
        /// </summary>
        public TaldefenGeometryGroupViusal3D(Model3DGroup model)
        {
            this.Visual3DModel = model;
        }
        public TaldefenGeometryGroupViusal3D(TaldefenGeometryGroup taldefenGeometryGroup, uint opacity = 255)
        {
            Model3DGroup GeometryGroup = new Model3DGroup();
            // A polygon whose GetGeometry returns null is skipped and gets no dictionary entry;
            // the cylinder, arrow and pipe loops do no such check.
            foreach (var temp in taldefenGeometryGroup.Polygons)
            {
                Geometry3D geometry = temp.GetGeometry();
                if (geometry == null) continue;

                GeometryModel3D GeometryModel = new GeometryModel3D()
                {
                    Geometry = geometry,
                    Material = MaterialHelper.CreateMaterial(temp.ARGB.ToColor().SetA(opacity))
                };
                // Sharing the front material as BackMaterial keeps faces visible from both sides,
                // so open or inward-facing meshes do not vanish when seen from behind.
                GeometryModel.BackMaterial = GeometryModel.Material;
                GeometryGroup.Children.Add(GeometryModel);
                // Dictionary.Add throws ArgumentException if the same geometry object appears
                // twice, including across the different collections.
                this.Geometries.Add(temp, GeometryModel);
            }
            foreach (var temp in taldefenGeometryGroup.Cylinders)
            {
                GeometryModel3D GeometryModel = new GeometryModel3D()
                {
                    Geometry = temp.GetGeometry(),
                    Material = MaterialHelper.CreateMaterial(temp.ARGB.ToColor().SetA(opacity))
                };
                GeometryModel.BackMaterial = GeometryModel.Material;
                GeometryGroup.Children.Add(GeometryModel);
                this.Geometries.Add(temp, GeometryModel);
            }
            foreach (var temp in taldefenGeometryGroup.Arrows)
            {
                GeometryModel3D GeometryModel = new GeometryModel3D()
                {
                    Geometry = temp.GetGeometry(),
                    Material = MaterialHelper.CreateMaterial(temp.ARGB.ToColor().SetA(opacity))
                };
                GeometryModel.BackMaterial = GeometryModel.Material;
                GeometryGroup.Children.Add(GeometryModel);
                this.Geometries.Add(temp, GeometryModel);
            }
            // The size is computed once from the whole group's feature points and used only for
            // the two axis arrows. For example, a minimum distance of 40 gives an arrow size of 2.
            var size = taldefenGeometryGroup.GetFeaturePoints().GetMinDistance() / 20;
            foreach (var temp in taldefenGeometryGroup.Pipes)
            {
                GeometryModel3D GeometryModel = new GeometryModel3D()
                {
                    Geometry = temp.GetGeometry(),
                    Material = MaterialHelper.CreateMaterial(temp.ARGB.ToColor().SetA(opacity))
                };
                GeometryModel.BackMaterial = GeometryModel.Material;
                GeometryGroup.Children.Add(GeometryModel);
                this.Geometries.Add(temp, GeometryModel);
            }
            // The axes get fixed colors: red for Y and blue for X, ignoring any ARGB they carry.
            // Only opacity is applied to them. They are also dictionary entries and are recoloured
            // by SetColor like any other child.
            if (taldefenGeometryGroup.YAxis != null)
            {
                GeometryModel3D GeometryModel = new GeometryModel3D()
                {
                    Geometry = taldefenGeometryGroup.YAxis.GetArrowGeometry(size),
                    Material = MaterialHelper.CreateMaterial(Colors.Red.SetA(opacity))
                };
                GeometryModel.BackMaterial = GeometryModel.Material;
                GeometryGroup.Children.Add(GeometryModel);
                this.Geometries.Add(taldefenGeometryGroup.YAxis, GeometryModel);
            }
            if (taldefenGeometryGroup.XAxis != null)
            {
                GeometryModel3D GeometryModel = new GeometryModel3D()
                {
                    Geometry = taldefenGeometryGroup.XAxis.GetArrowGeometry(size),
                    Material = MaterialHelper.CreateMaterial(Colors.Blue.SetA(opacity))
                };
                GeometryModel.BackMaterial = GeometryModel.Material;
                GeometryGroup.Children.Add(GeometryModel);
                this.Geometries.Add(taldefenGeometryGroup.XAxis, GeometryModel);
            }




            // The group is assigned only after all children are added, so the element renders the
            // complete model.
            this.Visual3DModel = GeometryGroup;
        }
        public void Remove(BaseTaldefenGeometry model)
        {
            if (Geometries.ContainsKey(model))
            {

            }
        }

        /// <summary>
        /// Maps each source geometry to the GeometryModel3D built for it. It is filled only by the
        /// second constructor.
        /// </summary>
        Dictionary<BaseTaldefenGeometry, GeometryModel3D> Geometries { get; } = new Dictionary<BaseTaldefenGeometry, GeometryModel3D>();

        /// <summary>
        /// 设置颜色，根据文件
        /// </summary>
        /// <param name="colorFile"></param>
        public void SetColor(string colorFile)
        {
            List<Color> colors = new List<Color>();
            // Each non-empty line must hold at least three space-separated unsigned integers, read
            // as R, G and B. Fewer fields throw IndexOutOfRangeException, and non-numeric text
            // throws FormatException. The byte cast keeps only the low 8 bits, so 300 becomes 44.
            var strs = File.ReadAllText(colorFile).Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var temp in strs)
            {
                var colornums = temp.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                colors.Add(Color.FromRgb((byte)Convert.ToUInt32(colornums[0]), (byte)Convert.ToUInt32(colornums[1]), (byte)Convert.ToUInt32(colornums[2])));
            }
            // The index is not one colour per child. It advances by the triangle count of each
            // recoloured mesh, so a mesh takes the colour at the position equal to the total
            // triangles before it.
            int index = 0;
            var model = Visual3DModel as Model3DGroup;
            foreach (var child in model.Children)
            {
                var geometryModel = child as GeometryModel3D;
                if (geometryModel == null) continue;
                var mesh = geometryModel.Geometry as MeshGeometry3D;
                if (mesh == null) continue;
                // Non-mesh and empty meshes are skipped and consume no colour.
                if (mesh.Positions.Count == 0) continue;
                geometryModel.BackMaterial = geometryModel.Material = MaterialHelper.CreateMaterial(colors[index]);
                // Worked example: a first mesh with 12 triangle indices has 4 triangles and takes
                // colours[0]. The next mesh then takes colours[4].
                index += mesh.TriangleIndices.Count / 3;
            }

        }
        /// <summary>
        /// 设置颜色，根据一种颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Color color)
        {
            // The new material uses the colour's own alpha, replacing the opacity given to the
            // constructor. Skipped children keep their old material.
            var model = Visual3DModel as Model3DGroup;
            foreach (var child in model.Children)
            {
                var geometryModel = child as GeometryModel3D;
                if (geometryModel == null) continue;
                var mesh = geometryModel.Geometry as MeshGeometry3D;
                if (mesh == null) continue;
                if (mesh.Positions.Count == 0) continue;
                geometryModel.BackMaterial = geometryModel.Material = MaterialHelper.CreateMaterial(color);
            }

        }
        /// <summary>
        /// Returns the largest single-mesh X extent, not the width of the combined bounds. Meshes 3
        /// and 5 wide give 5 even if they sit far apart. It returns 0 with no group or no children.
        /// </summary>
        public double GetBoxSize()
        {
            if (!(Visual3DModel is Model3DGroup model)) return 0;
            if (model.Children.Count == 0) return 0;
            double maxBoxsize = 0;
            foreach (var child in model.Children)
            {
                if (child is GeometryModel3D geo)
                {
                    if (geo.Geometry is MeshGeometry3D mgeo)
                    {
                        if (mgeo.Bounds.Size.X > maxBoxsize)
                        {
                            maxBoxsize = mgeo.Bounds.Size.X;
                        }
                    }
                }
            }
            return maxBoxsize;
        }
        /// <summary>
        /// The X and Y maxima are tracked independently, so the two values may come from different
        /// meshes.
        /// </summary>
        public (double, double) GetBoxSizes()
        {
            if (!(Visual3DModel is Model3DGroup model)) return (0, 0);
            if (model.Children.Count == 0) return (0, 0);
            double maxBoxsize = 0, maxBoxsize2 = 0;
            foreach (var child in model.Children)
            {
                if (child is GeometryModel3D geo)
                {
                    if (geo.Geometry is MeshGeometry3D mgeo)
                    {
                        if (mgeo.Bounds.Size.X > maxBoxsize)
                        {
                            maxBoxsize = mgeo.Bounds.Size.X;
                        }

                        if (mgeo.Bounds.Size.Y > maxBoxsize2)
                        {
                            maxBoxsize2 = mgeo.Bounds.Size.Y;
                        }
                    }
                }
            }
            return (maxBoxsize, maxBoxsize2);
        }
        /// <summary>
        /// Positions are copied raw from each mesh, without applying any model Transform. The
        /// result is null when there is no group or no child, and an empty list when children exist
        /// but none is a mesh.
        /// </summary>
        public List<XYZ> GetPoints(out double? size)
        {
            size = null;
            if (!(Visual3DModel is Model3DGroup model)) return null;
            if (model.Children.Count == 0) return null;
            List<XYZ> res = new List<XYZ>(1000);
            foreach (var child in model.Children)
            {
                if (child is GeometryModel3D geo)
                {
                    if (geo.Geometry is MeshGeometry3D mgeo)
                    {
                        // Each mesh overwrites size, so it ends as the X extent of the last mesh
                        // visited. It stays null if no mesh is found.
                        size = mgeo.Bounds.Size.X;
                        foreach (var point in mgeo.Positions)
                        {
                            res.Add(new XYZ(point.X, point.Y, point.Z));
                        }
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// 获取整个组合体模型
        /// </summary>
        /// <returns></returns>
        public Model3DGroup GetModel()
        {
            // Returns null when Visual3DModel is not a Model3DGroup.
            return Visual3DModel as Model3DGroup;
        }




    }
    /// <summary>
    /// Pure data with no behaviour: nothing keeps Text, TextBlock and Ellipse in step, so callers
    /// must update them together.
    /// </summary>
    public class TextBlockPoint
    {
        /// <summary>
        /// 标记球
        /// </summary>
        public Ellipse Ellipse { get; set; }
        /// <summary>
        /// 标记文字
        /// </summary>
        public TextBlock TextBlock { get; set; }
        /// <summary>
        /// 文字内容
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 标记位置
        /// </summary>
        public Point3D position { get; set; }
        /// <summary>
        /// 字体高度
        /// </summary>
        public double TextHeight { get; set; }
    }
}

/*
 * Builds a WPF 3D element from a FmosGeometryGroup. Each polygon, cylinder, arrow and pipe becomes
 * a GeometryModel3D that uses the same material on both faces. A red Y-axis arrow and a blue
 * X-axis arrow follow when those axes exist, and everything goes into one Model3DGroup that is
 * assigned to Visual3DModel. Geometries maps each added source item to the model made for it, so
 * the dictionary and the group hold the same GeometryModel3D instances. The size, point and colour
 * methods read back from that group by casting Visual3DModel to Model3DGroup, so they rely on one
 * of the two constructors having set it.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

using QuariLor.Geometry;
using System.Windows.Media;
using HelixToolkit.Wpf;
using System.Windows.Controls;
using System.IO;

namespace JalvoNo.Visual3DModel
{
    /// <summary>
    /// FmosGeometryGroup和3DModel之间的强烈地
    /// 这里拒绝了对原本3D类所有方法的重载
    /// </summary>
    public class FmosGeometryGroupViusal3D : System.Windows.UIElement3D
    {

        /// <summary>
        /// 顶点有关字典
        /// </summary>
        private Dictionary<BaseFmosGeometry, GeometryModel3D> Geometries { get; } = new Dictionary<BaseFmosGeometry, GeometryModel3D>();

        /// <summary>
        /// 删除一个模型
        /// </summary>
        /// <param name="model"></param>
        public void Remove(BaseFmosGeometry model)
        {
            if (Geometries.ContainsKey(model))
            {

            }
        }

        /// <summary>
        /// Wraps an already built group as it is. Geometries stays empty, and the child order is
        /// whatever the caller supplied, which is the order SetColor(string) walks.
        /// </summary>
        public FmosGeometryGroupViusal3D(System.Windows.Media.Media3D.Model3DGroup model)
        {
            Visual3DModel = model;

        }

        /// <summary>
        ///构造函数
        /// </summary>
        /// <param name="fmosGeometryGroup"></param>
        public FmosGeometryGroupViusal3D(FmosGeometryGroup fmosGeometryGroup, uint opacity = 255)
        {
            //将几何体一一加载到显示中
            Model3DGroup displayGroup = new Model3DGroup();

            //加载多边形体
            foreach (var item in fmosGeometryGroup.Polygons)
            {
                // A polygon whose GetGeometry returns null gets neither a child nor a dictionary
                // entry, so the group can have fewer children than the source has items.
                var geometry = item.GetGeometry();
                //忽略空值
                if (geometry == null) continue;
                var geometryModle = new GeometryModel3D
                {
                    Geometry = geometry,
                    Material = MaterialHelper.CreateMaterial(item.ARGB.ToColor().SetA(opacity))
                };
                // Reusing the front material as BackMaterial makes back faces render too, so each
                // surface is visible from either side.
                geometryModle.BackMaterial = geometryModle.Material;
                displayGroup.Children.Add(geometryModle);
                // Dictionary.Add throws ArgumentException when the same item is added a second
                // time.
                Geometries.Add(item, geometryModle);
            }
            //加载薄层体
            foreach (var item in fmosGeometryGroup.Cylinders)
            {
                var geometryModle = new GeometryModel3D
                {
                    Geometry = item.GetGeometry(),
                    Material = MaterialHelper.CreateMaterial(item.ARGB.ToColor().SetA(opacity))
                };
                geometryModle.BackMaterial = geometryModle.Material;
                displayGroup.Children.Add(geometryModle);
                Geometries.Add(item, geometryModle);
            }
            //加载箭头体
            foreach (var item in fmosGeometryGroup.Arrows)
            {
                var geometryModle = new GeometryModel3D
                {
                    Geometry = item.GetGeometry(),
                    Material = MaterialHelper.CreateMaterial(item.ARGB.ToColor().SetA(opacity))
                };
                geometryModle.BackMaterial = geometryModle.Material;
                displayGroup.Children.Add(geometryModle);
                Geometries.Add(item, geometryModle);
            }
            // The axis arrow size is one twentieth of the value MathTool.GetMinDistance returns
            // for the group's feature points; a value of 10 gives 0.5. Only the two axis arrows
            // below use it.
            var linkLength = MathTool.GetMinDistance(fmosGeometryGroup.GetFeaturePoints()) / 20;
            foreach (var item in fmosGeometryGroup.Pipes)
            {
                var geometryModle = new GeometryModel3D
                {
                    Geometry = item.GetGeometry(),
                    Material = MaterialHelper.CreateMaterial(item.ARGB.ToColor().SetA(opacity))
                };
                geometryModle.BackMaterial = geometryModle.Material;
                displayGroup.Children.Add(geometryModle);
                Geometries.Add(item, geometryModle);
            }
            //加载Y轴//红轴
            if (fmosGeometryGroup.YAxis != null)
            {
                // The axes are added last, Y before X, after all pipes. Their colours are fixed,
                // and only the alpha comes from opacity.
                var geometryModle = new GeometryModel3D
                {
                    Geometry = fmosGeometryGroup.YAxis.GetArrowGeometry(linkLength),
                    Material = MaterialHelper.CreateMaterial(Colors.Red.SetA(opacity))
                };
                geometryModle.BackMaterial = geometryModle.Material;
                displayGroup.Children.Add(geometryModle);
                Geometries.Add(fmosGeometryGroup.YAxis, geometryModle);
            }
            //加载X轴//蓝轴
            if (fmosGeometryGroup.XAxis != null)
            {
                var geometryModle = new GeometryModel3D
                {
                    Geometry = fmosGeometryGroup.XAxis.GetArrowGeometry(linkLength),
                    Material = MaterialHelper.CreateMaterial(Colors.Blue.SetA(opacity))
                };
                geometryModle.BackMaterial = geometryModle.Material;
                displayGroup.Children.Add(geometryModle);
                Geometries.Add(fmosGeometryGroup.XAxis, geometryModle);
            }
            // Visual3DModel is assigned once, with the complete group, and UIElement3D renders
            // this model. Later material changes made through the group also show in the
            // dictionary entries, because they are the same objects.
            Visual3DModel = displayGroup;

        }


        /// <summary>
        /// 获取此对象边框的尺寸信息
        /// 为了点墙不接触的原则，向下取整
        /// 但是省略了对转角的操作
        /// </summary>
        /// <returns></returns>
        public double GetBoxSize()
        {
            // A missing model, a model that is not a group, and an empty group all give 0.
            Model3DGroup group = this.Visual3DModel as Model3DGroup;
            if (group == null) return 0;
            if (group.Children.Count == 0) return 0;

            double maxxxx = 0;
            //逐个轮询
            foreach (var gg in group.Children)
            {
                // Only GeometryModel3D children of the group whose Geometry is a MeshGeometry3D
                // count; any other child or geometry type is skipped.
                if (gg is GeometryModel3D ggeometry3D)
                {
                    if (ggeometry3D.Geometry is MeshGeometry3D geometry)
                    {
                        // The result is the largest X extent among the meshes: widths 2.5 and 4.0
                        // give 4.0. The running value starts at 0 and only grows, so the result is
                        // never negative. The mesh's own Bounds are used, so a Transform set on
                        // the model is not applied.
                        if (geometry.Bounds.Size.X > maxxxx) maxxxx = geometry.Bounds.Size.X;// 取最大值

                    }
                }
            }

            return maxxxx;
        }


        /// <summary>
        /// 获取此对象边框的尺寸信息
        /// 为了点墙不接触的原则，向下取整
        /// 但是省略了对转角的操作
        /// 返回2个数据，第一个为长度，第二个为宽度还有长度
        /// </summary>
        /// <returns></returns>
        public (double X, double Y) GetBoxSizes()
        {
            // A missing model or an empty group gives (0, 0).
            Model3DGroup group = this.Visual3DModel as Model3DGroup;
            if (group == null) return (0, 0);
            if (group.Children.Count == 0) return (0, 0);

            double lengthXAxis = 0;
            double lengthYAxis = 0;

            //逐个轮询
            foreach (var gg in group.Children)
            {
                if (gg is GeometryModel3D ggeometry3D)
                {
                    if (ggeometry3D.Geometry is MeshGeometry3D geometry)
                    {
                        // This is the same walk as GetBoxSize, but the X and Y maxima are tracked
                        // separately and can come from different meshes: sizes (4, 1) and (2, 3)
                        // give (4, 3).
                        if (geometry.Bounds.Size.X > lengthXAxis) lengthXAxis = geometry.Bounds.Size.X;// 取最大值
                        if (geometry.Bounds.Size.Y > lengthYAxis) lengthYAxis = geometry.Bounds.Size.Y;// 取最大值
                    }
                }
            }

            return (lengthXAxis, lengthYAxis);
        }

        /// <summary>
        /// 返回所有特征点
        /// </summary>
        /// <param name="size">顶点宽度</param>
        /// <returns></returns>
        public List<XYZ> GetPoints(out double? size)
        {
            // size stays null unless at least one mesh is visited.
            size = null;
            Model3DGroup group = this.Visual3DModel as Model3DGroup;
            // No group, or an empty group, gives null. A group whose children include no mesh
            // gives an empty list.
            if (group == null) return null;
            if (group.Children.Count == 0) return null;

            // 1000 is only the starting capacity; the list grows past it.
            List<XYZ> xyzs = new List<XYZ>(1000);//foreach开销增大，这个不会再变，也就不用转成数组了

            //逐个轮询
            foreach (var gg in group.Children)
            {
                if (gg is GeometryModel3D ggeometry3D)
                {
                    if (ggeometry3D.Geometry is MeshGeometry3D geometry)
                    {
                        // This is overwritten for each mesh, so the caller gets the X extent of
                        // the last mesh in child order, not the largest one.
                        size = geometry.Bounds.Size.X;
                        foreach (var item in geometry.Positions)
                        {
                            // Positions are copied in mesh-local coordinates, one entry per mesh
                            // vertex, with no model Transform applied.
                            xyzs.Add(new XYZ(item.X, item.Y, item.Z));
                        }
                    }
                }
            }
            return xyzs;
        }
        /// <summary>
        /// 设置当前模型的颜色
        /// </summary>
        /// <param name="colorFile"></param>
        public void SetColor(string colorFile)
        {
            var list = new List<Color>();
            // Each non-empty line is one colour. CR and LF both act as separators, so blank lines
            // and CRLF endings produce no entries.
            var itemArr = File.ReadAllText(colorFile).Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in itemArr)
            {
                var color = item.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // The first three space-separated tokens are read as red, green and blue, and
                // extra tokens are ignored. Non-numeric text makes Convert.ToUInt32 throw
                // FormatException; a line with fewer than three tokens throws
                // IndexOutOfRangeException.
                list.Add(Color.FromRgb((byte)Convert.ToUInt32(color[0]), (byte)Convert.ToUInt32(color[1]), (byte)Convert.ToUInt32(color[2])));
            }
            // Each mesh's colour is picked by the number of triangles in the meshes before it.
            // Meshes of 12, 8 and 6 triangles take list entries 0, 12 and 20, so the file needs at
            // least 21 colour lines; otherwise list[index] throws ArgumentOutOfRangeException.
            int index = 0;
            var group = this.Visual3DModel as Model3DGroup;
            foreach (var child in group.Children)
            {
                if (!(child is GeometryModel3D geometry)) continue;
                if (!(geometry.Geometry is MeshGeometry3D mesh)) continue;
                // Empty meshes are skipped without advancing the index.
                if (mesh.Positions.Count == 0) continue;
                geometry.BackMaterial = geometry.Material = MaterialHelper.CreateMaterial(list[index]);
                index += mesh.TriangleIndices.Count / 3;
            }
        }

        /// <summary>
        /// 设置当前模型的颜色
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Color color)
        {
            var group = this.Visual3DModel as Model3DGroup;
            foreach (var child in group.Children)
            {
                if (!(child is GeometryModel3D geometry)) continue;
                if (!(geometry.Geometry is MeshGeometry3D mesh)) continue;
                if (mesh.Positions.Count == 0) continue;
                // Every non-empty mesh gets a new material made from the colour, shared by its
                // front and back faces.
                geometry.BackMaterial = geometry.Material = MaterialHelper.CreateMaterial(color);
            }
        }

        /// <summary>
        /// 获取模型
        /// </summary>
        /// <returns></returns>
        public Model3DGroup GetModel()
        {
            // Returns null when the model was not set or is not a group.
            return this.Visual3DModel as Model3DGroup;
        }
    }
}

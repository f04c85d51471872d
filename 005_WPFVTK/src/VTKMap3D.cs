/*
 * A WPF control that hosts a VTK 3D view and keeps, for each kind of drawn shape, a list pairing
 * the shape's coordinates and color with its actor. Drawing methods turn coordinates into E/N/Z
 * arrays, have the host create an actor and record the result. The Remove overloads undo both
 * steps and clear the tracked selection if it pointed at the removed actor. After loading, a
 * single-pick command dims the picked actor and reports a picked point. RangeSelect hands the host
 * a rectangle command whose result dims and reports every point inside it through the same
 * OnPointsSelected event.
 */
using Kitware.VTK;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace WPF.VTK
{
    /// <summary>
    /// 基于VTK的地图控件
    /// </summary>
    public class VTKMap3D : UserControl
    {
        private VTKHost map { get; set; }
        /// <summary>
        /// The initial capacity of 100 only avoids early resizing; the lists grow as needed.
        /// </summary>
        private List<VtkPoint3D> vtkPoints { get; } = new List<VtkPoint3D>(100);
        private List<VtkTunnel3D> vtkTunnels { get; } = new List<VtkTunnel3D>(100);
        private List<VtkTunnel3D> vtkArrows { get; } = new List<VtkTunnel3D>(100);
        private List<VtkPointCloud3D> vtkPointCloud3Ds { get; } = new List<VtkPointCloud3D>(100);
        private List<VtkLine3D> vtkLine3Ds { get; } = new List<VtkLine3D>(100);
        private List<VtkText3D> vtkTexts { get; } = new List<VtkText3D>(100);
        private List<VtkLines3D> vtkLines3Ds { get; } = new List<VtkLines3D>(100);

        /// <summary>
        /// 选取点时触发
        /// </summary>
        public Action<IEnumerable<ICoordinate>> OnPointsSelected;
        public VTKMap3D()
        {
            WindowsFormsHost host = new WindowsFormsHost();
            map = new VTKHost() { FormBorderStyle = System.Windows.Forms.FormBorderStyle.None, IsUse2DStyle = false};
            // A top-level form cannot be placed inside another control, so TopLevel is cleared
            // before the form becomes the WindowsFormsHost child.
            map.TopLevel = false;
            host.Child = map;
            Content = host;

            Loaded += VTKMap3D_Loaded;
        }

        private void VTKMap3D_Loaded(object sender, RoutedEventArgs e)
        {
            // Picking becomes active only once the control has loaded, and every pick is routed to
            // handleActorSelected.
            map.ExecuteCmd(new SingleSelect3DCommand() { OnActorPicked = handleActorSelected });
        }

        /// <summary>
        /// The actor last dimmed by a pick, remembered so the next pick can restore its opacity.
        /// </summary>
        private Kitware.VTK.vtkActor currentSelectActor;
        private void handleActorSelected(vtkActor actor)
        {
            // The previous selection is restored first. If the same actor is picked again, it is
            // set to 1 here and back to 0.2 just after.
            if (currentSelectActor != null)
            {
                currentSelectActor.GetProperty().SetOpacity(1);
            }
            currentSelectActor = actor;
            // Any picked actor is dimmed, but only point actors raise OnPointsSelected. Picking a
            // tunnel or line dims it and resets every point to opaque without raising an event.
            actor.GetProperty().SetOpacity(0.2);
            foreach (VtkPoint3D point in vtkPoints)
            {
                if (point.VtkActor == actor)
                {
                    OnPointsSelected?.Invoke(new ICoordinate[] { point.Coordinate });
                    point.VtkActor.GetProperty().SetOpacity(0.2);
                }
                else
                {
                    point.VtkActor.GetProperty().SetOpacity(1);
                }
            }
        }

        /// <summary>
        /// 地图形状的范围大小
        /// </summary>
        public double MapShapeWidth
        {
            get
            {
                return map.MapShapeWidth;
            }
            set
            {
                map.MapShapeWidth = value;
            }
        }

        /// <summary>
        /// 画一组线段
        /// </summary>
        /// <param name="p1p2s">Key是Source，Value是Target</param>
        /// <param name="color"></param>
        public VtkLines3D DrawLines(IEnumerable<KeyValuePair<ICoordinate, ICoordinate>> p1p2s, byte[] color)
        {
            // p1p2s is enumerated by Count, by this loop and by AddRange, so it must yield the
            // same items each time. Each row holds the source E,N,Z followed by the target E,N,Z;
            // a pair from (1,2,3) to (4,5,6) becomes [1,2,3,4,5,6].
            double[][] lines = new double[p1p2s.Count()][];
            int i = 0;
            foreach (var item in p1p2s)
            {
                lines[i] = new double[6];
                lines[i][0] = item.Key.E;
                lines[i][1] = item.Key.N;
                lines[i][2] = item.Key.Z;
                lines[i][3] = item.Value.E;
                lines[i][4] = item.Value.N;
                lines[i][5] = item.Value.Z;
                i++;
            }
            var actor = map.DrawLines(lines, color);
            var result = new VtkLines3D() { Color = color };
            // The record keeps the original coordinate pairs, not the converted arrays.
            result.Lines.AddRange(p1p2s);
            result.VtkActor = actor;

            vtkLines3Ds.Add(result);
            return result;
        }

        /// <summary>
        /// 画一条线
        /// </summary>
        /// <param name="point1"></param>
        /// <param name="point2"></param>
        /// <param name="color"></param>
        public VtkLine3D DrawLine(QuariLor.ICoordinate point1, QuariLor.ICoordinate point2, byte[] color)
        {
            var result = new VtkLine3D()
            {
                Coordinate1 = point1,
                Coordinate2 = point2,
                VtkActor = map.DrawLine(new double[] { point1.E, point1.N, point1.Z }, new double[] { point2.E, point2.N, point2.Z }, color),
                Color = color
            };
            vtkLine3Ds.Add(result);
            return result;
        }

        /// <summary>
        /// 画一个点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="color"></param>
        public VtkPoint3D DrawPoint(ICoordinate point, byte[] color)
        {
            // Uses a default ball radius of 0.2.
            return DrawPoint(point, 0.2, color);
        }
        /// <summary>
        /// 画一个点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="radius"></param>
        /// <param name="color"></param>
        public VtkPoint3D DrawPoint(ICoordinate point,double radius, byte[] color)
        {
            var result = new VtkPoint()
            {
                Coordinate = point,
                VtkActor = map.DrawBall(new double[] { point.E, point.N, point.Z }, radius, color),
                Color = color
            };
            vtkPoints.Add(result);
            return result;
        }

        /// <summary>
        /// 画一组点
        /// </summary>
        /// <param name="points"></param>
        /// <param name="color"></param>
        public VtkPointCloud3D DrawPoints(IEnumerable<ICoordinate> points, byte[] color)
        {
            // ToList copies the sequence, so the record holds its own list.
            return DrawPoints(points.ToList(), color);
        }
        /// <summary>
        /// 画一组点
        /// </summary>
        /// <param name="points"></param>
        /// <param name="color"></param>
        public VtkPointCloud3D DrawPoints(List<ICoordinate> points, byte[] color)
        {
            double[,] pp = new double[points.Count, 3];
            for (int i = 0; i < points.Count; i++)
            {
                pp[i, 0] = points[i].E;
                pp[i, 1] = points[i].N;
                pp[i, 2] = points[i].Z;
            }
            // Coordinates holds the caller's List instance. Later changes to that list show in the
            // record but not in the drawn actor, which was built from the copied array.
            var result = new VtkPointCloud3D() { Coordinates = points, VtkActor = map.DrawPoints(pp, points.Count, color, 10), Color = color };
            vtkPointCloud3Ds.Add(result);
            return result;
        }

        /// <summary>
        /// 画文字
        /// </summary>
        /// <param name="point"></param>
        /// <param name="text"></param>
        /// <param name="color"></param>
        /// <param name="size">字体大小</param>
        public VtkText3D DrawText(ICoordinate point, string text, byte[] color, double? size = null)
        {
            VtkText3D label = new VtkText3D()
            {
                Coordinate = point,
                VtkActor = map.DrawText(point.ToXYZArray(), text, size ?? MapShapeWidth, color, false),
                Color = color
            };
            // The actor is turned 90 degrees about its X axis after the host creates it.
            label.VtkActor.RotateX(90);
            vtkTexts.Add(label);
            return label;
        }

        /// <summary>
        /// 画管道
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="radius">管道半径</param>
        /// <param name="color"></param>
        public VtkTunnel3D DrawTunnel(QuariLor.ICoordinate p1, QuariLor.ICoordinate p2, double radius, byte[] color)
        {
            var result = new VtkTunnel3D()
            {
                Coordinate1 = p1,
                Coordinate2 = p2,
                VtkActor = map.DrawTunnel(p1.ToXYZArray(), p2.ToXYZArray(), radius, color),
                Color = color,
                Radius = radius
            };
            vtkTunnels.Add(result);
            return result;
        }

        /// <summary>
        /// 画箭头
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="color"></param>
        public VtkTunnel3D DrawArrow(ICoordinate p1, ICoordinate p2, byte[] color)
        {
            var result = new VtkTunnel3D()
            {
                Coordinate1 = p1,
                Coordinate2 = p2,
                VtkActor = map.DrawArrow(p1.ToXYZArray(), p2.ToXYZArray(), 0.2, color),
                Color = color,
                Radius = 0.2
            };
            vtkTunnels.Add(result);
            return result;
        }

        /// <summary>
        /// Each Remove drops the actor from the view and the record from its list, matching by
        /// reference; List.Remove returns false without error when the record is absent. Clearing
        /// currentSelectActor keeps the next pick from changing a removed actor's opacity.
        /// </summary>
        public void Remove(VtkTunnel3D vtkTunnel3D)
        {
            map.Remove(vtkTunnel3D.VtkActor);
            vtkTunnels.Remove(vtkTunnel3D);
            if (currentSelectActor == vtkTunnel3D.VtkActor)
                currentSelectActor = null;
        }

        public void Remove(VtkLine3D vtkLine3D)
        {
            map.Remove(vtkLine3D.VtkActor);
            vtkLine3Ds.Remove(vtkLine3D);
            if (currentSelectActor == vtkLine3D.VtkActor)
                currentSelectActor = null;
        }
        
        public void Remove(VtkPoint3D vtkPoint3D)
        {
            map.Remove(vtkPoint3D.VtkActor);
            vtkPoints.Remove(vtkPoint3D);
            if (currentSelectActor == vtkPoint3D.VtkActor)
                currentSelectActor = null;
        }

        public void Remove(VtkText3D vtkText3D)
        {
            map.Remove(vtkText3D.VtkActor);
            vtkTexts.Remove(vtkText3D);
            if (currentSelectActor == vtkText3D.VtkActor)
                currentSelectActor = null;
        }

        public void Remove(VtkPointCloud3D vtkPointCloud3D)
        {
            map.Remove(vtkPointCloud3D.VtkActor);
            vtkPointCloud3Ds.Remove(vtkPointCloud3D);
            if (currentSelectActor == vtkPointCloud3D.VtkActor)
                currentSelectActor = null;
        }

        public void Remove(VtkLines3D vtkLines3D)
        {
            map.Remove(vtkLines3D.VtkActor);
            vtkLines3Ds.Remove(vtkLines3D);
            if (currentSelectActor == vtkLines3D.VtkActor)
                currentSelectActor = null;
        }

        /// <summary>
        /// 缩放到地图
        /// </summary>
        public void Zoom()
        {
            map.ZoomAuto();
        }

        /// <summary>
        /// 缩放到地图的指定位置和比例
        /// </summary>
        public void ZoomAt(double[] position, double scale)
        {
            map.ZoomAt(position, scale);
        }

        /// <summary>
        /// 范围选取
        /// </summary>
        public void RangeSelect()
        {
            map.ExecuteCmd(new AreaSelect3DCommand() { OnRangeSelected = HandleSelectedRange });
        }


        [System.ComponentModel.Description("选择一个范围内的所有点")]
        private void HandleSelectedRange(double[] p1, double[] p2)
        {
            // Sorts the unsorted corners into bounds: p1=(10,2) and p2=(4,8) give E from 4 to 10
            // and N from 2 to 8.
            double minEast = p1[0] > p2[0] ? p2[0] : p1[0];
            double minNorth = p1[1] > p2[1] ? p2[1] : p1[1];
            double maxEast = p1[0] < p2[0] ? p2[0] : p1[0];
            double maxNorth = p1[1] < p2[1] ? p2[1] : p1[1];

            // The capacity equals the point count, the most that can match.
            var selectedList = new List<ICoordinate>(vtkPoints.Count);
            foreach (VtkPoint3D point in vtkPoints)
            {
                var cs = point.Coordinate;
                // Bounds are inclusive and height is ignored, so in the example above a point at E
                // 4, N 5 is selected whatever its Z. Point clouds, lines and text are not tested.
                if (cs.E >= minEast && cs.E <= maxEast && cs.N >= minNorth && cs.N <= maxNorth)
                {
                    selectedList.Add(cs);
                    point.VtkActor.GetProperty().SetOpacity(0.2);
                }
                else
                {
                    point.VtkActor.GetProperty().SetOpacity(1);
                }
            }
            // Raised even when nothing matched, with an empty list. currentSelectActor is not
            // updated, so a later pick restores only the actor it last picked.
            OnPointsSelected?.Invoke(selectedList);
        }
    }
}

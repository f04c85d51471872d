/*
 * Hosts a VTKHost form inside WPF through a WindowsFormsHost and keeps map bookkeeping on top of
 * it. The drawing methods create actors through the VTKHost and cache each one with its
 * coordinate, color and shape, so SizeAdd and SizeRe can remove and redraw points and texts after
 * changing MapShapeWidth. Pan, Select, Normal and Ruler each hand the VTKHost a new command. Their
 * callbacks update MapX and MapY through PropertyChanged, dim selected points to opacity 0.2 and
 * raise OnPointsSelected, or forward ruler lengths.
 */
using Kitware.VTK;
using QuariLor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace WPF.VTK
{
    public class VTKMapHost : UserControl, INotifyPropertyChanged
    {


        public VTKMapHost()
        {
            var host = new System.Windows.Forms.Integration.WindowsFormsHost();
            this.map = new VTKHost() {FormBorderStyle= System.Windows.Forms.FormBorderStyle.None };
            // A Form must have TopLevel false before it can be set as a child control. The border
            // is removed so only the render area shows.
            this.map.TopLevel = false;
            host.Child = this.map;
            this.Content = host;
            // Starts in single-select mode: mouse moves update MapX and MapY, and a picked actor
            // goes to handleActorSelected.
            this.map.ExecuteCmd(new SingleSelectCommand
            {
                OnMouseMove = ShowMousePosition,
                 OnActorPicked= handleActorSelected
                 
            });
        }

        protected VTKHost map { get; set; }

       

        /// <summary>
        /// Walks every cached point. The point whose actor matches is reported alone through
        /// OnPointsSelected and dimmed to 0.2, and all others are reset to 1, which clears any
        /// earlier highlight. A picked actor that is not a cached point, such as a text or line,
        /// selects nothing but still resets every point.
        /// </summary>
        private void handleActorSelected(vtkActor actor)
        {
            foreach (var item in vtkPoints)
            {
                if (item.VtkActor==actor)
                {
                    OnPointsSelected?.Invoke(new ICoordinate[] { item.Coordinate});
                    item.VtkActor.GetProperty().SetOpacity(0.2);
                }
                else
                {
                    item.VtkActor.GetProperty().SetOpacity(1);
                }
            }
        }

        /// <summary>
        /// Expects xy[0] as map X and xy[1] as map Y. MapX and MapY are plain auto-properties, so
        /// both change notifications are raised here for bindings to refresh.
        /// </summary>
        private void ShowMousePosition(double[] xy)
        {
            MapX = xy[0];
            MapY = xy[1];
            PropertyChanged?.Invoke(this, argsX);
            PropertyChanged?.Invoke(this, argsY);
        }

        [Description("选择一个范围内的所有点")]
        private void HandleSelectedRange(double[] p1, double[] p2)
        {
            // Normalizes the two drag corners so the drag direction does not matter: p1=(5,8) and
            // p2=(2,10) give x in [2,5] and y in [8,10].
            double minX = p1[0] > p2[0] ? p2[0] : p1[0];
            double minY = p1[1] > p2[1] ? p2[1] : p1[1];

            double maxX = p1[0] < p2[0] ? p2[0] : p1[0];
            double maxY = p1[1] < p2[1] ? p2[1] : p1[1];

            List<ICoordinate> selectedPoints = new List<ICoordinate>(vtkPoints.Count);

            foreach (var item in vtkPoints)
            {
                var point = item.Coordinate;
                // E is tested against the X range and N against the Y range. The bounds are
                // inclusive, so a point lying on the rectangle edge is selected.
                if (point.E >= minX && point.E <= maxX && point.N >= minY && point.N <= maxY)
                {
                    selectedPoints.Add(point);
                    item.VtkActor.GetProperty().SetOpacity(0.2);
                }
                else
                {
                    item.VtkActor.GetProperty().SetOpacity(1);
                }
            }

            // Raised even when no point falls inside, with an empty list.
            OnPointsSelected?.Invoke(selectedPoints);

        }


        #region 屏幕坐标事件
        public double MapX { get; set; }
        public double MapY { get; set; }
        /// <summary>
        /// These cached args are reused on every mouse move rather than allocated each time.
        /// </summary>
        PropertyChangedEventArgs argsX = new PropertyChangedEventArgs("MapX");
        PropertyChangedEventArgs argsY = new PropertyChangedEventArgs("MapY");

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region 点选事件

        /// <summary>
        /// 选中点后触发此事件
        /// </summary>
        public Action<IEnumerable<ICoordinate>> OnPointsSelected;
        #endregion

        #region 地图点
        public double MapShapeWidth { get => map.MapShapeWidth; set => map.MapShapeWidth = value; }
        #endregion

        #region 地图点集合缓存列
        /// <summary>
        /// Each entry holds what is needed to redraw its actor. SizeAdd and SizeRe replace VtkActor
        /// in place, so a VtkPoint returned by DrawPoint keeps pointing at the current actor.
        /// </summary>
        private List<VtkPoint> vtkPoints { get; } = new List<VtkPoint>(100);
        #endregion

        private List<VtkText> vtkTexts { get; } = new List<VtkText>(100);

        private List<VtkLine> vtkLines { get; } = new List<VtkLine>(100);
        /// <summary>
        /// Line groups are recorded here but are not redrawn by SizeAdd or SizeRe.
        /// </summary>
        private List<VtkLines> vtkLineGroups { get; } = new List<VtkLines>(100);
        #region 放大、缩小

        /// <summary>
        /// 放大、缩小
        /// </summary>

        public void ZoomAllXoy()
        {
            map.ZoomAllXoy();
        }
        public void ZoomAdd()
        {
            map.ZoomAdd();
        }

        public void ZoomRe()
        {
            map.ZoomRe();
        }
        #endregion

        public void SizeAdd()
        {
            // Grows the width by 10% (1.0 becomes 1.1), then removes every point and text actor
            // and draws each again from its cached coordinate, shape and color.
            MapShapeWidth *= 1.1;
            {
                // All old actors are removed in one call before redrawing. Each new actor is
                // written back into the same cached object.
                map.Remove(vtkPoints.Select(t => t.VtkActor).ToArray());
                foreach (var item in vtkPoints)
                {
                    item.VtkActor = map.DrawPoint2D(item.Coordinate.ToXYArray(), item.PointShape == PointShape.Triangle, item.Color);
                }
            }


            {
                map.Remove(vtkTexts.Select(t => t.VtkActor).ToArray());
                foreach (var item in vtkTexts)
                {
                    item.VtkActor = map.DrawText(item.Coordinate.ToXYArray(), item.Text, item.Color);
                }
            }
        }



        public void SizeRe()
        {
            // Shrinks the width by 10%. A width of 1.1 becomes 0.99, so SizeAdd followed by SizeRe
            // does not return exactly to the starting width.
            MapShapeWidth *= 0.9;
            {
                map.Remove(vtkPoints.Select(t => t.VtkActor).ToArray());
                foreach (var item in vtkPoints)
                {
                    item.VtkActor = map.DrawPoint2D(item.Coordinate.ToXYArray(), item.PointShape == PointShape.Triangle, item.Color);
                }
            }


            {
                map.Remove(vtkTexts.Select(t => t.VtkActor).ToArray());
                foreach (var item in vtkTexts)
                {
                    item.VtkActor = map.DrawText(item.Coordinate.ToXYArray(), item.Text, item.Color);
                }
            }
        }

        #region 平移 MoveMap
        public void Pan()
        {
            // Panning keeps the mouse-position readout but has no pick callback.
            map.ExecuteCmd(new MoveMapCommand { OnMouseMove = ShowMousePosition });
        }

        #endregion

        #region 选择 AreaSelect
        public void Select()
        {
            // Rubber-band selection: the command reports two corners to HandleSelectedRange.
            map.ExecuteCmd(new AreaSelectCommand { OnRangeSelected = HandleSelectedRange });
        }
        #endregion

        #region SingleSelect
        public void Normal()
        {
            map.ExecuteCmd(new SingleSelectCommand()
            {
                OnMouseMove = ShowMousePosition,
                 OnActorPicked=handleActorSelected
            });
        }

        TextBlock usingCommand;

        /// <summary>
        /// The setter makes the previous button transparent and paints the new one orange. The
        /// value must be non-null, because its Background is set unconditionally.
        /// </summary>
        public TextBlock UsingCommand
        {
            get { return usingCommand; }
            set {
                if (usingCommand != null)
                {
                    usingCommand.Background = System.Windows.Media.Brushes.Transparent;
                }
                usingCommand = value;
                usingCommand.Background = System.Windows.Media.Brushes.Orange;
            }
        }


        /// <summary>
        /// Receives each length from the RulerCommand started by Ruler. The lambda reads this
        /// property at call time, so a handler assigned after Ruler still receives the lengths.
        /// </summary>
        public Action<double> OnLenghtChanged { get; set; }
        public void Ruler()
        {
            map.ExecuteCmd(new RulerCommand
            {
                OnLenghtChanged = (lenht) => {
                    OnLenghtChanged?.Invoke(lenht);
                }
            });

        }
        #endregion

        /// <summary>
        /// Draws at once and caches the point so it can be picked, range-selected and resized.
        /// Triangle selects the triangle form, and any other shape uses the default form.
        /// </summary>
        public VtkPoint DrawPoint(ICoordinate point, PointShape pointShape, byte[] color)
        {
            var vtkPoint = new VtkPoint()
            {
                Coordinate = point,
                VtkActor = map.DrawPoint2D(point.ToXYArray(), pointShape == PointShape.Triangle, color),
                PointShape = pointShape,
                Color = color
            };
            vtkPoints.Add(vtkPoint);
            return vtkPoint;
        }

        /// <summary>
        /// Texts are cached for resizing but take no part in selection.
        /// </summary>
        public VtkText DrawText(ICoordinate point, string text, byte[] color)
        {
            var vtkText = new VtkText()
            {
                Text = text,
                Color = color,
                Coordinate = point,
                VtkActor = map.DrawText(point.ToXYArray(), text, color)
            };
            vtkTexts.Add(vtkText);
            return vtkText;
        }

        public VtkLines DrawLines(List<KeyValuePair<ICoordinate, ICoordinate>> lines, byte[] color)
        {
            List<double[]> positions = new List<double[]>(lines.Count);
            foreach (var item in lines)
            {
                // Each pair becomes six doubles, start then end, with z fixed at 0: (1,2)-(3,4)
                // gives {1,2,0,3,4,0}.
                positions.Add(new double[] { item.Key.E, item.Key.N, 0,
                    item.Value.E, item.Value.N, 0 });
            }
            // One actor is returned for the whole list, so the group is handled as a single
            // object.
            var actor = map.DrawLines(positions, color);
            var lineGroup = new VtkLines();
            lineGroup.Lines.AddRange(lines);
            lineGroup.VtkActor = actor;
            vtkLineGroups.Add(lineGroup);
            return lineGroup;
        }
    }
}

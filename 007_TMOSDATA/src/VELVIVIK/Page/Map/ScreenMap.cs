/*
 * Draws map data on a Canvas and keeps it in place while the view changes. Each Draw method
 * creates a shape and a closure that converts its map coordinates through ScreenMapParmeties into
 * canvas positions. place runs the closure once, stores it in placers and adds the shape. Refresh
 * reruns every stored closure after Initial, Zoom, PositionZoom or Move changes the transform.
 * Canvas mouse events go to the current ICommand, which ExecuteCmd swaps after cancelling the old
 * one. Selection uses geometry hit testing around the mouse and is reported through
 * SelectionChanged.
 */
using QuariLor;
using QuariLor.CoorConvert;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace VELVIVIK.Page.Map
{
    /// <summary>
    /// 屏幕地图：a plane map drawn on a Canvas. Everything is drawn in map coordinates (x = E,
    /// y = N) and placed on the screen through ScreenMapParmeties; zooming and panning place
    /// every element again. Mouse input goes to the command being executed (ICommand),
    /// GetMousePositionCommand (select, pan, zoom) when none was given.
    /// </summary>
    public class ScreenMap : UserControl
    {
        /// <summary>
        /// 点符号的屏幕大小（像素）
        /// </summary>
        public const double PointPixelSize = 10;

        /// <summary>
        /// ClipToBounds hides shapes moved outside the visible area. The white background makes
        /// empty areas hit-testable, so mouse events reach the canvas everywhere.
        /// </summary>
        private readonly Canvas canvas = new Canvas { Background = Brushes.White, ClipToBounds = true };
        /// <summary>
        /// The overlays share the canvas's grid cell but are not hit-testable, so clicks over them
        /// still reach the canvas.
        /// </summary>
        private readonly TextBlock tips = new TextBlock { Margin = new Thickness(4), IsHitTestVisible = false };
        private readonly TextBlock mouseCoord = new TextBlock { Margin = new Thickness(4), IsHitTestVisible = false, VerticalAlignment = VerticalAlignment.Bottom };
        private readonly StackPanel plugInBar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Top };
        /// <summary>
        /// each element with the action that places it on the screen from its map coordinates
        /// </summary>
        private readonly Dictionary<UIElement, Action> placers = new Dictionary<UIElement, Action>();
        private ICommand command;

        public ScreenMapParmeties ScreenMapParmeties { get; } = new ScreenMapParmeties(120);

        /// <summary>
        /// 点符号的地图长度 (a point symbol's width in map units at the last Initial)
        /// </summary>
        public double MapShapeWidth { get; set; } = 1;

        public List<FrameworkElement> Selections { get; } = new List<FrameworkElement>();

        public event Action<List<FrameworkElement>> SelectionChanged;

        public ScreenMap()
        {
            var grid = new Grid();
            grid.Children.Add(canvas);
            grid.Children.Add(tips);
            grid.Children.Add(mouseCoord);
            grid.Children.Add(plugInBar);
            Content = grid;
            // Positions are taken relative to the canvas, the same screen frame that GetMapPoint
            // and GetScreenPoint work in.
            canvas.MouseLeftButtonDown += (s, e) => command?.OnMouseClick(e.GetPosition(canvas));
            canvas.MouseLeftButtonUp += (s, e) => command?.OnMouseUp(e.GetPosition(canvas));
            canvas.MouseMove += (s, e) => command?.OnMouseMove(e.GetPosition(canvas));
            canvas.MouseWheel += (s, e) => command?.OnMouseWheel(e.GetPosition(canvas), e.Delta);
            canvas.MouseLeave += (s, e) => command?.OnMouseLeave();
            // A default command exists from construction on, so mouse input has a receiver until
            // ExecuteCmd(null) is called.
            ExecuteCmd(new GetMousePositionCommand(this));
        }

        /// <summary>
        /// 按点的范围初始化地图；控件尚无大小或没有点时返回false
        /// </summary>
        public bool Initial(IEnumerable<INE> points)
        {
            // E becomes x and N becomes y.
            var xy = points.Select(p => (IXY)new XY(p.E, p.N)).ToList();
            // The control's current ActualWidth and ActualHeight are passed, so the result depends
            // on layout having already run; PointPixelSize * 4 is 40 pixels.
            if (!ScreenMapParmeties.Initial(xy, ActualWidth, ActualHeight, PointPixelSize * 4))
                return false;
            // The screen length of one map unit; MapShapeWidth becomes 10 divided by it, so 20
            // pixels per unit gives 0.5 map units. A length of zero keeps the previous value and
            // avoids division by zero.
            var lenght = ScreenMapParmeties.GetScreenLenght(1);
            if (lenght > 0)
                MapShapeWidth = PointPixelSize / lenght;
            // Re-places the elements already drawn under the new transform.
            Refresh();
            return true;
        }

        /// <summary>
        /// 缩放到两点所围的范围
        /// </summary>
        public void Zoom(double x1, double y1, double x2, double y2)
        {
            // Uses the same Initial as on load, with only the two corners, so the view fits that
            // box; Refresh is skipped when Initial returns false.
            if (ScreenMapParmeties.Initial(new List<IXY> { new XY(x1, y1), new XY(x2, y2) }, ActualWidth, ActualHeight, PointPixelSize * 4))
                Refresh();
        }

        /// <summary>
        /// 以鼠标位置为中心缩放
        /// </summary>
        public void PositionZoom(Point mousePosition, double delta)
        {
            ScreenMapParmeties.OnMouseWheel(delta, mousePosition.X, mousePosition.Y);
            Refresh();
        }

        /// <summary>
        /// 平移
        /// </summary>
        public void Move(double dx, double dy)
        {
            ScreenMapParmeties.OnMove(dx, dy);
            Refresh();
        }

        /// <summary>
        /// 重新放置所有图元
        /// </summary>
        public void Refresh()
        {
            // Each placer reads the current transform, so the order of elements does not matter.
            foreach (var placer in placers.Values)
                placer();
        }

        public void ExecuteCmd(ICommand cmd)
        {
            // The old command is cancelled before the switch, so its cleanup runs before the new
            // command's Do sets cursor and tips.
            command?.Cancel();
            command = cmd;
            command?.Do();
        }

        public void SetCursor(Cursor cursor)
        {
            canvas.Cursor = cursor;
        }

        public void SetTips(string text)
        {
            tips.Text = text;
        }

        public void UpdateMouseCoordDisplay(Point mousePosition)
        {
            var p = ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
            mouseCoord.Text = $"N: {p[1]:F3}  E: {p[0]:F3}";
        }

        public void AddPlugIn(PlugIn plugIn)
        {
            var button = new Button { Content = plugIn.Glyph, Margin = new Thickness(2), Padding = new Thickness(4, 0, 4, 0) };
            // The font is used only when FontFamily is named; with BaseUri, the family name is
            // resolved relative to that URI.
            if (!string.IsNullOrEmpty(plugIn.FontFamily))
                button.FontFamily = string.IsNullOrEmpty(plugIn.BaseUri) ? new FontFamily(plugIn.FontFamily) : new FontFamily(new Uri(plugIn.BaseUri), plugIn.FontFamily);
            // Click is read at click time, so it can be set after the plug-in has been added.
            button.Click += (s, e) => plugIn.Click?.Invoke();
            plugInBar.Children.Add(button);
        }

        /// <summary>
        /// 加入已在屏幕坐标上的图元（不随缩放移动）
        /// </summary>
        public void Add(UIElement element)
        {
            // Elements added here get no placer, so Refresh never moves them; an element already
            // on the canvas is ignored.
            if (element != null && !canvas.Children.Contains(element))
                canvas.Children.Add(element);
        }

        public void Remove(UIElement element)
        {
            if (element == null)
                return;
            // Removes the element from the canvas and from placers together; a selected element is
            // also dropped from Selections, and SelectionChanged is raised.
            canvas.Children.Remove(element);
            placers.Remove(element);
            if (element is FrameworkElement fe && Selections.Remove(fe))
                SelectionChanged?.Invoke(Selections);
        }

        public void ClearAll()
        {
            canvas.Children.Clear();
            placers.Clear();
            // SelectionChanged is raised only when something was selected.
            if (Selections.Count > 0)
            {
                Selections.Clear();
                SelectionChanged?.Invoke(Selections);
            }
        }

        /// <summary>
        /// The placer runs before the add, so the element first appears already in place; the
        /// element is the key, so Remove can drop its placer.
        /// </summary>
        private T place<T>(T element, Action placer) where T : UIElement
        {
            placer();
            placers[element] = placer;
            canvas.Children.Add(element);
            return element;
        }

        public Shape DrawPoint(double x, double y, Brush fill = null, ShapeType shapeType = ShapeType.Circle)
        {
            fill = fill ?? Brushes.Blue;
            // Symbols are always PointPixelSize pixels whatever the zoom; only their position
            // follows the map.
            double s = PointPixelSize;
            Shape shape;
            switch (shapeType)
            {
                case ShapeType.Triangle:
                    shape = new Polygon { Points = new PointCollection { new Point(s / 2, 0), new Point(s, s), new Point(0, s) }, Fill = fill };
                    break;
                case ShapeType.Stand:
                    shape = new Polygon { Points = new PointCollection { new Point(0, 0), new Point(s, 0), new Point(s / 2, s) }, Fill = fill, Stroke = Brushes.Black };
                    break;
                case ShapeType.Rectangle:
                    shape = new Rectangle { Width = s, Height = s, Stroke = fill, StrokeThickness = 2, Fill = Brushes.Transparent };
                    break;
                case ShapeType.Cell:
                    shape = new Rectangle { Width = s, Height = s, Fill = fill };
                    break;
                case ShapeType.Cross:
                    shape = new Path { Data = Geometry.Parse($"M0,0 L{s},{s} M{s},0 L0,{s}"), Stroke = fill, StrokeThickness = 2, Fill = Brushes.Transparent };
                    break;
                default:
                    shape = new Ellipse { Width = s, Height = s, Fill = fill };
                    break;
            }
            return place(shape, () =>
            {
                var p = ScreenMapParmeties.GetScreenPoint(x, y);
                // Subtracting half the size centres the 10×10 symbol on the point; for example,
                // screen point (200,150) puts the top-left corner at (195,145).
                Canvas.SetLeft(shape, p[0] - s / 2);
                Canvas.SetTop(shape, p[1] - s / 2);
            });
        }

        public TextBlock DrawText(double x, double y, string text, Brush brush = null)
        {
            var block = new TextBlock { Text = text, Foreground = brush ?? Brushes.Black };
            return place(block, () =>
            {
                var p = ScreenMapParmeties.GetScreenPoint(x, y);
                // The text starts half a symbol to the right of the point and is raised half a
                // symbol, so it sits beside the point symbol.
                Canvas.SetLeft(block, p[0] + PointPixelSize / 2);
                Canvas.SetTop(block, p[1] - PointPixelSize / 2);
            });
        }

        public Line DrawLine(double x1, double y1, double x2, double y2, Brush brush = null)
        {
            var line = new Line { Stroke = brush ?? Brushes.Black, StrokeThickness = 1 };
            // Both ends are re-projected on every Refresh.
            return place(line, () =>
            {
                var p1 = ScreenMapParmeties.GetScreenPoint(x1, y1);
                var p2 = ScreenMapParmeties.GetScreenPoint(x2, y2);
                line.X1 = p1[0]; line.Y1 = p1[1];
                line.X2 = p2[0]; line.Y2 = p2[1];
            });
        }

        /// <summary>
        /// 箭头：shaft from (x1, y1) to (x2, y2) and two head strokes of PointPixelSize pixels,
        /// 30° off the shaft
        /// </summary>
        public Line[] DrawArrow(double x1, double y1, double x2, double y2, Brush brush = null)
        {
            brush = brush ?? Brushes.Black;
            var shaft = DrawLine(x1, y1, x2, y2, brush);
            var heads = new Line[2];
            // i = 0 and i = 1 give the two head strokes, one on each side of the shaft.
            for (int i = 0; i < 2; i++)
            {
                var head = new Line { Stroke = brush, StrokeThickness = 1 };
                double side = i == 0 ? 1 : -1;
                heads[i] = place(head, () =>
                {
                    var p1 = ScreenMapParmeties.GetScreenPoint(x1, y1);
                    var p2 = ScreenMapParmeties.GetScreenPoint(x2, y2);
                    // In screen coordinates, the base angle points from the tip back toward the
                    // start and is turned by ±30°. For a shaft pointing right this gives 180° ±
                    // 30°, so the strokes open leftward from the tip.
                    double angle = Math.Atan2(p1[1] - p2[1], p1[0] - p2[0]) + side * Math.PI / 6;
                    head.X1 = p2[0]; head.Y1 = p2[1];
                    head.X2 = p2[0] + PointPixelSize * Math.Cos(angle);
                    head.Y2 = p2[1] + PointPixelSize * Math.Sin(angle);
                });
            }
            return new[] { shaft, heads[0], heads[1] };
        }

        public Line[] DrawArrow(double x1, double y1, double x2, double y2, Color color)
        {
            // Wraps the colour in a new brush and calls the overload above.
            return DrawArrow(x1, y1, x2, y2, new SolidColorBrush(color));
        }

        /// <summary>
        /// 椭圆：centre (x, y), semi-axes a (along the angle) and b in map units, angle in degrees
        /// from the E axis
        /// </summary>
        public Ellipse DrawEllipse(double x, double y, double a, double b, double angle)
        {
            var ellipse = new Ellipse { Stroke = Brushes.Red, StrokeThickness = 1 };
            return place(ellipse, () =>
            {
                var p = ScreenMapParmeties.GetScreenPoint(x, y);
                // The semi-axes scale with zoom, unlike point symbols.
                double sa = ScreenMapParmeties.GetScreenLenght(a), sb = ScreenMapParmeties.GetScreenLenght(b);
                ellipse.Width = 2 * sa;
                ellipse.Height = 2 * sb;
                // The top-left corner is the centre minus the semi-axes, so the unrotated ellipse
                // is centred on (x, y).
                Canvas.SetLeft(ellipse, p[0] - sa);
                Canvas.SetTop(ellipse, p[1] - sb);
                // screen y runs down, so a counter-clockwise map angle is a negative screen angle
                ellipse.RenderTransform = new RotateTransform(-angle, sa, sb);
            });
        }

        /// <summary>
        /// 鼠标附近（PointPixelSize 像素内）的图元
        /// </summary>
        public IEnumerable<FrameworkElement> FindNearestElements(Point mousePosition)
        {
            var found = new List<FrameworkElement>();
            // The hit area is a circle with a radius of PointPixelSize (10 pixels) around the
            // mouse.
            var area = new EllipseGeometry(mousePosition, PointPixelSize, PointPixelSize);
            VisualTreeHelper.HitTest(canvas, null, r =>
            {
                var element = r.VisualHit as FrameworkElement;
                // Walks up from the hit visual to the direct child of the canvas, so a hit on any
                // part of a composite element counts as that element.
                while (element != null && element.Parent != canvas)
                    element = VisualTreeHelper.GetParent(element) as FrameworkElement;
                if (element != null && !found.Contains(element))
                    found.Add(element);
                // Continue collects every element in the area, not just the topmost one.
                return HitTestResultBehavior.Continue;
            }, new GeometryHitTestParameters(area));
            return found;
        }

        /// <summary>
        /// 选择鼠标附近的图元；单选时先清空已选
        /// </summary>
        public void Select(Point mousePosition, bool isMulSelection)
        {
            // Without multi-selection, the new hits replace the old selection, so a click on empty
            // space clears it.
            if (!isMulSelection)
                Selections.Clear();
            foreach (var element in FindNearestElements(mousePosition))
            {
                if (!Selections.Contains(element))
                    Selections.Add(element);
            }
            // Raised after every select, even when the selection did not change.
            SelectionChanged?.Invoke(Selections);
        }
    }
}

/*
 * Draws a pie chart on a canvas with one polygon per category and a matching legend entry in a
 * wrap panel. AddClass records each category's percentage, brush and legend text in collections
 * kept at the same positions, and draws the slice at once only while the control is visible.
 * ReDraw runs on Loaded and on canvas resize, and rebuilds every slice and legend entry from the
 * stored data in position order. Hover handlers find a slice and its legend grid by that position,
 * so canvas children, Grids and the stored collections must stay in the same order. Clicking a
 * slice or a legend entry raises OnSelectedClass with the category object.
 */
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using QuariLor;

namespace MyUiLibrary.Chart
{
    /// <summary>
    /// PieChart.xaml 的交互逻辑
    /// </summary>
    public partial class PieChart : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Percentages are parts of 100 and become degrees as value / 100 * 360. Entries are read
        /// back by position through ElementAt, so a key's position is its slice index.
        /// </summary>
        Dictionary<object, double> classPrecent { get; } = new Dictionary<object, double>();
        Dictionary<object, Brush> classBrush { get; } = new Dictionary<object, Brush>();
        /// <summary>
        /// Legend grids in slice order; hover handlers read Grids[index], so this list is cleared
        /// and refilled together with the canvas.
        /// </summary>
        List<Grid> Grids { get; } = new List<Grid>();
        /// <summary>
        /// Legend text at the same position as its category; a null or empty entry makes the legend
        /// show the key's ToString.
        /// </summary>
        List<string> LengedStrs = new List<string>();
        public PieChart()
        {
            InitializeComponent();
            canvas.SizeChanged += PieChart_SizeChanged;
            Loaded += PieChart_Loaded;
        }


        private void PieChart_Loaded(object sender, RoutedEventArgs e)
        {
            ReDraw();
        }


        string title = "";
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Title"));
            }
        }

        private void PieChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReDraw();
        }

        /// <summary>
        /// 重新绘制整个PieChart
        /// </summary>
        private void ReDraw()
        {
            // While hidden nothing is drawn, but the stored categories remain for the next call.
            if (!this.IsVisible)
                return;
            List<Polygon> polygonList = new List<Polygon>();
            // Fills are gathered before clearing so that slices keep their brushes after a resize;
            // old polygon i belongs to category i.
            for (int i = 0; i < canvas.Children.Count; i++)
            {
                polygonList.Add(canvas.Children[i] as Polygon);
            }
            canvas.Children.Clear();
            wrapPanelLenged.Children.Clear();
            Grids.Clear();
            for (int i = 0; i < classPrecent.Count; i++)
            {
                var value = classPrecent.ElementAt(i);
                // Slices that were drawn before reuse their old fill, and categories recorded
                // while hidden take the brush stored in classBrush. Each call appends its polygon
                // and legend grid, so the loop must run in index order.
                var polygon = this.drawPolygon(i, value.Value, value.Key, i < polygonList.Count ? polygonList[i].Fill : classBrush[value.Key], LengedStrs[i]);
            }
        }

        /// <summary>
        /// 添加对象，返回该对象对应的颜色
        /// </summary>
        public Brush AddClass<T>(T classObj, double precent, string lengedStr = null)
        {
            // A duplicate key changes nothing; the new percentage is ignored and the existing
            // brush is returned.
            if (classPrecent.ContainsKey(classObj))
            {
                return classBrush[classObj];
            }
            // While hidden, the category is only recorded with its brush, and a later ReDraw
            // draws it.
            if (!IsVisible)
            {
                var hiddenBrush = SystemBrushes.GetBrush(classPrecent.Count);
                classPrecent.Add(classObj, precent);
                classBrush.Add(classObj, hiddenBrush);
                LengedStrs.Add(lengedStr);
                return hiddenBrush;
            }
            // The new slice is drawn at index Count, and its start angle is the sum of all earlier
            // categories.
            var polygon = this.drawPolygon(classPrecent.Count, precent, classObj, null, lengedStr);
            var brush = polygon.Fill;
            classPrecent.Add(classObj, precent);
            classBrush.Add(classObj, brush);
            LengedStrs.Add(lengedStr);
            return brush;
        }

        /// <summary>
        /// Empties the drawing and all stored collections together so that positions stay aligned.
        /// OnSelectedClass subscribers are kept.
        /// </summary>
        public void ClearAll()
        {
            canvas.Children.Clear();
            classPrecent.Clear();
            classBrush.Clear();
            wrapPanelLenged.Children.Clear();
            Grids.Clear();
            LengedStrs.Clear();
        }

        public event Action<object> OnSelectedClass;
        #region Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// index必须是从0开始且递增的数字序列
        /// </summary>
        [Description("如果颜色为null，那么就自动设置颜色")]
        private Polygon drawPolygon<T>(int index, double prencent, T bindObject, Brush brush = null, string lengedStr = null)
        {
            // For example, with categories of 10, 20 and 30 percent, index 2 starts at 36 + 72 =
            // 108 degrees and sweeps 30 / 100 * 360 = 108 degrees.
            double startValue = 0;
            for (int i = 0; i < index; i++)
            {
                startValue += classPrecent.ElementAt(i).Value / 100 * 360;
            }
            double value = prencent / 100 * 360;
            Polygon polygon = new Polygon();
            double radius;
            double x0;
            double y0;
            // The radius is half the shorter side and the centre is the canvas middle. A 400 by
            // 300 canvas gives radius 150 and centre (200, 150).
            if (canvas.ActualWidth > canvas.ActualHeight)
            {
                radius = canvas.ActualHeight / 2;
                y0 = radius;
                x0 = canvas.ActualWidth / 2;
            }
            else
            {
                radius = canvas.ActualWidth / 2;
                x0 = radius;
                y0 = canvas.ActualHeight / 2;
            }
            // The polygon starts at the centre, so the closing edge back to it forms the wedge's
            // second straight side.
            polygon.Points.Add(new System.Windows.Point(x0, y0));
            // Arc points are placed every 0.5 degrees, so a 108 degree sweep adds 216 points. A
            // zero percent slice adds none and keeps only the centre and end point.
            for (double i = 0; i < value; i += 0.5)
            {
                double ang = startValue + i;
                double dy = AngCoordCaculater.CaldN(ang, radius);
                double dx = AngCoordCaculater.CaldE(ang, radius);
                var x = dx + x0;
                // The offset is subtracted because canvas y grows downward, so a positive dy lands
                // above the centre.
                var y = y0 - dy;
                polygon.Points.Add(new System.Windows.Point(x, y));
            }
            // The exact end angle is added because the 0.5 degree steps can stop short of it.
            var angEnd = startValue + value;
            var dyEnd = AngCoordCaculater.CaldN(angEnd, radius);
            var dxEnd = AngCoordCaculater.CaldE(angEnd, radius);
            var xEnd = dxEnd + x0;
            var yEnd = y0 - dyEnd;
            polygon.Points.Add(new System.Windows.Point(xEnd, yEnd));
            if (brush == null)
                polygon.Fill = SystemBrushes.GetBrush(index);
            else
                polygon.Fill = brush;
            canvas.Children.Add(polygon);

            // These handlers look up canvas.Children[index] and Grids[index] when the event fires,
            // so they depend on the order of the children.
            polygon.MouseEnter += (s, e) =>
            {
                (canvas.Children[index] as Polygon).Opacity = Grids[index].Opacity = 0.5;
            };
            polygon.MouseLeave += (s, e) =>
            {
                (canvas.Children[index] as Polygon).Opacity = Grids[index].Opacity = 1;
            };
            polygon.MouseLeftButtonDown += (s, e) =>
            {
                OnSelectedClass?.Invoke(bindObject);
            };
            DrawLengedGrid(index, bindObject, polygon.Fill, lengedStr);
            return polygon;
        }

        /// <summary>
        /// Builds a row with a 30 pixel colour swatch and an auto-width text column. It appends to
        /// Grids and the wrap panel, so it must be called in slice order.
        /// </summary>
        private Grid DrawLengedGrid<T>(int index, T bindObject, Brush brush, string lengedStr = null)
        {
            var grid = new Grid();
            grid.Margin = new Thickness(1);
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) });
            Grids.Add(grid);
            grid.MouseEnter += (s, e) =>
            {
                (canvas.Children[index] as Polygon).Opacity = grid.Opacity = 0.5;
            };
            grid.MouseLeave += (s, e) =>
            {
                (canvas.Children[index] as Polygon).Opacity = grid.Opacity = 1;
            };
            grid.MouseLeftButtonDown += (s, e) =>
            {
                OnSelectedClass?.Invoke(bindObject);
            };
            Grid g = new Grid() { Background = brush };
            grid.Children.Add(g);
            TextBlock tbk = new TextBlock()
            {
                Foreground = Brushes.Black,
                Text = string.IsNullOrEmpty(lengedStr) ? bindObject.ToString() : lengedStr,
                FontSize = 13,
                Margin = new Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center
            };
            tbk.SetValue(Grid.ColumnProperty, 1);
            grid.Children.Add(tbk);
            wrapPanelLenged.Children.Add(grid);
            return grid;
        }

        /// <summary>
        /// Opens a modal window with ten slices of 10 percent each, 100 percent in total. They are
        /// added before the window is shown, so they are only recorded and are drawn by a later
        /// ReDraw. Clicking a slice shows its key.
        /// </summary>
        static public void Test()
        {
            Window window = new Window() { Height = 300, Width = 400 };
            var pie = new PieChart();
            window.Content = pie;
            pie.AddClass("a", 10, "AAAAA");
            pie.AddClass("b", 10);
            pie.AddClass("c", 10);
            pie.AddClass("d", 10);
            pie.AddClass("1", 10);
            pie.AddClass("2", 10);
            pie.AddClass("3", 10);
            pie.AddClass("4", 10);
            pie.AddClass("5", 10);
            pie.AddClass("6", 10);

            window.Loaded += (s, e) =>
            {

            };
            pie.OnSelectedClass += (s) =>
            {
                MessageBox.Show(s.ToString());
            };
            window.ShowDialog();
        }
    }
}

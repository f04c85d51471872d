/*
 * Draws a 2D view of map coordinates onto a WPF canvas as dots, labels and lines. Initial sets up
 * the map-to-screen transform once from a point set and the canvas size, and turns MapShapeWidth
 * into a screen dot size. DrawPoint and DrawText do nothing until that has succeeded. ClearAll
 * empties the canvas and resets the flag, so Initial must run again before drawing. VisualAngle
 * chooses which axis labels are shown.
 */
using QuariLor;
using QuariLor.CoorConvert;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// DrawCanve.xaml 的交互逻辑
    /// </summary>
    public partial class DrawCanve : UserControl
    {
       
        public ScreenMapParmeties ScreenMapParmeties { get { return screenMapParmeties; } }

        readonly private ScreenMapParmeties screenMapParmeties = new ScreenMapParmeties(120);
        /// <summary>
        /// True once screenMapParmeties has been set up from a point set. While it is true, Initial
        /// ignores new points until ClearAll resets it.
        /// </summary>
        bool haveInitial = false;

        private VisualAngle visualAngle;
        /// <summary>
        /// Dot diameter in map units, turned into ScreenShapeWidth by Initial. Changing it later
        /// has no effect until the next initialization.
        /// </summary>
        public double MapShapeWidth { get; set; } = 0.1;
        public DrawCanve()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 绘制的点形状的屏幕尺寸
        /// </summary>
        public double ScreenShapeWidth { get; set; }

        /// <summary>
        /// Setting the view angle relabels the axes. NE shows E across and N up. ZE shows E
        /// and Z. ZN shows N and Z. Any other value keeps the old labels.
        /// </summary>
        public VisualAngle VisualAngle 
        {
            get { return visualAngle; }
            set 
            { 
                visualAngle = value;
                switch (VisualAngle)
                {
                    case VisualAngle.NE:
                        YAxisText = "N";
                        XAxisText = "E";
                        break;
                    case VisualAngle.ZE:
                        YAxisText = "Z";
                        XAxisText = "E";
                        break;
                    case VisualAngle.ZN:
                        YAxisText = "Z";
                        XAxisText = "N";
                        break;
                    default:
                        break;
                }
            }
        }
        public string XAxisText
        {
            get { return txt_X.Text; }
            set { txt_X.Text = value; }
        }
        public string YAxisText
        {
            get { return txt_Y.Text; }
            set { txt_Y.Text = value; }
        }


        /// <summary>
        /// 保存/显示输入的坐标范围
        /// </summary>
        /// <param name="sps"></param>
        public bool Initial(List<XY> sps)
        {
            // A hidden control may not have a measured ActualWidth or ActualHeight. It reports
            // failure and leaves haveInitial false so a later call can retry.
            if (!IsVisible)
                return false;
            // Copies each point into a new XY and exposes the list as IXY for
            // ScreenMapParmeties.Initial.
            List<IXY> spsIXy = sps.Select(s => new XY { X = s.X, Y = s.Y }).ToList<IXY>();
            if(!haveInitial)
            {
                // If setup returns false, the flag stays false and ScreenShapeWidth is still
                // recomputed; the next call tries again.
                haveInitial= screenMapParmeties.Initial(spsIXy, canv.ActualWidth, canv.ActualHeight,0);

                ScreenShapeWidth = screenMapParmeties.GetScreenLenght(MapShapeWidth);
            }
            return haveInitial;
        }
        /// <summary>
        /// 清除绘制
        /// </summary>
        public void ClearAll()
        {
            // Resetting the flag is what lets the next Initial rebuild the transform for new data.
            haveInitial = false;
            canv.Children.Clear();
        }
        /// <summary>
        /// 在指定位置绘制一个图形
        /// 此图形的大小在控件初始化时已按照比例尺进行了换算
        /// </summary>
        /// <param name="MapX"></param>
        /// <param name="MapY"></param>
        /// <param name="brush"></param>

        public void DrawPoint(double MapX,double MapY,System.Windows.Media.Brush brush)
        {
            if(!haveInitial)
                return;
            double[] ssp = screenMapParmeties.GetScreenPoint(MapX, MapY);
            XY p = new XY(ssp[0], ssp[1]);
            Ellipse e = new Ellipse() { Height = ScreenShapeWidth, Width = ScreenShapeWidth, Fill = brush };
            var left = ssp[0]; var top = ssp[1];
            // The ellipse is centred on the point by moving its top-left corner back half a width.
            // A screen point (100, 50) with ScreenShapeWidth 6 gives Left 97 and Top 47.
            left -= e.Width / 2;
            top -= e.Height / 2;

            e.SetValue(Canvas.LeftProperty, left);
            e.SetValue(Canvas.TopProperty, top);
            canv.Children.Add(e);
        }
        /// <summary>
        ///在指定位置绘制一个文字
        /// </summary>
        /// <param name="brush"></param>
        public void DrawText(double MapX, double MapY, string text, System.Windows.Media.Brush brush)
        {
            if (!haveInitial)
                return;
            double[] ssp = screenMapParmeties.GetScreenPoint(MapX, MapY);
 
            var tb = new System.Windows.Controls.TextBlock() {  FontSize=14, Foreground = brush };
            tb.Text = text;
            // Unlike DrawPoint, the text's top-left corner sits on the point; it is not centred.
            var left = ssp[0]; var top = ssp[1];
        
            tb.SetValue(Canvas.LeftProperty, left);
            tb.SetValue(Canvas.TopProperty, top);
            canv.Children.Add(tb);
        }
        /// <summary>
        /// 在指定位置绘制一条线
        /// </summary>
        /// <param name="MapX1"></param>
        /// <param name="MapY1"></param>
        /// <param name="MapX2"></param>
        /// <param name="MapY2"></param>
        /// <param name="brush"></param>
        public void DrawLine(double MapX1, double MapY1, double MapX2, double MapY2, System.Windows.Media.Brush brush)
        {
            // Both ends use the current transform, so lines match dots and text drawn at the same
            // map coordinates.
            double[] ssp1 = screenMapParmeties.GetScreenPoint(MapX1, MapY1);
            double[] ssp2 = screenMapParmeties.GetScreenPoint(MapX2, MapY2);
            var line = new Line() { X1 = ssp1[0], Y1 = ssp1[1], X2 = ssp2[0], Y2 = ssp2[1], StrokeThickness = 1.0, Stroke = brush };
            canv.Children.Add(line);
        }
    }
}

/*
 * Shows cycle points in an embedded CAD editor. The Loaded handler labels each point with the sign
 * of Ac_dZ and its name, then draws contour lines from a surface fitted over E, N and Ac_dZ, and
 * zooms to fit. The constructor hosts the editor and attaches that handler. SetPitcture instead
 * renders a heat-map bitmap to a JPEG in a temp folder and inserts it as a scaled picture.
 */
using MyUiLibrary.WPF;
using AlveTix.Image;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using System.Windows.Forms;
using System.IO;
using TraverseMxCadEditor;
using QuariLor;
using QuariLor.CoorConvert;
using System.Linq.Expressions;
using MathNet.Numerics.Random;
using QuariLor.SurfaceFitting;
using QuariLor.Geometry;
using System.Drawing;

namespace TMOS_DATA.Page.CycVerView
{
    /// <summary>
    /// Frm_VerHeatMapCad.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_VerHeatMapCad : Window
    {
        List<Cyc> Dt;
        Frm_CadEditor render { get; set; }
        double EffecRadius = 8;

        double pictureWidth=0;

        bool haveDrawPoint = false;

        double PointSize = 2;

        public Frm_VerHeatMapCad(List<Cyc> dt,double effecRadius)
        {
            EffecRadius = effecRadius;
            Dt = dt;
            InitializeComponent();
            this.SetRenderMode();

            render = new Frm_CadEditor();
            // A WinForms Form must be non-top-level before it can be added as a child control of a
            // WindowsFormsHost.
            render.TopLevel = false;
            WindowsFormHost.Child = render;

            this.Loaded += Frm_VerHeatMapCad_Loaded;
        }

        public Frm_VerHeatMapCad()
        {
            // Leaves Dt and render null and attaches no Loaded handler.
            InitializeComponent();
        }

        void SetPitcture()
        {
            if (Dt.Count < 3)
                return;


            double windowWidth = this.ActualHeight;


            double windowHeight = this.ActualWidth;

            // The smaller of the window's two dimensions becomes the side of a square bitmap.
            var squareSide = windowWidth > windowHeight ? windowHeight : windowWidth;


            pictureWidth = squareSide;
            var mapData = TMOS_BLL.OperationBLL.HeatMapBLL.ConvertCycList(Dt, true);
            HeatMapHelper heat = new HeatMapHelper();
            heat.DrawPointName = true;
            heat.DrawPointPosition = true;
            ScreenMapParmeties para;

            var bitmap = heat.HeatMap(mapData, pictureWidth, pictureWidth, out para, EffecRadius);
            var folder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");
            var fileName = string.Format("{0}.jpg",Dt[0].TaskId);
            string savePath = System.IO.Path.Combine(folder, fileName);
            
            //防止路径重名覆盖
           while(File.Exists(savePath))
            {
               // Adds an increasing suffix until the name is free, so an existing image for the
               // same task is not overwritten.
               savePath= AlveTix.StringHelper.GetFileNameIncrease(savePath);
            }
           
          
            try
            {
                using (var fs = new FileStream(savePath, System.IO.FileMode.Create, FileAccess.Write))
                {
                    bitmap.Save(fs, System.Drawing.Imaging.ImageFormat.Jpeg);
                }
            }
            catch
            {
                // A failed save abandons the picture silently, and finally still disposes the
                // bitmap on both paths.
                return;
            }
            finally
            {
                bitmap.Dispose();
            }

            var screenlen = para.GetScreenLenght(1);

            // Converts pixel (0, pictureWidth), the image's lower-left corner, to drawing
            // coordinates as the insertion point. 1/screenlen scales pixels to drawing units.
            var point = para.GetMapPoint(0,pictureWidth);

            render.Editor.AddPicture(point[0],point[1], 1 / screenlen, 0, savePath);
        }


        void SetPitcture2()
        {

            var datas = Dt.Select(t => new XYZ(t.E,t.N,t.Ac_dZ)).ToList();
            var fitter = new TripleSurfaceFiitor();
            var res = fitter.GetSurfaceParmeter(datas.Select(t => new Coordinate(t)));

            if (!res.IsSuccess)
                return;

            var gc = new GridContourLines();
            gc.GetZValue =(x, y) => res.Content.GetZValue(x,y);
              gc.Inital(1, datas);


            var mxz = datas.Max(t=>t.Z);
            var mnz = datas.Min(t => t.Z);
            var chazhi = (mxz - mnz) / 4;

            // Draws one contour per integer level, from the truncated minimum up to just below the
            // maximum. For example, Z from -2.7 to 1.3 gives levels -2, -1, 0 and 1.
            for (int i = (int)mnz, k = 0; i < mxz;i++,k++)
            {
              var lines=  gc.GetLines(i);

                // Each level gets a random colour. Each channel comes from a fresh Random seeded
                // by a Guid, and Next(0, 255) yields 0 to 254.
                var draceColor = System.Drawing.Color.FromArgb(new Random(RandomSeed.Guid()).Next(0, 255),
                 new Random(RandomSeed.Guid()).Next(0, 255),
                 new Random(RandomSeed.Guid()).Next(0, 255));

                foreach(var l in lines)
                {
                      render.Editor.DrawLine(l.Item1.X, l.Item1.Y, l.Item2.X, l.Item2.Y,

                          draceColor,0.1);
                }

            }

       

        }

        private void Frm_VerHeatMapCad_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once. The flag stops the labels being drawn twice, but the
            // contours are drawn again on every call.
            if (!haveDrawPoint)
            {
                haveDrawPoint = true;
                PointSize = VectorTool.GetFittestPointSize(Dt.Select(t => new TraverseMxCadEditor.Point() { X = t.E, Y = t.N }).ToArray());
                render.Editor.SpWidth = PointSize;

                foreach (var t in Dt)
                {

                    // An Ac_dZ of zero or below shows "-". The sign sits half a point size below
                    // the point and the name one point size above it.
                    render.Editor.DrawText(t.E, t.N - PointSize / 2, t.Ac_dZ > 0 ? "+" : "-");

                    render.Editor.DrawText(t.E, t.N + PointSize , t.POINT_NAME);
                }

            }
           
            SetPitcture2();

           render.Editor.ZoomAll();
        }
    }
}

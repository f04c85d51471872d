/*
 * Renders the horizontal movement of study points as a heat map image in a WPF window. The
 * constructor that takes data stores the study points and PointDvd items and waits for Loaded. The
 * Loaded handler converts both lists to XY points through HeatMapBLL.ConvertList, draws a 480×480
 * bitmap with HeatMapHelper, converts it to a WPF image source and shows it in img_HorMovement.
 * The parameterless constructor attaches no Loaded handler, so it never draws an image.
 */
namespace TMOS_DATA.Page.ChView
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using MyUiLibrary;
    using MyUiLibrary.WPF;
    using AlveTix;
    using AlveTix.Image;
    using AlveTix.OtherModel;
    using QuariLor;
    using TMOS_BLL.Model;
    using TMOS_DAL.MODEL;

    /// <summary>
    /// Interaction logic for Frm_HorHeatMap.xaml
    /// </summary>
    public partial class Frm_HorHeatMap : Window
    {
        private readonly List<StudyPoint> studyPoints;
        private List<PointDvd> PointDvds = new List<PointDvd>();

        public Frm_HorHeatMap()
        {
            this.InitializeComponent();
            this.SetRenderMode();
        }
        public Frm_HorHeatMap(List<StudyPoint> studyPoints, IEnumerable<PointDvd> pointDvds)
        {
            this.studyPoints = studyPoints;
            this.PointDvds.AddRange(pointDvds);
            this.InitializeComponent();
            this.Loaded += this.Frm_HorHeatMap_Loaded;
        }
        private void Frm_HorHeatMap_Loaded(object sender, RoutedEventArgs e)
        {
            // With fewer than three PointDvd entries nothing is drawn and the image stays empty.
            if (PointDvds.Count < 3)
            {
                return;
            }
            var w = 480;
            var h = 480;
            List<XYPoint> xYs = TMOS_BLL.OperationBLL.HeatMapBLL.ConvertList(studyPoints, PointDvds, false);
            HeatMapHelper heatMapHelper = new HeatMapHelper();
            Bitmap bitmap= heatMapHelper.HeatMap(xYs, w, h,out var transFormParmeters);
            var img_HorMovement_Source =AlveTix.OtherModel.ImageSourceConveter.ChangeBitmapToBitmapSource(bitmap);
            // The GDI bitmap is released right after conversion, and only the converted source is
            // kept on the window.
            bitmap.Dispose();
            this.img_HorMovement.Source = img_HorMovement_Source;
        }
    }
}

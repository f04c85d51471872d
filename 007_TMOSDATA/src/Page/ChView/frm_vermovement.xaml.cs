using MyUiLibrary.WPF;
using AlveTix.Image;
using AlveTix.OtherModel;
using AlveTix.WPFSource;
using QuariLor;
using QuariLor.CoorConvert;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using static AlveTix.EnumModel.AlarmEnum;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Page.ChView
{
    /// <summary>
    /// VerHeatMap.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_VerHeatMap : System.Windows.Window
    {
        /// <summary>
        /// Point list handed to HeatMapBLL.ConvertList together with the selected vertical data
        /// when the window loads.
        /// </summary>
        private readonly List<StudyPoint> studyPoints;
        public Frm_VerHeatMap(List<StudyPoint> studyPoints, IEnumerable<PointDvd> pointDvds)
        {
            this.studyPoints = studyPoints;

            PointDvds.AddRange(pointDvds);
            InitializeComponent();
            this.SetRenderMode();
            this.Loaded += Frm_VerHeatMap_Loaded;
        }

        public Frm_VerHeatMap()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选择点的角速度数据
        /// </summary>
        private List<PointDvd> PointDvds = new List<PointDvd>();
        private void Frm_VerHeatMap_Loaded(object sender, RoutedEventArgs e)
        {
            // Fewer than three points leave the image empty; the heat map is only drawn from three
            // or more.
            if (PointDvds.Count < 3)
            {
                return;
            }
            double setHeight = ActualHeight;
            double setWidth = ActualWidth;

            // Use the shorter window side so the map stays square and fits either way; a 500 by
            // 400 window gives 400.
            double processedSide = setHeight > setWidth ? setWidth : setHeight;

            // Keep a 20-unit margin, so 400 becomes a 380 by 380 map.
            var setTheWidth = processedSide - 20;
            var setTheHeight = processedSide - 20;

            var PointElevations = HeatMapBLL.ConvertList(studyPoints, PointDvds, true);

            //绘制热图
            var heatMaphelper = new HeatMapHelper();
            System.Drawing.Bitmap BMP = heatMaphelper.HeatMap(PointElevations, setTheWidth, setTheHeight, out ScreenMapParmeties _transferParameters, 8);
            var Source = ImageSourceConveter.ChangeBitmapToBitmapSource(BMP);
            // The BitmapSource is already built from the bitmap here, so the GDI bitmap can be
            // released.
            BMP.Dispose();
            // Loaded runs on the UI thread, so Invoke runs the assignment at once.
            img_VerMovement.Dispatcher.Invoke(() =>
            {
                img_VerMovement.Source = Source;
            });
        }

    }
}

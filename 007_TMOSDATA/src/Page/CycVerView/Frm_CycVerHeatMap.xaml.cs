/*
 * Renders a list of Cyc records as a square heat map image inside a window. The data and effect
 * radius come from the constructor. The image is drawn when the window loads and again on each
 * mouse press on the grid. HeatMapBLL converts the records, HeatMapHelper draws a System.Drawing
 * bitmap, and that bitmap is converted to a WPF BitmapSource and then disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AlveTix.OtherModel;
using TMOS_BLL.OperationBLL;
using QuariLor;
using TMOS_DAL.MODEL;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Page.CycVerView
{
    /// <summary>
    /// Frm_CycVerHeatMap.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CycVerHeatMap : Window
    {
        List<Cyc> Dt;
        /// <summary>
        /// Passed to HeatMapHelper.HeatMap. The constructor with data replaces this 8 with its
        /// argument.
        /// </summary>
        double EffecRadius = 8;
        public Frm_CycVerHeatMap(List<Cyc> dt, double effecRadius)
        {
            this.EffecRadius= effecRadius;
            this.Dt = dt;
            this.InitializeComponent();
            this.SetRenderMode();
            this.Loaded += Frm_VerHeatMap_Loaded;
            this.SizeChanged += Frm_CycVerHeatMap_SizeChanged;
        }

        public Frm_CycVerHeatMap()
        {
            this.InitializeComponent();
        }

        private void Frm_CycVerHeatMap_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var h = this.ActualHeight;
            var w = this.ActualWidth;
            img_VerMovement.Height = w;
            img_VerMovement.Width = h;
        }

        private void Frm_VerHeatMap_Loaded(object sender, RoutedEventArgs e)
        {
            SetPitcture();
        }

        void SetPitcture()
        {
            // Fewer than three records leave the image unset. The side is the window's shorter
            // side minus 20, so a 600 by 800 window gives a 580 by 580 bitmap.
            if (Dt.Count < 3) return;
            var h = this.ActualHeight;
            var w = this.ActualWidth;

            var minl = h > w ? w : h;
            var height = minl - 20;
            var width = minl - 20;

            var list = HeatMapBLL.ConvertCycList(Dt,true);
            var original = new AlveTix.Image.HeatMapHelper();
            System.Drawing.Bitmap bitmap;
            bitmap = original.HeatMap(list, width, height, out QuariLor.CoorConvert.ScreenMapParmeties map,EffecRadius);
            BitmapSource bitmapSource = ImageSourceConveter.ChangeBitmapToBitmapSource(bitmap);
            // Disposed right after conversion; a null result leaves any earlier image unchanged.
            bitmap.Dispose();
            if (bitmapSource is null)
            {
                return;
            }
            this.img_VerMovement.Source = bitmapSource;

        }

        /// <summary>
        /// Any mouse button press redraws at the current window size.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetPitcture();
        }
    }
}

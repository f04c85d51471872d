/*
 * Dialog for editing the colour levels of a PlaneAnalysisBLL. Add builds a level from the colour
 * picker's RGB channels and delete removes the selected level, both through the BLL passed to the
 * constructor.
 */
using Microsoft.Win32;
using MyUiLibrary;
using MyUiLibrary.WPF;
using QuariLor;
using System.Windows;
using TMOS_BLL.DataBrowseBLL.PlaneAnalysis;

namespace TMOS_DATA.Frm.PlaneAnalysis
{
    /// <summary>
    /// Frm_PointToPlaneDisColorLevel.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_PointToPlaneDisColorLevel : Window
    {
        private PlaneAnalysisBLL bLL;

        public PlaneAnalysisBLL BLL
        {
            get { return bLL; }
            set { bLL = value; }
        }

        public Frm_PointToPlaneDisColorLevel(PlaneAnalysisBLL bLL)
        {
            this.BLL = bLL;
            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
        }

        public Frm_PointToPlaneDisColorLevel()
        {
            InitializeComponent();
        }

        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            BLL.DeleteSelectPlaneAlarmLevel();
        }

        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            // SelectedColor is nullable; with no colour chosen, the user is told so and nothing is
            // added.
            if (!this._colorPicker.SelectedColor.HasValue)
            {
                MessageBox.Show(FormatHelper.GetWord("MustSelectOneColor"));
                return;
            }

            // Only R, G and B are passed, so the picker's alpha channel is not kept.
            BLL.AddPlaneAlarmLevel(this._colorPicker.SelectedColor.Value.R,
                this._colorPicker.SelectedColor.Value.G,
                this._colorPicker.SelectedColor.Value.B);
        }
    }
}

/*
 * Confirmation dialog for adding a fixed coordinate base. It edits nothing in code itself and only
 * reports OK or Cancel through DialogResult, on a BLL it shares with the caller.
 */
using QuariLor;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL;

namespace TMOS_DATA.Frm.TaskCalSet
{
    /// <summary>
    /// 增加固化坐标基准
    /// </summary>
    public partial class Frm_AddFixCoordianteBase : Window
    {
        #region MV


        /// <summary>
        /// 业务逻辑层
        /// </summary>
        public TMOS_BLL.DataBrowseBLL.SetCycFixCoordBaseBLL BLL { get; set; }

        #endregion

        /// <summary>
        /// Frm_FixCoordinateBase passes its own BLL and, on a true result, calls AddCycFixCoordBase
        /// on that same object.
        /// </summary>
        public Frm_AddFixCoordianteBase(TMOS_BLL.DataBrowseBLL.SetCycFixCoordBaseBLL bLL)
        {
            this.BLL = bLL;
            InitializeComponent();
            //抗锯齿
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);

        }
        public Frm_AddFixCoordianteBase()
        {
            InitializeComponent();
        }





        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Returns true with no checks of its own; the caller performs the add after ShowDialog
            // returns.
            this.DialogResult = true;
        }
    }
}

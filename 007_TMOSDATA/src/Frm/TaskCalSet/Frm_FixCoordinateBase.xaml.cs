/*
 * Sets fixed coordinate bases per cycle through one SetCycFixCoordBaseBLL that holds the project
 * and task. The window listens to the BLL's message and progress events, showing messages in
 * msgbox and progress in a bar with a label. Adding goes through Frm_AddFixCoordianteBase on the
 * same BLL and then awaits AddCycFixCoordBase. Delete, update and selecting unset points are
 * single calls on the BLL.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL;

namespace TMOS_DATA.Frm.TaskCalSet
{
    /// <summary>
    /// 周期固化坐标设置
    /// </summary>
    public partial class Frm_FixCoordinateBase : Window
    {
        #region 属性

        /// <summary>
        /// 业务逻辑层
        /// </summary>
        public TMOS_BLL.DataBrowseBLL.SetCycFixCoordBaseBLL BLL { get; set; }

        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="fmosProject"></param>
        /// <param name="task"></param>
        public Frm_FixCoordinateBase(TMOS_DAL.MODEL.TMOSProject fmosProject, TMOS_DAL.MODEL.TMOSTask task)
        {
            // Project and task are set through the object initializer rather than constructor
            // arguments, and the subscriptions below cast the BLL to MsgBroadcaster.
            this.BLL = new TMOS_BLL.DataBrowseBLL.SetCycFixCoordBaseBLL() { TMOSProject = fmosProject, Task = task };

            InitializeComponent();
            //抗锯齿
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);

            (this.BLL as AlveTix.OtherModel.MsgBroadcaster).MsgBroadCastEvent += BLL_MsgBroadCastEvent;
            (this.BLL as AlveTix.OtherModel.MsgBroadcaster).DisProcess += BLL_DisProcess;
        }

        public Frm_FixCoordinateBase()
        {
            InitializeComponent();
        }

        #region 事件

        /// <summary>
        /// Marshals to the UI thread with Dispatcher.Invoke, so the BLL may report progress from
        /// any thread. The bar shows only a ratio strictly between 0 and 1. For example, max 10 and
        /// value 4 give 0.4 and a visible bar. Max 0 counts as 1, as does value equal to max, and
        /// both hide the bar, as does a value of 0.
        /// </summary>
        private void BLL_DisProcess(int max, int value, string DoingWhat)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.lab_ProcessTips.Text = DoingWhat;
                double progress = 1;
                if (max != 0)
                {
                    progress = ((double)value) / max;
                }

                if (progress > 0.0 && progress < 1.0)
                {
                    this.Process.Value = progress;
                    this.Process.Visibility = Visibility.Visible;
                }
                else
                {
                    //进度条隐藏
                    this.Process.Visibility = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// arg2 is not used, and the 10 is passed to msgbox.MessageShow as it stands.
        /// </summary>
        private void BLL_MsgBroadCastEvent(string arg1, object arg2)
        {
            msgbox.MessageShow(arg1, 10);
        }

        /// <summary>
        /// 添加
        /// </summary>
        private async void btn_Add_Click(object sender, RoutedEventArgs e)
        {

            // The dialog shares this BLL, so AddCycFixCoordBase runs only after the user confirms;
            // a cancel means this handler does nothing further.
            Frm_AddFixCoordianteBase frm = new Frm_AddFixCoordianteBase(this.BLL);
            if (frm.ShowDialog() == true)
            {
                //添加
                await this.BLL.AddCycFixCoordBase();
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            // Delete, update and select-unset call the BLL directly, with no confirmation step in
            // this window.
            this.BLL.Delete();
        }

        /// <summary>
        /// 修改
        /// </summary>
        private void btn_update_Click(object sender, RoutedEventArgs e)
        {
            this.BLL.UpdateAsync();
        }
        #endregion

        /// <summary>
        /// 选择未设置的点为测点或者控制点
        /// </summary>
        private void btn_SelectUnSet_Click(object sender, RoutedEventArgs e)
        {
            this.BLL.SelectUnSetedPoint();
        }
    }
}

/*
 * Runs a Student hypothesis test dialog in two modes, chosen by radio buttons: a
 * single-observation test that shows fixed captions, and a data mode that uses chosen cycles of
 * one point. The window owns one StudentUBLL built from the project and task, and it reads the
 * selection and results through the StudentTBLL members. Choosing the data mode opens
 * Frm_StudentUSelectedCyc on the same BLL object, so the cycles and point picked there feed both
 * the captions and GetDataAndSetProperties. OK calls IsDiffObv and shows one of four localized
 * result messages, chosen by that answer and by the mode.
 */
using QuariLor;
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm.HypothesisTest
{
    /// <summary>
    /// Frm_StudentU.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_StudentU : Window
    {
        #region 属性

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Tips
        {
            get
            {
                return QuariLor.FormatHelper.GetWord("StudentUTips");
            }
        }


        /// <summary>
        /// Backing field for BLL, set only by the project/task constructor, so it stays null when
        /// the window is made with the parameterless one.
        /// </summary>
        private TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentUBLL bLL;
        /// <summary>
        /// BLL层
        /// </summary>
        public TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentUBLL BLL
        {
            get
            {
                return bLL;
            }
            set
            {
                bLL = value;
            }
        }

        #endregion

        #region 构造
        public Frm_StudentU()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="proj">项目</param>
        /// <param name="task">形变监测点体系</param>
        public Frm_StudentU(TMOS_DAL.MODEL.TMOSProject proj, TMOS_DAL.MODEL.TMOSTask task)
        {
            // The BLL is created before InitializeComponent, so it is already set while the XAML
            // content is built, and the subscription below reads it as a MsgBroadcaster.
            this.BLL = new TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentUBLL(proj, task);

            InitializeComponent();

            //抗锯齿
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);

            //订阅消息
            (this.BLL as AlveTix.OtherModel.MsgBroadcaster).MsgBroadCastEvent += BLL_MsgBroadCastEvent;
        }

        /// <summary>
        /// Shows each message the BLL broadcasts in a plain modal box; the Sender argument is not
        /// used.
        /// </summary>
        private void BLL_MsgBroadCastEvent(string Msg, object Sender)
        {
            MessageBox.Show(Msg);
        }
        #endregion

        #region 事件
        /// <summary>
        /// 检验单个观测数据一致性
        /// </summary>
        private void rdb_Test_Checked(object sender, RoutedEventArgs e)
        {
            // Single-observation mode: the four labels get fixed localized captions, each followed
            // by a colon and a space, and the tip line gets the Tips text.
            this.lab_matrixMeanDistortionLevel.Text = QuariLor.FormatHelper.GetWord("SignificanceLevelOfMaternalMeanDistortion") + ": ";
            this.lab_SampleMean.Text = QuariLor.FormatHelper.GetWord("SampleMean") + ": ";
            this.lab_MatrixhypValue.Text = QuariLor.FormatHelper.GetWord("AssumptionValueOfMaternalMean") + ": ";
            this.lab_MatrixMeanError.Text = QuariLor.FormatHelper.GetWord("KnowMeanError") + ": ";
            this.lab_StudentUTips.Text = this.Tips;

        }

        /// <summary>
        /// 计算形变量的真值
        /// </summary>
        private void rdb_UseData_Checked(object sender, RoutedEventArgs e)
        {
            // The selection dialog gets this same BLL object, so the cycles and point it records
            // are read back below without copying.
            Frm_StudentUSelectedCyc frmCycSelect = new Frm_StudentUSelectedCyc(this.BLL);

            // Labels change only when the dialog returned true and a point is selected; on cancel
            // they keep their previous captions even though this radio button is now checked.
            if (frmCycSelect.ShowDialog() == true && (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedPoint != null)
            {

                //正在统计。。。
                this.lab_StudentUTips.Text = QuariLor.FormatHelper.GetWord("ExecutingStatistics") + "... ";
                //index周期点 首期点统计水平面（值），末期点统计水平面（值）
                this.lab_matrixMeanDistortionLevel.Text = QuariLor.FormatHelper.GetFormatString("SignificantLevelOfPeriodOfPointSDFormat", (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedCyc, ((this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedPoint as TMOS_BLL.PointId).POINT_NAME) + ": ";
                //周期一水平面 周期二水平面的值
                this.lab_SampleMean.Text = QuariLor.FormatHelper.GetFormatString("SdMeanOfPeriodOfPointFormat", (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedMinCyc, (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedMaxCyc, ((this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedPoint as TMOS_BLL.PointId).POINT_NAME) + ": ";

                //index周期点的值
                this.lab_MatrixhypValue.Text = QuariLor.FormatHelper.GetFormatString("SdMeanOfPeriodOfPointFormat", (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedCyc, ((this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedPoint as TMOS_BLL.PointId).POINT_NAME) + ": ";

                // After this last caption, GetDataAndSetProperties is called on the UI thread
                // while the tip line shows the executing word, and Tips is restored once it
                // returns.
                this.lab_MatrixMeanError.Text = QuariLor.FormatHelper.GetFormatString("SdMeanErrorOfPeriodOfPointFormat", (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedMinCyc, (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedMaxCyc, ((this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedPoint as TMOS_BLL.PointId).POINT_NAME) + ": ";

                //获取数据
                (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).GetDataAndSetProperties();
                //统计了。
                this.lab_StudentUTips.Text = this.Tips;
            }
        }

        /// <summary>
        /// 窗口加载后
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting IsChecked raises the radio button's Checked event, so the window always
            // opens in single-observation mode.
            this.rdb_Test.IsChecked = true;
        }
        #endregion

        /// <summary>
        /// 确定
        /// </summary>
        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // IsDiffObv picks the outer branch, and inside each branch the rdb_Test state picks
            // between the single-observation message and the cycle/point message.
            if ((this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).IsDiffObv())
            {
                //检验一致性
                if (this.rdb_Test.IsChecked == true)
                {
                    MessageBox.Show(QuariLor.FormatHelper.GetWord("StudentTTestResultTips1"));
                }
                else
                {
                    // The point name falls back to an empty string when no point was selected, for
                    // example after the cycle dialog was cancelled, so the format call still gets
                    // all its arguments.
                    MessageBox.Show(QuariLor.FormatHelper.GetFormatString("StudentTTestResultFormat1",
                        (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedCyc,
                        (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedPoint != null ? ((this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedPoint as TMOS_BLL.PointId).POINT_NAME : ""));
                }
            }
            else
            {
                //验定合格 
                if (this.rdb_Test.IsChecked == true)
                {
                    // The second argument is 100 minus a, so an a of 5 is shown as 95.
                    MessageBox.Show(QuariLor.FormatHelper.GetFormatString("StudentTTestResultFormat2", (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).HypValue, 100 - (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).a));
                }
                else
                {
                    // Uses the same point-name fallback as above, and the last argument is again
                    // 100 minus a.
                    MessageBox.Show(QuariLor.FormatHelper.GetFormatString("StudentTTestResultFormat3", (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedCyc,
                        (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedPoint != null ? ((this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).SelectedPoint as TMOS_BLL.PointId).POINT_NAME : "",
                        100 - (this.BLL as TMOS_BLL.DataBrowseBLL.HypothesisTest.StudentTBLL).a));
                }
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return false to the
            // caller.
            this.DialogResult = false;
        }

    }
}

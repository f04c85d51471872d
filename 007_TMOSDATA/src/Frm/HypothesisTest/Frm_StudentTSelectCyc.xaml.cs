/*
 * Confirmation dialog for the Student t cycle and point selection, working directly on the
 * StudentTBLL it is given.
 */
using System.Windows;
using TMOS_BLL.DataBrowseBLL.HypothesisTest;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Frm.HypothesisTest
{
    /// <summary>
    /// Frm_StudentTSelectCyc.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_StudentTSelectCyc : Window
    {
        StudentTBLL bLL;
        public StudentTBLL BLL { get { return bLL; } set { bLL = value; } }

        //显示窗口
        public Frm_StudentTSelectCyc()
        {
            InitializeComponent();

        }
        public Frm_StudentTSelectCyc(StudentTBLL bLL)
        {
            BLL = bLL;
            InitializeComponent();
            this.SetRenderMode();

        }
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog either way. It is true only for a range wider
            // than one cycle that also has a point: min 3 and max 5 gives 2 and returns true,
            // while max 4 gives 1 and returns false.
            this.DialogResult = (BLL.SelectedMaxCyc - BLL.SelectedMinCyc > 1 && BLL.SelectedPoint != null);
        }
    }
}

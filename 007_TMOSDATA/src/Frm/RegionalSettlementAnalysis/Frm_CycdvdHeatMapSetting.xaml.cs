/*
 * A modal dialog for picking one cycle number up to a given maximum. MaxCyc and SelectedCyc1 raise
 * PropertyChanged so that controls bound to them follow changes. The constructor selects the last
 * cycle by default. The caller can read SelectedCyc1 once OK has set DialogResult to true.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm.RegionalSettlementAnalysis
{
    /// <summary>
    /// Frm_CycdvdHeatMapSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CycdvdHeatMapSetting : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The field is static, so one value is shared by every instance and stays the same between
        /// openings. VerMode's setter raises no PropertyChanged.
        /// </summary>
        private static int verMode = 0;
        public int VerMode
        {
            get { return verMode; }
            set { verMode = value; }
        }
        private int maxCyc = 1;
        public int MaxCyc
        {
            get { return maxCyc; }
            set { maxCyc = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("MaxCyc")); }
        }

        private int selectedCyc1 = 1;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public int SelectedCyc1
        {
            get { return selectedCyc1; }
            set { selectedCyc1 = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedCyc1")); }
        }

        public Frm_CycdvdHeatMapSetting(int maxC, string label1 = null)
        {
            // Both values are set before InitializeComponent, so controls created there start from
            // them. For example, maxC 50 gives MaxCyc 50 and a preselected cycle of 50, the last
            // one.
            this.MaxCyc = maxC;
            this.SelectedCyc1 = maxC;
            this.InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            // The label text from XAML is replaced only when a non-empty label1 is passed.
            if (!string.IsNullOrEmpty(label1))
            {
                this.lab_SelectCyc.Text = label1;
            }
        }
        public Frm_CycdvdHeatMapSetting()
        {
            this.InitializeComponent();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}

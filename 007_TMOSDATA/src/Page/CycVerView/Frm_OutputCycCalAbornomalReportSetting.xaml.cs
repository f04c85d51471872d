/*
 * Dialog that collects two cycle selections and a threshold choice for an abnormal-cycle report,
 * read by the caller once ShowDialog returns. The sized constructor sets the upper bound and
 * preselects the two newest cycles. The threshold and its on/off flag live in static fields, so a
 * value set in one instance is seen by every later instance in the process. OK and Cancel only set
 * DialogResult, which closes the window with true or false.
 */
using MyUiLibrary.WPF;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Page.CycVerView
{
    /// <summary>
    /// Frm_OutputCycCalAbornomalReportSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_OutputCycCalAbornomalReportSetting : Window, INotifyPropertyChanged
    {
        private int maxCyc = 1;

        public int MaxCyc
        {
            get { return maxCyc; }
            // MaxCyc, SelectedCyc1 and SelectedCyc2 all raise PropertyChanged on set so bound
            // controls refresh.
            set { maxCyc = value;OnPropertyChanged();
            
            }
        }

        private int selectedCyc1 = 1;

        public int SelectedCyc1
        {
            get { return selectedCyc1; }
            set { selectedCyc1 = value; OnPropertyChanged();

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private int selectedCyc2 = 1;

        public int SelectedCyc2
        {
            get { return selectedCyc2; }
            set
            {
                selectedCyc2 = value; OnPropertyChanged();

            } }

        public Frm_OutputCycCalAbornomalReportSetting(int maxC)
        {
            MaxCyc = maxC;
            // For example, maxC = 5 gives cycles 4 and 5. With maxC = 1 the first selection
            // becomes 0.
            SelectedCyc1 =maxC-1;
            SelectedCyc2 = maxC;
            InitializeComponent();
            this.SetRenderMode();
        }

        public Frm_OutputCycCalAbornomalReportSetting()
        {
            InitializeComponent();
        }

        static double threshold = 1.0;

        public  double Threshold
        {
            get { return threshold; }
            // No change notification is raised here, so bound controls are not told when code
            // changes the static value.
            set { threshold = value; }
        }

        static bool isUseSelfDefineThreshold = true;

        public  bool IsUseSelfDefineThreshold
        {
            get { return isUseSelfDefineThreshold; }
            set { isUseSelfDefineThreshold = value; }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

/*
 * Dialog for picking two cycle numbers up to MaxCyc. It raises PropertyChanged on every set, even
 * when the value is unchanged, so the caller can watch all three values. The fields start at 1.
 * The main constructor preselects the last two cycles and can replace either caption. The caller
 * learns the choice from DialogResult and then reads SelectedCyc1 and SelectedCyc2.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Frm_SelectTwoCyc.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SelectTwoCyc : Window, System.ComponentModel.INotifyPropertyChanged
    {
        public int MaxCyc
        {
            get => maxCyc;
            set
            {
                maxCyc = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("MaxCyc"));
            }
        }
        public int SelectedCyc1 { get => selectedCyc1;
            set
            {
                selectedCyc1 = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedCyc1"));
            } }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public int SelectedCyc2
        {
            get => selectedCyc2;
            set
            {
                selectedCyc2 = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedCyc2"));
            }
        }

        private int maxCyc = 1;
        private int selectedCyc1 = 1;
        private int selectedCyc2 = 1;

        public Frm_SelectTwoCyc(int maxC, string label1=null,string label2=null)
        {
            MaxCyc = maxC;
            // Preselects the two latest cycles: maxC 5 gives 4 and 5, while maxC 1 gives 0 and 1.
            SelectedCyc1 = maxC-1;
            SelectedCyc2 = maxC;
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            // A null or empty label keeps the caption defined in the XAML.
            if (!string.IsNullOrEmpty(label1))
            {
                lab_SelectCyc1.Text = label1;
            }
            if(!string.IsNullOrEmpty(label2))
            {
                lab_SelectCyc2.Text = label2;
            }
        }
        /// <summary>
        /// Skips SetRenderMode and leaves all values at 1.
        /// </summary>
        public Frm_SelectTwoCyc()
        {
            InitializeComponent();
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

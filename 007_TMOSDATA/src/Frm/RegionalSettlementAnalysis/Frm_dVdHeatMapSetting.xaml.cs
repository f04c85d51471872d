/*
 * A modal dialog for a dVd heat map that collects two cycle numbers, an upper cycle bound and an
 * effect radius. Every value except IsEnableSetEffectRadius is kept in a static field, so the
 * choices from one opening reappear the next time the dialog is created. Each setter raises
 * PropertyChanged for controls bound to it. The caller can read the values after OK sets
 * DialogResult to true.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm.RegionalSettlementAnalysis
{
    /// <summary>
    /// Frm_dVdHeatMapSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_dVdHeatMapSetting : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// This is an instance field, unlike the static ones below, so every new window starts with
        /// it set to true.
        /// </summary>
        private bool isEnableSetEffectRadius = true;
        /// <summary>
        /// 是否可设置影响半径
        /// </summary>
        public bool IsEnableSetEffectRadius
        {
            get { return isEnableSetEffectRadius; }
            set { isEnableSetEffectRadius = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("IsEnableSetEffectRadius")); }
        }
        /// <summary>
        /// The default radius is 8.0. Because the field is static, a radius changed in one window
        /// carries over to later windows.
        /// </summary>
        private static double effectRadius = 8.0;
        /// <summary>
        /// 影响半径
        /// </summary>
        public double EffectRadius
        {
            get { return effectRadius; }
            set { effectRadius = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("EffectRadius")); }
        }
        /// <summary>
        /// The static field lets the constructor tell whether the cycle count has changed since the
        /// last opening.
        /// </summary>
        private static int maxCyc = 1;
        public int MaxCyc
        {
            get { return maxCyc; }
            set { maxCyc = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("MaxCyc")); }
        }

        private static int selectedCyc1 = 1;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public int SelectedCyc1
        {
            get { return selectedCyc1; }
            set { selectedCyc1 = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedCyc1")); }
        }

        private static int selectedCyc2 = 1;
        public int SelectedCyc2
        {
            get { return selectedCyc2; }
            set { selectedCyc2 = value; PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("SelectedCyc2")); }
        }

        /// <summary>
        /// This constructor does not touch the static fields, so it shows whatever values were
        /// stored last.
        /// </summary>
        public Frm_dVdHeatMapSetting()
        {
            this.InitializeComponent();
        }
        public Frm_dVdHeatMapSetting(int maxC, string label1 = null, string label2 = null)
        {
            // The selections reset to the last two cycles only when the maximum changes. For
            // example, the first opening with maxC 100 changes MaxCyc from 1 to 100, SelectedCyc1
            // to 99 and SelectedCyc2 to 100. Opening again with 100 keeps the user's previous
            // picks. A first opening with maxC 1 leaves both selections at 1.
            if (maxC != this.MaxCyc)
            {
                this.MaxCyc = maxC;
                this.SelectedCyc1 = maxC - 1;
                this.SelectedCyc2 = maxC;
            }
            this.InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            // The XAML label texts are replaced only by non-empty arguments.
            if (!string.IsNullOrEmpty(label1))
            {
                this.lab_SelectCyc1.Text = label1;
            }
            if (!string.IsNullOrEmpty(label2))
            {
                this.lab_SelectCyc2.Text = label2;
            }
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

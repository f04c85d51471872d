/*
 * Holds the column and row counts for automatic fit grouping and returns whether the user
 * confirmed them. The values live in static fields, so they are shared by every instance of the
 * dialog and stay the same between openings. The setters raise PropertyChanged so that bound
 * controls refresh.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm.RegionalSettlementAnalysis
{
    /// <summary>
    /// Frm_AutoSetFitGroupSetting.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AutoSetFitGroupSetting : Window, System.ComponentModel.INotifyPropertyChanged
    {
        public Frm_AutoSetFitGroupSetting()
        {
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }

        /// <summary>
        /// Static backing field that starts at 5. A new dialog shows the last value set in any
        /// instance, but PropertyChanged fires only on the instance whose setter ran.
        /// </summary>
        private static int columnCount=5;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public int ColumnCount
        {
            get { return columnCount; }
            set
            {
                columnCount = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(ColumnCount)));
            }
        }

        private static int rowCount=5;
        public int RowCount
        {
            get { return rowCount; }
            set
            {
                rowCount = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(RowCount)));
            }
        }

        /// <summary>
        /// Setting DialogResult on a dialog opened with ShowDialog closes it and makes ShowDialog
        /// return that value.
        /// </summary>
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

/*
 * Shows a cycle's data table in a grid, lets callers switch groups of columns on and off, and
 * reads back the selected rows. Assigning ItemSource swaps the grid's view on the UI thread.
 * GetSelectedDataRows maps the grid's selection back to rows of that table. Each Show property
 * pairs a backing flag with the visibility of its columns and raises PropertyChanged so bound
 * controls follow.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Controls;
using System.Windows;
using TMOS_BLL;

namespace TMOS_DATA.Page.CycView
{
    /// <summary>
    /// CycTable.xaml 的交互逻辑
    /// </summary>
    public partial class CycTable : UserControl, INotifyPropertyChanged
    {
        public CycTable()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选择的数据行
        /// </summary>
        /// <returns></returns>
        public List<DataRow> GetSelectedDataRows()
        {

            // Walks the selection in its current order. Each item is expected to be a DataRowView
            // because the grid is fed a DataView, and its Row is the row in the source table. An
            // empty selection gives an empty list.
            List<DataRow> tb_dr = new List<DataRow>();
            for (var i = 0; i < dg.SelectedItems.Count; i++)
            {
                DataRowView drv = dg.SelectedItems[i] as DataRowView;
                tb_dr.Add(drv.Row);
            }
            return tb_dr;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name, which must match the property's name for
        /// bindings to refresh.
        /// </summary>
        private void risPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public bool ShowAcc
        {
            get { return showAcc; }
            set
            {
                showAcc = value;
                // Both acceleration columns share one flag, so they are shown or hidden together;
                // the other Show properties follow the same pattern for their own column groups.
                dgc_xyAcc.Visibility = dgc_zAcc.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                risPropertyChanged("ShowAcc");
            }
        }

        public bool ShowNEZ
        {
            get { return showNEZ; }
            set
            {
                showNEZ = value;
                dgc_N.Visibility = dgc_E.Visibility = dgc_Z.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                risPropertyChanged("ShowNEZ");
            }
        }

        public bool ShowSpd
        {
            get { return showSpd; }
            set
            {
                showSpd = value;
                dgc_spdN.Visibility = dgc_spdE.Visibility = dgc_spdZ.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                risPropertyChanged("ShowSpd");
            }
        }

        public bool ShowAvgValue
        {
            get { return showAvgValue; }
            set
            {
                showAvgValue = value;
                dgc_AvgSd.Visibility = dgc_AvgHar.Visibility = dgc_AvgVar.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                risPropertyChanged("ShowAvgValue");
            }
        }


        private DataTable itemSource;

        public DataTable ItemSource
        {
            get { return itemSource; }
            set
            {
                // A null table, or the same instance already held, is ignored, so reassigning the
                // current table does not rebuild the grid.
                if (value != null && !value.Equals(itemSource))
                {
                    itemSource = value;
                    // Invoke runs the swap on the grid's dispatcher thread and blocks until it
                    // finishes, so the setter can be called from a background thread.
                    this.Dispatcher.Invoke(() =>
                    {

                        dg.ItemsSource = null;//清空一下
                        dg.ItemsSource = itemSource.AsDataView();
                    });
                }

            }
        }

        /// <summary>
        /// The getters report these values until a setter runs; only the setters change column
        /// visibility.
        /// </summary>
        private bool showAcc = false;
        private bool showNEZ = true;
        private bool showSpd = true;
        private bool showAvgValue = false;
    }
}

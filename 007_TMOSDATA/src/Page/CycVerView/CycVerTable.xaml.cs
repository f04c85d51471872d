/*
 * Shows a DataTable in a WPF data grid and lets the owner hide two groups of three columns each.
 * Assigning a new table to ItemSource rebinds the grid on the UI thread. Displaythis and Displayac
 * store their flag and set the visibility of their three columns at once.
 */
using QuariLor;
using System.Data;
using System.Windows.Controls;
using TMOS_DAL;

namespace TMOS_DATA.Page.CycVerView
{
    /// <summary>
    /// CycVerTable.xaml 的交互逻辑
    /// </summary>
    public partial class CycVerTable : UserControl
    {

        private bool displaythis = true;
        public bool Displaythis
        {
            get { return displaythis; }
            set
            {
                displaythis = value;
                dgc_thisdN.Visibility = dgc_thisdE.Visibility = dgc_thisdZ.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }

        private bool displayac = true;
        public bool Displayac
        {
            get { return displayac; }
            set
            {
                displayac = value;
                dgc_AcdN.Visibility = dgc_AcdE.Visibility = dgc_AcdZ.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
        }
        DataTable itemSource;

        public DataTable ItemSource
        {
            get { return itemSource; }
            set
            {
                // A null value or the same table instance is ignored, so reassigning the current
                // table does not rebind. DataTable keeps reference equality here, so edits made
                // inside that table must show through the existing view.
                if (value != null && !value.Equals(itemSource))
                {
                    itemSource = value;

                    this.Dispatcher.Invoke(() =>
                    {
                        // Clearing ItemsSource first detaches the old view before the new DataView
                        // is bound.
                        dg.ItemsSource = null;
                        dg.ItemsSource = itemSource.AsDataView();
                    });
                }
            }
        }

        public CycVerTable()
        {
            InitializeComponent();
        }



    }
}

/*
 * Shows a list of base period change records in a read-only grid. The caller fetches the records
 * and passes them in through the constructor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TMOS_BLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.SetCycBase
{
    /// <summary>
    /// Frm_CycBaseChangedRecord.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_CycBaseChangedRecord : Window
    {
        public Frm_CycBaseChangedRecord()
        {
            InitializeComponent();
        }

        public Frm_CycBaseChangedRecord(List<CycBaseChangedRecord> records)
        {
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            dg_records.ItemsSource = records;
        }
    }
}

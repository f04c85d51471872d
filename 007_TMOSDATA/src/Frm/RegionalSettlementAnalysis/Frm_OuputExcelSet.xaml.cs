/*
 * A dialog that chooses which properties go into an Excel export. It moves the selected Property
 * between the BLL's OutputProperties and NoOutputProperties collections, so the BLL itself holds
 * the result. OK and Cancel only set DialogResult.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL;

namespace TMOS_DATA.Frm.RegionalSettlementAnalysis
{
    /// <summary>
    /// Frm_OuputExcelSet.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_OuputExcelSet : Window
    {
        public RegionalSettlementAnalysisBLL BLL { get; set; }
        public Frm_OuputExcelSet(RegionalSettlementAnalysisBLL bLL)
        {
            BLL = bLL;
            this.InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        /// <summary>
        /// This constructor leaves BLL null and skips the render-mode call.
        /// </summary>
        public Frm_OuputExcelSet()
        {
            this.InitializeComponent();
        }

        private void btn_AddProperty_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no property is selected in the not-exported list. The item is
            // added to the output list before it is removed from the other list, so it is never
            // absent from both.
            if (BLL.SelectNoOutputProperty != null)
            {
                Property p = BLL.SelectNoOutputProperty;
                BLL.OutputProperties.Add(p);
                BLL.NoOutputProperties.Remove(p);
            }
        }

        private void btn_ReProperty_Click(object sender, RoutedEventArgs e)
        {
            // This mirrors the add handler: a selected exported property moves back to the
            // not-exported list, and nothing happens when the selection is null.
            if (BLL.SelectOutputPorperty != null)
            {
                Property p = BLL.SelectOutputPorperty;
                BLL.OutputProperties.Remove(p);
                BLL.NoOutputProperties.Add(p);
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}

/*
 * A user control that lists cycles from a SelectCycBLL: the BLL pushes new item lists through
 * OnItemsChanged, which rebinds the list, and the select-all button delegates to the BLL.
 */
using QuariLor;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TMOS_BLL.Model.ViewModel;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// 选择期方法
    /// </summary>
    public partial class SelectCyc : UserControl
    {
        public SelectCycBLL BLL { get; set; } = new SelectCycBLL();
       
        public SelectCyc()
        {
            InitializeComponent();
            // Assigning the callback replaces any handler set earlier on this BLL.
            BLL.OnItemsChanged = ItemChanged;
        }

        private void ItemChanged(List<SelectedCyc> items)
        {
            // Invoke runs the rebinding on the control's UI thread and blocks the caller until it
            // finishes, so the callback may be raised from any thread.
            this.Dispatcher.Invoke(() => 
            {
                list.ItemsSource = items;
            });
        }

        private void btn_selectAll_Click(object sender, RoutedEventArgs e)
        {
            BLL.SelectAll();
        }
    }
}

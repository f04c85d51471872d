/*
 * User control over a DataSummyBLL: a toolbar of buttons above a Windows Forms grid hosted in WPF.
 * The grid is filled only when the BLL raises PropertyChanged for SummyList. Every button reads
 * the selected rows as sorted, distinct cycle numbers and then awaits a BLL method.
 */
using QuariLor;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DATA.Ctrl;
using static TMOS_DATA.Page.PageControls;

namespace TMOS_DATA.Page.SumeryView
{
    /// <summary>
    /// 统计视图：one row per cycle of DataSummyBLL.SummyList (stations, points, control points,
    /// time…) in a DevGridView; the selected cycles can be deleted or combined, and the cycle
    /// numbers arranged again from the first selected one.
    /// </summary>
    public class SumeryView : UserControl
    {
        public DataSummyBLL BLL { get; }

        private readonly DevGridView gridView = new DevGridView { TopLevel = false };

        public SumeryView(DataSummyBLL bll)
        {
            BLL = bll;
            // Nothing is drawn until the first SummyList notification; after that, each new list
            // redraws the grid.
            BLL.PropertyChanged += BLL_PropertyChanged;

            var tools = new WrapPanel { Margin = new Thickness(2) };
            var refresh = WordButton("ReSummy");
            refresh.Click += (s, e) => BLL.ReSummy();
            var deleteCp = new CheckBox { Content = FormatHelper.GetWord("DeleteCycWhileCpCountNotEnought"), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
            // The BLL flag is copied from the box on every click. The box starts unchecked
            // whatever the BLL holds.
            deleteCp.Click += (s, e) => BLL.DeleteCycWhileCpCountNotEnought = deleteCp.IsChecked == true;
            var delete = WordButton("DeleteCyc");
            delete.Click += async (s, e) =>
            {
                var cycs = selectedCycs();
                // With no rows selected, deletion still goes ahead when the control-point flag is
                // set, and then relies on that rule alone.
                if (cycs.Length == 0 && !BLL.DeleteCycWhileCpCountNotEnought)
                    return;
                if (MessageBox.Show(FormatHelper.GetWord("ConfirmDelete"), FormatHelper.GetWord("Tips"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    return;
                // The specific-cycle list is refilled on every delete. DeleteSpecificCyc is true
                // only when cycles were picked.
                BLL.DeleteSpecificCycs.Clear();
                BLL.DeleteSpecificCycs.AddRange(cycs);
                BLL.DeleteSpecificCyc = cycs.Length > 0;
                await BLL.DeleteCyc();
            };
            var combine = WordButton("CombineCyc");
            combine.Click += async (s, e) =>
            {
                var cycs = selectedCycs();
                // Combining needs at least two distinct cycles; one or none does nothing.
                if (cycs.Length > 1)
                    await BLL.CombineCycData(cycs.ToList());
            };
            var arrange = WordButton("ArrangementCycIndex");
            arrange.Click += async (s, e) =>
            {
                var cycs = selectedCycs();
                // Renumbering starts at the smallest selected cycle, or at 1 when nothing is
                // selected. For example, selecting cycles 7 and 4 passes 4.
                await BLL.ArrangementCycIndex(cycs.Length > 0 ? cycs.Min() : 1);
            };
            tools.Children.Add(refresh);
            tools.Children.Add(deleteCp);
            tools.Children.Add(delete);
            tools.Children.Add(combine);
            tools.Children.Add(arrange);

            var host = new WindowsFormsHost { Child = gridView };
            var panel = new DockPanel();
            DockPanel.SetDock(tools, Dock.Top);
            panel.Children.Add(tools);
            panel.Children.Add(host);
            Content = panel;
            gridView.Show();
        }

        private void BLL_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DataSummyBLL.SummyList))
                gridView.DisplayDt(BLL.SummyList, null, DataSummyBLL.SummyDisplayColumns);
        }

        /// <summary>
        /// 选中行的周期号
        /// </summary>
        private int[] selectedCycs()
        {
            // Several rows of the same cycle collapse to one number. For example, rows of cycles
            // 3, 1 and 3 give [1, 3].
            return gridView.GetSelectedDataRows().Select(r => System.Convert.ToInt32(r["CYC"])).Distinct().OrderBy(c => c).ToArray();
        }
    }
}

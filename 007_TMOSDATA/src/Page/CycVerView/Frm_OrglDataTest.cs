/*
 * Builds a window in code bound to a CYCVBLL. Two text boxes edit a and SelectedRecordedCycCount
 * two-way, a Test button reruns StudentU, and a read-only grid generates its columns from
 * OverflowPointTests.
 */
using QuariLor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TMOS_BLL.DataBrowseBLL;
using static TMOS_DATA.Page.PageControls;

namespace TMOS_DATA.Page.CycVerView
{
    /// <summary>
    /// 原始数据检验：the Student t-test of the alarm points' readings against their earlier cycles
    /// (CYCVBLL.StudentU with the significance a (%) and the number of earlier cycles), one row per
    /// point and station with the moves judged obvious.
    /// </summary>
    public class Frm_OrglDataTest : Window
    {
        public CYCVBLL BLL { get; }

        public Frm_OrglDataTest(CYCVBLL bll)
        {
            BLL = bll;
            DataContext = bll;
            Title = FormatHelper.GetWord("OrglDataTest");
            Width = 1000;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var args = new WrapPanel { Margin = new Thickness(4) };
            // nameof keeps each binding path and its label key equal to the property name, so a
            // rename changes both together.
            foreach (var name in new[] { nameof(CYCVBLL.a), nameof(CYCVBLL.SelectedRecordedCycCount) })
            {
                args.Children.Add(new TextBlock { Text = FormatHelper.GetWord(name), Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center });
                var box = new TextBox { Width = 60, Margin = new Thickness(4) };
                // TextBox bindings write to the source when the box loses focus. Clicking Test
                // moves focus first, so a typed value reaches the BLL before StudentU runs.
                box.SetBinding(TextBox.TextProperty, new Binding(name) { Mode = BindingMode.TwoWay });
                args.Children.Add(box);
            }
            var test = WordButton("Test");
            test.Click += (s, e) => BLL.StudentU();
            args.Children.Add(test);

            var result = new DataGrid { AutoGenerateColumns = true, IsReadOnly = true, Margin = new Thickness(4) };
            result.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(CYCVBLL.OverflowPointTests)));

            var panel = new DockPanel();
            DockPanel.SetDock(args, Dock.Top);
            panel.Children.Add(args);
            panel.Children.Add(result);
            Content = panel;
            // The test also runs once on load, so the grid is filled with the current arguments
            // before any click.
            Loaded += (s, e) => BLL.StudentU();
        }
    }
}

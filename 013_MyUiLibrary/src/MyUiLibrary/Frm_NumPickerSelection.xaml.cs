/*
 * Modal picker that lists numbers from min to max in Interval steps. Choosing an item stores it in
 * SelectNum and closes the dialog with DialogResult true, which requires the window to be shown
 * with ShowDialog.
 */
using System;
using System.Windows;
using System.Windows;
using System.Windows.Controls;

namespace MyUiLibrary
{
    /// <summary>
    /// Frm_NumPickerSelection.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_NumPickerSelection : Window
    {
        private double selectNum;

        public double SelectNum
        {
            get { return selectNum; }
            set { selectNum = value; }
        }
        public Frm_NumPickerSelection(double min, double max, double Interval)
        {
            InitializeComponent();
            // When max is a multiple of 5, each value after the first is snapped down to a
            // multiple of Interval. For example, min 1, max 10, Interval 2 gives 1, then 3 snapped
            // to 2, then 4, 6, 8, 10.
            bool isLessMin = max % 5 == 0;
            for (double i = min; i <= max; i += Interval)
            {
                if (i != min & isLessMin)
                {
                    if (i % Interval != 0)
                    {
                        i -= (i % Interval);
                    }
                }
                // Only the displayed item is rounded to two decimals. The loop variable keeps its
                // full precision.
                listBox1.Items.Add(Math.Round(i, 2));
            }
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listBox1.SelectedItem != null)
            {
                SelectNum = Convert.ToDouble(listBox1.SelectedItem);
                this.DialogResult = true;
            }
        }
    }
}

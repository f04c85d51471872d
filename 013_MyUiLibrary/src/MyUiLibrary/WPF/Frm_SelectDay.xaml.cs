using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace MyUiLibrary.WPF
{
    /// <summary>
    /// Frm_SelectDay.xaml 的交互逻辑: one year of days, the selectable ones marked; the choice is
    /// reported through OnSelectionsChanged.
    /// </summary>
    public partial class Frm_SelectDay : BaseSelectDayWindow
    {
        public Frm_SelectDay(int year, List<DateTime> selectableDates) : base(year, selectableDates)
        {
            InitializeComponent();
            MianGrid = grid;
        }

        /// <summary>
        /// Releasing the mouse anywhere on the window ends a drag begun on a day.
        /// </summary>
        private void TS_MouseUp(object sender, MouseButtonEventArgs e)
        {
            FinishExtendSelect();
        }
    }
}

/*
 * Dialog for choosing sections of a ThreeDAnalysisBLL by setting their IsChoosed flag. OK and
 * Cancel close it with true or false. The parameterless constructor leaves BLL null, so select-all
 * needs the other constructor or a BLL set first.
 */
using System.Windows;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// Frm_SelectionSection.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SelectionSection : Window
    {
        public TMOS_BLL.DataBrowseBLL.ThreeDAnalysisBLL BLL { get; set; }
        public Frm_SelectionSection(TMOS_BLL.DataBrowseBLL.ThreeDAnalysisBLL bLL)
        {
            this.BLL = bLL;
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        public Frm_SelectionSection()
        {
            InitializeComponent();
        }
        bool isChooseAll = false;
        private void Btn_selectAll_Click(object sender, RoutedEventArgs e)
        {
            // The flag flips on every click, so clicks alternate between selecting all sections
            // and clearing all of them, whatever each section's current state is.
            isChooseAll = !isChooseAll;
            foreach (var cs in BLL.Sections)
            {
                cs.IsChoosed = isChooseAll;
            }

        }

        private void Btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Btn_ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}

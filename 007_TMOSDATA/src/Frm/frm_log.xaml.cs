/*
 * Window that shows a StringBuilder's text, appended once at construction; later changes to the
 * builder are not shown.
 */
using System.Windows;
using MyUiLibrary.WPF;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// frm_Log.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_Log : System.Windows.Window
    {
        public Frm_Log(System.Text.StringBuilder sb)
        {
            InitializeComponent();
            this.SetRenderMode();
            this.txt_log.AppendText(sb.ToString());
        }

        public Frm_Log()
        {
            InitializeComponent();
        }
    }
}

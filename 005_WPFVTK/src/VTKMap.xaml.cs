/*
 * Wraps a VTKMapHost in a toolbar control. The constructor places the host in gridMain, marks
 * btn_normal as the active tool and routes ruler lengths into txt_Tip. Zoom and size buttons call
 * the host directly. Each tool button first becomes UsingCommand, which moves the orange highlight
 * to it, and then switches the host's active command.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPF.VTK
{
    /// <summary>
    /// VTKMap.xaml 的交互逻辑
    /// </summary>
    public partial class VTKMap : UserControl
    {
        public VTKMap()
        {
            InitializeComponent();
            gridMain.Children.Add(map);
            // Matches the SingleSelectCommand that the VTKMapHost constructor already starts, so
            // the highlighted button agrees with the active tool from the outset.
            map.UsingCommand = btn_normal;
            // Lengths are shown with four decimals, e.g. 12.5 becomes "12.5000".
            map.OnLenghtChanged = (double lenht) => {
                txt_Tip.Text = lenht.ToString("F4");
            };
        }

        VTKMapHost map = new VTKMapHost();

        public VTKMapHost Map => this.map;

        private void btn_ZoomAll_Click(object sender, MouseButtonEventArgs e)
        {
            map.ZoomAllXoy();
        }

        private void txt_zoomAdd_Click(object sender, MouseButtonEventArgs e)
        {
            map.ZoomAdd();
        }

        private void txt_zoomRe_Click(object sender, MouseButtonEventArgs e)
        {
            map.ZoomRe();
        }

        private void btn_sizeAdd_Click(object sender, MouseButtonEventArgs e)
        {
            map.SizeAdd();
        }

        private void btn_sizeRe_Click(object sender, MouseButtonEventArgs e)
        {
            map.SizeRe();
        }

        private void btn_pan_Click(object sender, MouseButtonEventArgs e)
        {
            // Set before switching the command so the clicked button takes the highlight from the
            // previous one.
            map.UsingCommand = sender as TextBlock;
            map.Pan();
        }

        private void btn_select_Click(object sender, MouseButtonEventArgs e)
        {
            map.UsingCommand = sender as TextBlock;
            map.Select();
        }

        private void btn_normal_Click(object sender, MouseButtonEventArgs e)
        {
            map.UsingCommand = sender as TextBlock;
            map.Normal();
        }

        private void btn_rule_MouseDown(object sender, MouseButtonEventArgs e)
        {
            map.UsingCommand = sender as TextBlock;
            map.Ruler();
        }
    }
}

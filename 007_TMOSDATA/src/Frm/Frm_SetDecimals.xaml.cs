/*
 * Edits a project's coordinate and variation decimal counts. The starting values are copied from
 * the project. On OK they are written back and saved through TMOSProjectBLL.Update, whose result
 * becomes the dialog result.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Frm_SetDecimals.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SetDecimals : Window
    {
        /// <summary>
        /// Set only by the project constructor; OK depends on it.
        /// </summary>
        TMOS_DAL.MODEL.TMOSProject fmosProject;
        public Frm_SetDecimals(TMOS_DAL.MODEL.TMOSProject fmosProject)
        {
            this.fmosProject = fmosProject;
            CoordP = fmosProject.NCoordinatePre;
            VerP1 = fmosProject.NVariationPre;
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
        }
        public Frm_SetDecimals()
        {
            InitializeComponent();
        }

        public int CoordP { get => coordP; set => coordP = value; }
        public int VerP1 { get => VerP; set => VerP = value; }

        /// <summary>
        /// Defaults that apply only when the parameterless constructor is used.
        /// </summary>
        private int coordP = 4;
        private int VerP = 2;

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // The caller's project object is changed in memory before Update runs, so it holds the
            // new values whatever Update returns.
            fmosProject.NCoordinatePre = CoordP;
            fmosProject.NVariationPre = VerP1;
            this.DialogResult = (new TMOS_BLL.TMOSProjectBLL()).Update(fmosProject);
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}

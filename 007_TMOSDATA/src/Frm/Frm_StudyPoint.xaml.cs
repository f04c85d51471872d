/*
 * Hosts a StudyPointPage for one project. The constructor wires a ReflectorBLL into an SpBLL,
 * refreshes the SpBLL, and adds the page as the window's child.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Frm_StudyPoint.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_StudyPoint : Window
    {
        public VELVIVIK.Page.StudyPointPage StudyPointPage { get; private set; }

        public Frm_StudyPoint(TMOS_DAL.MODEL.TMOSProject fmosProject)
        {
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            // The same ReflectorBLL instance serves as the SpBLL's provider and is also passed to
            // the page.
            var reflectorBLL = new TMOS_BLL.ReflectorBLL() { CurrentProject = fmosProject };
            TMOS_BLL.OperationBLL.SpBLL bll = new TMOS_BLL.OperationBLL.SpBLL() { ReflectorProvider = reflectorBLL };
            bll.CurrentProject = fmosProject;
            // The data is refreshed before the page is built, so the page receives a loaded BLL.
            bll.Refresh(true);
            StudyPointPage = new VELVIVIK.Page.StudyPointPage(bll, reflectorBLL);
            this.AddChild(StudyPointPage);
        }
        /// <summary>
        /// Leaves StudyPointPage null.
        /// </summary>
        public Frm_StudyPoint()
        {
            InitializeComponent();
        }
    }
}

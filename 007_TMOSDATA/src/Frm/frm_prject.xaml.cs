using System;
using System.Windows;
using MyUiLibrary.WPF;
using TMOS_BLL.OperationBLL;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Prject.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_Prject : System.Windows.Window
    {
        public TMOS.Proj ProjectPage { get; private set; } = null;
        private ProjBLL projbll { get; set; } = null;

        public Frm_Prject()
        {
            InitializeComponent();
            this.SetRenderMode();
            // Creates the project controller and its page in the constructor, adds the page as the
            // window's content and fills the project list when the window first loads.
            this.Loaded += Frm_Prject_Loaded;
            projbll = new ProjBLL();
            ProjectPage = new TMOS.Proj(projbll);
            AddChild(ProjectPage);

        }
        /// <summary>
        /// Loaded can be raised more than once for a window; the flag is set before the await, so
        /// only the first Loaded refreshes, even if another arrives mid-refresh.
        /// </summary>
        bool isLoad = false;
        private async void Frm_Prject_Loaded(object sender, RoutedEventArgs e)
        {
            if (!isLoad)
            {
                isLoad = true;
                await projbll.RefreshAsync();
            }

        }
    }
}

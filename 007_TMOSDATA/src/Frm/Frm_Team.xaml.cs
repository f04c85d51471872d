using System;
using System.Windows;
using MyUiLibrary.WPF;
using TMOS_BLL;

using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Team.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_Team : System.Windows.Window
    {
        public VELVIVIK.Page.TeamPage TeamPage { get; private set; } = null;
        private TeamController spbll { get; set; } = null;

        public Frm_Team(TMOS_DAL.MODEL.TMOSProject fmosProject)
        {
            InitializeComponent();
            this.SetRenderMode();
            // The point provider and the controller share the same project, which the page relies
            // on.
            SpBLL spBLL = new SpBLL() { CurrentProject = fmosProject, ReflectorProvider = new ReflectorBLL() { CurrentProject = fmosProject } };
            this.Loaded += Frm_Team_Loaded;
            spbll = new TeamController() { StudyPointProvider = spBLL };
            spbll.CurrentProject = fmosProject;
            TeamPage = new VELVIVIK.Page.TeamPage(spbll);
            AddChild(TeamPage);
        }

        /// <summary>
        /// Runs on every Loaded event, so each showing refreshes the team data and the page's list
        /// of the project's points.
        /// </summary>
        private async void Frm_Team_Loaded(object sender, RoutedEventArgs e)
        {
            await spbll.Refresh();
            spbll.NotFilt();
        }

        public Frm_Team()
        {
            InitializeComponent();
        }


    }
}

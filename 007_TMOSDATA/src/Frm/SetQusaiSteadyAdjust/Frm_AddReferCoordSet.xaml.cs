/*
 * Dialog that confirms adding a reference-coordinate set, and that also gives the BLL reference
 * coordinates taken from another task. The main constructor registers the window as
 * BLL.ReferCoordsProvider, so the BLL can call GetReferCoords on it. GetReferCoords chains two
 * Frm_SelectOne pickers: first a task from BLL.GetOtherTasks, then one of that task's reference
 * names. It then asks the BLL for the coordinates stored under that name.
 */
using QuariLor;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using MyUiLibrary.WPF;
using Xceed.Wpf.Toolkit.Primitives;
using System.Windows.Forms;


namespace TMOS_DATA.Frm.SetQusaiSteadyAdjust
{
    /// <summary>
    /// Frm_AddReferCoordSet.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AddReferCoordSet : Window,IGetOtherTaskReferCoord
    {
        public BaseSetReferCoordBLL BLL { get; set; }

        #region 构造
        public Frm_AddReferCoordSet(BaseSetReferCoordBLL bLL)
        {
            BLL = bLL;
            // Sets the provider before the window is shown, so the BLL can already reach
            // GetReferCoords while the dialog is open.
            BLL.ReferCoordsProvider = this;
            InitializeComponent();
            this.SetRenderMode();
        }

        /// <summary>
        /// Leaves BLL null, so GetReferCoords cannot work on a window built this way.
        /// </summary>
        public Frm_AddReferCoordSet()
        {
            InitializeComponent();
        }
        #endregion


        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
       
        public List<ReferCoord> GetReferCoords()
        {
            Frm_SelectOne frm_Select = new Frm_SelectOne(BLL.GetOtherTasks()) {DisMem="TaskName",Title= FormatHelper.GetWord("ChooseTask") };
            // Cancelling either picker, choosing something that is not a TMOSTask, or getting an
            // empty reference name all return an empty list, never null.
            if (!frm_Select.ShowDialog().GetValueOrDefault())
            {
                return new List<ReferCoord>();
            }
            if (!(frm_Select.Selection is TMOSTask)) { return new List<ReferCoord>(); }
            TMOSTask task = frm_Select.Selection as TMOSTask;
            Frm_SelectOne frm_SelectRefName = new Frm_SelectOne(BLL.GetReferNames(task)) {Title= FormatHelper.GetFormatString("ChooseReferCoordinateFromTaskFormat", task.TaskName) };
            if (!frm_SelectRefName.ShowDialog().GetValueOrDefault())
            {
                return new List<ReferCoord>();
            }
            string refername = frm_SelectRefName.Selection as string;
            if (string.IsNullOrEmpty(refername)) { return new List<ReferCoord>(); }
            return BLL.GetReferCoords(task, refername);
        }
    }
}

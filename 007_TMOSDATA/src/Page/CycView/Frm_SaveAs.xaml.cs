/*
 * Export dialog. The constructor copies the project, the task with the chosen adjustor class name,
 * and the highest cycle from the CYCViewBLL into a ResultDSaveAsBLL, and sets the export range to
 * that single highest cycle. OK needs an export choice, asks for a target folder, awaits the
 * export and reports the result.
 */
using MyUiLibrary.WPF;
using QuariLor;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using TMOS_BLL;

namespace TMOS_DATA.Page.CycView
{
    /// <summary>
    /// Frm_SaveAs.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SaveAs : Window
    {
        public TMOS_BLL.DataBrowseBLL.ResultDSaveAsBLL BLL { get; set; }

        public Frm_SaveAs(CYCViewBLL cycViewBLL, IStudyPointProvider studyProvider)
        {
            BLL = new ResultDSaveAsBLL(studyProvider);
            BLL.CurrentProject = cycViewBLL.SelectProj;
            BLL.Task = cycViewBLL.Task.Clone().Apply(it=>it.AdjustorName = cycViewBLL.SelectedCalMethod.AdjustorClassName);
          
            BLL.TheMaxCYC = cycViewBLL.TheMaxCYC;
            //导出记录
            BLL.SelectMaxCyc = BLL.SelectMinCyc = cycViewBLL.TheMaxCYC;
            InitializeComponent();
            TS.SetRenderMode();
        }

        public Frm_SaveAs()
        {
            InitializeComponent();
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private async  void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Without an export choice the click does nothing and the dialog stays open.
            if (BLL.SelectSaveAs == null)
                return;

            System.Windows.Forms.FolderBrowserDialog sf = new System.Windows.Forms.FolderBrowserDialog();
            if (sf.ShowDialog()!= System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
           
            BLL.DirPath = sf.SelectedPath;

            
            var res =await BLL.OutPutAsync();
            if (res.IsSuccess)
            {
                MessageBox.Show(FormatHelper.GetWord("OutputSuccess"));
            }
            else
            {
                MessageBox.Show(res.ErrorMessage);
            }


            // Reached after both the success and the failure message, so the dialog returns true
            // even when the export failed. Cancelling the folder picker returns earlier and keeps
            // the dialog open.
            DialogResult = true;
        }
    }
}

/*
 * A WPF dialog for editing a task's calculation settings, backed by a TaskCalSetBLL built from the
 * given project and task. At construction it loads every ISetTaskExtraArgs plugin. Whenever the
 * BLL reports a new SelectedCalMethod, it shows the plugin whose adjustor class name matches that
 * method in grid_ExtraArgs, seeded with the BLL's SpecialArgs. On OK, the shown plugin's Base64
 * string is written back to SpecialArgs before BLL.Update runs and the dialog returns true. Cancel
 * returns false without updating. The remaining mouse handlers open modal sub-dialogs for the same
 * project and task.
 */
using MyUiLibrary.CSS;
using MyUiLibrary.WPF;
using AlveTix.OtherModel;
using AlveTix.WPFSource;
using QuariLor;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TMOS_DATA.Frm.TaskCalSet;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using TMOS_BLL.Model;

namespace TMOS_DATA.Frm
{
    /// <summary>
    /// Frm_TaskCalSet.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_TaskCalSet : Window
    {
        public List<string> SetWeightMethods => ColumnString.SetWeightMethods;
        public TaskCalSetBLL BLL { get; set; }
        /// <summary>
        /// 创建任务计算设置窗口
        /// </summary>
        /// <param name="fmosProject"></param>
        /// <param name="task"></param>
        public Frm_TaskCalSet(TMOSProject fmosProject, TMOSTask task)
        {
           

            BLL = new TaskCalSetBLL(fmosProject, task);

            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);

            AlveTix.WPFSource.WPF_STYLE.SetTipsDisplay(this.Content,
             MainWindow.SetToolTipDisplayOnMainWindow);

            // Plugins must be loaded before the handler is attached and SetSpecialArgsView first
            // runs; otherwise no setter could match the initial method.
            setTaskExtraArgs.AddRange (AlveTix.OtherModel.PlugInTool.GetInstances<ISetTaskExtraArgs>(Config.PlugInDllDir,Config.CoreDllPatterns));
            BLL.PropertyChanged += BLL_PropertyChanged;
            // Called once directly, because the handler only reacts to later changes, so the panel
            // for the already selected method would otherwise stay empty.
            SetSpecialArgsView();
        }

        private void BLL_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the selected method rebuild the extra-argument panel; other BLL
            // properties are ignored here.
            if (e.PropertyName =="SelectedCalMethod")
            {
                SetSpecialArgsView();
            }
        }

        List<ISetTaskExtraArgs> setTaskExtraArgs { get; } = new List<ISetTaskExtraArgs>(10);
        
        private void SetSpecialArgsView()
        {
            // With no method selected, the current panel and selectSetter are left as they are.
            if (BLL.SelectedCalMethod==null )
            {
                return;
            }
            // The first plugin whose AjustorClassName equals the method's AdjustorClassName wins
            // if several match. The result is kept in selectSetter so btn_Ok_Click can read it
            // back.
            selectSetter = setTaskExtraArgs.FirstOrDefault(t => t.AjustorClassName == BLL.SelectedCalMethod.AdjustorClassName);
            if (selectSetter==null)
            {
                // Clearing the panel and leaving selectSetter null means OK will not overwrite
                // SpecialArgs for a method without a plugin.
                grid_ExtraArgs.Children.Clear();
                return;
            }
            // The same plugin instance is reused each time its method is selected again, so it is
            // re-initialised from the BLL's current SpecialArgs every time.
            selectSetter.Initial(BLL.SpecialArgs);
            grid_ExtraArgs.Children.Clear();
            grid_ExtraArgs.Children.Add(selectSetter as UserControl);
        }
        /// <summary>
        /// 空构造-仅供设计器使用
        /// </summary>
        public Frm_TaskCalSet()
        {
            // BLL stays null and no plugins are loaded in this constructor.
            InitializeComponent();
        }

        /// <summary>
        /// 返回DialogResult.Cancel结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


        ISetTaskExtraArgs selectSetter { get; set; }
        /// <summary>
        /// 更新数据库
        /// 返回DialogResult.Ok结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {

            if (selectSetter!=null)
            {
                // Only a visible plugin supplies SpecialArgs; without one, the value already in
                // the BLL is kept for the update.
                BLL.SpecialArgs = selectSetter.GetBase64Str();
            }
            
            // Per the summary above, this writes the edited settings to the database before the
            // dialog closes with a true result.
            BLL.Update();


            this.DialogResult = true;
           
        }
        /// <summary>
        /// 文本框 出警示框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBlock b)
            {

                // string.Format turns a null tooltip into an empty message rather than failing.
                MessageBox.Show(string.Format("{0}", b.ToolTip));
            }
        }
        /// <summary>
        /// 点击打开粘附条件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_IsUseAppendConstrain_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Frm_AppendContrian frm= new Frm_AppendContrian(BLL.TMOSProject,BLL.Task);
            frm.ShowDialog();

        }
        /// <summary>
        /// 点击打开观测值常改量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_ckb_IsAdjObsdataAppCorrValue_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Frm_hdvdharCorrection frm = new Frm_hdvdharCorrection(BLL.TMOSProject, BLL.Task);
            frm.ShowDialog();
        }
        /// <summary>
        /// 点击打开应用中误差修正
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_IsUseCentralCorrection_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Frm_AddCentralCorr addCentralCorr = new Frm_AddCentralCorr(BLL.TMOSProject, BLL.Task);
            addCentralCorr.ShowDialog();
        }
        /// <summary>
        /// 点击打开应用原始几何量替换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_IsUseOrglDReplace_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Unlike the other sub-dialogs, this one receives only the task ID and the project's
            // database name.
            Frm_SetOrgldReplacement frm = new Frm_SetOrgldReplacement(BLL.Task.ID, BLL.TMOSProject.DBName);
            frm.ShowDialog();
        }


        /// <summary>
        /// 点击打开设置稳定工作基准
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_SetCycCoordFixBase_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new Frm_FixCoordinateBase(BLL.TMOSProject,BLL.Task).ShowDialog();
        }
    }
}

/*
 * Adds cumulative deformation values, handing every action to an AccVarAppendBLL made from the
 * project and task. The BLL is refreshed once the window has loaded, and the buttons call Import,
 * Add and Remove on it. Import first picks a file, then asks whether the values accumulate on top
 * of constants added before.
 */
using QuariLor;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.DataBrowseBLL.AccVarAppend;
using System.Windows.Forms;

namespace TMOS_DATA.Frm.SetCycBase
{
    /// <summary>
    /// 添加累计形变
    /// </summary>
    public partial class Frm_AccVarAppend : Window
    {
        #region MV

        /// <summary>
        /// Set only by the project/task constructor; the parameterless constructor leaves it null.
        /// </summary>
        public TMOS_BLL.DataBrowseBLL.AccVarAppend.AccVarAppendBLL BLL
        { get; set; }


        #endregion

        #region 构造

        public Frm_AccVarAppend()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="fmosProject">数据库连接生成的项目管理器。</param>
        /// <param name="task">任务</param>
        public Frm_AccVarAppend(TMOS_DAL.MODEL.TMOSProject fmosProject, TMOS_DAL.MODEL.TMOSTask task)
        {
            //继承数据库资源构造的Project管理器
            this.BLL = new TMOS_BLL.DataBrowseBLL.AccVarAppend.AccVarAppendBLL(fmosProject, task);

            InitializeComponent();
            //抗锯齿
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);


            // Refresh is deferred to Loaded, after InitializeComponent has created cmb_Target,
            // which the handler then refreshes.
            this.Loaded += Frm_AccVarAppend_Loaded;
        }

        private void Frm_AccVarAppend_Loaded(object sender, RoutedEventArgs e)
        {
            this.BLL.Refresh();
            // PointNameIds is a plain list filled by Refresh, so the bound box re-reads it.
            cmb_Target.Items.Refresh();
        }
        #endregion

        /// <summary>
        /// 导入
        /// </summary>
        private void btn_Import_Click(object sender, RoutedEventArgs e)
        {
            // This is a Windows Forms file dialog, so DialogResult and MessageBox are written with
            // full names, since both exist in the WPF and the Windows Forms namespaces.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Yes passes true to append on top of earlier constants, and No passes false.
                // Cancelling the file dialog skips both the question and the import.
                bool isAccAppend = System.Windows.MessageBox.Show(FormatHelper.GetWord("Is_it_accumulated_on_the_basis_of_adding_constants_in_the_past"), FormatHelper.GetWord("Tips"), MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                this.BLL.Import(openFileDialog.FileName, isAccAppend);
            }
        }
        /// <summary>
        /// 添加
        /// </summary>
        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            // Add and Remove take no arguments, so they act on whatever state the BLL already
            // holds.
            this.BLL.Add();
        }
        /// <summary>
        /// 移除
        /// </summary>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            this.BLL.Remove();
        }
    }
}

/*
 * Dialog that takes a name for a new 3D section and either adds the section at once through the
 * shared ThreeDAnalysisBLL or hands off to a caller-supplied point-picking step. The OK handler
 * first has the BLL check the name, then branches on the add-directly radio button. The direct
 * path calls AddProjectLine and leaves the window open. The other path closes the window and
 * passes it to PickPointCallBlack.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MyUiLibrary.WPF;
using QuariLor;
using TMOS;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// Frm_AddSection3D.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_AddSection3D : Window
    {
        public TMOS_BLL.DataBrowseBLL.ThreeDAnalysisBLL BLL
        {
            get
            {
                return _bLL;
            }
            set
            {
                _bLL = value;
                 
            }
        }
        private  ThreeDAnalysisBLL _bLL;

        public Frm_AddSection3D(ThreeDAnalysisBLL bLL)
        {
            BLL = bLL;
            InitializeComponent();
            WPFWindowExtend.SetRenderMode(this);
        }

        public Frm_AddSection3D()
        {
            InitializeComponent();
        }




        /// <summary>
        /// Invoked only on the non-direct OK path, after Close, with this window as the argument;
        /// while null, that path just closes the window.
        /// </summary>
        public Action<Frm_AddSection3D> PickPointCallBlack;
        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            if(!BLL.IsInputNameUseful())
            {
                MessageBox.Show(FormatHelper.GetWord("NameCannotBeEmpty"));
                return;
            }
            if(rdb_addDirectly.IsChecked.Value)
            {
                BLL.AddProjectLine();   
            }
            else
            {
                Close();
                if (PickPointCallBlack!=null) PickPointCallBlack(this);
            }
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TS_Loaded(object sender, RoutedEventArgs e)
        {
            txt_InputName.Focus();
        }


    }
}

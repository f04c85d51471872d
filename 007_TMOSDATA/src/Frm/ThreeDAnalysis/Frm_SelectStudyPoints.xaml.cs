/*
 * Dialog that lists study points in a grid and returns the rows the user selects. The list-taking
 * constructor binds the grid to the points, and SelectPoints reads the selection after the dialog
 * closes. OK sets a true dialog result. The parameterless constructor binds no data.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// Frm_SelectStudyPoints.xaml 的交互逻辑
    /// </summary>
    public partial class Frm_SelectStudyPoints : Window
    {
     public   Frm_SelectStudyPoints(List<StudyPoint> sps)
        {
            InitializeComponent();
            MyUiLibrary.WPF.WPFWindowExtend.SetRenderMode(this);
            this.DG_StudyPoints.ItemsSource = sps;
         
        }
        public Frm_SelectStudyPoints()
        {
            this.InitializeComponent();
        }

        public List<StudyPoint> SelectPoints
        {
            get {
                List<StudyPoint> sps = new List<StudyPoint>();
                // Any selected item that is not a StudyPoint is skipped, so the result contains
                // only StudyPoint rows, possibly none.
                for (int i = 0; i < this.DG_StudyPoints.SelectedItems.Count; i++)
                {
                    var sp = this.DG_StudyPoints.SelectedItems[i] as StudyPoint;
                 if(sp!=null)  sps.Add(sp);
                }
                return sps;
            }
        }

        private void btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes a dialog that was opened with ShowDialog.
            this.DialogResult= true;
        }
    }
}

/*
 * Draws the two-dimensional ellipses fitted per section once the user confirms a settings dialog.
 * The dialog's data mode picks the source: ellipses fitted to measured study points, or ellipses
 * fitted to adjusted results of the selected cycle. In both modes an ellipse is drawn only when
 * all of its fit points are among the study points currently displayed. It is placed at the mean
 * height of those points.
 */
using QuariLor;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows;


namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// 分组添加椭圆
    /// 二维连续椭圆拟合
    /// </summary>
    public class AddEllipses2DBySections : BaseCommand, I3DCommand
    {
        private readonly Frm_AddEllipseBySectionsSetting frm;

        public AddEllipses2DBySections(Frm_Main frm_main) : base(frm_main)
        {
            // The settings dialog is created once per command and reused by each Do call.
            frm = new Frm_AddEllipseBySectionsSetting(frm_main.BLL);
        }

        /// <summary>
        /// Cancel has nothing to undo, since Do subscribes to no events and leaves no pick mode
        /// active.
        /// </summary>
        public void Cancel()
        {
        }

        public void Do()
        {
            var dialogResult = frm.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit false returns to
            // NoneCommand. A null result falls through to the mode checks.
            if(dialogResult == false)
            {
                this.frm_main.ExecuteCommand(new NoneCommand(frm_main));
                return;
            }
            if (frm.FitEllipseByDataMode == (int)FitDataMode.测量数据)
            {
                var ellipses = this.frm_main.BLL.GetSpEllipse2DBySections();
                foreach (var item in ellipses)
                {
                    bool flag = true;
                    foreach (var p in item.Value.UseToFitPoints)
                    {
                        // Measured-data fit points are matched to displayed study points by ID,
                        // while the adjusted-data branch below matches on PointId.
                        var referPoint = frm_main.BLL.SelectDisplayStudyPoints.FirstOrDefault(s => s.ID == p.ID);
                        if(referPoint == null)
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag)
                    {
                        // A 2D ellipse has no height of its own, so the mean Z of its fit points
                        // sets its level. For example, points at 10.0, 10.2 and 10.4 give 10.2.
                        frm_main.DrawSupportEllipse(item.Value, item.Value.UseToFitPoints.Average(s => s.Z));
                    }
                }
            }
            else if (frm.FitEllipseByDataMode == (int)FitDataMode.平差计算)
            {
                var ellipses = this.frm_main.BLL.GetSelectCycEllipse2DBySections();
                foreach (var item in ellipses)
                {
                    bool flag = true;
                    foreach (var p in item.Value.UseToFitPoints)
                    {
                        var referPoint = frm_main.BLL.SelectDisplayStudyPoints.FirstOrDefault(s => s.ID == p.PointId);
                        if (referPoint == null)
                        {
                            flag = false;
                            break;
                        }
                    }
                    if (flag)
                    {
                        frm_main.DrawSupportEllipse(item.Value, item.Value.UseToFitPoints.Average(s => s.Z));
                    }
                }
            }
        }


    }
}

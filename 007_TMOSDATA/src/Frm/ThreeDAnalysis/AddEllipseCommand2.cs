/*
 * Fits an ellipse to points picked in the 3D view. Do puts the main form into crosshair pick mode
 * and routes each pick to GetPointCallBack. That callback snaps the pick to the nearest study
 * point when one exists and appends the coordinate to a list that the double-click handler also
 * reads. A double-click fits an ellipse to the points collected so far and draws it in orange if
 * the fit succeeds. Either way, it then calls Cancel to unhook the callback and handler and
 * switches to NoneCommand.
 */
using QuariLor;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using TMOS_DAL.MODEL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// 添加椭圆2，由拾取的点拟合椭圆
    /// </summary>
    public class AddEllipseCommand2 : BaseCommand, I3DCommand
    {
        public AddEllipseCommand2(Frm_Main frm_main) : base(frm_main)
        {
        }

        public void Cancel()
        {
            // Cancel reverses the hooks Do installs. Clearing the callback stops further picks
            // from reaching this command, and removing the handler keeps a later double-click from
            // fitting again.
            this.frm_main.GetPointCallBack = null;
            this.frm_main.SetCursor(Cursors.Arrow);
            this.frm_main.MouseDoubleClick -= RenderView_MouseDoubleClick;
            this.frm_main.ExitSelectMode();
        }

        /// <summary>
        /// Holds one marker per pick, as returned by DrawSupportPoint, in pick order.
        /// </summary>
        List<object> pickPoints = new List<object>();
        public void Do()
        {
            this.frm_main.SetCursor(Cursors.Cross);
            this.frm_main.GetPointCallBack = GetPointCallBack;
            this.frm_main.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.RenderView_MouseDoubleClick);
            this.frm_main.MessageShow(FormatHelper.GetWord("PickFirstPointByMouseTips"));
            this.frm_main.UseSelectMode();
        }

        private void RenderView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The fit runs on whatever has been picked so far, with no minimum count checked here.
            // Both argument sets cap the fit at 10 iterations, and failure is reported only
            // through IsSuccess.
            var result = EllipseTool2.GetEllipse(coordinates.ToList<ICoordinate>(), new LQFitArgs(){ MaxIterationTimes = 10},  new LQFitArgs(){ MaxIterationTimes = 10});
            if (!result.IsSuccess)
            {
                Cancel();
                this.frm_main.ExecuteCommand(new NoneCommand(this.frm_main));
                return;
            }
            var ellipse = result.Content;
            frm_main.DrawSupportEllipse2(ellipse, Colors.Orange);
            Cancel();
            this.frm_main.ExecuteCommand(new NoneCommand(this.frm_main));
        }

        List<Coordinate> coordinates = new List<Coordinate>();
        private void GetPointCallBack(System.Windows.Media.Media3D.Point3D pickedPoint)
        {
            var nearestStudyPoint = this.frm_main.GetNearestStudyPoints(pickedPoint);
            if (nearestStudyPoint != null)
            {
                // A snapped pick stores the study point's own N, E and Z rather than the clicked
                // position, so the fit uses surveyed values.
                coordinates.Add(new Coordinate(nearestStudyPoint.N, nearestStudyPoint.E, nearestStudyPoint.Z));
                frm_main.MessageShow(FormatHelper.GetWord("Pick") + nearestStudyPoint.POINT_NAME);
            }
            else
            {
                // With no nearby study point the raw click is used. The view's Y is taken as
                // northing and X as easting, matching the N, E, Z order of the snapped branch.
                coordinates.Add(new Coordinate(pickedPoint.Y, pickedPoint.X, pickedPoint.Z));
            }
            pickPoints.Add(frm_main.DrawSupportPoint(pickedPoint, Brushes.LightGreen));
            // Because the test is Count > 3, the prompt to finish by double-clicking appears from
            // the fourth pick onward.
            if (coordinates.Count > 3)
            {
                frm_main.MessageShow(FormatHelper.GetWord("DoubleClickInTheBlanSpaceToComplete"));
            }
        }
    }
}

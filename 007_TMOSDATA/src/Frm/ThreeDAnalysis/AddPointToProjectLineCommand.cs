/*
 * Adds study points picked in the 3D view to the current project line. Do enters crosshair pick
 * mode, and each pick snaps to the nearest study point. That point is stored on the business layer
 * as the selected point, which is then asked to add it. A double-click leaves select mode and
 * switches to NoneCommand. Cancel unhooks the pick callback and the handler, then notifies
 * OnCommandCancel.
 */
using QuariLor;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// 添加照准线上的点
    /// </summary>
    public class AddPointToProjectLineCommand : BaseCommand, I3DCommand
    {
        public AddPointToProjectLineCommand(Frm_Main frm_main) : base(frm_main)
        {
        }

        /// <summary>
        /// This callback is invoked last in Cancel, after the cursor, pick callback and select mode
        /// have been restored.
        /// </summary>
        public Action OnCommandCancel { get; set; }

        public void Cancel()
        {
            this.frm_main.GetPointCallBack = null;
            this.frm_main.SetCursor(Cursors.Arrow);
            this.frm_main.MouseDoubleClick -= Frm_main_MouseDoubleClick;
            this.frm_main.ExitSelectMode();
            this.OnCommandCancel?.Invoke();
        }

        public void Do()
        {
            this.frm_main.SetCursor(Cursors.Cross);
            this.frm_main.GetPointCallBack = GetPointCallBack;
            this.frm_main.MouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.Frm_main_MouseDoubleClick);
            this.frm_main.MessageShow(FormatHelper.GetWord("ClickMapToPickPoint"));
            this.frm_main.UseSelectMode();
        }

        private void Frm_main_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.frm_main.ExitSelectMode();
            this.frm_main.ExecuteCommand(new NoneCommand(this.frm_main));
        }

        private void GetPointCallBack(Point3D pickedPoint)
        {
            var nearestStudyPoint = this.frm_main.GetNearestStudyPoints(pickedPoint);
            // The assignment comes before the null check, so a click that finds no study point
            // clears the previous selection and adds nothing.
            frm_main.BLL.SelectedUnAddedSp = nearestStudyPoint;
            if (nearestStudyPoint == null)
            {
                return;
            }
            // The highlight marks the clicked position, not the location of the snapped study
            // point.
            frm_main.HightLigthPoint(pickedPoint);
            frm_main.MessageShow(FormatHelper.GetWord("Pick") + nearestStudyPoint.POINT_NAME);
            frm_main.BLL.AddPointToProjectLine();
        }

    }
}

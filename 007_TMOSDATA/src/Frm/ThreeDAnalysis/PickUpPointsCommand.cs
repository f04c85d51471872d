/*
 * Collects study points the user clicks in the 3D view. Do installs the pick callback,
 * double-click handler, cross cursor and select mode. A double-click switches to a NoneCommand,
 * and Cancel undoes the setup and reports PickPoints.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    public class PickUpPointsCommand : BaseCommand, I3DCommand
    {
        public List<StudyPoint> PickPoints { get; } = new List<StudyPoint>();
        public PickUpPointsCommand(Frm_Main frm_main) : base(frm_main)
        {
        }

        public Action<List<StudyPoint>> FinishPickPoint { get; set; }

        public void Cancel()
        {
            frm_main.GetPointCallBack = null;
            frm_main.SetCursor(System.Windows.Input.Cursors.Arrow);
            frm_main.MouseDoubleClick -= RenderView_MouseDoubleClick;
            frm_main.ExitSelectMode();

            // The list is reported even if empty, and FinishPickPoint receives the PickPoints
            // instance itself.
            FinishPickPoint?.Invoke(PickPoints);
        }

        public void Do()
        {
            frm_main.SetCursor(System.Windows.Input.Cursors.Cross);
            frm_main.GetPointCallBack = GetPointCallBack;
            frm_main.MouseDoubleClick += RenderView_MouseDoubleClick;
            frm_main.UseSelectMode();
        }

        private void RenderView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            frm_main.ExecuteCommand(new NoneCommand(frm_main));
        }

        private void GetPointCallBack(Point3D pickedPoint)
        {
            StudyPoint p = frm_main.GetNearestStudyPoints(pickedPoint);
            // Clicks with no nearby study point are ignored without a message.
            if (p == null)
                return;
            frm_main.HightLigthPoint(pickedPoint);
            frm_main.MessageShow(FormatHelper.GetWord("Pick") + p.POINT_NAME + "," + FormatHelper.GetWord("DoubleClickToExist"));
            // No duplicate check, so picking the same study point twice adds it twice.
            PickPoints.Add(p);
        }
    }
}

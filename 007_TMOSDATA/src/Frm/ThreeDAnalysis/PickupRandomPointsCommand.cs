/*
 * Collects raw click positions in the 3D view, with the same setup and teardown as
 * PickUpPointsCommand but no snapping or filtering. Each click draws a yellow marker and is added
 * to PickPoints, and Cancel passes the list to FinishPickPoint.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    public class PickupRandomPointsCommand : BaseCommand, I3DCommand
    {
        public List<Point3D> PickPoints { get; } = new List<Point3D>();
        public PickupRandomPointsCommand(Frm_Main frm_main) : base(frm_main)
        {
        }

        public Action<List<Point3D>> FinishPickPoint { get; set; }

        public void Cancel()
        {
            frm_main.GetPointCallBack = null;
            frm_main.SetCursor(System.Windows.Input.Cursors.Arrow);
            frm_main.MouseDoubleClick -= RenderView_MouseDoubleClick;
            frm_main.ExitSelectMode();

            // FinishPickPoint gets the PickPoints list itself, empty if nothing was clicked.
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
            frm_main.DrawSupportPoint(pickedPoint, System.Windows.Media.Brushes.Yellow);
            // Every click is stored as-is, including repeats at the same spot.
            PickPoints.Add( pickedPoint);
        }
    }
}

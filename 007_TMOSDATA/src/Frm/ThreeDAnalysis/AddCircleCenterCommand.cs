/*
 * Lets the user pick points in the 3D view and fits a circle through them to draw a tunnel. Do
 * switches to a cross cursor and select mode, routes picks to GetPointCallBack, and hooks the
 * window's double-click. Each pick is stored as a coordinate, snapped to the nearest study point
 * when one is found, and marked with a green support point. A double-click fits a 3D circle and,
 * on success, draws a tunnel along the circle's normal with the circle's radius. Either way it
 * then unhooks everything through Cancel and hands control to a NoneCommand.
 */
using AlveTix.WPFSource;
using QuariLor;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// 拟合圆并按圆心绘制隧道
    /// </summary>
    public class AddCircleCenterCommand : BaseCommand, I3DCommand
    {
        /// <summary>
        /// 创建命令
        /// </summary>
        /// <param name="frm_main"></param>
        public AddCircleCenterCommand(Frm_Main frm_main) : base(frm_main)
        {
        }
        /// <summary>
        /// 取消动作时
        /// </summary>
        public void Cancel()
        {
      
            frm_main.GetPointCallBack = null;
            frm_main.SetCursor(Cursors.Arrow);
            // Detaching here mirrors the subscription in Do, so later double-clicks no longer
            // trigger a fit after the command ends.
            frm_main.MouseDoubleClick -= RenderView_MouseDoubleClick;
            frm_main.ExitSelectMode();

           
        }
        /// <summary>
        /// 执行动作
        /// </summary>
        public void Do()
        {
            frm_main.SetCursor(Cursors.Cross);
            frm_main.GetPointCallBack = new Action<Point3D>(GetPointCallBack);
            frm_main.MouseDoubleClick += RenderView_MouseDoubleClick;
            frm_main.MessageShow(FormatHelper.GetWord("PickFirstPointByMouseTips"));
            frm_main.UseSelectMode();

        }
        /// <summary>
        /// 双击完成拟合并结束选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RenderView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
          var r=  EllipseTool.GetCircle3D(coordinates);
            if (r.IsSuccess)
            {
                // The axis runs along the fitted plane's normal through the circle centre. The two
                // returned coordinates become the tunnel's ends, and the radius is the distance
                // from the centre to a point on the circle.
                var axisEnds= VectorTool.GetCoordinatesAlongVector(r.Content.SurfaceParmeties.GetNormal(), r.Content.Center,1);
                frm_main.DrawTunnel(axisEnds[0], axisEnds[1],(r.Content.Center- r.Content.PointOnCircle).GetLenght());
            }
            // Cleanup and the switch to NoneCommand happen whether or not the fit succeeded; a
            // failed fit simply draws nothing.
            Cancel();
            frm_main.ExecuteCommand(new NoneCommand(frm_main));
            
        }


        /// <summary>
        /// 选中点
        /// </summary>
        /// <param name="pickedPoint"></param>
        private void GetPointCallBack(Point3D pickedPoint)
        {

            var sp = frm_main.GetNearestStudyPoints(pickedPoint);
            if (sp != null)
            {
                // Study points are stored in N, E, Z order.
                coordinates.Add(new Coordinate (sp.N,sp.E,sp.Z));

                frm_main.MessageShow(FormatHelper.GetWord("Pick") + sp.POINT_NAME);
            }
            else
            {
                // With no nearby study point, the raw pick is stored with its Y first and X
                // second, matching the N, E order used above.
                coordinates.Add(new Coordinate(pickedPoint.Y, pickedPoint.X, pickedPoint.Z));
            }
            pickPoints.Add(frm_main.DrawSupportPoint(pickedPoint, Brushes.LightGreen));
            // The completion hint appears from the fourth pick on; after four picks, Count is 4 >
            // 3.
            if (coordinates.Count>3)
            {
                frm_main.MessageShow(FormatHelper.GetWord("DoubleClickInTheBlanSpaceToComplete"));
            }
        }

        List<object> pickPoints = new List<object>();
        /// <summary>
        /// 所选拟合点
        /// </summary>
        List<Coordinate> coordinates = new List<Coordinate>();
    }


}

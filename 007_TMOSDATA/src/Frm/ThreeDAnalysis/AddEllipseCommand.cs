/*
 * Lets the user pick points in the 3D view and fits an ellipse through them. Do sets a cross
 * cursor and select mode, routes picks to GetPointCallBack, and hooks the window's double-click.
 * Each pick is stored as a coordinate, snapped to the nearest study point when one exists, and
 * marked with a green support point. A double-click passes the collected coordinates to
 * EllipseTool.GetEllipse3D. On success it draws the fitted ellipse in orange; on failure it draws
 * nothing. Both paths end with Cancel, which unhooks the callbacks, followed by a switch to a
 * NoneCommand.
 */
using AlveTix.WPFSource;
using QuariLor;
using QuariLor.TraverseNet;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    /// <summary>
    /// 添加拟合椭圆
    /// </summary>
    public class AddEllipseCommand : BaseCommand, I3DCommand
    {
        /// <summary>
        /// 创建命令
        /// </summary>
        /// <param name="frm_main"></param>
        public AddEllipseCommand(Frm_Main frm_main) : base(frm_main)
        {
        }
        /// <summary>
        /// 取消动作时
        /// </summary>
        public void Cancel()
        {
            frm_main.GetPointCallBack = null;
            frm_main.SetCursor(Cursors.Arrow);
            // Removing the handler that Do added keeps later double-clicks from re-running the fit
            // once the command is finished.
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
            var ekllipseResult =EllipseTool.GetEllipse3D (coordinates, true, true);
            // A failed fit still restores the cursor, leaves select mode and replaces this
            // command, so the user is never left in picking mode.
            if (!ekllipseResult.IsSuccess)
            {
                Cancel();
                frm_main.ExecuteCommand(new NoneCommand(frm_main));
                return;
            }
          var ellipse3D= ekllipseResult.Content;
            frm_main.DrawSupportEllipse(ellipse3D, Colors.Orange);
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
                // The raw pick's Y goes first and X second, so free picks follow the same N, E
                // order as study points.
                coordinates.Add(new Coordinate(pickedPoint.Y, pickedPoint.X, pickedPoint.Z));
            }
            pickPoints.Add(frm_main.DrawSupportPoint(pickedPoint, Brushes.LightGreen));
            // The hint to double-click appears once more than three points are collected, for
            // example after the fourth pick.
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

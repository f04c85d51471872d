/*
 * A two-click map command for picking the two ends of a convergence pair. Do sets the pick cursor
 * and the first prompt. The first click stores the map coordinate, switches the prompt and tints
 * the nearby point marker light green. Mouse moves then draw and stretch a gray rubber-band line
 * from that point. The second click clears the cursor, prompt, line and tint, reports both
 * coordinates through FinishCmdCallBack, and hands the map to a new single-selection
 * GetMousePositionCommand. The wheel zooms about the cursor throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Shapes ;
using System.Windows.Media ;
using VELVIVIK.Page.Map;
using System.Windows;
using QuariLor;
using System.Windows.Input;

namespace TMOS_DATA.Frm.SpaceConvergence
{
    public class AddConvergenceMateCommand : VELVIVIK.Page.Map.ICommand
    {
        /// <summary>
        /// Rubber-band line; it stays null until the first mouse move after the first click.
        /// </summary>
        Line Line;
        /// <summary>
        /// Map coordinate of the first click, as returned by GetMapPoint.
        /// </summary>
        double[] point1;
        bool isPoint1Set = false;
        /// <summary>
        /// Marker under the first click and its original fill, kept so the second click can put
        /// that fill back.
        /// </summary>
        System.Windows.Shapes.Shape firstPoint = null;
        Brush firstPointFill = null;
        public AddConvergenceMateCommand(ScreenMap screenMap)
        {
            this.ScreenMap = screenMap;
        }

        public ScreenMap ScreenMap { get; set; }

        public void Cancel()
        {
            ScreenMap.SetCursor(Cursors.Arrow);
            ScreenMap.SetTips("");
            ScreenMap.Remove(Line);
        }

        public void Do()
        {
            ScreenMap.SetCursor(ScreenMapCursors.GetPosCursor);
            ScreenMap.SetTips(FormatHelper.GetWord("PickFirstPointByMouseTips"));
        }


        public Action<ICoordinate, ICoordinate> FinishCmdCallBack { get; set; }

        public void OnMouseClick(Point mousePosition)
        {
            var coord = ScreenMap.ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
            if (!isPoint1Set)
            {
                point1 = coord;
                isPoint1Set = true;
                ScreenMap.SetTips(FormatHelper.GetWord("PickSecondPointByMouseTips"));
                // Only an Ellipse or Polygon among the elements near the click counts as a point
                // marker; if none is found, nothing is tinted.
                var firsts = ScreenMap.FindNearestElements(mousePosition).ToList();
                var f = firsts.Find(s => s is Ellipse || s is Polygon);
                if (f != null)
                {
                    firstPoint = f as Shape;
                    firstPointFill= firstPoint.Fill;
                    firstPoint.Fill =  Brushes.LightGreen;
                }
            }
            else
            {
                ScreenMap.SetCursor(Cursors.Arrow);
                ScreenMap.SetTips("");
                ScreenMap.Remove(Line);
                if (firstPoint != null)
                {
                    firstPoint.Fill = firstPointFill;
                }
                // Each map array goes to Coordinate with index 1 first and index 0 second, the
                // reverse of the order passed to DrawLine and GetScreenPoint.
                FinishCmdCallBack?.Invoke(new Coordinate(point1[1], point1[0], 0), new Coordinate(coord[1], coord[0], 0));
                ScreenMap.ExecuteCmd(new GetMousePositionCommand(ScreenMap) { IsMulSelection = false });
            }
        }

        public void OnMouseMove(Point mousePosition)
        {
            ScreenMap.UpdateMouseCoordDisplay(mousePosition);

            if (!isPoint1Set)
                return;
            // The line is created on the first move; later moves only update its endpoints.
            if(Line==null)
                        {
                var coord2 = ScreenMap.ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
                Line =  ScreenMap.DrawLine(point1[0], point1[1], coord2[0], coord2[1], Brushes.Gray);
            }
            else
            {
                // The start point is converted to screen space again on every move rather than
                // cached, so it stays on point1 after a wheel zoom.
                double[] screenStart = ScreenMap.ScreenMapParmeties.GetScreenPoint(point1[0], point1[1]);
                Line.X1 = screenStart[0];
                Line.Y1 = screenStart[1];
                Line.X2 = mousePosition.X;
                Line.Y2 = mousePosition.Y;
            }
        }

        public void OnMouseUp(Point mousePosition)
        {
        }

        public void OnMouseWheel(Point mousePosition, double delta)
        {
            ScreenMap.PositionZoom(mousePosition, delta);
        }

        public void UnDo()
        {
        }

        public void OnMouseLeave()
        {
        }
    }
}

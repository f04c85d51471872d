/*
 * Lets the user pick two map points with the mouse and reports them as one pair of coordinates. Do
 * sets the pick cursor and the first tip. The first OnMouseClick stores its map point and changes
 * the tip. Later mouse moves draw a gray preview line from that point and then keep stretching it
 * to the cursor. The second click removes the line, resets the cursor and tips, hands the map a
 * new GetMousePositionCommand and passes both points to CommandFinsihCallBack. The wheel zooms
 * around the cursor at every stage.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using VELVIVIK.Page.Map;

#nullable enable

namespace TMOS_DATA.Frm.ErrorEllipse
{
    public class AddDesignPathCommanad : ICommand
    {
        public ScreenMap ScreenMap { get; set; }

        /// <summary>
        /// Map coordinates of the first click as returned by GetMapPoint; index 0 and index 1 are
        /// used in that order by DrawLine and GetScreenPoint.
        /// </summary>
        private double[]? point1;

        public Action<QuariLor.ICoordinate, QuariLor.ICoordinate>? CommandFinsihCallBack { get; set; }

        /// <summary>
        /// Picks which OnMouseClick branch runs and turns on the preview line in OnMouseMove.
        /// </summary>
        private bool isPoint1Set = false;

        //图示
        private Line? Line;

        public AddDesignPathCommanad(ScreenMap screenMap)
        {
            ScreenMap = screenMap;
        }

        public void Cancel()
        {
            ScreenMap.SetCursor(System.Windows.Input.Cursors.Arrow);
        }

        public void Do()
        {
            ScreenMap.SetCursor(ScreenMapCursors.GetPosCursor);
            ScreenMap.SetTips(QuariLor.FormatHelper.GetWord("PickFirstPointByMouseTips"));
        }

        public void OnMouseClick(System.Windows.Point mousePosition)
        {
            var mapPoint = ScreenMap.ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
            if (!isPoint1Set)
            {

                point1 = mapPoint;
                isPoint1Set = true;
                ScreenMap.SetTips(QuariLor.FormatHelper.GetWord("PickSecondPointByMouseTips"));
            }
            else
            {
                // The preview line is created on the first mouse move after the first click, so it
                // is taken off the map here before the command hands over.
                ScreenMap.Remove(Line!);
                ScreenMap.SetCursor(System.Windows.Input.Cursors.Arrow);
                ScreenMap.SetTips("");

                ScreenMap.ExecuteCmd(new GetMousePositionCommand(ScreenMap) { IsMulSelection = false });

                // The callback runs after the map has been given the new command; both coordinates
                // get 0 as their third value.
                CommandFinsihCallBack?.Invoke(new QuariLor.Coordinate(point1![1], point1![0], 0),//要反着输入
                    new QuariLor.Coordinate(mapPoint[1], mapPoint[0], 0));
            }
        }

        public void OnMouseLeave()
        {

        }

        public void OnMouseMove(System.Windows.Point mousePosition)
        {
            ScreenMap.UpdateMouseCoordDisplay(mousePosition);
            if (!isPoint1Set) return;

            if (Line == null)
            {
                var mapPoint = ScreenMap.ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
                Line = ScreenMap.DrawLine(point1![0], point1[1], mapPoint[0], mapPoint[1], System.Windows.Media.Brushes.Gray);
            }
            else
            {
                //跟随
                var screenPoint = ScreenMap.ScreenMapParmeties.GetScreenPoint(point1![0], point1![1]);
                // The start point is projected from map to screen again on every move, so it stays
                // on the first point after a wheel zoom; the end follows the raw mouse position.
                Line.X1 = screenPoint[0];
                Line.Y1 = screenPoint[1];
                Line.X2 = mousePosition.X;
                Line.Y2 = mousePosition.Y;
            }

        }

        public void OnMouseUp(System.Windows.Point mousePosition)
        {
        }

        public void OnMouseWheel(System.Windows.Point mousePosition, double delta)
        {
            ScreenMap.PositionZoom(mousePosition, delta);
        }

        public void UnDo()
        {
        }
    }
}

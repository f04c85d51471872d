/*
 * Moves a selected section by letting the user pick two points on the map. The constructor adds
 * solid copies of the section's axis lines and labels to the map. The first click records the
 * start point. Each later mouse move redraws a gray line from that start point and shifts the
 * copies by how far the mouse moved. The second click removes every temporary element, hands the
 * map to a GetMousePositionCommand and reports the start and end map coordinates through
 * OnFinishCommandCallBack; Cancel removes the same elements.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using VELVIVIK.Page.Map;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;

namespace TMOS_DATA.Frm.SetSection
{
    public class MoveSectionCommand : VELVIVIK.Page.Map.ICommand
    {
        public ScreenMap ScreenMap { get; set; }

        /// <summary>
        /// The copies go onto the map as soon as the command is built, before Do runs, so they stay
        /// there until Cancel or the second click removes them.
        /// </summary>
        public MoveSectionCommand(ScreenMap screenMap, MySectionAsix selectedSection)
        {
            ScreenMap = screenMap;
            //复制一份断面线
            Section section = selectedSection.Section;
            Coordinate coordinate = SectionEx.GetCoordinateOfXAxis(section);
            this.selectedSection = selectedSection;
            foreach (var l in selectedSection.Axis)
            {
                // Only endpoints, stroke and size are copied, so the dash pattern that Choose puts
                // on the originals is not carried over and the copies draw solid.
                Line copyLine = new Line()
                {
                    X1 = l.X1,
                    Y1 = l.Y1,
                    X2 = l.X2,
                    Y2 = l.Y2,
                    Stroke = l.Stroke,
                    Width = l.ActualWidth,
                    Height = l.ActualHeight,
                };
                copyLine.StrokeDashArray.Clear();
                axisLines.Add(copyLine);
                ScreenMap.Add(copyLine);
            }
            foreach (var t in selectedSection.TextBlocks)
            {
                TextBlock copyTextBlock = new TextBlock()
                {
                    Text = t.Text,
                };
                // The copy takes the label's canvas attached position so that it starts exactly
                // over the original.
                object objL = t.GetValue(Canvas.LeftProperty);
                object objT = t.GetValue(Canvas.TopProperty);
                copyTextBlock.SetValue(Canvas.LeftProperty, objL);
                copyTextBlock.SetValue(Canvas.TopProperty, objT);
                textBlocks.Add(copyTextBlock);
                ScreenMap.Add(copyTextBlock);
            }
        }

        /// <summary>
        /// These copies are shifted by OnMouseMove and removed by Cancel and by the second click.
        /// </summary>
        List<Line> axisLines { get; } = new List<Line>();
        List<TextBlock> textBlocks { get; } = new List<TextBlock>();
        MySectionAsix selectedSection;

        public void Cancel()
        {
            ScreenMap.Remove(Line);
            ScreenMap.SetCursor(Cursors.Arrow);
            ScreenMap.SetTips("");
            axisLines.ForEach(l => ScreenMap.Remove(l));
            textBlocks.ForEach(l => ScreenMap.Remove(l));
        }

        public void Do()
        {
            ScreenMap.SetCursor(ScreenMapCursors.GetPosCursor);
            ScreenMap.SetTips(FormatHelper.GetWord("PickFirstPointByMouseTips"));
        }

        /// <summary>
        /// point1 holds map coordinates of the first click; p1 holds the screen position of the
        /// last click or move and is used to work out per-move deltas.
        /// </summary>
        private double[] point1;
        private bool isPoint1Set = false;
        private Point p1;
        private Line Line;

        public void OnMouseClick(Point mousePosition)
        {
            // Screen position is converted to map coordinates before either branch uses it.
            double[] proj = ScreenMap.ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
            if (!isPoint1Set)
            {
                point1 = proj;
                isPoint1Set = true;
                p1 = mousePosition;
                ScreenMap.SetTips(FormatHelper.GetWord("PickSecondPointByMouseTips"));
            }
            else
            {
                ScreenMap.SetCursor(Cursors.Arrow);
                ScreenMap.SetTips("");
                ScreenMap.Remove(Line);
                axisLines.ForEach(l => ScreenMap.Remove(l));
                textBlocks.ForEach(l => ScreenMap.Remove(l));
                // Control of the map passes to a single-selection position command.
                ScreenMap.ExecuteCmd(new GetMousePositionCommand(ScreenMap) { IsMulSelection = false });
                // Each Coordinate takes the second element of its map point first, then the first;
                // the callback is optional and nothing is reported when it is unset.
                OnFinishCommandCallBack?.Invoke(new Coordinate(point1[1], point1[0], 0), new Coordinate(proj[1], proj[0], 0));
            }
        }
        public Action<Coordinate, Coordinate> OnFinishCommandCallBack { get; set; }

        public void OnMouseLeave()
        {
        }

        public void OnMouseMove(Point mousePosition)
        {
            ScreenMap.UpdateMouseCoordDisplay(mousePosition);
            // The old preview line is removed on every move so that only one line is ever shown.
            ScreenMap.Remove(Line);
            if (!isPoint1Set)
            {
            }
            else
            {
                double[] proj = ScreenMap.ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
                Line = ScreenMap.DrawLine(point1[0], point1[1], proj[0], proj[1], Brushes.Gray);
                // The delta is measured from the previous position, not the first click: from
                // (100,50) to (104,47) the copies shift by +4 and -3, then p1 becomes (104,47).
                var p = mousePosition - p1;
                double x = p.X, y = p.Y;
                foreach (var l in axisLines)
                {
                    l.X1 += x;
                    l.Y1 += y;
                    l.X2 += x;
                    l.Y2 += y;
                }
                foreach (var l in textBlocks)
                {
                    var oldX = Convert.ToDouble(l.GetValue(Canvas.LeftProperty));
                    var oldY = Convert.ToDouble(l.GetValue(Canvas.TopProperty));
                    l.SetValue(Canvas.LeftProperty, oldX + x);
                    l.SetValue(Canvas.TopProperty, oldY + y);
                }
                p1 = mousePosition;
            }
        }

        public void OnMouseUp(Point mousePosition)
        {
        }

        public void OnMouseWheel(Point mousePosition, double delta)
        {
        }

        public void UnDo()
        {
        }
    }
}

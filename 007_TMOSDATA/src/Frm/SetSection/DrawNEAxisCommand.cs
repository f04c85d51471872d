/*
 * Lets the user pick two map points and previews a pair of axes between them. The first click
 * stores a start point. Each later move passes the start and the cursor to a SetSectionBLL helper
 * to get the far end of a second axis, then draws or updates two gray labelled lines and,
 * optionally, a dashed box around the first line. The second click removes the preview, passes
 * both points to FinishCmdCallBack and hands the map to a GetMousePositionCommand. Shapes are
 * created on the first valid move and then repositioned.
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

namespace TMOS_DATA.Frm.SetSection
{
    public class DrawNEAxisCommand : VELVIVIK.Page.Map.ICommand
    {
        public DrawNEAxisCommand(ScreenMap screenMap) { ScreenMap = screenMap; }
        public ScreenMap ScreenMap { get; set; }
        /// <summary>
        /// When true, each move also draws the dashed four-line box sized by MatchRange; off by
        /// default.
        /// </summary>
        public bool IsDrawMatchRange { get; set; } = false;
        /// <summary>
        /// Distance handed to VectorTool.GetCoordinatesAlongVector for both ends of the box; 5
        /// unless set.
        /// </summary>
        public double MatchRange { get; set; } = 5;
        /// <summary>
        /// True uses GetNpiAsix and false uses GetEpiAsix; it also swaps the E'/N' labels so the
        /// cursor line carries the other name.
        /// </summary>
        public bool IsPickUpEAxis { get; set; } = true;
        System.Windows.Shapes.Line XAxis; System.Windows.Shapes.Line YAxis; TextBlock XAxisText; TextBlock YAxisText;
        System.Windows.Shapes.Line assistLine1; System.Windows.Shapes.Line assistLine2; System.Windows.Shapes.Line assistLine3; System.Windows.Shapes.Line assistLine4;
        /// <summary>
        /// Map coordinates of the first click from GetMapPoint; isPoint1Set chooses the click
        /// branch and gates all drawing in OnMouseMove.
        /// </summary>
        double[] point1; bool isPoint1Set = false;
        /// <summary>
        /// Removes all eight preview shapes and restores the arrow cursor and an empty tip.
        /// </summary>
        public void Cancel()
        {
            ScreenMap.Remove(XAxis);ScreenMap.Remove(XAxisText);ScreenMap.Remove(YAxis);ScreenMap.Remove(YAxisText);
            ScreenMap.Remove(assistLine1); ScreenMap.Remove(assistLine2); ScreenMap.Remove(assistLine3); ScreenMap.Remove(assistLine4);
            ScreenMap.SetCursor(Cursors.Arrow);ScreenMap.SetTips("");
        }
        public void Do()
        {
            ScreenMap.SetCursor(ScreenMapCursors.GetPosCursor);
            ScreenMap.SetTips(FormatHelper.GetWord("PickFirstPointByMouseTips"));
        }

        public Action<ICoordinate, ICoordinate> FinishCmdCallBack { get; set; }
        public void OnMouseClick(Point mousePosition)
        {
            // Index 0 of the returned array is drawn as the E value and index 1 as the N value;
            // every Coordinate here is built from index 1, then index 0.
            var zb = ScreenMap.ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
            if (!isPoint1Set)
            {
                point1 = zb; isPoint1Set = true;
                ScreenMap.SetTips(FormatHelper.GetWord("PickSecondPointByMouseTips"));
            }
            else
            {
                ScreenMap.SetCursor(Cursors.Arrow);ScreenMap.SetTips("");
                ScreenMap.Remove(XAxis); ScreenMap.Remove(XAxisText); ScreenMap.Remove(YAxis); ScreenMap.Remove(YAxisText);
                ScreenMap.Remove(assistLine1); ScreenMap.Remove(assistLine2); ScreenMap.Remove(assistLine3); ScreenMap.Remove(assistLine4);
                // Start point first, end point second; the preview shapes are already removed when
                // the callback runs.
                FinishCmdCallBack?.Invoke(new Coordinate(point1[1], point1[0]), new Coordinate(zb[1], zb[0]));
                // Switches the map to a single-selection GetMousePositionCommand once both points
                // are taken.
                ScreenMap.ExecuteCmd(new GetMousePositionCommand(ScreenMap) { IsMulSelection = false });
            }
        }

        public void OnMouseLeave()
        {
           
        }

        public void OnMouseMove(Point mousePosition)
        {
            // The coordinate readout updates on every move, even before the first point exists.
            ScreenMap.UpdateMouseCoordDisplay(mousePosition);
            if (!isPoint1Set)
                return;
            var zb = ScreenMap.ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
            TwoDimCoordinate c;
            // c is the far end of the second axis, derived from the start point and the cursor,
            // each passed N value first.
            if (IsPickUpEAxis)
            {
                 c = SetSectionBLL.GetNpiAsix(point1[1], point1[0], zb[1], zb[0]);
            }
            else
            {
                c = SetSectionBLL.GetEpiAsix(point1[1], point1[0], zb[1], zb[0]);
            }
            // Any NaN in the start, cursor or derived point skips drawing for this move and leaves
            // the earlier shapes where they were.
            if (!isCoordNan(point1) && !isCoordNan(zb) && !double.IsNaN(c.E)&&!double.IsNaN(c.N))
            {
                // The first valid move creates the shapes from map coordinates; later moves set
                // their screen coordinates directly.
                if (XAxis == null)
                {
                    XAxis = ScreenMap.DrawLine(point1[0], point1[1], zb[0], zb[1], System.Windows.Media.Brushes.Gray);
                    XAxisText = ScreenMap.DrawText(zb[0], zb[1], IsPickUpEAxis ? "E'" : "N'", System.Windows.Media.Brushes.Gray);
                    YAxis = ScreenMap.DrawLine(point1[0], point1[1], c.E, c.N, System.Windows.Media.Brushes.Gray);
                    YAxisText = ScreenMap.DrawText(c.E, c.N, IsPickUpEAxis ? "N'" : "E'", System.Windows.Media.Brushes.Gray);
                }
                else
                {
                    // Map points are converted to screen positions on each move, so after a wheel
                    // zoom the lines follow the current view; the cursor end uses mousePosition as
                    // is.
                    var p1 = ScreenMap.ScreenMapParmeties.GetScreenPoint(point1[0], point1[1]);
                    var p2 = ScreenMap.ScreenMapParmeties.GetScreenPoint(c.E, c.N);
                    XAxis.X1 = p1[0];XAxis.Y1= p1[1];XAxis.X2= mousePosition.X;XAxis.Y2 = mousePosition.Y;
                    XAxisText.SetValue(Canvas.LeftProperty, mousePosition.X); XAxisText.SetValue(Canvas.TopProperty, mousePosition.Y);
                    YAxis.X1 = p1[0];YAxis.Y1 = p1[1];YAxis.X2 = p2[0];YAxis.Y2 = p2[1];
                    YAxisText.SetValue(Canvas.LeftProperty, p2[0]);YAxisText.SetValue(Canvas.TopProperty, p2[1]);
                }
                if (IsDrawMatchRange)
                {
                    Coordinate p = new Coordinate(zb[1], zb[0]);
                    Coordinate p0 = new Coordinate(point1[1], point1[0]);
                    var v = p - p0;
                    // vn takes -1 and the ratio v.N / v.E as its components; if both points
                    // coincide, 0/0 gives NaN and the check below skips the box.
                    var vn = new Coordinate(-1, v.N / v.E);
                    Coordinate[] drange= VectorTool.GetCoordinatesAlongVector(vn, p0, MatchRange);
                    Coordinate[] prange = VectorTool.GetCoordinatesAlongVector(vn,p,MatchRange);
                    if (!isCoordNan(drange[0]) && !isCoordNan(drange[1]) && !isCoordNan(prange[0]) && !isCoordNan(prange[1]))
                    {
                        if (assistLine1 == null)
                        {
                            assistLine1 = ScreenMap.DrawLine(drange[0].E, drange[0].N, prange[0].E, prange[0].N,Brushes.Gray);
                            assistLine1.StrokeDashArray.Add(2); assistLine1.StrokeDashArray.Add(2);
                            assistLine2 = ScreenMap.DrawLine(drange[1].E, drange[1].N, prange[1].E, prange[1].N, Brushes.Gray);
                            assistLine2.StrokeDashArray.Add(2); assistLine2.StrokeDashArray.Add(2);
                            assistLine3 = ScreenMap.DrawLine(drange[0].E, drange[0].N, drange[1].E, drange[1].N, Brushes.Gray);
                            assistLine3.StrokeDashArray.Add(2); assistLine3.StrokeDashArray.Add(2);
                            assistLine4 = ScreenMap.DrawLine(prange[0].E, prange[0].N, prange[1].E, prange[1].N, Brushes.Gray);
                            assistLine4.StrokeDashArray.Add(2); assistLine4.StrokeDashArray.Add(2);
                        }
                        else
                        {
                            var v1 = ScreenMap.ScreenMapParmeties.GetScreenPoint(drange[0].E, drange[0].N);
                            var v2 = ScreenMap.ScreenMapParmeties.GetScreenPoint(drange[1].E, drange[1].N);
                            var v3 = ScreenMap.ScreenMapParmeties.GetScreenPoint(prange[0].E, prange[0].N);
                            var v4 = ScreenMap.ScreenMapParmeties.GetScreenPoint(prange[1].E, prange[1].N);
                            assistLine1.X1 = v1[0]; assistLine1.Y1 = v1[1];assistLine1.X2 = v3[0];assistLine1.Y2 = v3[1];
                            assistLine2.X1 = v2[0]; assistLine2.Y1 = v2[1];assistLine2.X2 = v4[0];assistLine2.Y2 = v4[1];
                            assistLine3.X1 = v1[0]; assistLine3.Y1 = v1[1];assistLine3.X2 = v2[0];assistLine3.Y2 = v2[1];
                            assistLine4.X1 = v3[0]; assistLine4.Y1 = v3[1];assistLine4.X2 = v4[0];assistLine4.Y2 = v4[1];
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A point counts as unusable when either of its two components is NaN.
        /// </summary>
        bool isCoordNan(double[] c)
        {
            return double.IsNaN(c[0])||double.IsNaN(c[1]);
        }
        bool isCoordNan(ICoordinate c)
        {
            return double.IsNaN(c.N) || double.IsNaN(c.E);
        }
        public void OnMouseUp(Point mousePosition)
        {
           
        }

        /// <summary>
        /// Zooms about the cursor; preview positions are recomputed from map points on the next
        /// move.
        /// </summary>
        public void OnMouseWheel(Point mousePosition, double delta)
        {
            ScreenMap.PositionZoom(mousePosition, delta);
        }

        public void UnDo()
        {
            
        }
    }
}

/*
 * Holds two map commands that ScreenMap drives with canvas mouse events through ExecuteCmd. The
 * default command tells a click from a drag and either selects or pans. The ruler measures the
 * straight-line map distance between two clicks. Both commands show the mouse's map coordinates on
 * every move and zoom about the mouse on the wheel. The ruler hands control back by executing a
 * new default command, which makes ScreenMap cancel the ruler first.
 */
using System.Windows;
using System.Windows.Input;

namespace VELVIVIK.Page.Map
{
    /// <summary>
    /// 默认命令：a click selects the elements under the mouse (added to the selection when
    /// IsMulSelection), dragging pans the map, the wheel zooms, moving shows the coordinates.
    /// </summary>
    public class GetMousePositionCommand : ICommand
    {
        /// <summary>
        /// Screen position of the last press or drag step; null when no press is in progress.
        /// </summary>
        private Point? pressed;
        /// <summary>
        /// Set once the press has moved the map, so the release does not also select.
        /// </summary>
        private bool dragged;

        public GetMousePositionCommand(ScreenMap screenMap)
        {
            ScreenMap = screenMap;
        }

        public ScreenMap ScreenMap { get; set; }

        public bool IsMulSelection { get; set; } = false;

        public void Do()
        {
            ScreenMap.SetCursor(Cursors.Arrow);
        }

        public void Cancel()
        {
            pressed = null;
        }

        public void UnDo()
        {
        }

        public void OnMouseClick(Point mousePosition)
        {
            pressed = mousePosition;
            dragged = false;
        }

        public void OnMouseUp(Point mousePosition)
        {
            // Only a press without movement selects; a drag ends here without touching the
            // selection.
            if (pressed != null && !dragged)
                ScreenMap.Select(mousePosition, IsMulSelection);
            pressed = null;
        }

        public void OnMouseMove(Point mousePosition)
        {
            ScreenMap.UpdateMouseCoordDisplay(mousePosition);
            // Requires the left button to still be down, so a release outside the canvas does not
            // leave later moves panning.
            if (pressed == null || Mouse.LeftButton != MouseButtonState.Pressed)
                return;
            var last = pressed.Value;
            // Pans by the delta since the previous event; for example, a move from (100,100) to
            // (103,98) pans by (3,-2) pixels. pressed then becomes the new point, so the same
            // movement is not applied twice.
            ScreenMap.Move(mousePosition.X - last.X, mousePosition.Y - last.Y);
            pressed = mousePosition;
            dragged = true;
        }

        public void OnMouseWheel(Point mousePosition, double delta)
        {
            ScreenMap.PositionZoom(mousePosition, delta);
        }

        public void OnMouseLeave()
        {
            // Leaving the canvas ends the press, so releasing the button elsewhere does not
            // select.
            pressed = null;
        }
    }

    /// <summary>
    /// 测距：two clicks; the tips show the map distance between them, then the map goes back to
    /// GetMousePositionCommand.
    /// </summary>
    public class RulerCommand : ICommand
    {
        /// <summary>
        /// First picked point in map coordinates, [0] = E and [1] = N as GetMapPoint returns them;
        /// null until the first click.
        /// </summary>
        private double[] point1;
        /// <summary>
        /// Rubber-band line from the first point to the mouse, redrawn on each move.
        /// </summary>
        private System.Windows.Shapes.Line line;

        public RulerCommand(ScreenMap screenMap)
        {
            ScreenMap = screenMap;
        }

        public ScreenMap ScreenMap { get; set; }

        public void Do()
        {
            ScreenMap.SetCursor(ScreenMapCursors.GetPosCursor);
            ScreenMap.SetTips(QuariLor.FormatHelper.GetWord("PickFirstPointByMouseTips"));
        }

        public void Cancel()
        {
            ScreenMap.Remove(line);
            ScreenMap.SetCursor(Cursors.Arrow);
        }

        public void UnDo()
        {
        }

        public void OnMouseClick(Point mousePosition)
        {
            var p = ScreenMap.ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
            if (point1 == null)
            {
                point1 = p;
                ScreenMap.SetTips(QuariLor.FormatHelper.GetWord("PickSecondPointByMouseTips"));
                return;
            }
            // The distance is in map units; for example, points (0,0) and (3,4) give 5.0000 with
            // F4.
            double dx = p[0] - point1[0], dy = p[1] - point1[1];
            ScreenMap.Remove(line);
            line = null;
            // Executing the default command calls Cancel on this command; line is already removed
            // and set to null, so Cancel has no line left to remove.
            ScreenMap.ExecuteCmd(new GetMousePositionCommand(ScreenMap));
            ScreenMap.SetTips(System.Math.Sqrt(dx * dx + dy * dy).ToString("F4"));
        }

        public void OnMouseUp(Point mousePosition)
        {
        }

        public void OnMouseMove(Point mousePosition)
        {
            ScreenMap.UpdateMouseCoordDisplay(mousePosition);
            if (point1 == null)
                return;
            // The old line is removed before the new one is drawn; each DrawLine registers a
            // placer, so keeping old lines would leave strays that follow zoom.
            ScreenMap.Remove(line);
            var p = ScreenMap.ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
            line = ScreenMap.DrawLine(point1[0], point1[1], p[0], p[1], System.Windows.Media.Brushes.Gray);
        }

        public void OnMouseWheel(Point mousePosition, double delta)
        {
            ScreenMap.PositionZoom(mousePosition, delta);
        }

        public void OnMouseLeave()
        {
        }
    }
}

/*
 * Picks a single map point. Do sets the pick cursor. A click converts the screen position to map
 * coordinates, passes them to FinishCommandCallBack and then hands the map a new
 * GetMousePositionCommand. Mouse moves only update the coordinate readout, the wheel zooms around
 * the cursor, and Cancel puts back the arrow cursor.
 */
using System;
using VELVIVIK.Page.Map;

namespace TMOS_DATA.Frm.ErrorEllipse
{
    public class AddDesignPointCommand : ICommand
    {
        public ScreenMap ScreenMap { get; set; }

        public AddDesignPointCommand(ScreenMap screenMap)
        {
            ScreenMap = screenMap;
        }

        public void Cancel()
        {
            System.Windows.Input.Cursor saveCursor = System.Windows.Input.Cursors.Arrow;
            ScreenMap.SetCursor(saveCursor);
        }

        public void Do()
        {
            ScreenMap.SetCursor(ScreenMapCursors.GetPosCursor);
        }

        public Action<double, double>? FinishCommandCallBack { get; set; }

        public void OnMouseClick(System.Windows.Point mousePosition)
        {
            var mapPoint = ScreenMap.ScreenMapParmeties.GetMapPoint(mousePosition.X, mousePosition.Y);
            // The callback runs before the command switch and gets index 0 and index 1 of the map
            // point as its first and second arguments.
            FinishCommandCallBack?.Invoke(mapPoint[0], mapPoint[1]);
            ScreenMap.ExecuteCmd(new GetMousePositionCommand(ScreenMap));
        }

        public void OnMouseLeave()
        {
        }

        public void OnMouseMove(System.Windows.Point mousePosition)
        {
            ScreenMap.UpdateMouseCoordDisplay(mousePosition);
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

/*
 * Base 2D map interaction. A left drag pans by shifting the camera's window center, the wheel
 * zooms around the cursor, and the right button zooms to show everything. Every move reports the
 * cursor's world position through OnMouseMove. A left press snapshots the pixel position, window
 * size and window center, and each move sets the center from that snapshot rather than adding to
 * the previous move. Derived commands override the virtual handlers and call the base ones only
 * where they want panning kept.
 */
using Kitware.VTK;
using System;

namespace WPF.VTK
{
    /// <summary>
    /// 移动地图命令
    /// </summary>
    public class MoveMapCommand : IVTK2DCommand
    {
        /// <summary>
        /// 地图
        /// </summary>
        public VTKHost VTKHost { get; set; }

        /// <summary>
        /// Protected so derived commands can pick at the same pixel the pan started from.
        /// </summary>
        protected int[] clickPos { get; private set; }
        private int[] clickPos2 { get; set; }
        private int[] winSize { get; set; }
        private bool isDown { get; set; }
        private double[] curWindowCenter { get; set; }

        /// <summary>
        /// Clearing isDown stops moves after Cancel from panning, and the move callback is dropped.
        /// </summary>
        public virtual void Cancel()
        {
            clickPos = null;
            clickPos2 = null;
            curWindowCenter = null;
            isDown = false;
            winSize = null;
            OnMouseMove = null;
        }

        public virtual void Do()
        {
        }

        public virtual void HandleLeftButtonDown(vtkObject sender, vtkObjectEventArgs e)
        {
            clickPos = VTKHost.RenderWindow.GetInteractor().GetEventPosition();
            winSize = VTKHost.RenderWindow.GetSize();
            isDown = true;
            curWindowCenter = VTKHost.Camera.GetWindowCenter();
        }

        /// <summary>
        /// 鼠标移动时触发
        /// <para>第一个参数：坐标</para>
        /// </summary>
        public Action<double[]> OnMouseMove { get; set; }

        public virtual void HandleMouseMove(vtkObject sender, vtkObjectEventArgs e)
        {
            clickPos2 = VTKHost.RenderWindow.GetInteractor().GetEventPosition();

            //获取当前位置点
            OnMouseMove?.Invoke(VTKHost.GetWordPosition(clickPos2[0], clickPos2[1]));

            if (isDown)
            {
                //获取移动向量
                double[] q = new double[2] { Convert.ToDouble(clickPos2[0] - clickPos[0]) / winSize[0], Convert.ToDouble(clickPos2[1] - clickPos[1]) / winSize[1] };
                //移动地图
                VTKHost.Camera.SetWindowCenter(curWindowCenter[0] - q[0] * 2, curWindowCenter[1] - q[1] * 2);

                // Rendering explicitly shows the shifted view during the drag.
                VTKHost.RenderWindow.Render();
            }
        }

        public virtual void HandleLeftButtonUp(vtkObject sender, vtkObjectEventArgs e)
        {
            isDown = false;
        }

        public virtual void HandleRightButtonDown(vtkObject sender, vtkObjectEventArgs e)
        {
            VTKHost.ZoomAllXoy();
        }

        public void HandleMouseWheelForward(vtkObject sender, vtkObjectEventArgs e)
        {
            // The world point under the cursor is read before Zoom changes the view and is passed
            // to SetMousePosToPos afterwards.
            var pos = VTKHost.GetMouseWordPosition();
            VTKHost.Camera.Zoom(1.1);
            VTKHost.SetMousePosToPos(pos);
        }

        public void HandleMouseWheelBackward(vtkObject sender, vtkObjectEventArgs e)
        {
            var pos = VTKHost.GetMouseWordPosition();
            // Zoom(0.9) does not undo Zoom(1.1): 1.1 × 0.9 = 0.99, so one wheel step in each
            // direction leaves the view at 99%.
            VTKHost.Camera.Zoom(0.9);
            VTKHost.SetMousePosToPos(pos);
        }
    }
}

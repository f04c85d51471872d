/*
 * Lets the user drag out a rectangle in a 3D view and reports its two world-space corners. Do
 * turns off interaction on the host's renderer so a left drag draws instead of moving the camera,
 * and Cancel turns it back on. A left press records the first corner. Each mouse move replaces a
 * half-transparent yellow box spanning the press point and the cursor. The left release removes
 * the box and hands both corners to OnRangeSelected.
 */
using Kitware.VTK;
using System;

namespace WPF.VTK
{
    public class AreaSelect3DCommand : IVTK3DCommand, IVTK2DCommand
    {
        private vtkActor rect;
        byte[] color = new byte[3] { 255, 255, 0 };

        /// <summary>
        /// 选择范围完成后触发
        /// </summary>
        public Action<double[], double[]> OnRangeSelected { get; set; }


        private int[] clickPos1 { get; set; }
        private double[] clickWordPos1 { get; set; }

        private int[] clickPos2 { get; set; }
        private double[] clickWordPos2 { get; set; }

        private vtkAreaPicker areaPicker;

        public VTKHost VTKHost { get; set; }

        public void Cancel()
        {
            color = null;
            if (areaPicker != null)
            {
                areaPicker.Dispose();
                areaPicker = null;
            }
            OnRangeSelected = null;

            VTKHost.Render.InteractiveOn();
        }

        public void Do()
        {
            areaPicker = vtkAreaPicker.New();

            // Interaction stays off until Cancel calls InteractiveOn, so each Do should be paired
            // with a Cancel.
            VTKHost.Render.InteractiveOff();
        }

        public void HandleLeftButtonDown(vtkObject sender, vtkObjectEventArgs e)
        {
            clickPos1 = VTKHost.RenderWindow.GetInteractor().GetEventPosition();
            clickWordPos1 = VTKHost.GetWordPosition(clickPos1[0], clickPos1[1]);
            // Clearing the second corner here means a press and release with no move in between
            // cannot fire OnRangeSelected with a corner left over from an earlier drag.
            clickWordPos2 = null;
        }

        public void HandleLeftButtonUp(vtkObject sender, vtkObjectEventArgs e)
        {
            if (rect != null)
            {
                VTKHost.Remove(rect);
                rect = null;
            }

            // Corners are passed in click order, not sorted, so the handler must order them
            // itself; dragging from (10,2) to (4,8) reports p1=(10,2) and p2=(4,8).
            if ((clickWordPos1 != null) && (clickWordPos2 != null))
            {
                //自行处理坐标系
                OnRangeSelected?.Invoke(clickWordPos1, clickWordPos2);
                //重置
                clickWordPos1 = null;
            }
        }

        public void HandleMouseMove(vtkObject sender, vtkObjectEventArgs e)
        {
            // Each move first removes the previous box, so at most one preview exists at a time.
            if (rect != null)
            {
                VTKHost.Remove(rect);
                rect = null;
            }
            if (clickWordPos1 == null)
                return;

            //移动时画出方框当选择区域
            clickPos2 = VTKHost.RenderWindow.GetInteractor().GetEventPosition();
            clickWordPos2 = VTKHost.GetWordPosition(clickPos2[0], clickPos2[1]);
            // Each row is one edge given as two XYZ points at z=0, walking the corners in order;
            // dragging from (0,0) to (10,5) gives edges (0,0)-(10,0), (10,0)-(10,5), (10,5)-(0,5)
            // and (0,5)-(0,0).
            rect = VTKHost.DrawFace(new double[,]
            {
                {clickWordPos1[0],clickWordPos1[1],0,clickWordPos2[0],clickWordPos1[1],0},
                {clickWordPos2[0],clickWordPos1[1],0,clickWordPos2[0],clickWordPos2[1],0},
                {clickWordPos2[0],clickWordPos2[1],0,clickWordPos1[0],clickWordPos2[1],0},
                {clickWordPos1[0],clickWordPos2[1],0,clickWordPos1[0],clickWordPos1[1],0}
            }, 4, color);

            rect.GetProperty().SetOpacity(0.5);
        }

        /// <summary>
        /// The right button and wheel do nothing while this command is active.
        /// </summary>
        public void HandleRightButtonDown(vtkObject sender, vtkObjectEventArgs e)
        {
        }

        public void HandleMouseWheelForward(vtkObject sender, vtkObjectEventArgs e)
        {
        }

        public void HandleMouseWheelBackward(vtkObject sender, vtkObjectEventArgs e)
        {
        }
   }
}

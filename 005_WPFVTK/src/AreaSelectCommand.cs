/*
 * Rectangle selection for the 2D map, built on the map-moving command. The left-button and move
 * handlers replace the base ones without calling them. A left drag therefore draws a
 * half-transparent yellow box from the press point to the cursor instead of panning, and the
 * release reports both world corners to OnRangeSelected. The right button and mouse wheel keep the
 * inherited zoom behaviour. Cancel clears the base state before releasing this command's picker
 * and callback.
 */
using Kitware.VTK;
using System;

namespace WPF.VTK
{
    /// <summary>
    /// 框选命令
    /// </summary>
    public class AreaSelectCommand : MoveMapCommand, IVTK2DCommand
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

        public override void Cancel()
        {
            base.Cancel();
            color = null;
            if (areaPicker != null)
            {
                areaPicker.Dispose();
                areaPicker = null;
            }
            OnRangeSelected = null;
        }

        public override void Do()
        {
            areaPicker = vtkAreaPicker.New();
        }

        public override void HandleLeftButtonDown(vtkObject sender, vtkObjectEventArgs e)
        {
            clickPos1 = VTKHost.RenderWindow.GetInteractor().GetEventPosition();
            clickWordPos1 = VTKHost.GetWordPosition(clickPos1[0], clickPos1[1]);
        }

        public override void HandleLeftButtonUp(vtkObject sender, vtkObjectEventArgs e)
        {
            if (rect != null)
            {
                VTKHost.Remove(rect);
                rect = null;
            }

            // Corners arrive unsorted. Both are cleared after a report so the next drag starts
            // fresh.
            if ((clickWordPos1 != null) && (clickWordPos2 != null))
            {
                //自行处理坐标系
                OnRangeSelected?.Invoke(clickWordPos1, clickWordPos2);
                //重置
                clickWordPos1 = null;
                clickWordPos2 = null;
            }
        }

        /// <summary>
        /// The base handler is not called, so the base OnMouseMove callback is not raised while
        /// this command is active.
        /// </summary>
        public override void HandleMouseMove(vtkObject sender, vtkObjectEventArgs e)
        {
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
            // Four edges at z=0 through the corners (x1,y1), (x2,y1), (x2,y2) and (x1,y2), then
            // back to the start.
            rect = VTKHost.DrawFace(new double[,]
            {
                {clickWordPos1[0],clickWordPos1[1],0,clickWordPos2[0],clickWordPos1[1],0},
                {clickWordPos2[0],clickWordPos1[1],0,clickWordPos2[0],clickWordPos2[1],0},
                {clickWordPos2[0],clickWordPos2[1],0,clickWordPos1[0],clickWordPos2[1],0},
                {clickWordPos1[0],clickWordPos2[1],0,clickWordPos1[0],clickWordPos1[1],0}
            }, 4, color);

            // Half opacity keeps the map under the box visible.
            rect.GetProperty().SetOpacity(0.5);
        }
   }
}

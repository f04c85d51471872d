/*
 * Measures a distance on the 2D map. A left press fixes the start, and each move redraws a red
 * line to the cursor and reports the planar length through OnLenghtChanged. The release removes
 * the line and ends the measurement. The left-button and move handlers replace the base ones, so
 * dragging measures instead of panning, while the right button and wheel keep the inherited zoom.
 */
using Kitware.VTK;
using System;

namespace WPF.VTK
{
    /// <summary>
    /// 测量距离命令
    /// </summary>
    public class RulerCommand : MoveMapCommand, IVTK2DCommand
    {
        private vtkActor rect;
        byte[] color = new byte[3] { 255, 0, 0 };


        private int[] clickPos1 { get; set; }
        private double[] clickWordPos1 { get; set; }

        private int[] clickPos2 { get; set; }
        private double[] clickWordPos2 { get; set; }

        /// <summary>
        /// 距离改变时触发
        /// <para>第一个参数：改变后的距离</para>
        /// </summary>
        public Action<double> OnLenghtChanged { get; set; }

        public override void Cancel()
        {
            base.Cancel();
            color = null;
            OnLenghtChanged = null;
        }

        public override void Do()
        {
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

            // The last length reported by a move is the final value; the release raises nothing.
            if ((clickWordPos1 != null) && (clickWordPos2 != null))
            {
                //重置
                clickWordPos1 = null;
            }
        }

        public override void HandleMouseMove(vtkObject sender, vtkObjectEventArgs e)
        {
            if (rect != null)
            {
                VTKHost.Remove(rect);
                rect = null;
            }
            if (clickWordPos1 == null)
                return;

            clickPos2 = VTKHost.RenderWindow.GetInteractor().GetEventPosition();
            clickWordPos2 = VTKHost.GetWordPosition(clickPos2[0], clickPos2[1]);

            //画直线
            rect = VTKHost.DrawLines(new double[][]
              {
                    new double[]{clickWordPos1[0],clickWordPos1[1],clickWordPos1[2],clickWordPos2[0],clickWordPos2[1],clickWordPos2[2]}
              }, color);

            //计算距离
            double xl = clickWordPos1[0] - clickWordPos2[0];
            double yl = clickWordPos1[1] - clickWordPos2[1];
            OnLenghtChanged?.Invoke(Math.Sqrt(xl * xl + yl * yl));
        }
   }
}

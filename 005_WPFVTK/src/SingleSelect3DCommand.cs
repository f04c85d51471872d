/*
 * Picks the actor under the cursor on a left press in the 3D view and passes it to OnActorPicked.
 * The right button zooms to show everything, and the other mouse events are ignored. Do creates
 * the picker that PickActor uses, so it must run before the first press; Cancel disposes the
 * picker and drops the callback.
 */
using Kitware.VTK;
using System;

namespace WPF.VTK
{
    /// <summary>
    /// 单选命令
    /// </summary>
    public class SingleSelect3DCommand : IVTK3DCommand, IVTK2DCommand
    {

        /// <summary>
        /// 选中物体时触发
        /// <para>第一个参数：选择后的图元</para>
        /// </summary>
        public Action<vtkActor> OnActorPicked { get; set; }

        private vtkPropPicker vtkPropPicker;
        public VTKHost VTKHost { get; set; }
        public void Cancel()
        {
            if (vtkPropPicker != null)
            {
                vtkPropPicker.Dispose();
                vtkPropPicker = null;
            }
            OnActorPicked = null;
        }

        public void Do()
        {
            vtkPropPicker = vtkPropPicker.New();
        }

        private void PickActor(int[] clickPos)
        {
            // Picks at the pressed display pixel with z 0 against the host's renderer. GetActor is
            // null when no actor was hit, and then no callback is raised, so clicking empty space
            // leaves any earlier selection unchanged.
            vtkPropPicker.Pick(clickPos[0], clickPos[1], 0, VTKHost.Render);

            var actor = vtkPropPicker.GetActor();
            if (actor != null)
            {
                OnActorPicked?.Invoke(actor);
            }
        }

        protected int[] clickPos { get; private set; }

        public void HandleLeftButtonDown(vtkObject sender, vtkObjectEventArgs e)
        {
            clickPos = VTKHost.RenderWindow.GetInteractor().GetEventPosition();

            PickActor(clickPos);
        }

        public void HandleLeftButtonUp(vtkObject sender, vtkObjectEventArgs e)
        {
        }

        public void HandleMouseMove(vtkObject sender, vtkObjectEventArgs e)
        {
        }

        public void HandleMouseWheelBackward(vtkObject sender, vtkObjectEventArgs e)
        {
        }

        public void HandleMouseWheelForward(vtkObject sender, vtkObjectEventArgs e)
        {
        }
        public void HandleRightButtonDown(vtkObject sender, vtkObjectEventArgs e)
        {
            VTKHost.ZoomAllXoy();
        }
    }
}

/*
 * 2D map selection that keeps all of the map-moving behaviour. A left press both starts a pan
 * through the base handler and picks the actor at that pixel, raising OnActorPicked only when an
 * actor is hit.
 */
using Kitware.VTK;
using System;

namespace WPF.VTK
{
    /// <summary>
    /// 单选命令
    /// </summary>
    public class SingleSelectCommand : MoveMapCommand, IVTK2DCommand
    {

        /// <summary>
        /// 选中物体时触发
        /// <para>第一个参数：选择后的图元</para>
        /// </summary>
        public Action<vtkActor> OnActorPicked { get; set; }

        private vtkPropPicker vtkPropPicker;

        public override void Do()
        {
            base.Do();
            vtkPropPicker = vtkPropPicker.New();
        }

        public override void Cancel()
        {
            base.Cancel();
            if (vtkPropPicker != null)
            {
                vtkPropPicker.Dispose();
                vtkPropPicker = null;
            }
            OnActorPicked = null;
        }

        private void PickActor(int[] clickPos)
        {
            vtkPropPicker.Pick(clickPos[0], clickPos[1], 0, VTKHost.Render);

            var actor = vtkPropPicker.GetActor();
            if (actor != null)
            {
                OnActorPicked?.Invoke(actor);
            }
        }

        public override void HandleLeftButtonDown(vtkObject sender, vtkObjectEventArgs e)
        {
            // The base call sets clickPos, which the pick below reads, so it must come first.
            base.HandleLeftButtonDown(sender, e);
            PickActor(clickPos);
        }
   }
}

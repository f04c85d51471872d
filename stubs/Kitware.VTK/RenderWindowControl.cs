// Stand-in for Kitware ActiViz (Kitware.VTK, not served): the Windows Forms render control. A renderer stand-in:
// it holds a render window and turns mouse input into the interactor's events; nothing is drawn.
using System.Windows.Forms;

namespace Kitware.VTK
{
    public class RenderWindowControl : UserControl
    {
        public RenderWindowControl()
        {
            RenderWindow = new vtkRenderWindow();
        }

        public vtkRenderWindow RenderWindow { get; }

        /// <summary>
        /// Only stored here: this stub adds no actors when it is set, while ActiViz puts test
        /// actors in the scene.
        /// </summary>
        public bool AddTestActors { get; set; }

        public string TestText { get; set; }

        private void SetPosition(MouseEventArgs e)
        {
            // VTK counts pixels from the bottom-left corner.
            RenderWindow.GetInteractor().SetEventPosition(e.X, Height - e.Y - 1);
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            RenderWindow.SetSize(Width, Height);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            SetPosition(e);
            if (e.Button == MouseButtons.Left) RenderWindow.GetInteractor().RaiseMouse(nameof(vtkObject.LeftButtonPressEvt));
            if (e.Button == MouseButtons.Right) RenderWindow.GetInteractor().RaiseMouse(nameof(vtkObject.RightButtonPressEvt));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            SetPosition(e);
            if (e.Button == MouseButtons.Left) RenderWindow.GetInteractor().RaiseMouse(nameof(vtkObject.LeftButtonReleaseEvt));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            SetPosition(e);
            RenderWindow.GetInteractor().RaiseMouse(nameof(vtkObject.MouseMoveEvt));
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            SetPosition(e);
            RenderWindow.GetInteractor().RaiseMouse(e.Delta > 0 ? nameof(vtkObject.MouseWheelForwardEvt) : nameof(vtkObject.MouseWheelBackwardEvt));
        }
    }
}

using Kitware.VTK;

namespace WPF.VTK
{
    /// <summary>
    /// One interaction mode of the 3D view (VTKMap3D); like IVTK2DCommand, VTKHost passes it the mouse and
    /// wheel events of the view.
    /// </summary>
    public interface IVTK3DCommand
    {
        void Cancel();
        VTKHost VTKHost { get; set; }
        void Do();
        void HandleLeftButtonDown(vtkObject sender, vtkObjectEventArgs e);
        void HandleRightButtonDown(vtkObject sender, vtkObjectEventArgs e);
        void HandleMouseMove(vtkObject sender, vtkObjectEventArgs e);
        void HandleLeftButtonUp(vtkObject sender, vtkObjectEventArgs e);
        void HandleMouseWheelForward(vtkObject sender, vtkObjectEventArgs e);
        void HandleMouseWheelBackward(vtkObject sender, vtkObjectEventArgs e);
    }
}

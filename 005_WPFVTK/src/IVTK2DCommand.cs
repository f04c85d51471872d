/*
 * Declares a map tool: a command tied to a VTKHost, started with Do, stopped with Cancel, and fed
 * VTK mouse-button, move and wheel events through its handlers.
 */
using Kitware.VTK;

namespace WPF.VTK
{
    public interface IVTK2DCommand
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
    public enum PointShape { Circle, Triangle }
}

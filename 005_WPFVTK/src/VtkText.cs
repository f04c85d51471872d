/*
 * Holds a label's position, string and color with its actor so it can be redrawn.
 */
using Kitware.VTK;
using QuariLor;

namespace WPF.VTK
{
    public class VtkText
    {
        public ICoordinate Coordinate { get; set; }

        public vtkActor VtkActor { get; set; }

        public string Text { get; set; }

        public byte[] Color { get; set; }
    }
}

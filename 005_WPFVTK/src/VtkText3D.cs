/*
 * Links a text label's actor to its anchor coordinate and its internal color.
 */
using Kitware.VTK;
using QuariLor;

namespace WPF.VTK
{
    public class VtkText3D
    {
        public vtkActor VtkActor { get; set; }

        public ICoordinate Coordinate { get; set; }

        internal byte[] Color { get; set; }
    }
}

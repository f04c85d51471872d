/*
 * Links a drawn point's actor to its coordinate and its internal color.
 */
using Kitware.VTK;
using QuariLor;

namespace WPF.VTK
{
    public class VtkPoint3D
    {
        public vtkActor VtkActor { get; set; }

        public ICoordinate Coordinate { get; set; }

        internal byte[] Color { get; set; }
    }
}

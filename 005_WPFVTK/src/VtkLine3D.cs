/*
 * Links one drawn line's actor to its two end coordinates and its assembly-internal color.
 */
using Kitware.VTK;
using QuariLor;

namespace WPF.VTK
{
    public class VtkLine3D
    {
        public vtkActor VtkActor { get; set; }

        public ICoordinate Coordinate1 { get; set; }
        public ICoordinate Coordinate2 { get; set; }

        internal byte[] Color { get; set; }
    }
}

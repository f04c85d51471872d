/*
 * Pairs a VTK actor with the two end coordinates of one line segment.
 */
using Kitware.VTK;
using QuariLor;

namespace WPF.VTK
{
    public class VtkLine
    {
        public vtkActor VtkActor { get; set; }
        public ICoordinate Coordinate1 { get; set; }
        public ICoordinate Coordinate2 { get; set; }
    }
}

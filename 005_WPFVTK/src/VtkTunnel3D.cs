/*
 * Links a tunnel or arrow actor to its two end coordinates, its radius and its internal color.
 */
using Kitware.VTK;
using QuariLor;

namespace WPF.VTK
{
    public class VtkTunnel3D
    {
        public vtkActor VtkActor { get; set; }

        public ICoordinate Coordinate1 { get; set; }
        public ICoordinate Coordinate2 { get; set; }

        public double Radius { get; set; }

        internal byte[] Color { get; set; }
    }
}

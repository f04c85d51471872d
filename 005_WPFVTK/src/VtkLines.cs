/*
 * Keeps one VTK actor together with every segment it draws, each stored as a start-end coordinate
 * pair.
 */
using Kitware.VTK;
using QuariLor;
using System.Collections.Generic;

namespace WPF.VTK
{
    public class VtkLines
    {
        public vtkActor VtkActor { get; set; }
        public List<KeyValuePair<ICoordinate, ICoordinate>> Lines { get; } = new List<KeyValuePair<ICoordinate, ICoordinate>>();
    }
}

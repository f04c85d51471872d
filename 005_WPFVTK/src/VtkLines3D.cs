/*
 * Links the single actor that draws a batch of segments to the source-target coordinate pairs it
 * was built from and to its internal color.
 */
using Kitware.VTK;
using QuariLor;
using System.Collections.Generic;

namespace WPF.VTK
{
    public class VtkLines3D
    {
        public vtkActor VtkActor { get; set; }

        internal byte[] Color { get; set; }

        /// <summary>
        /// Key是Source，Value是Target
        /// </summary>
        public List<KeyValuePair<ICoordinate, ICoordinate>> Lines { get; set; } = new List<KeyValuePair<ICoordinate, ICoordinate>>();
    }
}

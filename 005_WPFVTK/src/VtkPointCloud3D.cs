/*
 * Links the single actor that draws a set of points to their coordinates and its internal color.
 */
using Kitware.VTK;
using QuariLor;
using System.Collections.Generic;

namespace WPF.VTK
{
    public class VtkPointCloud3D
    {
        public vtkActor VtkActor { get; set; }

        /// <summary>
        /// 所有坐标点
        /// </summary>
        public List<ICoordinate> Coordinates { get; set; }

        internal byte[] Color { get; set; }
    }
}

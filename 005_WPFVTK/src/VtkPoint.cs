/*
 * Adds the drawing shape to a point record so resizing can redraw it.
 */
using Kitware.VTK;
namespace WPF.VTK
{
    public class VtkPoint: VtkPoint3D
    {
        internal PointShape PointShape { get; set; }
    }
}

/*
 * Renderer contract: fill a coloured face through a set of coordinates, and draw coloured text at
 * a 3D point.
 */
using QuariLor;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace TMOS_DATA.Frm
{
    public interface IRender
    {
        void DrawAngleFace(IEnumerable<ICoordinate> point3Ds, Color brush);

        void DrawAngleText(Point3D point3D, string text, Color brush);

    }
}

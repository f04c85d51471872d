/*
 * Shows one FmosPolygon as a flat mesh coloured by its ARGB value.
 */
using QuariLor.Geometry;
using System.Windows;
using System.Windows.Media.Media3D;

namespace JalvoNo
{
    public class PolygonVisual3D : UIElement3D
    {
        public PolygonVisual3D(FmosPolygon fmosPolygon)
        {
            GeometryModel3D gm3d = new GeometryModel3D();
            gm3d.Material = HelixToolkit.Wpf.MaterialHelper.CreateMaterial(fmosPolygon.ARGB.ToColor());
            // Sharing the material with the back face makes the polygon visible from both sides,
            // whichever way its vertices wind.
            gm3d.BackMaterial = gm3d.Material;
            gm3d.Geometry = fmosPolygon.GetGeometry();
            this.Visual3DModel = gm3d;
        }
    }
}

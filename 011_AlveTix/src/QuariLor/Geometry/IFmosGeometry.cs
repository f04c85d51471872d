/*
 * Declares named, coloured geometry that yields its GeoPoint feature points.
 */
using System.Collections.Generic;

namespace QuariLor.Geometry
{
    public interface IFmosGeometry
    {
        string Name { get; set; }
        uint[] ARGB { get; set; }
        IEnumerable<GeoPoint> GetFeaturePoints();
    }
}

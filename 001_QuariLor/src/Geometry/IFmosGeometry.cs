/*
 * Contract for a named, colored geometry that exposes its feature points as GeoPoint.
 */
using QuariLor;
using System.Collections.Generic;

namespace QuariLor.Geometry
{
    /// <summary>
    /// General Geometry interface
    /// </summary>
    public interface IFmosGeometry
    {
        string Name { get; set; }
        uint[] ARGB { get; set; }
        IEnumerable<GeoPoint> GetFeaturePoints();
    }
}

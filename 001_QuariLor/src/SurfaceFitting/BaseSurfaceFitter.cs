/*
 * Holds a minimum sample count that only subclasses can set.
 */
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace QuariLor.SurfaceFitting
{
    public class BaseSurfaceFitter
    {
        public int MinSampleCount { get; protected set; }
    }
}

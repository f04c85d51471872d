/*
 * Boundary of an area as a list of coordinates, optionally filled from a given sequence.
 */
using System.Collections.Generic;

namespace QuariLor.TsScan
{
    public class AreaDef
    {
        public AreaDef() { }
        public AreaDef(IEnumerable<Coordinate> cs) {
            this.BorderPoints.AddRange(cs);
        }
        public List<Coordinate> BorderPoints { get; private set; } = new List<Coordinate>(1000);
    }
}

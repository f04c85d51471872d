/*
 * Extends GeoPoint with an integer Index that no constructor sets, so it starts at 0. Copying from
 * a GeoPoint also copies Name, while copying from XYZ takes only the coordinates.
 */
using QuariLor.Geometry;
using System;

namespace QuariLor.RoadDesign {
    public class IndexPoint : GeoPoint {
        public IndexPoint() : base() { }
        /// <summary>
        /// 索引
        /// </summary>
        public int Index { get; set; }

        public IndexPoint(XYZ xyz) : this(xyz.X, xyz.Y, xyz.Z) { }
        public IndexPoint(GeoPoint xyz) : this(xyz.X, xyz.Y, xyz.Z) { this.Name = xyz.Name; }
        public IndexPoint(double x, double y, double z) : base(x, y, z) { }
    }
}

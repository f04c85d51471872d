/*
 * Holds an ordered list of GeoPoint vertices with a color and a Name, and derives axis lines from
 * the first four vertices. Move, Rotate, ConvertToLocalCoord, Convert and Project each deep-clone
 * the polygon and replace every cloned vertex, leaving the receiver's vertices as they were.
 * ToLocalCoord is the exception: it rewrites the existing vertex objects in place. The minus
 * operator is Move with the vector negated.
 */
using System.Collections.Generic;

using MathNet.Numerics.LinearAlgebra;

namespace QuariLor.Geometry
{
    /// <summary>
    /// 多边形,坐标系是FMOS
    /// </summary>
    public class FmosPolygon : BaseFmosGeometry
    {
        /// <summary>
        /// 构成面的点集
        /// </summary>
        public List<GeoPoint> Points { get; set; } = new List<GeoPoint>();
        public FmosPolygon() { }
        /// <summary>
        /// Adds the given point objects without cloning them, so the polygon shares them with the
        /// caller.
        /// </summary>
        public FmosPolygon(IEnumerable<GeoPoint> pts) { Points.AddRange(pts); }
        public void ToLocalCoord(TMOSCoorsSys TMOSCoorsSys)
        {
            // Each vertex is edited through SetValue rather than replaced, so every other holder
            // of the same GeoPoint objects also sees the local coordinates.
            foreach (var item in Points)
            {
                var p = item.GetLocalCoord(TMOSCoorsSys);
                item.SetValue(p);
            }
        }

        public override IEnumerable<GeoPoint> GetFeaturePoints()
        {
            return Points;
        }

        public FmosPolygon Move(XYZ vector)
        {
            var clone = DeepClone();
            // The loop bound is taken from this polygon, which matches the clone's count because
            // DeepClone copies every vertex.
            for (int i = 0; i < Points.Count; i++)
                clone.Points[i] = clone.Points[i] + vector;
            return clone;
        }

        public static FmosPolygon operator -(FmosPolygon geo, XYZ vector)
        {
            // For example, subtracting (1,2,0) moves every vertex by (-1,-2,0).
            return geo.Move(vector * -1);
        }
        public FmosPolygon Rotate(XYZ basePoint, XYZ vector)
        {
            var model = this.DeepClone();
            for (int i = 0; i < Points.Count; i++)
                model.Points[i] = model.Points[i].Rotate(basePoint,vector);
            return model;
        }

        public FmosLine GetYAxis()
        {
            FmosLine line = new FmosLine();
            // Joins the midpoint of vertices 0 and 3 to the midpoint of vertices 1 and 2. For
            // (0,0),(4,0),(4,2),(0,2) this gives (0,1) to (4,1). Fewer than four vertices makes
            // the indexing throw.
            line.P1 = new GeoPoint((Points[0] + Points[3]) / 2d);
            line.P2 = new GeoPoint((Points[1] + Points[2]) / 2d);
            return line;
        }
        public FmosLine GetXAxis()
        {
            FmosLine line = new FmosLine();
            // Runs from the midpoint of vertices 0 and 3 to vertex 3; with the same rectangle that
            // is (0,1) to (0,2).
            line.P1 = new GeoPoint((Points[0] + Points[3]) / 2d);
            line.P2 = new GeoPoint(Points[3]);
            return line;
        }

        public FmosPolygon DeepClone()
        {
            var newGeo = new FmosPolygon();
            for (int i = 0; i < Points.Count; i++)
            {
                newGeo.Points.Add(Points[i].Clone());
            }
            newGeo.Name = this.Name;
            newGeo.ARGB[0] = ARGB[0];
            newGeo.ARGB[1] = ARGB[1];
            newGeo.ARGB[2] = ARGB[2];
            newGeo.ARGB[3] = ARGB[3];
            return newGeo;
        }

        public FmosPolygon ConvertToLocalCoord(TMOSCoorsSys coorsSys)
        {
            FmosPolygon model = this.DeepClone();
            for (int i = 0; i < Points.Count; i++)
            {
                model.Points[i]= model.Points[i].GetLocalCoord(coorsSys);
            }
            return model;
        }

        public FmosPolygon Rotate(Matrix<double> R)
        {
            var model = this.DeepClone();
            for (int i = 0; i < Points.Count; i++)
            {
                model.Points[i] = model.Points[i].Rotate(R);
            }
            return model;
        }
        public FmosPolygon Convert(TMOSCoorsSys source, TMOSCoorsSys target)
        {
            var model = this.DeepClone();
            for (int i = 0; i < Points.Count; i++)
            {
                model.Points[i] = model.Points[i].Convert(source,target);
            }
            return model;
        }
        public FmosPolygon Project(CoordSysBasic coordSysBasic)
        {
            var model = this.DeepClone();
            for (int i = 0; i < Points.Count; i++)
            {
                model.Points[i] = model.Points[i].LinearCombination(coordSysBasic);
            }
            return model;
        }
    }

}

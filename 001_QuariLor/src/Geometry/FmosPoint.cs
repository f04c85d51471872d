/*
 * A colored point: a GeoPoint that also carries a four-entry ARGB array and serves as its own
 * single feature point. Every transform runs the GeoPoint operation and wraps the resulting
 * coordinates in a new FmosPoint. Name and the color values are copied onto the result, so the
 * receiver's coordinates stay as they were and no two instances share a color array.
 */
using System;
using System.Collections.Generic;

using MathNet.Numerics.LinearAlgebra;

namespace QuariLor.Geometry
{
    public class FmosPoint : GeoPoint, IFmosGeometry
    {
        public IEnumerable<GeoPoint> GetFeaturePoints()
        {
            // Returns this instance itself, so changes made to the returned point change this
            // point.
            return new[] {this };
        }
        public uint[] ARGB { get; set; }=new uint[4];
        public FmosPoint() { }
        public FmosPoint(XYZ p):base(p ){ }
        public new FmosPoint Move(XYZ vector)
        {
            var p = base.Move(vector);
            FmosPoint model = new FmosPoint(p);
            model.Name = Name;
            SetARGB(model);
            return model;
        }
        protected void SetARGB(IFmosGeometry geo)
        {
            // Copies the values rather than assigning the array, so the target keeps its own
            // array. The target's ARGB must already hold at least four entries.
            geo.ARGB[0] = ARGB[0];
            geo.ARGB[1] = ARGB[1];
            geo.ARGB[2] = ARGB[2];
            geo.ARGB[3] = ARGB[3];
        }
        FmosPoint GetInstance(GeoPoint geoPoint)
        {
            // Used after each base transform: the coordinates come from geoPoint, while Name and
            // colors come from this point.
            FmosPoint model = new FmosPoint(geoPoint);
            model.Name = Name;
            SetARGB(model);
            return model;
        }
        public new FmosPoint Rotate(XYZ basePoint, XYZ vector)
        {
            var p = base.Rotate(basePoint, vector);
            return GetInstance(p);
        }
        public new FmosPoint DeepClone()
        {
            FmosPoint model = new FmosPoint(this);
            model.Name =Name;
            SetARGB(model);
            return model;
        }

        new public FmosPoint GetLocalCoord(TMOSCoorsSys TMOSCoorsSys)
        {
            var p = base.GetLocalCoord(TMOSCoorsSys);
            return GetInstance(p);
        }
        new public FmosPoint Project(CoordSysBasic TMOSCoorsSys)
        {
            var p = base.LinearCombination(TMOSCoorsSys);
            return GetInstance(p);
        }

        new public FmosPoint Rotate(Matrix<double> R)
        {
            var p = base.Rotate(R);
            return GetInstance(p);
        }

        new public FmosPoint Convert(TMOSCoorsSys source, TMOSCoorsSys target)
        {
            var p = base.Convert(source, target);
            return GetInstance(p);
        }
    }

}

/*
 * Represents a segment between two GeoPoint endpoints and offers translation, rotation about an
 * axis or by a matrix, projection onto a basis and conversion between coordinate systems. Every
 * transform first calls DeepClone and then replaces both endpoints of the clone with the result of
 * the matching GeoPoint method. The returned line therefore holds its own point objects and is not
 * tied to the receiver's endpoints.
 */
using System;
using System.Collections.Generic;

using MathNet.Numerics.LinearAlgebra;

namespace QuariLor.Geometry
{
    /// <summary>
    /// FMOS网线
    /// </summary>
    public class FmosLine : BaseFmosGeometry
    {
        public GeoPoint P1 { get; set; } = new GeoPoint();
        public GeoPoint P2 { get; set; } = new GeoPoint();
        /// <summary>
        /// Returns the live endpoint objects, not copies, so editing a returned point changes this
        /// line.
        /// </summary>
        public override IEnumerable<GeoPoint> GetFeaturePoints()
        {
            return new[] { P1, P2 };
        }
        /// <summary>
        /// Computes P2 minus P1: for P1 (1,0,0) and P2 (4,4,0) the result is (3,4,0). The GeoPoint
        /// subtraction makes the result carry P2's Name.
        /// </summary>
        public XYZ GetVector()
        {
            return  P2 - P1;
        }
        public FmosLine Move(XYZ vector)
        {
            var model = DeepClone();
            model.P1 = model.P1.Move(vector);
            model.P2 = model.P2.Move(vector);
            return model;
        }
        public FmosLine Rotate(XYZ basePoint, XYZ vector)
        {
            var model = DeepClone();
            model.P1 = model.P1.Rotate(basePoint,vector);
            model.P2 = model.P2.Rotate(basePoint, vector);
            return model;
        }
        public FmosLine DeepClone()
        {
            // Copies the four color entries one by one into the new line's own ARGB array instead
            // of sharing the reference. It also clones both endpoints, so later edits to either
            // line cannot reach the other.
            var newLine = new FmosLine() { Name = this.Name };
            newLine.ARGB[0] = ARGB[0];
            newLine.ARGB[1] = ARGB[1];
            newLine.ARGB[2] = ARGB[2];
            newLine.ARGB[3] = ARGB[3];
            newLine.P1 = P1.Clone();
            newLine.P2 = P2.Clone();
            return newLine;
        }
        /// <summary>
        /// 转换为本地坐标系
        /// </summary>
        /// <param name="coorsSys"></param>
        public FmosLine GetLocalCoord(TMOSCoorsSys coorsSys)
        {
            var model = this.DeepClone();
            model.P1 =model.P1.GetLocalCoord(coorsSys);
            model.P2 = model.P2.GetLocalCoord(coorsSys);
            return model;
        }
        public FmosLine Rotate(Matrix<double> R)
        {
            var model = this.DeepClone();
            model.P1 = model.P1.Rotate(R);
            model.P2 = model.P2.Rotate(R);
            return model;
        }
        public FmosLine Project(CoordSysBasic coordSysBasic)
        {
            var model = this.DeepClone();
            model.P1 = model.P1.LinearCombination(coordSysBasic);
            model.P2 = model.P2.LinearCombination(coordSysBasic);
            return model;
        }

        public FmosLine Convert(TMOSCoorsSys source, TMOSCoorsSys target)
        {
            var model = this.DeepClone();
            model.P1 = model.P1.Convert(source, target);
            model.P2 = model.P2.Convert(source, target);
            return model;
        }
    }
}

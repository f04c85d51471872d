/*
 * Extends the segment with an outer radius R and an inner radius InnerR, describing a hollow tube
 * from P1 to P2. Its transforms hide the FmosLine ones with new instead of overriding them. Each
 * one clones through this class's DeepClone, so both radii survive. A call made through a variable
 * typed as FmosLine binds to the FmosLine version, which builds a plain FmosLine and drops R and
 * InnerR.
 */
using System;
using System.Text;

using MathNet.Numerics.LinearAlgebra;

namespace QuariLor.Geometry
{
    public class FmosPipe:FmosLine
    {
        /// <summary>
        /// 内部半径
        /// </summary>
        public double InnerR { get; set; }=0d;
        /// <summary>
        /// 外部半径
        /// </summary>
        public double R { get; set; }=0d;
        /// <summary>
        /// 深度复制
        /// </summary>
        /// <returns></returns>
        new public FmosPipe DeepClone()
        {
            // The initializer copies Name and both radii. Colors are copied element by element and
            // the endpoints are cloned, matching FmosLine.DeepClone, which cannot be reused here
            // because it constructs an FmosLine.
            var newLine = new FmosPipe() { Name = this.Name ,InnerR=InnerR, R=R  };
            newLine.ARGB[0] = ARGB[0];
            newLine.ARGB[1] = ARGB[1];
            newLine.ARGB[2] = ARGB[2];
            newLine.ARGB[3] = ARGB[3];
            newLine.P1 = P1.Clone();
            newLine.P2 = P2.Clone();
            return newLine;
        }

        new public FmosPipe Move(XYZ vector)
        {
            var model = DeepClone();
            model.P1 = model.P1.Move(vector);
            model.P2 = model.P2.Move(vector);
            return model;
        }

        new public FmosPipe Rotate(Matrix<double> R)
        {
            var model = DeepClone();
            model.P1 = model.P1.Rotate(R);
            model.P2 = model.P2.Rotate(R);
            return model;
        }
        new public FmosPipe Rotate(XYZ basePoint, XYZ vector)
        {
            var model = DeepClone();
            model.P1 = model.P1.Rotate(basePoint, vector);
            model.P2 = model.P2.Rotate(basePoint, vector);
            return model;
        }
        new public FmosPipe Project(CoordSysBasic coordSysBasic)
        {
            var model = DeepClone();
            model.P1 = model.P1.LinearCombination(coordSysBasic);
            model.P2 = model.P2.LinearCombination(coordSysBasic);
            return model;
        }
        new public FmosPipe GetLocalCoord(TMOSCoorsSys coorsSys)
        {
            var model = this.DeepClone();
            model.P1 = model.P1.GetLocalCoord(coorsSys);
            model.P2 = model.P2.GetLocalCoord(coorsSys);
            return model;
        }

        new public FmosPipe Convert(TMOSCoorsSys source, TMOSCoorsSys target)
        {
            var model = this.DeepClone();
            model.P1 = model.P1.Convert(source, target);
            model.P2 = model.P2.Convert(source, target);
            return model;
        }
    }
}

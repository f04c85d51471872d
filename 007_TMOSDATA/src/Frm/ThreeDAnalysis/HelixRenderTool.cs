/*
 * An extension method that copies a Point3D's X, Y and Z, in that order, into a new three-element
 * array.
 */
using HelixToolkit.Wpf ;
using System.Windows.Media.Media3D;

namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    public static  class HelixRenderTool
    {
        public static double[] ToXYZArray(this Point3D point)
        {
            return new double[] { point.X, point.Y, point.Z };
        }
    }
}

using TestSupport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Kitware.VTK;
using WPF.VTK;
using Xunit;

namespace Viewers.Tests
{
    /// <summary>
    /// The 2D map host (a Windows Forms form) opened under Xvfb over the VTK stand-in, which keeps the geometry
    /// handed to it: the shapes the host works out are read back from there.
    /// </summary>
    [Collection("WinForms")]
    public class VTKHostTests
    {
        private static List<double[]> Points(vtkActor actor)
        {
            var data = (vtkPolyData)((vtkPolyDataMapper)actor.GetMapper()).Inputs.Single();
            return data.Points.Points;
        }

        private static VTKHost OpenHost()
        {
            var host = new VTKHost();
            host.Show();
            Application.DoEvents();
            return host;
        }

        [SkippableFact]
        public void VectorsAreDrawnAsAShaftAndTwoHeadStrokesAtTheTip()
        {
            Skip.IfNot(XvfbDisplay.Ensure(), "no X display and no Xvfb");
            using (var host = OpenHost())
            {
                host.MapShapeWidth = 6;

                var actor = host.DrawVectors(new[] { new double[] { 0, 0, 0, 10, 0, 0 } }, new byte[] { 255, 0, 0 });

                var p = Points(actor);
                Assert.Equal(6, p.Count);
                Assert.Equal(new double[] { 0, 0, 0 }, p[0]);
                Assert.Equal(new double[] { 10, 0, 0 }, p[1]);
                // The head strokes run back from the tip, one sixth of the symbol width long, 30 degrees off the shaft.
                Assert.Equal(new double[] { 10, 0, 0 }, p[2]);
                Assert.Equal(10 - Math.Sqrt(3) / 2, p[3][0], 9);
                Assert.Equal(-0.5, p[3][1], 9);
                Assert.Equal(10 - Math.Sqrt(3) / 2, p[5][0], 9);
                Assert.Equal(0.5, p[5][1], 9);
                Assert.Equal(new[] { 1.0, 0, 0 }, actor.GetProperty().GetColor());
            }
        }

        [SkippableFact]
        public void MapPointsAreEquilateralTrianglesOrCirclesOfTheSymbolWidth()
        {
            Skip.IfNot(XvfbDisplay.Ensure(), "no X display and no Xvfb");
            using (var host = OpenHost())
            {
                host.MapShapeWidth = 2;

                var triangle = Points(host.DrawPoint2D(new double[] { 5, 5, 0 }, true, new byte[] { 0, 0, 255 }));
                var circle = Points(host.DrawPoint2D(new double[] { 5, 5, 0 }, false, new byte[] { 0, 0, 255 }));

                Assert.Equal(3, triangle.Count);
                double side(double[] a, double[] b) => Math.Sqrt(Math.Pow(a[0] - b[0], 2) + Math.Pow(a[1] - b[1], 2));
                // Edge length is the width times 1.732, centred on the point.
                Assert.Equal(2 * 1.732, side(triangle[0], triangle[1]), 9);
                Assert.Equal(2 * 1.732, side(triangle[1], triangle[2]), 9);
                Assert.Equal(5, triangle.Average(t => t[1]), 9);
                Assert.Equal(360, circle.Count);
                Assert.All(circle, t => Assert.Equal(2, side(t, new double[] { 5, 5 }), 9));
            }
        }
    }
}

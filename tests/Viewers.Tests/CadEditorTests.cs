using TestSupport;
using System.Collections.Generic;
using System.Linq;
using MxDrawXLib;
using QuariLor;
using QuariLor.TraverseNet.AdjustDataSimulator;
using TraverseMxCadEditor;
using Xunit;

namespace Viewers.Tests
{
    /// <summary>
    /// The CAD editor form opened under Xvfb with the MxDraw stand-in: what the code draws stays on the control.
    /// </summary>
    [Collection("WinForms")]
    public class CadEditorTests
    {
        /// <summary>
        /// The points come back through out parameters so a test can later match drawn points
        /// against the very same objects.
        /// </summary>
        private static BaseSketChInfo Sketch(out ICsPoint a, out ICsPoint b, out ICsPoint c)
        {
            var sketch = new BaseSketChInfo();
            a = new BaseCsPoint { POINT_NAME = "A", X = 0, Y = 0, IsStation = true };
            b = new BaseCsPoint { POINT_NAME = "B", X = 100, Y = 0, IsControlPoint = true };
            c = new BaseCsPoint { POINT_NAME = "C", X = 100, Y = 50 };
            sketch.CsPoints.AddRange(new[] { a, b, c });
            // Paths refer to their end points by name, not by object.
            sketch.MeasurePaths.Add(new MyMeasurePath { Point1 = "A", Point2 = "B" });
            sketch.MeasurePaths.Add(new MyMeasurePath { Point1 = "A", Point2 = "C" });
            return sketch;
        }

        private static List<MxDrawEntity> Entities(Frm_CadEditor form)
        {
            // ToList takes a snapshot, so a list read before a change does not show it; tests call
            // this again after each change.
            return form.Editor.AxMxDrawX.Entities.ToList();
        }

        [SkippableFact]
        public void DisplayingATraverseLeavesItsPointsNamesAndPathsOnTheCad()
        {
            Skip.IfNot(XvfbDisplay.Ensure(), "no X display and no Xvfb");
            using (var form = new Frm_CadEditor())
            {
                form.Show();
                var sketch = Sketch(out _, out _, out _);

                form.Display(sketch, 2);

                var entities = Entities(form);
                // Sorted because the order the texts are drawn in is not part of the rule.
                Assert.Equal(new[] { "A", "B", "C" }, entities.Where(t => t.ObjectName == "McDbText").Select(t => t.Text).OrderBy(t => t));
                // The station is a circle on the station layer, the control point a triangle on its own layer.
                var station = entities.Single(t => t.ObjectName == "McDbCircle" && t.Layer == "测站");
                Assert.Equal(0, station.Points[0].x);
                Assert.Single(entities, t => t.ObjectName == "McDbPolyline" && t.Layer == "控制点");
                // Both paths start at the station, so both are arrows on the direction layer from A to their target.
                var arrows = entities.Where(t => t.Layer == "观测方向").ToList();
                Assert.Equal(2, arrows.Count);
                // Every arrow starts at x 0, the station A.
                Assert.All(arrows, t => Assert.Equal(0, t.Points[0].x));
                Assert.Contains(arrows, t => t.Points.Last().x == 100 && t.Points.Last().y == 50);
                Assert.Equal(3, form.DrawPoints.Count());
                // Counts every entity on the control, so any drawing beyond the expected one fails
                // here.
                Assert.Equal(8, entities.Count);
            }
        }

        [SkippableFact]
        public void AGuideLineToAPointInNoPathIsDrawnOnTheGuideLayer()
        {
            Skip.IfNot(XvfbDisplay.Ensure(), "no X display and no Xvfb");
            using (var form = new Frm_CadEditor())
            {
                form.Show();
                var sketch = Sketch(out _, out var b, out _);
                var d = new BaseCsPoint { POINT_NAME = "D", X = 200, Y = 0, IsControlPoint = true };
                sketch.CsPoints.Add(d);
                // D is in no measure path, so the guide line from B is its only link.
                sketch.GuideLines.Add(new KeyValuePair<ICsPoint, ICsPoint>(b, d));

                form.Display(sketch, 2);

                Assert.Contains("D", Entities(form).Select(t => t.Text));
                // The guide line is a plain line from B at x 100 to D at x 200.
                Assert.Single(Entities(form), t => t.ObjectName == "McDbLine" && t.Points[0].x == 100 && t.Points[1].x == 200 && t.Layer == "辅助线");
            }
        }

        [SkippableFact]
        public void DeletingASelectedPointTakesItsNameAndPathsWithIt()
        {
            Skip.IfNot(XvfbDisplay.Ensure(), "no X display and no Xvfb");
            using (var form = new Frm_CadEditor())
            {
                form.Show();
                var sketch = Sketch(out _, out var b, out _);
                form.Display(sketch, 2);
                // Found by object identity with the sketch's B, which is why Sketch hands it out.
                var drawnB = form.DrawPoints.Single(t => t.Point == b);

                form.Select(drawnB.MxID);
                form.DeleteSelectedPointsAndLines(out var points, out var lines);

                Assert.Same(b, Assert.Single(points));
                // Only path A–B, the first one, touches B, so A–C survives and leaves one arrow on
                // the direction layer.
                Assert.Same(sketch.MeasurePaths[0], Assert.Single(lines));
                var entities = Entities(form);
                Assert.DoesNotContain(entities, t => t.Text == "B");
                Assert.Single(entities, t => t.Layer == "观测方向");
                // The drawn points drop from 3 to 2.
                Assert.Equal(2, form.DrawPoints.Count());
            }
        }

        [SkippableFact]
        public void AnErrorEllipseIsSampledFromEndToEndOfItsMajorAxis()
        {
            Skip.IfNot(XvfbDisplay.Ensure(), "no X display and no Xvfb");
            using (var form = new Frm_CadEditor())
            {
                form.Show();
                // Azimuth 90 lays the major axis along X, so the 100 samples run from X = -10 to X = 10.
                var ellipse = form.DrawEllipse(new BaseCsPoint { X = 0, Y = 0 }, 10, 5, 90);

                Assert.Equal(100, ellipse.EllipsePoints.Count);
                Assert.Equal(-10, ellipse.EllipsePoints.Min(t => t.X), 9);
                Assert.Equal(10, ellipse.EllipsePoints.Max(t => t.X), 9);
                // The two samples at the axis ends must still give each point a real Y, not NaN.
                Assert.All(ellipse.EllipsePoints, t => Assert.False(double.IsNaN(t.Y)));
            }
        }

        [SkippableFact]
        public void FitPointSizeIsATenthOfTheShortestPath()
        {
            Skip.IfNot(XvfbDisplay.Ensure(), "no X display and no Xvfb");
            using (var form = new Frm_CadEditor())
            {
                var sketch = Sketch(out _, out _, out _);
                // A-B is 100 long, A-C about 111.8.
                Assert.Equal(10, form.GetFitPointSize(sketch), 9);

                sketch.MeasurePaths.Clear();
                // X names no point in the sketch; the size then falls back to 1, the same as for
                // an empty sketch.
                sketch.MeasurePaths.Add(new MyMeasurePath { Point1 = "A", Point2 = "X" });
                Assert.Equal(1, form.GetFitPointSize(sketch));
                Assert.Equal(1, form.GetFitPointSize(new BaseSketChInfo()));
            }
        }
    }
}

/*
 * Base WPF control that draws 3D analysis overlays through abstract primitives, so a subclass
 * chooses the actual visual types: T for text, F for lines, faces and arrows, P for plane points.
 * Each public draw method calls one primitive and records the result in a list or dictionary, so
 * it can later be found, redrawn or removed through the two Remove overloads. Arrows and their
 * labels are kept in two dictionaries under the same CoordinateVector key. Every arrow removal
 * path clears both dictionaries together.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using MyUiLibrary;
namespace TMOS_DATA.Frm.ThreeDAnalysis
{
    public abstract class BaseRender<T,F,P>:UserControl
    {

        protected List<T> SupportTexts { get; } = new List<T>();
        /// <summary>
        /// Holds one label per arrow, under the same key as in arrows. RemoveArrows and
        /// UpdateArrows index it by that key, so both dictionaries must gain and lose entries
        /// together.
        /// </summary>
        protected Dictionary<CoordinateVector, T> arrowTextBlocks { get; } = new Dictionary<CoordinateVector, T>();
        protected Dictionary<long, T> PointNames { get; } = new Dictionary<long, T>();

        protected abstract void Remove(F actorVisual);
        protected abstract void Remove(T actorVisual);

        protected Dictionary<CoordinateVector, Actor<F>> arrows { get; } = new Dictionary<CoordinateVector, Actor<F>>();
        public double matchRange { get; set; } = 1;
        protected double commonFontSize { get; set; } = 15;
        protected double pointSize { get; set; } = 10;
        protected List<Actor<F>> SupportFaces { get; } = new List<Actor<F>>();
        protected List<Actor<F>> SupportLines { get; } = new List<Actor<F>>();
        protected List<P> SupportPoints { get; } = new List<P>();
        protected Dictionary<long, P> Points { get; } = new Dictionary<long, P>();

        public double MaxArrowLenght { get; set; } = 3;
        public double MaxVerLenght { get; set; } = 1;
        /// <summary>
        /// With the defaults (3 and 1), short vectors are still drawn at least 1 unit long.
        /// </summary>
        protected double minArrowLenght =>  MaxArrowLenght / 3;
        /// <summary>
        /// Scale from vector length to drawn length. With the defaults it is 3 / 1 = 3, so a vector
        /// of length 0.5 is drawn 1.5 long.
        /// </summary>
        protected double k => MaxArrowLenght / MaxVerLenght;


        /// <summary>
        /// Keeps only support lines that are FmosActor&lt;F, G&gt; and removes the visuals of all
        /// others before dropping them from the list.
        /// </summary>
        public void RmoveSupportLinesWhereIsNot<G>()
        {
            // The filter is lazy and is enumerated here, before RemoveAll changes the list.
            var removeList = SupportLines.Where(s => !(s is FmosActor<F, G>));
            foreach (var item in removeList)
            {
                Remove(item.ActorVisual);
            }
            SupportLines.RemoveAll(s => !(s is FmosActor<F, G>));
        }

        protected Color projectionLineColor { get;  } = Colors.Blue;
        public void DrawProjectLine(SectionThreeD p)
        {
            // Skips drawing when an existing support line already wraps an equal SectionThreeD, so
            // repeated calls for the same section add only one line.
            if (SupportLines.Exists(t => (t is FmosActor<F, SectionThreeD>) && (t as FmosActor<F, SectionThreeD>).Geometry.Equals(p)))
                return;
            // The line runs from the section's begin point to its end point, given in E, N, Z
            // order.
            var lineVisual = DrawLines(new[] { new double[] { p.BeginE, p.BeginN, p.BeginZ }, new double[] { p.EndE, p.EndN, p.EndZ } }, projectionLineColor);
            SupportLines.Add(new FmosActor<F, SectionThreeD>(lineVisual, p));
        }

        public void UpdateArrows()
        {
            // The keys are copied to a list first, because RemoveArrows clears the dictionary.
            // Every arrow is then redrawn with the current k, for example after MaxArrowLenght
            // changes.
            var cvs = arrows.Select(t => t.Key).ToList();
            RemoveArrows();
            foreach (var item in cvs)
            {
                DrawArrow(item);
            }
        }

        public void RemoveArrows()
        {

            foreach (var item in arrows)
            {
                Remove(arrowTextBlocks[item.Key]);
                Remove(item.Value.ActorVisual);
            }
            arrows.Clear();
            arrowTextBlocks.Clear();
        }



        /// <summary>
        /// Removes all old arrows whose study point ID matches an input first, then draws every
        /// input. UpdateArrow does the same work one item at a time.
        /// </summary>
        public void UpdateArrows(IEnumerable<CoordinateVector> cvs)

        {

            foreach (var tt in cvs)
            {
                foreach (var item in arrows)
                {

                    if (item.Key.StudyPoint.ID == tt.StudyPoint.ID)
                    {
                        Remove(arrowTextBlocks[item.Key]);
                        Remove(item.Value.ActorVisual);
                        arrows.Remove(item.Key);
                        arrowTextBlocks.Remove(item.Key);

                        // Leaving the loop right after the removal keeps the enumerator from
                        // advancing over the changed dictionary. Only the first match per input is
                        // removed.
                        break;
                    }

                }

            }
            foreach (var item in cvs)
            {
                DrawArrow(item);
            }
        }

        private void DrawArrow(CoordinateVector coordinateVer)
        {
            // A zero-length vector draws nothing and adds no entry to either dictionary.
            if (VectorTool.GetVectorLenght(coordinateVer.ProjectVector) == 0) return;
            double len = VectorTool.GetVectorLenght(coordinateVer.ProjectVector) * k;

            if (len < minArrowLenght) len = minArrowLenght;
            // Example with defaults: a length of 0.2 scales to 0.6, is raised to 1, and the tip is
            // placed 1 unit along the vector from CycCoordinate().
            var point = VectorTool.GetCoordinateAlongVector(coordinateVer.ProjectVector, coordinateVer.CycCoordinate(), len);
            // A Color value of 0 gives a red arrow. Any other value gives blue.
            var arrow = DrawArrow(coordinateVer.StudyPoint, point, coordinateVer.Color == 0 ? Colors.Red : Colors.Blue, coordinateVer);
            // Dictionary.Add throws if an equal key is already present, so the old arrow must be
            // removed before the same vector is drawn again.
            arrows.Add(coordinateVer, new Actor<F>(arrow));
            DrawArrowTextBlock(coordinateVer);

        }

        public void DrawArrowTextBlock(CoordinateVector coordinateVer)
        {
            var len = VectorTool.GetVectorLenght(coordinateVer.ProjectVector) * k;
            if (len < minArrowLenght) 
                len = minArrowLenght;
            // The label sits 10% beyond the arrow tip, for example at 1.1 when the drawn length is
            // 1.
            var point = VectorTool.GetCoordinateAlongVector(coordinateVer.ProjectVector, coordinateVer.CycCoordinate(), len * 1.1);
           

            // The text shows the unscaled vector length with two decimals, for example "0.50", not
            // the drawn length.
            arrowTextBlocks.Add(coordinateVer, DrawText(point, coordinateVer.ProjectVector.GetLenght().ToString("F2"), Colors.Orange));
        }
       

        protected abstract F DrawLines(IEnumerable<double[]> points, Color color);
        protected abstract F DrawArrow(ICoordinate p1, ICoordinate p2, Color color, CoordinateVector coordinateVer);
        protected abstract F drawArrow(ICoordinate p1, ICoordinate p2, Color color);
        protected abstract T DrawText(ICoordinate coordinate, string text, Color color);
        protected abstract P DrawPlanePoint(ICoordinate p, double size, Color color);
        protected abstract F DrawFace(IEnumerable<ICoordinate> coordinates, Color brush);

        public void DrawArrow(ICoordinate p1, ICoordinate p2, Color brush)
        {
            var obj = drawArrow(p1, p2, brush);

            // These arrows are kept in SupportFaces together with their end point, separate from
            // the vector arrows dictionary.
            SupportFaces.Add(new FmosActor<F, ICoordinate>(obj, p2));

        }

        public void UpdateArrow(IEnumerable<CoordinateVector> coordinates)
        {
            foreach (var item in coordinates)
            {
                foreach (var actor in arrows)
                {
                    if (actor.Key.StudyPoint.ID == item.StudyPoint.ID)
                    {
                        Remove(arrowTextBlocks[actor.Key]);
                        Remove(actor.Value.ActorVisual);
                        arrows.Remove(actor.Key);
                        arrowTextBlocks.Remove(actor.Key);
                        break;
                    }
                }
                DrawArrow(item);
            }

        }

        public void DrawPointOnGround(StudyPoint point)
        {
            // Z is set to zero on the passed point before drawing, so the marker lies on the
            // ground plane.
            point.Z = 0;
            // The marker's size is half of pointSize, which is 5 with the default value.
            SupportPoints.Add(DrawPlanePoint(point, pointSize / 2, Colors.Gray));



        }
        public void DrawAngleFace(IEnumerable<ICoordinate> point3Ds, Color brush)
        {
            var obj = DrawFace(point3Ds, brush);
            SupportFaces.Add(new FmosActor<F, IEnumerable<ICoordinate>>(obj, point3Ds));
        }

    }
    /// <summary>
    /// Binds the generic types to WPF: TextBlock for labels, Visual3D for lines, faces and arrows,
    /// and Ellipse for plane points.
    /// </summary>
    public abstract class BaseHelixRender: BaseRender<System.Windows.Controls.TextBlock, System.Windows.Media.Media3D.Visual3D, System.Windows.Shapes.Ellipse>
    {
    }

    /// <summary>
    /// Pairs a drawn visual with the geometry it came from. DrawProjectLine compares that geometry
    /// for equality, and RmoveSupportLinesWhereIsNot filters on its type argument G.
    /// </summary>
    public class FmosActor<T,G> : Actor<T>
    {
        public FmosActor(T actor):base(actor)
        {
            ActorVisual = actor;
        }

        public FmosActor(T actor, G geometry):this(actor)
        {
            Geometry = geometry;
        }

        public G Geometry { get; set; }
    }
}

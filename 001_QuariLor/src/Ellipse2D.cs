/*
 * Holds a fitted ellipse in a north/east plane: its conic coefficients, centre, the endpoints of
 * both axes and sample points. Each axis length is the straight-line distance between that axis's
 * two endpoints. The generic subclass adds the points the ellipse was fitted from, and Copy
 * rebuilds the same ellipse around fit points of another type.
 */
using System.Collections.Generic;

namespace QuariLor
{
    public class Ellipse2D<T> : Ellipse2D
    {
        public List<T> UseToFitPoints { get;} = new List<T>();

        /// <summary>
        /// Centre, axis endpoints and SimulatePoints entries are carried over, and UseToFitPoints
        /// takes the given sequence. ABCDEF is assigned rather than rebuilt, so both ellipses refer
        /// to the same coefficient array.
        /// </summary>
        public Ellipse2D<C> Copy<C>(IEnumerable<C> useToFitEllipsePoints) {

            Ellipse2D<C> e = new Ellipse2D<C>();

            e.ABCDEF = ABCDEF;
            e.Center = Center;
            e.LongAxisP1 = LongAxisP1;
            e.LongAxisP2 = LongAxisP2;
            e.ShortAxisP1 = ShortAxisP1;
            e.ShortAxisP2 = ShortAxisP2;

            e.SimulatePoints.AddRange(SimulatePoints);

            e.UseToFitPoints.AddRange(useToFitEllipsePoints);

            return e;
        }
    }

    public abstract class Ellipse2D
    {
        public TwoDimCoordinate Center { get; set; }
        public TwoDimCoordinate ShortAxisP1 { get; set; }
        public TwoDimCoordinate ShortAxisP2 { get; set; }
        public TwoDimCoordinate LongAxisP1 { get; set; }
        public TwoDimCoordinate LongAxisP2 { get; set; }

        public double[] ABCDEF { get; set; }

        public List<TwoDimCoordinate> SimulatePoints { get; } = new List<TwoDimCoordinate>();

        public double ShortAxisLenght
        {
            get
            {
                double dn = ShortAxisP1.N - ShortAxisP2.N;
                double de = ShortAxisP1.E - ShortAxisP2.E;
                return System.Math.Sqrt(dn * dn + de * de);
            }
        }
        public double LongAxisLenght
        {
            get
            {
                double dn = LongAxisP1.N - LongAxisP2.N;
                double de = LongAxisP1.E - LongAxisP2.E;
                return System.Math.Sqrt(dn * dn + de * de);
            }
        }
    }
}

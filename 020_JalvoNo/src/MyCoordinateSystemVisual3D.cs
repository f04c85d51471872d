/*
 * Draws a coordinate-system marker whose three axis arrows each have their own length, starting
 * from a settable centre and drawn with a settable diameter. Changing Center or Diameter makes the
 * base class rebuild the children through OnGeometryChanged, which draws the arrows and a black
 * cube at the centre.
 */
using HelixToolkit.Wpf;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace JalvoNo
{
    /// <summary>
    /// The coordinate system visual 3 d.
    /// </summary>
    public class MyCoordinateSystemVisual3D : CoordinateSystemVisual3D
    {
        /// <summary>
        /// Lengths of the X, Y and Z arrows, by index 0, 1 and 2; a negative length points the
        /// arrow the other way. As a plain property it does not trigger a rebuild, so a change
        /// shows only at the next geometry change. All lengths are zero by default, which gives
        /// zero-length arrows.
        /// </summary>
        public double[] AxisLenghts { get; set; } = new double[3];

        /// <summary>
        /// Identifies the <see cref="Diameter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DiameterProperty = DependencyProperty.Register(
            "Diameter", typeof(double), typeof(MyCoordinateSystemVisual3D), new UIPropertyMetadata(0.1, GeometryChanged));


        /// <summary>
        /// Identifies the <see cref="Center"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            "Center", typeof(Point3D), typeof(MyCoordinateSystemVisual3D), new UIPropertyMetadata(new Point3D(0, 0, 0), GeometryChanged));

        public Point3D Center
        {
            get
            {
                return (Point3D)GetValue(CenterProperty);
            }

            set
            {
                SetValue(CenterProperty, value);
            }
        }
        public double Diameter
        {
            get
            {
                return (double)GetValue(DiameterProperty);
            }

            set
            {
                SetValue(DiameterProperty, value);
            }
        }

        /// <summary>
        /// Called when a property that affects the geometry changes.
        /// </summary>
        protected override void OnGeometryChanged()
        {
            // clear the old axis visuals
            this.Children.Clear();
            double alength = ArrowLengths;

            var xArrow = new ArrowVisual3D();
            // BeginEdit and EndEdit group the property changes so the arrow's geometry is built
            // once for all of them rather than after each setter.
            xArrow.BeginEdit();
            xArrow.Point1 = Center;
            xArrow.Point2 = new Point3D(Center.X + AxisLenghts[0], Center.Y, Center.Z);
            xArrow.Diameter = Diameter;
            // Axis colours come from the base class's XAxisColor, YAxisColor and ZAxisColor.
            xArrow.Fill = new SolidColorBrush(XAxisColor);
            xArrow.EndEdit();
            this.Children.Add(xArrow);

            var yArrow = new ArrowVisual3D();
            yArrow.BeginEdit();
            yArrow.Point1 = Center;
            yArrow.Point2 = new Point3D(Center.X, Center.Y + AxisLenghts[1], Center.Z);
            yArrow.Diameter = Diameter;
            yArrow.Fill = new SolidColorBrush(YAxisColor);
            yArrow.EndEdit();
            this.Children.Add(yArrow);

            var zArrow = new ArrowVisual3D();
            zArrow.BeginEdit();
            zArrow.Point1 = Center;
            zArrow.Point2 = new Point3D(Center.X, Center.Y, Center.Z + AxisLenghts[2]);
            zArrow.Diameter = Diameter;
            zArrow.Fill = new SolidColorBrush(ZAxisColor);
            zArrow.EndEdit();
            this.Children.Add(zArrow);

            // The cube marks the common start point of the three arrows.
            this.Children.Add(
                       new CubeVisual3D
                       {
                           Center = Center,
                           SideLength = Diameter,
                           Fill = Brushes.Black,
                       });
        }
    }
}

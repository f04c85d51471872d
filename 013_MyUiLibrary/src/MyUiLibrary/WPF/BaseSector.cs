/*
 * Draws a pie slice or an open arc inside a user control whose only content is a Path. Callers set
 * the span with SetAngleRange and then call UpdateGeometry; the Loaded handler builds the first
 * geometry once RenderSize is known. Stroke, Fill, geometry and the opacity pulse from
 * BeginAnimation all act on that one Path.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows;
using System.Windows.Shapes;

namespace MyUiLibrary.WPF
{
    public class BaseSector : UserControl
    {
        private Path Path { get; } = new Path();

        /// <summary>
        /// Read only when the geometry is built, and StrokeThickness reaches the Path only in the
        /// Loaded handler, so changing either later needs a rebuild.
        /// </summary>
        public bool IsSector { get; set; } = true;

        public double StrokeThickness { get; set; } = 10;

        /// <summary>
        /// Start angle in degrees after a -90 shift, so a caller's 0 lands at the top; Radian is
        /// the clockwise sweep from there.
        /// </summary>
        private double RadianStart { get; set; } = -90;

        private double Radian { get; set; } = 90;

        public BaseSector()
        {
            this.Content = Path;
            Path.Stroke = Brushes.Blue;
            Path.Fill = Brushes.Blue;
            this.Loaded += BaseSector_Loaded;
        }

        private void BaseSector_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after layout, when RenderSize is non-zero; before that DrawGeometry returns an
            // empty geometry.
            Path.Data = DrawGeometry();
            Path.StrokeThickness = StrokeThickness;
        }

        public Brush Stroke
        {
            get
            {
                return Path.Stroke;
            }
            set
            {
                Path.Stroke = value;
            }
        }

        public Brush Fill
        {
            get
            {
                return Path.Fill;
            }
            set
            {
                Path.Fill = value;
            }
        }

        public void SetAngleRange(double start,double end)
        {
            // Only stores the angles; nothing is redrawn until UpdateGeometry runs. A negative
            // span wraps: start 350, end 10 gives 20 degrees, and start 30, end 10 gives 340.
            RadianStart = -90 + start;
            Radian = end - start;
            if (Radian < 0)
            {
                Radian += 360;
            }
        }

        public void UpdateGeometry()
        {
            Path.Data = DrawGeometry();
        }

        private Geometry DrawGeometry()
        {
            double x = RenderSize.Width / 2;
            double y = RenderSize.Height / 2;
            if (x == 0 || y == 0 || Radian==0)
            {
                return Geometry.Empty;
            }
            // The radius fits the smaller half-size less half the stroke, so the stroke stays
            // inside: 100 by 80 with stroke 10 gives x 50, y 40, r 35.
            var r = Math.Min(x, y);
            r = r - StrokeThickness / 2;

            var r2 = 2 * r;

            // An arc whose start and end coincide draws nothing, so a full 360 sweep is drawn as
            // two half-circle arcs.
            if(Radian % 360 == 0)
            {
                var arcStart = CoordMap(x, y, r, 0);
                var arcHalfway = CoordMap(x, y, r, 180);
                // Invariant formatting keeps '.' as the decimal separator, so Geometry.Parse reads
                // the numbers under any culture.
                var data = FormattableString.Invariant($"M0 0 M{r2} {r2} M{arcStart.X} {arcStart.Y} A{r} {r} 0 0 1 {arcHalfway.X} {arcHalfway.Y} A{r} {r} 0 0 1 {arcStart.X} {arcStart.Y}");
                var geometry = Geometry.Parse(data);
                geometry.Freeze();
                return geometry;
            }
            else
            {
                var arcStart = CoordMap(x, y, r, RadianStart);
                var arcEnd = CoordMap(x, y, r, RadianStart+Radian);
                // Large-arc flag: a sweep over 180 degrees, such as 270, must take the long way
                // round.
                var l = Radian % 360 > 180 ? 1 : 0;
                
                string data=null;
                if(IsSector)
                {
                    // The sector closes back through the center; the other branch leaves an open
                    // arc.
                    data = FormattableString.Invariant($"M0 0 M{r2} {r2} M{x} {y} L{arcStart.X} {arcStart.Y} A{r} {r} 0 {l} 1 {arcEnd.X} {arcEnd.Y} Z");
                }
                else
                {
                    data = FormattableString.Invariant($"M0 0 M{r2} {r2} M{arcStart.X} {arcStart.Y} A{r} {r} 0 {l} 1 {arcEnd.X} {arcEnd.Y}");
                }
                var geometry = Geometry.Parse(data);
                geometry.Freeze();
                return geometry;
            }
        }

        /// <summary>
        /// Maps an angle in degrees to a point on the circle, with y growing downward: 0 gives (x +
        /// r, y) and -90 gives (x, y - r), so larger angles turn clockwise.
        /// </summary>
        private Point CoordMap(double x, double y, double r, double a)
        {
            var an = (360 - a) * Math.PI / 180;
            var xo = r * Math.Cos(an);
            var yo = r * Math.Sin(an);

            return new Point(x + xo, y - yo);
        }

        /// <summary>
        /// One static animation shared by every instance: opacity 0 to 1 over one second,
        /// reversing, forever.
        /// </summary>
        private static DoubleAnimation doubleAnimation = new DoubleAnimation
        {
            From = 0,
            To = 1,
            Duration = new Duration(new TimeSpan(0, 0, 1)),
            AutoReverse = true,
            RepeatBehavior = RepeatBehavior.Forever
        };

        public void BeginAnimation()
        {
            // Animates the Path, not the control, so the control's own Opacity is untouched.
            Path.BeginAnimation(OpacityProperty, doubleAnimation);
        }
    }
}

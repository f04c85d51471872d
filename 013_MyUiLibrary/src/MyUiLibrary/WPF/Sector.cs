/*
 * Draws a pie-slice polygon from the control's center out to one edge point per degree between
 * StartAzi and EndAzi. SetAngleRange rebuilds the points from the current RenderSize and splits a
 * range that wraps past 360 into two runs. Edge points come from CaldN and CaldE offsets turned
 * into screen coordinates.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using static QuariLor.AngCoordCaculater;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MyUiLibrary.WPF
{
    public class Sector : UserControl
    {
        /// <summary>
        /// Shared by every Sector: fades opacity from 0 to 1 over one second and back, repeating
        /// forever.
        /// </summary>
        static DoubleAnimation doubleAnimation = new DoubleAnimation()
        {
            From = 0.0,
            To = 1.0,
            Duration = new Duration(new TimeSpan(0, 0, 1)),
            AutoReverse = true,
            RepeatBehavior = RepeatBehavior.Forever,

        };

        public Polygon Polygon
        {
            get;
            set;
        } = new Polygon();

        public double StartAzi
        {
            get; set;
        } = 0;

        public double EndAzi
        {
            get; set;
        } = 10;
     

        /// <summary>
        /// The constructor runs before layout, so RenderSize is zero here and SetAngleRange leaves
        /// only the center point; UpdateDisplay has to be called once the control has a size.
        /// </summary>
        public Sector()
        {            
            this.Content = Polygon;

            this.SetAngleRange(StartAzi, EndAzi);
            Polygon.Fill = Brushes.Blue;
        }

        public System.Windows.Media.Brush Fill
        {
            get
            {
                return this.Polygon.Fill;
            }

            set
            {
                this.Polygon.Fill = value;
            }
        }

        public void SetAngleRange(double startAzi, double endAzi)
        {
            this.StartAzi = startAzi.CastAzimuth();
            this.EndAzi = endAzi.CastAzimuth();
            this.Polygon.Points.Clear();
            double X = this.RenderSize.Width / 2;
            double Y = RenderSize.Height / 2;
            this.Polygon.Points.Add(new Point(X, Y));

            // With no size there is nothing to draw, so the polygon keeps only its center point.
            if (X == 0 || Y == 0)
            {
                return;
            }

            // A start past the end means the range crosses north, e.g. 350 to 10 is drawn as 350
            // to 359 and then 0 to 9.
            if (this.StartAzi <= this.EndAzi)
            {
                this.AddPoints(StartAzi, EndAzi, X, Y);
            }
            else
            {
                this.AddPoints(StartAzi, 360, X, Y);
                this.AddPoints(0, EndAzi, X, Y);
            }
            this.Polygon.UpdateLayout();
        }

        private void AddPoints(double startAzi, double endAzi, double centerX, double centerY)
        {
            // The smaller half-size is used as radius so the slice fits inside the control.
            double r = Math.Min(centerX, centerY);

            // One vertex per whole degree from startAzi up to but not including endAzi, e.g. 0 to
            // 10 adds ten points for 0 through 9.
            for (double i = startAzi; i < endAzi; i++)
            {
                double n = CaldN(i, r);
                double e = CaldE(i, r);
                double X = e + centerX;
                // Screen Y grows downward, so the north offset is subtracted from the center.
                double Y = centerY - n;
                this.Polygon.Points.Add(new Point(X, Y));
            }
        }

        public void UpdateDisplay()
        {
            this.SetAngleRange(StartAzi, EndAzi);
        }

        public void BeginAnimation()
        {
            Polygon.BeginAnimation(Polygon.OpacityProperty, doubleAnimation);
        }
    }
}

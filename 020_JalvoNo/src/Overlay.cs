/*
 * Defines an attached Position3D property, so a 3D point can be stored on any DependencyObject and
 * read back through the static accessors.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace JalvoNo
{
    public class Overlay : System.Windows.DependencyObject
    {
        /// <summary>
        /// It is registered without metadata, so setting it has no layout or render effect by
        /// itself.
        /// </summary>
        public static readonly DependencyProperty Position3DProperty = DependencyProperty.RegisterAttached("Position3D", typeof(Point3D), typeof(Overlay));

        public static Point3D GetPosition3D(DependencyObject obj)
        {
            return (Point3D)obj.GetValue(Position3DProperty);
        }

        public static void SetPosition3D(DependencyObject obj, Point3D value)
        {
            obj.SetValue(Position3DProperty, value);
        }


    }
}

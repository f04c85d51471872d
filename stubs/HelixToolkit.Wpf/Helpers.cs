// Stand-in for HelixToolkit.Wpf (not served): material, brush and viewport helpers over WPF's own types.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public static class MaterialHelper
    {
        public static Material CreateMaterial(Color color)
        {
            return CreateMaterial(new SolidColorBrush(color));
        }

        /// <summary>
        /// A diffuse material of the brush with a grey specular highlight of the given power.
        /// </summary>
        public static Material CreateMaterial(Brush brush, double specularPower = 100, byte ambient = 255, bool freeze = true)
        {
            var group = new MaterialGroup();
            group.Children.Add(new DiffuseMaterial(brush) { AmbientColor = Color.FromRgb(ambient, ambient, ambient) });
            if (specularPower > 0)
            {
                group.Children.Add(new SpecularMaterial(Brushes.Gray, specularPower));
            }
            if (freeze && group.CanFreeze)
            {
                group.Freeze();
            }
            return group;
        }
    }

    public static class Materials
    {
        public static readonly Material Red = MaterialHelper.CreateMaterial(Colors.Red);
        public static readonly Material Gray = MaterialHelper.CreateMaterial(Colors.Gray);
    }

    public static class BrushHelper
    {
        /// <summary>
        /// A left-to-right gradient through the colours, evenly spaced.
        /// </summary>
        public static LinearGradientBrush CreateGradientBrush(params Color[] colors)
        {
            var brush = new LinearGradientBrush { StartPoint = new System.Windows.Point(0, 0), EndPoint = new System.Windows.Point(1, 0) };
            for (int i = 0; i < colors.Length; i++)
            {
                brush.GradientStops.Add(new GradientStop(colors[i], colors.Length > 1 ? (double)i / (colors.Length - 1) : 0));
            }
            return brush;
        }
    }

    public static class BrushExtensions
    {
        /// <summary>
        /// A copy of the brush with the given opacity.
        /// </summary>
        public static Brush ChangeOpacity(this Brush brush, double newOpacity)
        {
            var copy = brush.Clone();
            copy.Opacity = newOpacity;
            return copy;
        }
    }

    public static class Viewport3DHelper
    {
        /// <summary>
        /// The lights in the models of the viewport's visuals.
        /// </summary>
        public static IEnumerable<Light> GetLights(Viewport3D viewport)
        {
            var lights = new List<Light>();
            foreach (var visual in viewport.Children)
            {
                CollectLights(visual, lights);
            }
            return lights;
        }

        private static void CollectLights(Visual3D visual, List<Light> lights)
        {
            if (visual is ModelVisual3D mv)
            {
                CollectLights(mv.Content, lights);
                foreach (var child in mv.Children)
                {
                    CollectLights(child, lights);
                }
            }
        }

        private static void CollectLights(Model3D model, List<Light> lights)
        {
            if (model is Light light)
            {
                lights.Add(light);
            }
            else if (model is Model3DGroup group)
            {
                foreach (var child in group.Children)
                {
                    CollectLights(child, lights);
                }
            }
        }

        /// <summary>
        /// World to screen: camera view, projection and the viewport's pixel mapping in one matrix.
        /// </summary>
        public static Matrix3D GetTotalTransform(Viewport3D viewport)
        {
            var camera = viewport.Camera as ProjectionCamera;
            double w = viewport.ActualWidth, h = viewport.ActualHeight;
            if (camera == null || w <= 0 || h <= 0)
            {
                return Matrix3D.Identity;
            }
            var z = -camera.LookDirection;
            z.Normalize();
            var x = Vector3D.CrossProduct(camera.UpDirection, z);
            x.Normalize();
            var y = Vector3D.CrossProduct(z, x);
            var p = (Vector3D)camera.Position;
            var view = new Matrix3D(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                -Vector3D.DotProduct(x, p), -Vector3D.DotProduct(y, p), -Vector3D.DotProduct(z, p), 1);
            double aspect = w / h, zn = camera.NearPlaneDistance, zf = camera.FarPlaneDistance;
            if (double.IsInfinity(zf)) zf = 1e6;
            Matrix3D projection;
            if (camera is PerspectiveCamera pc)
            {
                double xScale = 1 / Math.Tan(pc.FieldOfView * Math.PI / 360);
                projection = new Matrix3D(xScale, 0, 0, 0, 0, xScale * aspect, 0, 0, 0, 0, zf / (zn - zf), -1, 0, 0, zn * zf / (zn - zf), 0);
            }
            else
            {
                double width = camera is OrthographicCamera oc ? oc.Width : 1;
                projection = new Matrix3D(2 / width, 0, 0, 0, 0, aspect * 2 / width, 0, 0, 0, 0, 1 / (zn - zf), 0, 0, 0, zn / (zn - zf), 1);
            }
            var screen = new Matrix3D(w / 2, 0, 0, 0, 0, -h / 2, 0, 0, 0, 0, 1, 0, w / 2, h / 2, 0, 1);
            return view * projection * screen;
        }
    }
}

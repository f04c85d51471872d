// Stand-in for HelixToolkit.Wpf (not served): a control around WPF's own Viewport3D with the camera members the
// program calls; mouse camera control is not provided (CameraController only keeps its switches).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// IsRotationEnabled and IsPanEnabled are only stored, because this stub has no mouse camera
    /// control. HelixToolkit's camera controller rotates and pans the camera from mouse input when
    /// these switches are on.
    /// </summary>
    public class CameraController
    {
        public bool IsRotationEnabled { get; set; } = true;
        public bool IsPanEnabled { get; set; } = true;
    }

    public class HelixViewport3D : ContentControl
    {
        public HelixViewport3D()
        {
            Viewport = new Viewport3D
            {
                Camera = new PerspectiveCamera
                {
                    Position = new Point3D(0, -10, 10),
                    LookDirection = new Vector3D(0, 10, -10),
                    UpDirection = new Vector3D(0, 0, 1),
                    FieldOfView = 45
                }
            };
            Content = Viewport;
            Loaded += (s, e) =>
            {
                if (ZoomExtentsWhenLoaded) ZoomExtents();
            };
        }

        public Viewport3D Viewport { get; }

        public Visual3DCollection Children => Viewport.Children;

        public ProjectionCamera Camera
        {
            get => Viewport.Camera as ProjectionCamera;
            set => Viewport.Camera = value;
        }

        public CameraController CameraController { get; } = new CameraController();

        public Vector3D ModelUpDirection { get; set; } = new Vector3D(0, 0, 1);

        public bool ZoomExtentsWhenLoaded { get; set; }

        /// <summary>
        /// ShowCoordinateSystem is only stored, and no coordinate-system view is drawn in this
        /// stub. HelixToolkit's viewport shows a small axis view when it is on.
        /// </summary>
        public bool ShowCoordinateSystem { get; set; }

        public bool CalculateCursorPosition { get; set; }

        /// <summary>
        /// The model point under the mouse, kept while CalculateCursorPosition is on.
        /// </summary>
        public Point3D? CursorPosition { get; private set; }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (CalculateCursorPosition)
            {
                CursorPosition = FindNearestPoint(e.GetPosition(this));
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// The nearest model point hit by the ray through the screen point, or null.
        /// </summary>
        public Point3D? FindNearestPoint(Point pt)
        {
            var result = VisualTreeHelper.HitTest(Viewport, pt) as RayMeshGeometry3DHitTestResult;
            return result?.PointHit;
        }

        public void ZoomExtents(double animationTime = 0)
        {
            var bounds = Rect3D.Empty;
            foreach (var visual in Children)
            {
                bounds.Union(FindBounds(visual));
            }
            if (!bounds.IsEmpty)
            {
                ZoomExtents(bounds, animationTime);
            }
        }

        /// <summary>
        /// Moves the camera back along its look direction until the bounds fit the view.
        /// </summary>
        public void ZoomExtents(Rect3D bounds, double animationTime = 0)
        {
            var camera = Camera;
            if (camera == null || bounds.IsEmpty) return;
            var center = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
            double radius = Math.Max(new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ).Length / 2, 1e-3);
            var dir = camera.LookDirection;
            if (dir.LengthSquared < 1e-12) dir = new Vector3D(0, 0, -1);
            dir.Normalize();
            if (camera is PerspectiveCamera pc)
            {
                double distance = radius / Math.Sin(pc.FieldOfView * Math.PI / 360);
                camera.LookDirection = dir * distance;
                camera.Position = center - dir * distance;
            }
            else
            {
                if (camera is OrthographicCamera oc) oc.Width = radius * 2;
                camera.LookDirection = dir * radius * 2;
                camera.Position = center - dir * radius * 2;
            }
        }

        private static Rect3D FindBounds(Visual3D visual)
        {
            var bounds = Rect3D.Empty;
            if (visual is ModelVisual3D mv)
            {
                if (mv.Content != null && !(mv.Content is Light))
                {
                    bounds.Union(mv.Content.Bounds);
                }
                foreach (var child in mv.Children)
                {
                    bounds.Union(FindBounds(child));
                }
            }
            else if (visual is ModelUIElement3D ui && ui.Model != null)
            {
                bounds.Union(ui.Model.Bounds);
            }
            else if (visual is UIElement3D element)
            {
                bounds.Union(VisualTreeHelper.GetContentBounds(element));
            }
            if (!bounds.IsEmpty && visual.Transform != null)
            {
                bounds = visual.Transform.TransformBounds(bounds);
            }
            return bounds;
        }
    }
}

// Stand-in for Kitware ActiViz (Kitware.VTK, not served): actors, properties, camera, renderer, pickers and
// widgets. A renderer stand-in: they keep the values set on them; nothing is drawn and nothing can be picked.
using System;
using System.Collections.Generic;

namespace Kitware.VTK
{
    public class vtkProperty : vtkObject
    {
        public static vtkProperty New() => new vtkProperty();
        private double[] color = { 1, 1, 1 };
        public double Opacity { get; private set; } = 1;
        public float PointSize { get; private set; } = 1;
        public float LineWidth { get; private set; } = 1;
        public void SetColor(double r, double g, double b) => color = new[] { r, g, b };
        public double[] GetColor() => (double[])color.Clone();
        public void SetOpacity(double value) => Opacity = value;
        public void SetPointSize(float value) => PointSize = value;
        public void SetLineWidth(float value) => LineWidth = value;
    }

    public class vtkTextProperty : vtkObject
    {
        public double[] Color { get; private set; } = { 1, 1, 1 };
        public int FontSize { get; private set; } = 12;
        public void SetColor(double r, double g, double b) => Color = new[] { r, g, b };
        public void SetFontSize(int size) => FontSize = size;
    }

    public class vtkProp : vtkObject
    {
        public int Visibility { get; private set; } = 1;
        public void SetVisibility(int value) => Visibility = value;
        public void VisibilityOff() => Visibility = 0;
        /// <summary>
        /// Both methods do nothing in this stub, unlike VTK, where ReleaseGraphicsResources frees
        /// the prop's graphics resources for the window and RemoveConsumer takes the consumer off
        /// the prop's list.
        /// </summary>
        public void ReleaseGraphicsResources(vtkWindow window) { }
        public void RemoveConsumer(vtkObject consumer) { }
    }

    public class vtkActor2D : vtkProp
    {
    }

    public class vtkTextActor : vtkActor2D
    {
        private readonly vtkTextProperty textProperty = new vtkTextProperty();
        public double[] Position { get; private set; } = new double[2];
        public string Input { get; private set; }
        public void SetPosition(double x, double y) => Position = new[] { x, y };
        public vtkTextProperty GetTextProperty() => textProperty;
        public void SetInput(string text) => Input = text;
    }

    public class vtkActor : vtkProp
    {
        public static vtkActor New() => new vtkActor();
        private vtkMapper mapper;
        private readonly vtkProperty property = new vtkProperty();
        public double[] Position { get; private set; } = new double[3];
        public double[] Scale { get; private set; } = { 1, 1, 1 };
        public double[] Orientation { get; private set; } = new double[3];
        public void SetMapper(vtkMapper value) => mapper = value;
        public vtkMapper GetMapper() => mapper;
        public vtkProperty GetProperty() => property;
        public void SetPosition(double x, double y, double z) => Position = new[] { x, y, z };
        public void SetScale(double x, double y, double z) => Scale = new[] { x, y, z };
        /// <summary>
        /// Only adds the angle to the first orientation value in this stub, unlike VTK, which
        /// composes the rotation into the actor's transform; after other rotations, the stored
        /// angles can differ from what VTK would report.
        /// </summary>
        public void RotateX(double angle) => Orientation[0] += angle;
    }

    public class vtkFollower : vtkActor
    {
        public static new vtkFollower New() => new vtkFollower();
    }

    public class vtkAxesActor : vtkProp
    {
        public static vtkAxesActor New() => new vtkAxesActor();
    }

    /// <summary>
    /// Camera values as set; Zoom divides the parallel scale (parallel projection) or the view angle.
    /// </summary>
    public class vtkCamera : vtkObject
    {
        public static vtkCamera New() => new vtkCamera();
        private double[] windowCenter = new double[2];
        public double[] Position { get; private set; } = { 0, 0, 1 };
        public double[] FocalPoint { get; private set; } = new double[3];
        public double[] ViewUp { get; private set; } = { 0, 1, 0 };
        public int ParallelProjection { get; private set; }
        public double ParallelScale { get; private set; } = 1;
        public double ViewAngle { get; private set; } = 30;

        public void Zoom(double factor)
        {
            if (factor <= 0) return;
            if (ParallelProjection != 0) ParallelScale /= factor;
            else ViewAngle /= factor;
        }

        public void SetParallelProjection(int value) => ParallelProjection = value;
        public double GetParallelScale() => ParallelScale;
        public double[] GetWindowCenter() => (double[])windowCenter.Clone();
        public void SetWindowCenter(double x, double y) => windowCenter = new[] { x, y };
        public void SetPosition(double x, double y, double z) => Position = new[] { x, y, z };
        public void SetFocalPoint(double x, double y, double z) => FocalPoint = new[] { x, y, z };
        public void SetViewUp(double x, double y, double z) => ViewUp = new[] { x, y, z };
    }

    public class vtkViewport : vtkObject
    {
    }

    public class vtkRenderer : vtkViewport
    {
        public static vtkRenderer New() => new vtkRenderer();
        private readonly vtkCamera camera = new vtkCamera();

        internal vtkRenderWindow RenderWindow { get; set; }

        public List<vtkProp> Props { get; } = new List<vtkProp>();
        public double[] Background { get; private set; } = new double[3];
        public double[] Background2 { get; private set; } = new double[3];
        public bool GradientBackground { get; private set; }
        public bool Interactive { get; private set; } = true;
        public int RenderCount { get; private set; }

        public void SetBackground(double r, double g, double b) => Background = new[] { r, g, b };
        public void SetBackground2(double r, double g, double b) => Background2 = new[] { r, g, b };
        public void SetGradientBackground(bool value) => GradientBackground = value;
        public vtkCamera GetActiveCamera() => camera;
        public void AddActor(vtkProp prop) => Props.Add(prop);
        public void AddActor2D(vtkProp prop) => Props.Add(prop);
        public void AddViewProp(vtkProp prop) => Props.Add(prop);
        public void RemoveActor(vtkProp prop) => Props.Remove(prop);
        public void InteractiveOn() => Interactive = true;
        public void InteractiveOff() => Interactive = false;
        /// <summary>
        /// Only counts calls in this stub, unlike VTK, where Render draws the renderer's props.
        /// </summary>
        public void Render() => RenderCount++;

        /// <summary>
        /// Nothing is drawn, so there are no bounds to fit: the camera stays as set.
        /// </summary>
        public void ResetCamera()
        {
        }
    }

    public class vtkRendererCollection : vtkObject
    {
        internal List<vtkRenderer> Items { get; } = new List<vtkRenderer>();
        public vtkRenderer GetFirstRenderer() => Items.Count > 0 ? Items[0] : null;
    }

    public class vtkWindow : vtkObject
    {
    }

    public class vtkRenderWindow : vtkWindow
    {
        private readonly vtkRendererCollection renderers = new vtkRendererCollection();
        private readonly vtkRenderWindowInteractor interactor = new vtkRenderWindowInteractor();
        private int[] size = { 300, 300 };

        /// <summary>
        /// Every window here starts with one renderer that points back to it, unlike VTK, where a
        /// new render window has no renderers until one is added, so GetFirstRenderer never returns
        /// null in this stub.
        /// </summary>
        public vtkRenderWindow()
        {
            var renderer = new vtkRenderer { RenderWindow = this };
            renderers.Items.Add(renderer);
        }

        public int RenderCount { get; private set; }
        public vtkRendererCollection GetRenderers() => renderers;
        public vtkRenderWindowInteractor GetInteractor() => interactor;
        public int[] GetSize() => (int[])size.Clone();
        public void SetSize(int width, int height) => size = new[] { width, height };
        /// <summary>
        /// Only counts calls in this stub, unlike VTK, which renders every renderer in the window;
        /// the renderers' own RenderCount stays unchanged.
        /// </summary>
        public void Render() => RenderCount++;
    }

    public class vtkInteractorObserver : vtkObject
    {
        public int Enabled { get; private set; }
        public bool Interactive { get; private set; }
        public vtkRenderWindowInteractor Interactor { get; private set; }
        public void SetInteractor(vtkRenderWindowInteractor value) => Interactor = value;
        public void SetEnabled(int value) => Enabled = value;
        public void EnabledOn() => Enabled = 1;
        public void InteractiveOn() => Interactive = true;
    }

    public class vtkInteractorStyle : vtkInteractorObserver
    {
        public virtual void OnMouseMove()
        {
        }
    }

    public class vtkInteractorStyleImage : vtkInteractorStyle
    {
        public static vtkInteractorStyleImage New() => new vtkInteractorStyleImage();
    }

    public class vtkInteractorStyleTrackballCamera : vtkInteractorStyle
    {
        public static vtkInteractorStyleTrackballCamera New() => new vtkInteractorStyleTrackballCamera();
    }

    /// <summary>
    /// Keeps the last event position (pixels from the bottom-left) and the interactor style; mouse events
    /// raised here are raised on the style too.
    /// </summary>
    public class vtkRenderWindowInteractor : vtkObject
    {
        private vtkInteractorObserver style = new vtkInteractorStyleTrackballCamera();
        private int[] eventPosition = new int[2];

        public int[] GetEventPosition() => (int[])eventPosition.Clone();
        public void SetEventPosition(int x, int y) => eventPosition = new[] { x, y };
        public vtkInteractorObserver GetInteractorStyle() => style;
        public void SetInteractorStyle(vtkInteractorObserver value) => style = value;

        internal void RaiseMouse(string name)
        {
            Raise(name);
            style?.Raise(name);
        }
    }

    public class vtkOrientationMarkerWidget : vtkInteractorObserver
    {
        public static vtkOrientationMarkerWidget New() => new vtkOrientationMarkerWidget();
        public vtkProp OrientationMarker { get; private set; }
        public double[] Viewport { get; private set; } = { 0, 0, 0.2, 0.2 };
        public void SetOrientationMarker(vtkProp prop) => OrientationMarker = prop;
        public void SetViewport(double minX, double minY, double maxX, double maxY) => Viewport = new[] { minX, minY, maxX, maxY };
    }

    /// <summary>
    /// Display to world conversion for the parallel (2D) camera: the view spans twice the parallel scale in
    /// height around the focal point, shifted by the window centre.
    /// </summary>
    public class vtkCoordinate : vtkObject
    {
        public static vtkCoordinate New() => new vtkCoordinate();
        private double[] value = new double[3];
        public bool IsDisplay { get; private set; }

        public void SetCoordinateSystemToDisplay() => IsDisplay = true;
        public void SetValue(double x, double y, double z) => value = new[] { x, y, z };

        /// <summary>
        /// Unlike VTK, this stub uses only the camera's parallel scale, focal point and window
        /// centre, ignoring position, view up and view angle, and z is always 0. A renderer made by
        /// New has no window, so the size falls back to 1x1. Example: a 300x300 window with scale 1
        /// and the focal point and centre at 0 maps display (300, 150) to nx = 1 and ny = 0, which
        /// gives world (1, 0, 0).
        /// </summary>
        public double[] GetComputedWorldValue(vtkViewport viewport)
        {
            var renderer = viewport as vtkRenderer;
            if (!IsDisplay || renderer == null)
            {
                return (double[])value.Clone();
            }
            var size = renderer.RenderWindow?.GetSize() ?? new[] { 1, 1 };
            double w = Math.Max(size[0], 1), h = Math.Max(size[1], 1);
            var camera = renderer.GetActiveCamera();
            double scale = camera.ParallelScale;
            var center = camera.GetWindowCenter();
            double nx = value[0] / w * 2 - 1 + center[0];
            double ny = value[1] / h * 2 - 1 + center[1];
            return new[] { camera.FocalPoint[0] + nx * scale * w / h, camera.FocalPoint[1] + ny * scale, 0 };
        }
    }

    public class vtkAreaPicker : vtkObject
    {
        public static vtkAreaPicker New() => new vtkAreaPicker();
    }

    /// <summary>
    /// Nothing is drawn, so a pick finds no actor.
    /// </summary>
    public class vtkPropPicker : vtkObject
    {
        public static vtkPropPicker New() => new vtkPropPicker();
        private vtkActor actor;

        public int Pick(double selectionX, double selectionY, double selectionZ, vtkRenderer renderer)
        {
            actor = null;
            return 0;
        }

        public vtkActor GetActor() => actor;
    }
}

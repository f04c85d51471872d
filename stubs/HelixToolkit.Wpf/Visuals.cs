// Stand-in for HelixToolkit.Wpf (not served): the 3D visuals, as WPF ModelVisual3Ds. Mesh visuals build their model
// with MeshBuilder; screen-space lines/points and text only keep what is set on them (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// A visual whose model is one mesh of the Fill material, rebuilt when a shape value changes.
    /// </summary>
    public abstract class MeshElement3D : ModelVisual3D
    {
        private Brush fill = Brushes.Blue;
        private Material material;
        private Material backMaterial;
        private bool editing;
        private bool changed;

        protected MeshElement3D()
        {
            Model = new GeometryModel3D();
            Content = Model;
            material = MaterialHelper.CreateMaterial(fill);
            Model.Material = material;
        }

        public GeometryModel3D Model { get; }

        /// <summary>
        /// Fill, Material and BackMaterial are plain properties here, so they cannot be bound,
        /// styled or animated. HelixToolkit's MeshElement3D makes them dependency properties.
        /// </summary>
        public Brush Fill
        {
            get => fill;
            set
            {
                fill = value;
                Material = value == null ? null : MaterialHelper.CreateMaterial(value);
            }
        }

        public Material Material
        {
            get => material;
            set
            {
                material = value;
                Model.Material = value;
            }
        }

        public Material BackMaterial
        {
            get => backMaterial;
            set
            {
                backMaterial = value;
                Model.BackMaterial = value;
            }
        }

        public void BeginEdit()
        {
            editing = true;
        }

        public void EndEdit()
        {
            editing = false;
            if (changed)
            {
                UpdateModel();
            }
        }

        protected void OnGeometryChanged()
        {
            if (editing)
            {
                changed = true;
                return;
            }
            UpdateModel();
        }

        protected void UpdateModel()
        {
            changed = false;
            Model.Geometry = Tessellate();
        }

        protected abstract MeshGeometry3D Tessellate();

        /// <summary>
        /// The mesh is rebuilt on every set, even when the value is unchanged, and no change
        /// notification is raised. HelixToolkit's shape values are dependency properties whose
        /// change callbacks rebuild the mesh.
        /// </summary>
        protected void Set<T>(ref T field, T value)
        {
            field = value;
            OnGeometryChanged();
        }
    }

    public class ArrowVisual3D : MeshElement3D
    {
        private Point3D point1;
        private Point3D point2 = new Point3D(0, 0, 10);
        private double diameter = 1;
        private double headLength = 3;
        private int thetaDiv = 36;

        public ArrowVisual3D() { UpdateModel(); }

        public Point3D Point1 { get => point1; set => Set(ref point1, value); }
        public Point3D Point2 { get => point2; set => Set(ref point2, value); }
        public double Diameter { get => diameter; set => Set(ref diameter, value); }
        public double HeadLength { get => headLength; set => Set(ref headLength, value); }
        public int ThetaDiv { get => thetaDiv; set => Set(ref thetaDiv, value); }

        protected override MeshGeometry3D Tessellate()
        {
            var builder = new MeshBuilder(true, true);
            builder.AddArrow(Point1, Point2, Diameter, HeadLength, ThetaDiv);
            return builder.ToMesh();
        }
    }

    public class PipeVisual3D : MeshElement3D
    {
        private Point3D point1;
        private Point3D point2 = new Point3D(0, 0, 10);
        private double diameter = 1;
        private double innerDiameter;
        private int thetaDiv = 36;

        public PipeVisual3D() { UpdateModel(); }

        public Point3D Point1 { get => point1; set => Set(ref point1, value); }
        public Point3D Point2 { get => point2; set => Set(ref point2, value); }
        public double Diameter { get => diameter; set => Set(ref diameter, value); }
        public double InnerDiameter { get => innerDiameter; set => Set(ref innerDiameter, value); }
        public int ThetaDiv { get => thetaDiv; set => Set(ref thetaDiv, value); }

        protected override MeshGeometry3D Tessellate()
        {
            var builder = new MeshBuilder(false, true);
            builder.AddPipe(Point1, Point2, InnerDiameter, Diameter, ThetaDiv);
            return builder.ToMesh();
        }
    }

    /// <summary>
    /// A box of Length along X, Width along Y and Height along Z around Center.
    /// </summary>
    public class BoxVisual3D : MeshElement3D
    {
        private Point3D center;
        private double length = 1, width = 1, height = 1;

        public BoxVisual3D() { UpdateModel(); }

        public Point3D Center { get => center; set => Set(ref center, value); }
        public double Length { get => length; set => Set(ref length, value); }
        public double Width { get => width; set => Set(ref width, value); }
        public double Height { get => height; set => Set(ref height, value); }

        protected override MeshGeometry3D Tessellate()
        {
            var builder = new MeshBuilder(false, true);
            builder.AddBox(Center, Length, Width, Height);
            return builder.ToMesh();
        }
    }

    public class CubeVisual3D : MeshElement3D
    {
        private Point3D center;
        private double sideLength = 1;

        public CubeVisual3D() { UpdateModel(); }

        public Point3D Center { get => center; set => Set(ref center, value); }
        public double SideLength { get => sideLength; set => Set(ref sideLength, value); }

        protected override MeshGeometry3D Tessellate()
        {
            var builder = new MeshBuilder(false, true);
            builder.AddBox(Center, SideLength, SideLength, SideLength);
            return builder.ToMesh();
        }
    }

    public class SphereVisual3D : MeshElement3D
    {
        private Point3D center;
        private double radius = 1;

        public SphereVisual3D() { UpdateModel(); }

        public Point3D Center { get => center; set => Set(ref center, value); }
        public double Radius { get => radius; set => Set(ref radius, value); }

        protected override MeshGeometry3D Tessellate()
        {
            var builder = new MeshBuilder(true, true);
            builder.AddSphere(Center, Radius);
            return builder.ToMesh();
        }
    }

    /// <summary>
    /// A Length x Width rectangle centred on Origin, in the plane of Normal, its length along LengthDirection.
    /// </summary>
    public class RectangleVisual3D : MeshElement3D
    {
        private Point3D origin;
        private Vector3D normal = new Vector3D(0, 0, 1);
        private Vector3D lengthDirection = new Vector3D(1, 0, 0);
        private double length = 10, width = 10;

        public RectangleVisual3D() { UpdateModel(); }

        public Point3D Origin { get => origin; set => Set(ref origin, value); }
        public Vector3D Normal { get => normal; set => Set(ref normal, value); }
        public Vector3D LengthDirection { get => lengthDirection; set => Set(ref lengthDirection, value); }
        public double Length { get => length; set => Set(ref length, value); }
        public double Width { get => width; set => Set(ref width, value); }

        protected override MeshGeometry3D Tessellate()
        {
            var n = Normal;
            n.Normalize();
            // The length direction is made to lie in the plane.
            var l = LengthDirection - Vector3D.DotProduct(LengthDirection, n) * n;
            if (l.LengthSquared < 1e-12) l = Math.Abs(n.Z) < 0.9 ? Vector3D.CrossProduct(n, new Vector3D(0, 0, 1)) : new Vector3D(1, 0, 0);
            l.Normalize();
            var w = Vector3D.CrossProduct(n, l);
            var dl = l * (Length / 2);
            var dw = w * (Width / 2);
            var builder = new MeshBuilder(false, true);
            builder.AddQuad(Origin - dl - dw, Origin + dl - dw, Origin + dl + dw, Origin - dl + dw);
            return builder.ToMesh();
        }
    }

    /// <summary>
    /// Grid lines every MinorDistance over a Length x Width area around Center, each a thin quad of Thickness.
    /// </summary>
    public class GridLinesVisual3D : MeshElement3D
    {
        private Point3D center;
        private Vector3D normal = new Vector3D(0, 0, 1);
        private Vector3D lengthDirection = new Vector3D(1, 0, 0);
        private double length = 10, width = 10, minorDistance = 2.5, thickness = 0.01;

        public GridLinesVisual3D() { UpdateModel(); }

        public Point3D Center { get => center; set => Set(ref center, value); }
        public Vector3D Normal { get => normal; set => Set(ref normal, value); }
        public Vector3D LengthDirection { get => lengthDirection; set => Set(ref lengthDirection, value); }
        public double Length { get => length; set => Set(ref length, value); }
        public double Width { get => width; set => Set(ref width, value); }
        public double MinorDistance { get => minorDistance; set => Set(ref minorDistance, value); }
        public double Thickness { get => thickness; set => Set(ref thickness, value); }

        /// <summary>
        /// Every line is a minor line of the same Thickness. HelixToolkit's grid also has a
        /// MajorDistance property, which this stub lacks.
        /// </summary>
        protected override MeshGeometry3D Tessellate()
        {
            var builder = new MeshBuilder(false, false);
            if (MinorDistance <= 0) return builder.ToMesh();
            var n = Normal;
            n.Normalize();
            var l = LengthDirection - Vector3D.DotProduct(LengthDirection, n) * n;
            if (l.LengthSquared < 1e-12) l = new Vector3D(1, 0, 0);
            l.Normalize();
            var w = Vector3D.CrossProduct(n, l);
            double t = Thickness / 2;
            for (double a = -Length / 2; a <= Length / 2 + 1e-9; a += MinorDistance)
            {
                var c = Center + l * a;
                builder.AddQuad(c - l * t - w * (Width / 2), c + l * t - w * (Width / 2), c + l * t + w * (Width / 2), c - l * t + w * (Width / 2));
            }
            for (double b = -Width / 2; b <= Width / 2 + 1e-9; b += MinorDistance)
            {
                var c = Center + w * b;
                builder.AddQuad(c - w * t - l * (Length / 2), c - w * t + l * (Length / 2), c + w * t + l * (Length / 2), c + w * t - l * (Length / 2));
            }
            return builder.ToMesh();
        }
    }

    /// <summary>
    /// Base of the lines and points drawn in screen space; keeps its points, colour and thickness.
    /// </summary>
    public abstract class ScreenSpaceVisual3D : ModelVisual3D
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), typeof(ScreenSpaceVisual3D), new UIPropertyMetadata(Colors.Black));

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double Thickness { get; set; } = 1;

        public Point3DCollection Points { get; set; } = new Point3DCollection();
    }

    /// <summary>
    /// Nothing is drawn here, since setting Points, Color or Thickness only stores them.
    /// HelixToolkit renders these as lines of constant screen thickness.
    /// </summary>
    public class LinesVisual3D : ScreenSpaceVisual3D
    {
    }

    public class PointsVisual3D : ScreenSpaceVisual3D
    {
        public double Size { get; set; } = 2;
    }

    /// <summary>
    /// A text label at a 3D position; keeps its text and look.
    /// </summary>
    public class TextVisual3D : ModelVisual3D
    {
        /// <summary>
        /// None of these values is rendered in this stub. HelixToolkit draws the text on a textured
        /// quad at Position.
        /// </summary>
        public Point3D Position { get; set; }
        public string Text { get; set; }
        public Brush Background { get; set; }
        public Brush Foreground { get; set; } = Brushes.Black;
        public bool IsFlipped { get; set; }
        public Thickness Padding { get; set; }
        public Thickness BorderThickness { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Center;
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Center;
        public double Height { get; set; } = 11;
    }

    /// <summary>
    /// Three axis arrows and a centre cube; OnGeometryChanged rebuilds them.
    /// </summary>
    public class CoordinateSystemVisual3D : ModelVisual3D
    {
        public static readonly DependencyProperty ArrowLengthsProperty = DependencyProperty.Register(
            "ArrowLengths", typeof(double), typeof(CoordinateSystemVisual3D), new UIPropertyMetadata(4.0, GeometryChanged));

        public CoordinateSystemVisual3D()
        {
            OnGeometryChanged();
        }

        public double ArrowLengths
        {
            get => (double)GetValue(ArrowLengthsProperty);
            set => SetValue(ArrowLengthsProperty, value);
        }

        /// <summary>
        /// These are plain properties, so changing a colour after construction does not rebuild the
        /// arrows. In HelixToolkit the axis colours are dependency properties that rebuild the axes
        /// when they change.
        /// </summary>
        public Color XAxisColor { get; set; } = Color.FromRgb(150, 75, 75);
        public Color YAxisColor { get; set; } = Color.FromRgb(75, 150, 75);
        public Color ZAxisColor { get; set; } = Color.FromRgb(75, 75, 150);

        protected static void GeometryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((CoordinateSystemVisual3D)obj).OnGeometryChanged();
        }

        protected virtual void OnGeometryChanged()
        {
            Children.Clear();
            double l = ArrowLengths, d = l * 0.1;
            Children.Add(new ArrowVisual3D { Point2 = new Point3D(l, 0, 0), Diameter = d, Fill = new SolidColorBrush(XAxisColor) });
            Children.Add(new ArrowVisual3D { Point2 = new Point3D(0, l, 0), Diameter = d, Fill = new SolidColorBrush(YAxisColor) });
            Children.Add(new ArrowVisual3D { Point2 = new Point3D(0, 0, l), Diameter = d, Fill = new SolidColorBrush(ZAxisColor) });
            Children.Add(new CubeVisual3D { SideLength = d, Fill = Brushes.Black });
        }
    }

    /// <summary>
    /// Base of the light visuals.
    /// </summary>
    public abstract class LightVisual3D : ModelVisual3D
    {
    }

    public class Plane3D
    {
        public Point3D Position { get; set; }
        public Vector3D Normal { get; set; }
    }

    /// <summary>
    /// Holds its children and the cutting planes set on it; the stand-in does not cut the geometry.
    /// </summary>
    public class CuttingPlaneGroup : ModelVisual3D
    {
        public List<Plane3D> CuttingPlanes { get; } = new List<Plane3D>();
        public bool IsEnabled { get; set; } = true;
    }
}

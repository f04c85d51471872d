/*
 * Builds a WPF 3D surface from a rectangular grid of points. The whole model is rebuilt whenever
 * the points, the colour values or the brush are set.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace SurfacePlotDemo
{
    /// <summary>
    /// A surface through a grid of points, coloured by the surface brush: each vertex takes the brush colour
    /// at its colour value (or, without colour values, its height), scaled from the smallest to the largest.
    /// </summary>
    public class SurfacePlotVisual3D : ModelVisual3D
    {
        private Point3D[,] points;
        private double[,] colorValues;
        private Brush surfaceBrush;

        public Point3D[,] Points { get => points; set { points = value; UpdateModel(); } }

        public double[,] ColorValues { get => colorValues; set { colorValues = value; UpdateModel(); } }

        public Brush SurfaceBrush { get => surfaceBrush; set { surfaceBrush = value; UpdateModel(); } }

        private void UpdateModel()
        {
            // Without points the visual shows nothing; setting colour values or a brush alone
            // draws nothing.
            if (points == null)
            {
                Content = null;
                return;
            }
            int rows = points.GetUpperBound(0) + 1;
            int columns = points.GetUpperBound(1) + 1;
            var values = new double[rows, columns];
            double min = double.MaxValue, max = double.MinValue;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    // Colour values, when given, must cover at least the grid's rows and columns,
                    // or indexing throws.
                    values[i, j] = colorValues != null ? colorValues[i, j] : points[i, j].Z;
                    if (values[i, j] < min) min = values[i, j];
                    if (values[i, j] > max) max = values[i, j];
                }
            }
            var mesh = new MeshGeometry3D();
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    mesh.Positions.Add(points[i, j]);
                    // The brush is sampled at the middle of its vertical axis, moving along the
                    // horizontal one. With values from 2 to 6, a vertex at 3 gets u 0.25; a flat
                    // grid where all values are equal puts every vertex at u 0.
                    mesh.TextureCoordinates.Add(new Point(max > min ? (values[i, j] - min) / (max - min) : 0, 0.5));
                }
            }
            for (int i = 0; i + 1 < rows; i++)
            {
                for (int j = 0; j + 1 < columns; j++)
                {
                    // Vertices are stored row by row. With 3 columns, the cell at row 0, column 0
                    // uses a 0, b 1, c 3 and d 4, and is split into triangles 0-1-4 and 0-4-3.
                    int a = i * columns + j, b = a + 1, c = a + columns, d = c + 1;
                    mesh.TriangleIndices.Add(a);
                    mesh.TriangleIndices.Add(b);
                    mesh.TriangleIndices.Add(d);
                    mesh.TriangleIndices.Add(a);
                    mesh.TriangleIndices.Add(d);
                    mesh.TriangleIndices.Add(c);
                }
            }
            // Without a brush the surface is blue. Using the same material on the back keeps the
            // surface visible from underneath.
            var material = MaterialHelper.CreateMaterial(surfaceBrush ?? Brushes.Blue);
            Content = new GeometryModel3D(mesh, material) { BackMaterial = material };
        }
    }
}

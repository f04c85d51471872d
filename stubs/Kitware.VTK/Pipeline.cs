// Stand-in for Kitware ActiViz (Kitware.VTK, not served): sources, filters, data and mappers of the pipeline. A
// renderer stand-in: each object keeps the values and inputs set on it; nothing is computed for drawing.
using System.Collections.Generic;

namespace Kitware.VTK
{
    public class vtkAlgorithmOutput : vtkObject
    {
        internal vtkAlgorithmOutput(vtkAlgorithm producer)
        {
            Producer = producer;
        }

        public vtkAlgorithm Producer { get; }
    }

    public class vtkDataObject : vtkObject
    {
    }

    public class vtkAlgorithm : vtkObject
    {
        private vtkAlgorithmOutput output;

        public List<vtkAlgorithmOutput> InputConnections { get; } = new List<vtkAlgorithmOutput>();
        public List<vtkDataObject> Inputs { get; } = new List<vtkDataObject>();
        public int UpdateCount { get; private set; }

        public vtkAlgorithmOutput GetOutputPort()
        {
            return output ?? (output = new vtkAlgorithmOutput(this));
        }

        public void SetInputConnection(vtkAlgorithmOutput input)
        {
            InputConnections.Clear();
            InputConnections.Add(input);
        }

        public void AddInputConnection(vtkAlgorithmOutput input)
        {
            InputConnections.Add(input);
        }

        public void AddInput(vtkDataObject input)
        {
            Inputs.Add(input);
        }

        public void SetInput(vtkDataObject input)
        {
            Inputs.Clear();
            Inputs.Add(input);
        }

        /// <summary>
        /// Only counts calls in this stub, unlike VTK, where Update runs the pipeline and produces
        /// output data; no source or filter here ever produces any data.
        /// </summary>
        public void Update()
        {
            UpdateCount++;
        }
    }

    public class vtkPolyDataAlgorithm : vtkAlgorithm
    {
    }

    public class vtkSphereSource : vtkPolyDataAlgorithm
    {
        public static vtkSphereSource New() => new vtkSphereSource();
        public int ThetaResolution { get; private set; } = 8;
        public int PhiResolution { get; private set; } = 8;
        public double Radius { get; private set; } = 0.5;
        public double[] Center { get; private set; } = new double[3];
        public void SetThetaResolution(int value) => ThetaResolution = value;
        public void SetPhiResolution(int value) => PhiResolution = value;
        public void SetRadius(double value) => Radius = value;
        public void SetCenter(double x, double y, double z) => Center = new[] { x, y, z };
    }

    public class vtkShrinkPolyData : vtkPolyDataAlgorithm
    {
        public static vtkShrinkPolyData New() => new vtkShrinkPolyData();
        public double ShrinkFactor { get; private set; } = 0.5;
        public void SetShrinkFactor(double value) => ShrinkFactor = value;
    }

    public class vtkLineSource : vtkPolyDataAlgorithm
    {
        public static vtkLineSource New() => new vtkLineSource();
        /// <summary>
        /// Both end points start at the origin in this stub, unlike VTK, whose line source defaults
        /// to (-0.5, 0, 0) and (0.5, 0, 0).
        /// </summary>
        public double[] Point1 { get; private set; } = new double[3];
        public double[] Point2 { get; private set; } = new double[3];
        public void SetPoint1(double x, double y, double z) => Point1 = new[] { x, y, z };
        public void SetPoint2(double x, double y, double z) => Point2 = new[] { x, y, z };
    }

    public class vtkTubeFilter : vtkPolyDataAlgorithm
    {
        public static vtkTubeFilter New() => new vtkTubeFilter();
        public double Radius { get; private set; } = 0.5;
        public int NumberOfSides { get; private set; } = 3;
        public bool Capping { get; private set; }
        public void SetRadius(double value) => Radius = value;
        public void SetNumberOfSides(int value) => NumberOfSides = value;
        public void CappingOn() => Capping = true;
    }

    public class vtkConeSource : vtkPolyDataAlgorithm
    {
        public static vtkConeSource New() => new vtkConeSource();
        public double Height { get; private set; } = 1;
        public double Radius { get; private set; } = 0.5;
        public double[] Center { get; private set; } = new double[3];
        public double[] Direction { get; private set; } = new double[] { 1, 0, 0 };
        public void SetHeight(double value) => Height = value;
        public void SetRadius(double value) => Radius = value;
        public void SetCenter(double x, double y, double z) => Center = new[] { x, y, z };
        public void SetDirection(double x, double y, double z) => Direction = new[] { x, y, z };
    }

    public class vtkAppendPolyData : vtkPolyDataAlgorithm
    {
        public static vtkAppendPolyData New() => new vtkAppendPolyData();
    }

    public class vtkCleanPolyData : vtkPolyDataAlgorithm
    {
        public static vtkCleanPolyData New() => new vtkCleanPolyData();
    }

    public class vtkVertexGlyphFilter : vtkPolyDataAlgorithm
    {
        public static vtkVertexGlyphFilter New() => new vtkVertexGlyphFilter();
    }

    public class vtkVectorText : vtkPolyDataAlgorithm
    {
        public static vtkVectorText New() => new vtkVectorText();
        public string Text { get; private set; }
        public void SetText(string text) => Text = text;
    }

    public class vtkPoints : vtkObject
    {
        public static vtkPoints New() => new vtkPoints();

        public List<double[]> Points { get; } = new List<double[]>();

        public long InsertNextPoint(double x, double y, double z)
        {
            Points.Add(new[] { x, y, z });
            return Points.Count - 1;
        }

        public void SetNumberOfPoints(long number)
        {
            while (Points.Count < number) Points.Add(new double[3]);
            while (Points.Count > number) Points.RemoveAt(Points.Count - 1);
        }

        public void SetPoint(long id, double x, double y, double z)
        {
            Points[(int)id] = new[] { x, y, z };
        }

        public void InsertPoint(long id, double x, double y, double z)
        {
            if (Points.Count <= id) SetNumberOfPoints(id + 1);
            SetPoint(id, x, y, z);
        }
    }

    public class vtkCellArray : vtkObject
    {
        public static vtkCellArray New() => new vtkCellArray();

        /// <summary>
        /// Each cell as the list of its point ids.
        /// </summary>
        public List<List<long>> Cells { get; } = new List<List<long>>();

        public int Allocate(long size, long extSize)
        {
            Cells.Capacity = (int)System.Math.Max(size, 0);
            return 1;
        }

        public long InsertNextCell(int npts)
        {
            Cells.Add(new List<long>(npts));
            return Cells.Count - 1;
        }

        public void InsertCellPoint(long id)
        {
            Cells[Cells.Count - 1].Add(id);
        }
    }

    public class vtkPolyData : vtkDataObject
    {
        public static vtkPolyData New() => new vtkPolyData();
        public vtkPoints Points { get; private set; }
        public vtkCellArray Polys { get; private set; }
        public vtkCellArray Lines { get; private set; }
        public void SetPoints(vtkPoints points) => Points = points;
        public void SetPolys(vtkCellArray polys) => Polys = polys;
        public void SetLines(vtkCellArray lines) => Lines = lines;

        public void Initialize()
        {
            Points = null;
            Polys = null;
            Lines = null;
        }
    }

    public class vtkMapper : vtkAlgorithm
    {
    }

    public class vtkPolyDataMapper : vtkMapper
    {
        public static vtkPolyDataMapper New() => new vtkPolyDataMapper();
    }

    public class vtkDataSetMapper : vtkMapper
    {
        public static vtkDataSetMapper New() => new vtkDataSetMapper();
    }
}

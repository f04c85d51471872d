// Stand-in for HelixToolkit.Wpf (not served): reads ASCII PLY and OBJ model files into WPF meshes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace HelixToolkit.Wpf
{
    public class ModelImporter
    {
        public Material DefaultMaterial { get; set; } = new DiffuseMaterial(new SolidColorBrush(Colors.Blue));

        /// <summary>
        /// One GeometryModel3D per file (per group for OBJ), with the default material on both sides.
        /// </summary>
        public Model3DGroup Load(string path, Dispatcher dispatcher = null, bool freeze = false)
        {
            var group = new Model3DGroup();
            var ext = Path.GetExtension(path).ToLowerInvariant();
            List<MeshGeometry3D> meshes;
            // Only .ply and .obj are read, and any other extension throws. HelixToolkit's importer
            // also reads formats such as STL, 3DS and OFF.
            switch (ext)
            {
                case ".ply":
                    meshes = new List<MeshGeometry3D> { ReadPly(path) };
                    break;
                case ".obj":
                    meshes = ReadObj(path);
                    break;
                default:
                    throw new InvalidOperationException($"File format not supported: {ext}");
            }
            foreach (var mesh in meshes)
            {
                group.Children.Add(new GeometryModel3D(mesh, DefaultMaterial) { BackMaterial = DefaultMaterial });
            }
            if (freeze && group.CanFreeze)
            {
                group.Freeze();
            }
            return group;
        }

        private static double D(string s)
        {
            return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static void AddFace(MeshGeometry3D mesh, IList<int> face)
        {
            for (int i = 1; i + 1 < face.Count; i++)
            {
                mesh.TriangleIndices.Add(face[0]);
                mesh.TriangleIndices.Add(face[i]);
                mesh.TriangleIndices.Add(face[i + 1]);
            }
        }

        private static MeshGeometry3D ReadPly(string path)
        {
            var mesh = new MeshGeometry3D();
            using (var reader = new StreamReader(path))
            {
                int vertexCount = 0, faceCount = 0;
                var vertexProperties = new List<string>();
                string element = null;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0) continue;
                    if (parts[0] == "format" && parts.Length > 1 && parts[1] != "ascii")
                        throw new InvalidOperationException("Only ASCII PLY files are read.");
                    if (parts[0] == "element")
                    {
                        element = parts[1];
                        if (element == "vertex") vertexCount = int.Parse(parts[2]);
                        if (element == "face") faceCount = int.Parse(parts[2]);
                    }
                    if (parts[0] == "property" && element == "vertex") vertexProperties.Add(parts[parts.Length - 1]);
                    if (parts[0] == "end_header") break;
                }
                int ix = vertexProperties.IndexOf("x"), iy = vertexProperties.IndexOf("y"), iz = vertexProperties.IndexOf("z");
                for (int i = 0; i < vertexCount; i++)
                {
                    var parts = reader.ReadLine().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    mesh.Positions.Add(new Point3D(D(parts[ix]), D(parts[iy]), D(parts[iz])));
                }
                for (int i = 0; i < faceCount; i++)
                {
                    var parts = reader.ReadLine().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    int n = int.Parse(parts[0]);
                    var face = new List<int>(n);
                    for (int j = 1; j <= n; j++) face.Add(int.Parse(parts[j]));
                    AddFace(mesh, face);
                }
            }
            return mesh;
        }

        private static List<MeshGeometry3D> ReadObj(string path)
        {
            var points = new List<Point3D>();
            var meshes = new List<MeshGeometry3D>();
            MeshGeometry3D mesh = null;
            Dictionary<int, int> map = null;
            foreach (var line in File.ReadLines(path))
            {
                var parts = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0) continue;
                // Only v, f, g and o lines are acted on, and mtllib and usemtl are skipped, so
                // every group gets DefaultMaterial. HelixToolkit's OBJ reader applies the
                // materials named in the file.
                if (parts[0] == "v")
                {
                    points.Add(new Point3D(D(parts[1]), D(parts[2]), D(parts[3])));
                }
                else if (parts[0] == "g" || parts[0] == "o")
                {
                    mesh = null;
                }
                else if (parts[0] == "f")
                {
                    if (mesh == null)
                    {
                        mesh = new MeshGeometry3D();
                        map = new Dictionary<int, int>();
                        meshes.Add(mesh);
                    }
                    var face = new List<int>();
                    for (int i = 1; i < parts.Length; i++)
                    {
                        int index = int.Parse(parts[i].Split('/')[0]);
                        index = index < 0 ? points.Count + index : index - 1;
                        if (!map.TryGetValue(index, out int local))
                        {
                            local = mesh.Positions.Count;
                            mesh.Positions.Add(points[index]);
                            map.Add(index, local);
                        }
                        face.Add(local);
                    }
                    AddFace(mesh, face);
                }
            }
            return meshes;
        }
    }
}

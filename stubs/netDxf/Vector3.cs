// Stand-in for netDxf (not served): the 3D point/vector value type of the DXF reader.
namespace netDxf
{
    public struct Vector3
    {
        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static Vector3 operator +(Vector3 u, Vector3 v)
        {
            return new Vector3(u.X + v.X, u.Y + v.Y, u.Z + v.Z);
        }

        public override string ToString()
        {
            return $"{X}, {Y}, {Z}";
        }
    }

    /// <summary>
    /// An entity colour given as red, green and blue.
    /// </summary>
    public class AciColor
    {
        public AciColor(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public override string ToString()
        {
            return $"{R},{G},{B}";
        }
    }
}

/*
 * Converts colors, points, matrices, byte buffers and plain values into JavaScript source text,
 * mostly Three.js constructors and typed-array literals, so they can be spliced into generated
 * script. Most numeric members format with the invariant culture, so their decimals use a dot
 * whatever the machine's locale.
 */
namespace QuariLor
{
    using System;
    using System.Windows.Media;
    using System.Linq;
    using MathNet.Numerics.LinearAlgebra;
    using QuariLor.Geometry;

    public static class StringExtend
    {
        
        /// <summary>
        /// Writes each channel as two lowercase hex digits and drops alpha; R=255, G=128, B=0 gives
        /// " new THREE.Color(0xff8000)", leading space included.
        /// </summary>
        public static string ToTJString(this Color color)
        {
            return string.Format(" new THREE.Color(0x{0:x2}{1:x2}{2:x2})", color.R, color.G, color.B);
        }
        public static string ToCSSColor(this Color color)
        {
            return  string.Format("'rgb({0},{1},{2})'", color.R, color.G, color.B);
        }
        /// <summary>
        /// Flattens points into X,Y,Z triples in order, so (1,2,3) and (4.5,0,0) become new
        /// Float32Array([1,2,3,4.5,0,0]); an empty array yields an empty literal.
        /// </summary>
        public static string ToFloat32Array(this XYZ[] xyz)
        {
            double[] values = new double[xyz.Length * 3];
            for (int i = 0, j = 0; i < xyz.Length; i++)
            {
                values[j++] = xyz[i].X;
                values[j++] = xyz[i].Y;
                values[j++] = xyz[i].Z;
            }
            return "new Float32Array([" + String.Join(",", values.Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture))) + "]) ";
        }
        /// <summary>
        /// Reads the top-left 4x4 block row by row into 16 values, so the matrix needs at least 4
        /// rows and 4 columns or the indexer throws.
        /// </summary>
        public static string ToTransponse(this Matrix<double> T)
        {
            double[] targetMat = new double[16];
            int index = 0;
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    targetMat[index++] = T[i, j];
                }
            }
            // 将所有数字元素连接成一个字符串供 Matrix4 使用
            return "[" + String.Join(",", targetMat.Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture))) + "]";
        }
        /// <summary>
        /// Each byte becomes a two-digit hex literal, so {1,255} gives new
        /// Uint8Array([0x01,0xff]).buffer and the script receives the underlying ArrayBuffer.
        /// </summary>
        public static string ToUnit8Array(this byte[] bytes)
        {
            var hexString = string.Join(",", bytes.Select(t => "0x" + t.ToString("x2")));
            return "new Uint8Array([" + hexString + "]).buffer";
        }
        public static string ToJsArray(this XYZ pt) => FormattableString.Invariant($"[{pt.X},{pt.Y},{pt.Z}]");
        public static string ToVector3(this XYZ pt) => ToVector3(pt.X, pt.Y, pt.Z);
        /// <summary>
        /// Produces one flat array, not nested ones: points A(1,2,3) and B(4,5,6) become
        /// ['A',1,2,3,'B',4,5,6]; commas go only between points, so an empty input gives [].
        /// </summary>
        public static string ToJsArray(this GeoPoint[] pts)
        {
            var arrayScript = new System.Text.StringBuilder();
            arrayScript.Append("[");
            for (int i = 0; i < pts.Length; i++)
            {
                var pt = pts[i];
                arrayScript.Append(FormattableString.Invariant($"'{pt.Name}',{pt.X},{pt.Y},{pt.Z}"));

                if (i < pts.Length - 1)
                {
                    arrayScript.Append(",");
                }
            }
            arrayScript.Append("]");
            return arrayScript.ToString();
        }
        public static string ToJsArray(this string[] pts)
        {
            var arrayScript = new System.Text.StringBuilder();
            arrayScript.Append("[");
            arrayScript.Append(String.Join(",", pts.Select(t => "'" + t + "'")));
            arrayScript.Append("]");
            return arrayScript.ToString();
        }
        public static string ToJsString(this string str)=> "\""+str+"\"";
        public static string ToJsString(this double str)=> $"\"{str}\"";
        public static string ToVector3(double ptX, double ptY, double ptZ) =>
               string.Format(System.Globalization.CultureInfo.InvariantCulture, "new THREE.Vector3({0},{1},{2})", ptX, ptY, ptZ);

        /// <summary>
        /// bool.ToString gives True or False, lowered here to the JavaScript literals true and
        /// false.
        /// </summary>
        public static string ToCssString(this bool value)
        {
            return value.ToString().ToLower();
        }
    }



}

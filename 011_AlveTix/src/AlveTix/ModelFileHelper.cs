/*
 * Converts between point-and-face data and ASCII PLY text. GetPLYString builds the header, vertex
 * lines and face lines. LoadPLY reads such a file back into faces made of shared point objects,
 * plus the trailing extra points. Point names and the extra-point count travel in comment lines,
 * so the two methods depend on the same comment formats and on extra points being written after
 * the ordinary ones. GetXYZ and GetValues separately pull points or integers out of single
 * delimited text lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using QuariLor.Geometry;
using System.Xml.Linq;
using QuariLor;
using System.Text;

namespace AlveTix
{
    /// <summary>
    /// 模型导出帮助类
    /// </summary>
    public static class ModelFileHelper
    {

        /// <summary>
        /// A single-space separator for pointname comments and vertex lines, so consecutive spaces
        /// produce empty fields.
        /// </summary>
        static char[] commentSpliter = new char[] { ' ' };
        /// <summary>
        /// 生成ply文件字符串内容
        /// </summary>
        /// <param name="pts">点集</param>
        /// <param name="faceIndices">面片集</param>
        /// <param name="comments">注释文本</param>
        /// <returns>ply文件字符串内容</returns>
        public static string GetPLYString(List<GeoPoint> pts, List<Int32[]> faceIndices, params string[] comments)
        {
            // Passes an empty extra-point list, so no extrapoints comment is written.
            return GetPLYString(pts, faceIndices, new List<double[]>(), comments);
        }
        /// <summary>
        /// 读取ply文件,返回(初始化状态，面元集，额外点)
        /// </summary>
        public static (CommonExecuteResult, List<GeoPoint[]>, List<GeoPoint>) LoadPLY(string fileName)
        {
            // -1 marks a count not yet found; each count is taken only from the first header line
            // that matches it.
            Int32 faceCount = -1, vertexCount = -1, extralCount = -1;
            FileStream fs = null;
            (CommonExecuteResult, List<GeoPoint[]>, List<GeoPoint>) r = (CommonExecuteResult.Success, new List<GeoPoint[]>(), new List<GeoPoint>());
            try
            {
                // FileShare.ReadWrite lets the file be read while other handles have it open for
                // writing; a failure to open comes back as the result's exception, with both lists
                // empty.
                fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }
            catch (Exception e)
            {
                r.Item1 = new CommonExecuteResult(e);
                return r;
            }
            Dictionary<int, string> pName = new Dictionary<int, string>();
            using (StreamReader sr = new StreamReader(fs))
            {
                string line = null;
                // The header ends at end_header, but also at the first empty line or at end of
                // file, after which vertex reading starts anyway.
                while ((!string.IsNullOrEmpty(line = sr.ReadLine())) &&
                    line != "end_header")
                {
                    if (extralCount < 0)
                    {
                        var m = Regex.Match(line, @"^comment extrapoints (?<extralPtCount>\d+)");
                        if (m.Success)
                        {
                            extralCount = Convert.ToInt32(m.Groups["extralPtCount"].Value);
                            continue;
                        }
                    }

                    if (vertexCount < 0)
                    {
                        var m = Regex.Match(line, @"^element vertex (?<ptCount>\d+)");
                        if (m.Success)
                        {
                            vertexCount = Convert.ToInt32(m.Groups["ptCount"].Value);
                            continue;
                        }

                    }
                    if (faceCount < 0)
                    {
                        var m = Regex.Match(line, @"^element face (?<faceCount>\d+)");
                        if (m.Success)
                        {
                            faceCount = Convert.ToInt32(m.Groups["faceCount"].Value);
                            continue;
                        }
                    }
                    // Maps a vertex index to the word after it, so a name containing spaces is
                    // read back only up to its first space; a repeated index makes Dictionary.Add
                    // throw out of this method.
                    if (line.StartsWith("comment pointname"))
                    {//comment pointname I1 SB1
                        var fields = line.Split(commentSpliter);
                        if (fields.Length >= 4 && int.TryParse(fields[2], out int index))
                        {
                            pName.Add(index, fields[3]);
                        }
                    }
                }
                vertexCount = vertexCount > 0 ? vertexCount : 0;
                extralCount = extralCount > 0 ? extralCount : 0;
                // Extra points are the last extralCount vertices: with 10 vertices and 2 extras,
                // the points at index 8 and 9 land in both pts and extraPts.
                int commonCount = vertexCount - extralCount;
                List<GeoPoint> pts = new List<GeoPoint>(vertexCount);
                List<GeoPoint> extraPts = new List<GeoPoint>(extralCount);

                // Reads at most vertexCount lines and stops early at an empty line; a line that
                // does not parse ends the whole load with a FormatException result.
                while ((!string.IsNullOrEmpty(line = sr.ReadLine())))
                {
                    GeoPoint gp = GetData(line);
                    if (gp == null)
                    {
                        r.Item1 = new CommonExecuteResult(new FormatException("Invalid vertex data: " + line));
                        return r;
                    }
                    pts.Add(gp);
                    if (pts.Count > commonCount)
                    {
                        extraPts.Add(gp);
                    }
                    if (pts.Count >= vertexCount)
                    {
                        break;
                    }
                }
                //为点加上名
                for (int i = 0; i < pts.Count; i++)
                {
                    // Names go onto vertices by position, extras included; name indices beyond the
                    // vertices read are ignored.
                    if (pName.ContainsKey(i))
                    {
                        pts[i].Name = pName[i];
                    }
                }

                // Faces hold references to the same GeoPoint objects as pts, so a point shared by
                // several faces is a single instance.
                List<GeoPoint[]> faceIndices = new List<GeoPoint[]>(faceCount > 0 ? faceCount : 0);
                char[] spliter = new char[] { ' ' };
                while ((!string.IsNullOrEmpty(line = sr.ReadLine())))
                {
                    var strs = line.Split(spliter);
                    // A face line needs a count and at least three indices; each of the count's
                    // indices must be an integer within the vertices read, or the load ends with a
                    // FormatException result.
                    if (strs.Length < 4)
                    {
                        r.Item1 = new CommonExecuteResult(new FormatException("Invalid face data: " + line));
                        return r;
                    }
                    if (!int.TryParse(strs[0], out int fc))
                    {
                        r.Item1 = new CommonExecuteResult(new FormatException("Invalid face data: " + line));
                        return r;
                    }
                    GeoPoint[] f = new GeoPoint[fc];
                    for (int i = 0; i < fc; i++)
                    {
                        if (i + 1 >= strs.Length || !int.TryParse(strs[i + 1], out int ip) || ip < 0 || ip >= pts.Count)
                        {
                            r.Item1 = new CommonExecuteResult(new FormatException("Invalid face data: " + line));
                            return r;
                        }
                        // Face indices are range-checked against the vertices read.
                        f[i] = pts[ip];
                    }
                    faceIndices.Add(f);
                    // Stops after the declared number of faces; any lines after them are not read.
                    if (faceIndices.Count >= faceCount)
                    {
                        break;
                    }
                }
                fs.Close();
                // Only faces and extra points are returned, so vertices that no face references
                // reach the caller only if they are extras.
                return (CommonExecuteResult.Success, faceIndices, extraPts);
            }
        }

        /// <summary>
        /// Takes the first three space-separated fields as invariant-culture numbers and ignores
        /// any further fields; fewer fields, or a field that is not a number, gives null.
        /// </summary>
        private static GeoPoint GetData(string line)
        {
            var fields = line.Split(commentSpliter);
            if (fields.Length < 3)
            {
                return null;
            }
            if (!double.TryParse(fields[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double x))
            {
                return null;
            }
            if (!double.TryParse(fields[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double y))
            {
                return null;
            }
            if (!double.TryParse(fields[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double z))
            {
                return null;
            }
            return new GeoPoint(x, y, z);
        }


        /// <summary>
        /// 生成ply文件字符串内容
        /// </summary>
        /// <param name="pts">点集</param>
        /// <param name="faceIndices">面集</param>
        /// <param name="extraPts">ply文件额外内容以后点的方式储存</param>
        /// <param name="comments">注释文本</param>
        /// <returns></returns>
        public static string GetPLYString(List<GeoPoint> pts,
            List<Int32[]> faceIndices, List<double[]> extraPts, params string[] comments)
        {
            // The header declares the vertex element with the ordinary and extra counts summed,
            // and writes the face element only when there are faces.
            StringBuilder sb = new StringBuilder(10000);
            sb.AppendLine("ply");
            sb.AppendLine("format ascii 1.0");
            sb.AppendLine("comment made by modeler");

            foreach (var l in comments)
            {
                sb.AppendLine("comment " + l);
            }
            if (extraPts.Count > 0)
            {
                sb.AppendLine(string.Format("comment extrapoints {0}", extraPts.Count));
            }
            // Pointname comments use the point's position in pts, the same index LoadPLY maps
            // names back to; unnamed points get no comment.
            int i = 0;
            foreach (var p in pts)
            {
                if (!string.IsNullOrEmpty(p.Name))
                {
                    sb.AppendLine(string.Format("comment pointname {0} {1}", i, p.Name));
                }
                i++;
            }
            sb.AppendLine(string.Format("element vertex {0}", pts.Count + extraPts.Count));
            sb.AppendLine("property float32 x");
            sb.AppendLine("property float32 y");
            sb.AppendLine("property float32 z");

            if (faceIndices.Count > 0)
            {
                sb.AppendLine(string.Format("element face {0}", faceIndices.Count));
                sb.AppendLine("property list uint8 int32 vertex_indices");
            }

            sb.AppendLine("end_header");

            //添加点
            for (i = 0; i < pts.Count; i++)
            {
                var p = pts[i];
                // Coordinates are written with the invariant culture, so the decimal point is
                // always '.', matching the invariant parsing in GetData.
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", p.X, p.Y, p.Z));
            }
            //添加额外的点
            for (i = 0; i < extraPts.Count; i++)
            {
                var p = extraPts[i];
                // Extra arrays shorter than three values are padded with zeros, so {1.5} is
                // written as 1.5 0 0; longer arrays are written whole.
                if (p.Length < 3)
                {
                    double[] newData = new double[3];
                    Array.Copy(p, newData, p.Length);
                    p = newData;
                }
                sb.AppendLine(string.Join(" ", p.Select(t => t.ToString(CultureInfo.InvariantCulture))));
            }
            //添加数据
            for (i = 0; i < faceIndices.Count; i++)
            {
                var p = faceIndices[i];
                // Each face line is its index count followed by the indices, the layout LoadPLY
                // expects.
                sb.Append(string.Format("{0} ", p.Length));
                sb.AppendLine(string.Join(" ", p));
            }
            return sb.ToString();
        }


        //------传入字符串读取数据系列------
        /// <summary>
        /// 默认的分段器
        /// </summary>
        static char[] Spliter = new char[] { ',', '，', ' ' };
        /// <summary>
        /// 通过给出的字符串获取点，会自动判断是否合规
        /// </summary>
        /// <param name="line"></param>
        /// <param name="pts"></param>
        /// <param name="usefulColumnIndex"></param>
        /// <param name="spliter"></param>
        /// <returns></returns>
        public static bool GetXYZ(string line, out GeoPoint[] pts, int[] usefulColumnIndex = null, char[] spliter = null)
        {
            // Splits on a comma, a full-width comma or a space; fewer than three pieces returns
            // false with pts null, and otherwise the result is true even if no point was found.
            if (spliter == null)
            {
                spliter = Spliter;//默认的分段器
            }
            pts = null;
            var datas = line.Split(spliter);
            if (datas.Length < 3)
            {
                return false;
            }
            List<GeoPoint> r = new List<GeoPoint>(2);
            int count_index = 0;
            double[] xyz = new double[3];
            string strPointName = string.Empty;

            for (int i = 0; i < datas.Length; i++)
            {
                //去除首尾空格
                string str = datas[i].Trim();
                // Empty pieces are skipped, and when usefulColumnIndex is given, only pieces at
                // those 1-based positions in the split result are used.
                if (string.IsNullOrEmpty(str))
                {
                    continue;
                }
                else if (usefulColumnIndex != null && !usefulColumnIndex.Contains(i + 1))
                {
                    continue;
                }
                // A non-numeric piece becomes the name of the point being gathered; only the first
                // such piece before the point completes is kept.
                if (!double.TryParse(str, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double n))
                {
                    if (string.IsNullOrEmpty(strPointName))
                    {
                        strPointName = str;
                    }
                    continue;
                }
                // Every third number closes a point: "P1,1,2,3,4,5,6" gives P1 at (1,2,3) and an
                // unnamed point at (4,5,6), while one or two numbers left at the end are dropped.
                xyz[count_index++] = n;
                if (count_index >= 3)
                {
                    GeoPoint gp = new GeoPoint(xyz);
                    gp.Name = strPointName;
                    r.Add(gp);
                    count_index = 0;

                    strPointName = string.Empty;
                }
            }
            pts = r.ToArray();
            return true;
        }

        /// <summary>
        /// 通过传入的字符串，提取字符串中数字，不会自动判断是否合规
        /// </summary>
        /// <param name="line"></param>
        public static int[] GetValues(string line, char[] spliter = null)
        {
            if (spliter == null)
            {
                spliter = Spliter;
            }
            //将所有数给去出来
            var strs = line.Split(spliter);
            List<int> nums = new List<int>(strs.Length);
            // Keeps, in order, only the pieces that int.TryParse accepts under the current
            // culture: "1,2.5,3" gives [1,3].
            for (int i = 0; i < strs.Length; i++)
            {
                if (int.TryParse(strs[i], out int n))
                {
                    nums.Add(n);
                }
            }
            return nums.ToArray();
        }

    }
}

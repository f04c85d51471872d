/*
 * Reads and writes 3D models as ASCII PLY text and parses delimited lines of numbers. GetPLYString
 * writes a header with "comment extrapoints N" and "comment pointname i name" lines, then the
 * regular points, then the extra points, then the faces. LoadPLY reads that layout back: it
 * collects counts and names from the header, reads vertices, and treats the last N vertices as the
 * new points. Faces are rebuilt as arrays that share the loaded GeoPoint objects. GetXYZ and
 * GetValues separately split a text line into points or integers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using QuariLor;
using QuariLor.Geometry;
namespace AlveTix
{
    public static class ModelFileHelper
    {
        /// <summary>
        /// Single-space separator used for point-name comments and vertex lines; Split keeps empty
        /// tokens, so columns must be separated by exactly one space.
        /// </summary>
        static char[] commentSpliter = new char[] { ' ' };
        public static string GetPLYString(List<GeoPoint> pts, List<int[]> faceIndices, params string[] comments)
        {
            // Passes an empty extra-point list, so no extrapoints line is written and the vertex
            // count equals pts.Count.
            return GetPLYString(pts,faceIndices, new List<double[]>(),comments);
        }

        /// <summary>
        /// 载入模型文件
        /// </summary>
        /// <param name="fileName">文件名称</param>
        /// <returns>（返回执行结果描述，面片数据，新增加的非网格点位）</returns>
        public static (CommonExecuteResult result, List<GeoPoint[]> pts, List<GeoPoint> newPts) LoadPLY(string fileName)
        {

            // -1 means "not yet seen"; each header pattern is tried only while its counter is
            // negative, so the first matching line wins.
            int ptCount = -1;
            int extralPtCount = -1;
            int faceCount = -1;

            FileStream fs = null;
            // On an early failure only Item1 is replaced, so the caller gets the error together
            // with empty lists.
            var result = (CommonExecuteResult.Success, new List<GeoPoint[]>(), new List<GeoPoint>());
            try
            {
                fs = new FileStream(fileName, FileMode.Open);
            }
            catch (Exception e)
            {
                result.Item1 = new CommonExecuteResult(e);
                return result;
            }
            // Maps zero-based vertex position to the name taken from "comment pointname" header
            // lines.
            var spNames = new Dictionary<int, string>();
            using (StreamReader sr = new StreamReader(fs))
            {
                string line;
                //头部信息
                while (!string.IsNullOrEmpty(line = sr.ReadLine()))
                {
                    if (line == "end_header") break;
                    if (extralPtCount < 0)
                    {
                        //额外高层面点的总数
                        var match = Regex.Match(line, @"^comment extrapoints (?<extralPtCount>\d+)");
                        if (match.Success)
                        {
                            extralPtCount = Convert.ToInt32(match.Groups["extralPtCount"].Value);
                            continue;
                        }
                    }
                    if (ptCount < 0)
                    {
                        //全部点的总数
                        var match = Regex.Match(line, @"^element vertex (?<ptCount>\d+)");
                        if (match.Success)
                        {
                            ptCount = Convert.ToInt32(match.Groups["ptCount"].Value);
                            continue;
                        }
                    }
                    if(faceCount < 0)
                    {
                        //所有面片数
                        var match = Regex.Match(line, @"^element face (?<faceCount>\d+)");

                        if (match.Success)
                        {
                            faceCount = Convert.ToInt32(match.Groups["faceCount"].Value);
                            continue;
                        }
                    }
                    if (line.StartsWith("comment pointname"))
                    {
                        // For "comment pointname 5 hole" the tokens are comment, pointname, 5,
                        // hole, so index 5 gets "hole"; only the first word of a spaced name is
                        // kept, and a repeated index makes Dictionary.Add throw.
                        string[] writeContent = line.Split(commentSpliter);
                        if(writeContent.Length >= 4 && int.TryParse(writeContent[2],out int index))
                        {
                            spNames.Add(index, writeContent[3]);
                        }
                    }
                }
                // Missing counts become 0. Example: vertex 10 and extrapoints 3 give trayPtCount
                // 7.
                ptCount = ptCount > 0 ? ptCount : 0;
                extralPtCount = extralPtCount > 0 ? extralPtCount : 0;
                var trayPtCount = ptCount - extralPtCount;
                //全部点
                var tmpAllPts = new List<GeoPoint>(ptCount);
                var newPts = new List<GeoPoint>(extralPtCount);
                while (!string.IsNullOrEmpty(line = sr.ReadLine()))
                {
                    var pt = GetData(line);
                    if (pt == null)
                    {
                        result.Item1 = new CommonExecuteResult(new FormatException("Invalid vertex data: " + line));
                        return result;
                    }
                    tmpAllPts.Add(pt);
                    // Count is checked after the Add, so with trayPtCount 7 the 8th to 10th
                    // vertices go into newPts.
                    if (tmpAllPts.Count > trayPtCount)
                    {
                        newPts.Add(pt);
                    }
                    // Stopping at the declared count leaves the reader positioned at the first
                    // face line.
                    if (tmpAllPts.Count >= ptCount) break;

                }
                // Names are applied after loading because they refer to vertex positions; indices
                // past the loaded count are ignored. Faces and newPts share these objects, so they
                // see the names.
                for (int i = 0; i < tmpAllPts.Count; i++)
                {
                    if (spNames.ContainsKey(i))
                    {
                        tmpAllPts[i].Name = spNames[i];
                    }
                }
                //面片索引
                var tmpFaceIndices = new List<GeoPoint[]>(faceCount > 0 ? faceCount : 0);
                char[] spliter = new char[] { ' ' };
                while (!string.IsNullOrEmpty(line = sr.ReadLine()))
                {
                    // A face line such as "3 0 1 2" holds the vertex count followed by zero-based
                    // indices into the loaded vertices.
                    string[] datas = line.Split(spliter);
                    if (datas.Length < 4)
                    {
                        result.Item1 = new CommonExecuteResult(new FormatException("Invalid face data: " + line));
                        return result;
                    }
                    if (!int.TryParse(datas[0], out int index))
                    {
                        result.Item1 = new CommonExecuteResult(new FormatException("Invalid face data: " + line));
                        return result;
                    }
                    // The array is sized by the declared count; any tokens after those indices are
                    // ignored.
                    GeoPoint[] pts = new GeoPoint[index];
                    for (int i = 0; i < index; i++)
                    {
                        if (!int.TryParse(datas[i + 1], out int ptIndex))
                        {
                            result.Item1 = new CommonExecuteResult(new FormatException("Invalid face data: " + line));
                            return result;
                        }
                        pts[i] = tmpAllPts[ptIndex];
                    }
                    tmpFaceIndices.Add(pts);
                    // Reading stops once the header's face count has been read.
                    if (tmpFaceIndices.Count >= faceCount)
                    {
                        break;
                    }
                }
                fs.Close();
                return (CommonExecuteResult.Success,tmpFaceIndices,newPts);

            }
        }

        static GeoPoint GetData(string line)
        {
            // Only the first three tokens are parsed, with the invariant culture, so "1,234.5"
            // reads as 1234.5; a null result makes LoadPLY return a FormatException.
            string[] datas = line.Split(commentSpliter);
            if (datas.Length < 3)
            {
                return null;
            }
            if (!double.TryParse(datas[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double x))
            {
                return null;
            }
            if (!double.TryParse(datas[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double y))
            {
                return null;
            }
            if (!double.TryParse(datas[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double z))
            {
                return null;
            }

            return new GeoPoint(x, y, z);
        }

        /// <summary>
        /// 获取模型字符串
        /// </summary>
        /// <param name="pts">全部托盘孔位的点位集合</param>
        /// <param name="faceIndices">面片集合，每个面是一个点位集合</param>
        /// <param name="comments">注释</param>
        /// <param name="extraPts">新增加的点位</param>
        /// <returns></returns>
        public static string GetPLYString(List<GeoPoint> pts, List<int[]> faceIndices, List<double[]> extraPts, params string[] comments)
        {
            StringBuilder sb = new StringBuilder(10000);
            sb.AppendLine("ply");
            sb.AppendLine("format ascii 1.0");
            // Header order: format line, then the caller's comments, extrapoints, point names,
            // element declarations, and end_header.
            sb.AppendLine("comment made by jdoe");
            foreach (var item in comments)
            {
                sb.AppendLine("comment " + item);
            }
            // Written only when extra points exist, which matches the loader's default of 0.
            if (extraPts.Count > 0)
            {
                sb.AppendLine($"comment extrapoints {extraPts.Count}");
            }
            // index counts every point, named or not, so each name keeps its vertex position;
            // extra points never get names.
            int index = 0;
            foreach(var item in pts)
            {
                if (!string.IsNullOrEmpty(item.Name))
                {
                    sb.AppendLine($"comment pointname {index} {item.Name}");
                }
                index++;
            }
            // The total includes the extras, so the loader's vertex count minus extrapoints equals
            // pts.Count again.
            sb.AppendLine($"element vertex {pts.Count + extraPts.Count}");
            sb.AppendLine("property float32 x");
            sb.AppendLine("property float32 y");
            sb.AppendLine("property float32 z");
            // With no faces the face element is left out and the loader reads none.
            if (faceIndices.Count > 0)
            {
                sb.AppendLine($"element face {faceIndices.Count}");
                sb.AppendLine("property list uint8 int32 vertex_indices");
            }
            sb.AppendLine("end_header");
            for (int i = 0; i < pts.Count; i++)
            {
                var item = pts[i];
                // The invariant culture keeps '.' as the decimal mark, matching how GetData
                // parses.
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", item.X, item.Y, item.Z));
            }
            for (int i = 0; i < extraPts.Count; i++)
            {
                var item = extraPts[i];
                // Short arrays are padded with zeros, so {1.5, 2} is written as "1.5 2 0"; longer
                // arrays are written in full, and the loader reads only the first three values.
                if (item.Length < 3)
                {
                    var tmp = new double[3];
                    Array.Copy(item, tmp, item.Length);
                    item = tmp;
                }
                sb.AppendLine(string.Join(" ", item.Select(t => t.ToString(CultureInfo.InvariantCulture))));
            }
            for (int i = 0; i < faceIndices.Count; i++)
            {
                int[] faceInfo = faceIndices[i]; 
                // {4,5,6} is written as "3 4 5 6"; extra points are numbered from pts.Count.
                sb.Append($"{faceInfo.Length} ");
                sb.AppendLine(string.Join(" ", faceInfo));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Default separators are the ASCII comma, the full-width comma and space.
        /// </summary>
        static char[] Spliter = new char[] { ',', '，', ' ' };

        /// <summary>
        /// Reads numbers in groups of three to build points, naming each point with the first
        /// non-numeric token before it. Example: "A,1,2,3,B,4,5,6" gives A(1,2,3) and B(4,5,6). Any
        /// trailing one or two numbers are dropped. Returns false only when the line has fewer than
        /// three tokens, otherwise true, even with zero points.
        /// </summary>
        public static bool GetXYZ(string line, out GeoPoint[] pts, int[] usefulColumnIndex = null, char[] spliter = null)
        {
            if (spliter == null) spliter = Spliter;

            pts = null;
            string[] datas = line.Split(spliter);
            if (datas.Length < 3)
            {
                return false;
            }
            var ptList = new List<GeoPoint>(2);
            var tmpCount = 0;
            var ptDatas = new double[3];
            var name = String.Empty;
            for (int i = 0; i < datas.Length; i++)
            {
                var tmpStr = datas[i].Trim();
                if (string.IsNullOrEmpty(tmpStr))
                {
                    continue;
                }
                // Column positions in usefulColumnIndex are one-based, hence i + 1.
                if (usefulColumnIndex != null && !usefulColumnIndex.Contains(i + 1))
                {
                    continue;
                }
                if (!double.TryParse(tmpStr, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double value))
                {
                    if(string.IsNullOrEmpty(name))
                        name = tmpStr;
                    continue;
                }
                ptDatas[tmpCount++] = value;
                if (tmpCount < 3)
                {
                    continue;
                }
                ptList.Add(new GeoPoint(ptDatas) { Name = name });
                tmpCount = 0;
                // The name is cleared so that the next point takes only a name that appears after
                // this triple.
                name=String.Empty;
            }
            pts = ptList.ToArray();
            return true;

        }

        /// <summary>
        /// Returns the integers in order and skips any token that is not an integer. Example: "1,
        /// 2,x,3.5" gives [1,2], because the empty token, "x" and "3.5" are skipped.
        /// </summary>
        public static int[] GetValues(string line, char[] spliter = null)
        {
            if (spliter == null) spliter = Spliter;

            string[] datas = line.Split(spliter);
            List<int> readDatas = new List<int>(datas.Length);
            for (int i = 0; i < datas.Length; i++)
            {
                int tmpValue;
                if (!int.TryParse(datas[i], out tmpValue))
                {
                    continue;
                }
                readDatas.Add(tmpValue);
            }
            return readDatas.ToArray();
        }
    }
}

using System;
using System.Collections.Generic;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// N E Z
    /// </summary>
    public class NEZ : NE
    {
        #region 构造

        /// <summary>
        /// 无参构造
        /// </summary>
        public NEZ()
        {

        }

        /// <summary>
        /// NEZ构造
        /// </summary>
        /// <param name="n"></param>
        /// <param name="e"></param>
        /// <param name="z"></param>
        public NEZ(double n, double e, double z) : base(n, e)
        {
            Z = z;
        }

        #endregion

        #region 属性

        /// <summary>
        /// 深度
        /// </summary>
        public double Z { get; set; }

        #endregion

        #region 方法

        /// <summary>
        /// 从Enz文件读取
        /// </summary>
        /// <param name="fileContent"></param>
        /// <returns></returns>
        public static List<NEZ> ReadFromENZ(string fileContent)
        {
            // Blank lines, including those from CRLF pairs, are dropped by RemoveEmptyEntries.
            var lines = fileContent.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var results = new List<NEZ>(lines.Length);
            foreach (var vv in lines)
            {
                var vs = FormatHelper.GetValues(vv);
                // Lines with fewer than three values are skipped without error.
                if (vs.Length < 3) continue;
                // The file lists E first, so value 0 becomes E and value 1 becomes N.
                results.Add(new NEZ(vs[1], vs[0], vs[2]));
            }
            return results;
        }

        #endregion


    }
}

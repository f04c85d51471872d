/*
 * Reads and writes the two tunnel correction tables, bias shifts under [TunnelBias] and height
 * shifts under [TunnelH], from the lines of one text file. ReadFromString parses the bias table
 * first and the height table second, and stops at the first failure, returning its exception. Each
 * row becomes a five-value array whose positions match the shift classes' indexer slots.
 * GetFileString writes the same slots back in the same order, so reading and writing agree as long
 * as the slot numbering is unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 隧道修正值
    /// </summary>
    public class TunnelShifts
    {
        /// <summary>
        /// 属性数量
        /// </summary>
        public const int PropertiesCount = 5;

        #region 属性

        /// <summary>
        /// 偏距修正
        /// </summary>
        public List<TunnelBiasShift> TunnelBiasShifts { get; set; }

        /// <summary>
        /// 高度修正
        /// </summary>
        public List<TunnelHShift> TunnelHShifts { get; set; }

        #endregion

        #region 方法

        /// <summary>
        /// 从文件读取
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        public static CommonExecuteResult<TunnelShifts> ReadFromString(string[] lines)
        {
            var biass = new List<TunnelBiasShift>(20);
            var hs = new List<TunnelHShift>(20);

            // If the bias table fails, its error is returned before the height table is read at
            // all.
            var r1 = GetTunnelBias(lines);
            if (!r1.IsSuccess) return new CommonExecuteResult<TunnelShifts>(r1.InnerException);
            biass.AddRange(r1.Content);

            var r2 = GetTunnelH(lines);
            if (!r2.IsSuccess) return new CommonExecuteResult<TunnelShifts>(r2.InnerException);
            hs.AddRange(r2.Content); 

            return new CommonExecuteResult<TunnelShifts>(new TunnelShifts()
            {
                TunnelBiasShifts = biass,
                TunnelHShifts = hs
            });
        }

        /// <summary>
        /// 偏距修正文件头
        /// </summary>
        public const string TunnelBiasHeader = "[TunnelBias]";

        /// <summary>
        /// 高修文件头
        /// </summary>
        public const string TunnelHeader = "[TunnelH]";

        /// <summary>
        /// 获取横修
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        private static CommonExecuteResult<List<TunnelBiasShift>> GetTunnelBias(string[] lines)
        {
            var convert = RoadDesignAPI.GetTable(lines, TunnelBiasHeader,
                (columns, index) =>
                {
                    // Rows with fewer than five columns give null instead of an array; the rest go
                    // to CommonGetArray with the expected count of five.
                    if (columns.Length < 5)
                    {
                        return null;
                    }
                    return RoadDesignAPI.CommonGetArray(TunnelBiasShift.PropertiesCount, columns);
                }
            );

            if (!convert.IsSuccess) return new CommonExecuteResult<List<TunnelBiasShift>>(convert.InnerException);
            // Each array goes through the TunnelBiasShift constructor, which puts value k into
            // slot k: bias, front and rear transition lengths, start mileage, end mileage.
            return new CommonExecuteResult<List<TunnelBiasShift>>(convert.Content.Select(t => new TunnelBiasShift(t)).ToList());
        }

        /// <summary>
        /// 获取竖修
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        private static CommonExecuteResult<List<TunnelHShift>> GetTunnelH(string[] lines)
        {
            var convert = RoadDesignAPI.GetTable(lines, TunnelHeader,
                (columns, index) =>
                {
                    if (columns.Length < 5)
                    {
                        return null;
                    }
                    return RoadDesignAPI.CommonGetArray(TunnelHShift.PropertiesCount, columns);
                }
            );

            if (!convert.IsSuccess) return new CommonExecuteResult<List<TunnelHShift>>(convert.InnerException);
            return new CommonExecuteResult<List<TunnelHShift>>(convert.Content.Select(t => new TunnelHShift(t)).ToList());
        }

        /// <summary>
        /// 获取文件字符串
        /// </summary>
        /// <returns></returns>
        public string GetFileString()
        {
            // 10000 is only the initial buffer size; the builder grows as needed.
            StringBuilder sb = new StringBuilder(10000);
            //保存隧道偏距
            if (TunnelBiasShifts != null)
            {
                // A null list leaves out its whole section, while an empty list still writes the
                // header line.
                sb.AppendLine(TunnelBiasHeader);
                foreach (var vv in TunnelBiasShifts)
                {
                    for (int i = 0; i < TunnelBiasShift.PropertiesCount; i++)
                    {
                        sb.Append(vv[i].ToString("F5"));
                        // With PropertiesCount 5, i % 4 is non-zero for i from 1 to 3 and i == 0
                        // adds the first comma. So commas follow slots 0 to 3 and none follows
                        // slot 4, e.g. 1.00000,0.00000,0.00000,100.00000,200.00000.
                        if (i % (TunnelBiasShift.PropertiesCount - 1) > 0 || i == 0)
                            sb.Append(',');
                    }
                    sb.AppendLine();
                }
            }
            //保存隧道高修
            if (TunnelHShifts != null)
            {
                sb.AppendLine(TunnelHeader);
                foreach (var vv in TunnelHShifts)
                {
                    for (int i = 0; i < TunnelHShift.PropertiesCount; i++)
                    {
                        // Values are written with five decimals in the current culture's number
                        // format.
                        sb.Append(vv[i].ToString("F5"));
                        // The height rows reuse TunnelBiasShift.PropertiesCount for the separator
                        // test. Both counts are 5, so the layout matches the bias rows.
                        if (i % (TunnelBiasShift.PropertiesCount - 1) > 0 || i == 0)
                            sb.Append(',');
                    }
                    sb.AppendLine();
                }
            }

            return sb.ToString();
        }

        #endregion

    }
}

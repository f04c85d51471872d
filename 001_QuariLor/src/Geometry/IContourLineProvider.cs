using System;
using System.Collections.Generic;

namespace QuariLor.Geometry
{
    /// <summary>
    /// 等值线提供接口
    /// </summary>
    public interface IContourLineProvider
    {
        /// <summary>
        /// 获取等值线
        /// </summary>
        /// <param name="threshold">等值线阈值，如：1就表示高程为1米的所有等点</param>
        /// <returns>等高线集合。Tuple：起始XYZ和结束XYZ</returns>
        List<Tuple<XYZ, XYZ>> GetLines(double threshold);
    }
}

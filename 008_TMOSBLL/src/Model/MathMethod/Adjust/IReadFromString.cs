/*
 * Parses text into adjustment input: cycles, station info, study points and two ExcludeData lists.
 * Status comes back as CommonExecuteResult and all data comes back through out parameters.
 */
using System.Collections.Generic;
using TMOS_DAL.MODEL;
using QuariLor;
using QuariLor.TraverseNet.Adjust;

namespace TMOS_BLL.Model.MathMethod.Adjust
{
    /// <summary>
    /// 从文本内容中读取平差数据
    /// </summary>
    public interface IReadFromString
    {
        CommonExecuteResult ReadFromString(string fileContent, out List<CulCyc> culCycs, out List<StInfo> cycInfos,
            out List<Csp> studyPoints, out List<ExcludeData> harExcludeDatas, out List<ExcludeData> hdExcludeDatas);
    }
}

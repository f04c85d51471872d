using QuariLor;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.UpLoadToPlatFrom
{
    /// <summary>
    /// 哪种原始数据格式可以上传到平台
    /// </summary>
    [Description("哪种原始数据格式可以上传到平台")]
    public interface IPlatFormOrglDSaveAs : IOrglDSaveAs, ISaveAs
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="tempFile"></param>
        /// <param name="dataCollection"></param>
        /// <returns></returns>
        [Description("返回实际输出了什么文件")]
        Task<QuariLor.CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection);
    }
}

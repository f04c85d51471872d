/*
 * Declares a result-data export format that can also write a DataCollection to a given temporary
 * file and return a list of file names.
 */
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
    public interface IPlatFromResultDSaveAs : IResultDSaveAs, ISaveAs
    {
        Task<CommonExecuteResult<List<string>>> SaveAs(string tempFile, DataCollection dataCollection);
    }
}

/*
 * Saves raw data collections, with the project and task properties giving the context. IntialAsync
 * prepares the saver, GetMaxCyc reports the highest cycle, and OnMsg receives status text.
 */
using QuariLor;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 原始数据存储，主要是用来组织周期号
    /// </summary>
    [Description("原始数据存储，主要是用来组织周期号")]
    public interface IOrglDCollectionSaver
    {
        TMOSProject TMOSProject { get; set; }

        TMOSTask TMOSTask { get; set; }

        Action<string> OnMsg { get; set; }

        SaveDataResult SaveData(TMOS_BLL.Model.BaseDataCollection singleStTaskData);

        Task IntialAsync();

        int GetMaxCyc();
    }
}

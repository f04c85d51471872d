/*
 * Declares project setting access: ITMOSSettingProvider lists, adds and removes TMOSSetting
 * entries per TMOSProject, and ISettingController adds an add-or-update keyed by a database name
 * string whose result carries a TMOSSetting.
 */
using QuariLor;
using System.Collections.Generic;
using System.ComponentModel;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 配置者
    /// </summary>
    public interface ISettingController : ITMOSSettingProvider
    {
        /// <summary>
        /// 更新设置
        /// </summary>
        /// <param name="db"></param>
        /// <param name="TMOSSetting"></param>
        CommonExecuteResult<TMOSSetting> AddOrUpdate(string db, TMOSSetting TMOSSetting);
    }

    /// <summary>
    /// 设置提供者
    /// </summary>
    public interface ITMOSSettingProvider
    {
        /// <summary>
        /// 获取项目的所有设置
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <returns></returns>
        List<TMOSSetting> ProviderSettings(TMOSProject TMOSProject);

        /// <summary>
        /// Returns a plain result with no setting in it, unlike AddOrUpdate, whose result carries a
        /// TMOSSetting.
        /// </summary>
        [Description("添加任务时添加默认的设置")]
        CommonExecuteResult AddSettings(TMOSProject TMOSProject, TMOSSetting TMOSSetting);

        [Description("删除任务时添加默认的设置")]
        void RemoveSetting(TMOSProject TMOSProject, TMOSSetting TMOSSetting);
    }
}

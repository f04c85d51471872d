using System.Collections.Generic;
using System.Threading.Tasks;
using TsControlor.BLL;
using TMOS_DAL.MODEL;
using TsControlor.Manager;
using QuataLor.Async;
using QuariLor;
using TsControlor.Model;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 项目控制者
    /// </summary>
    public interface IProjectController
    {
        #region 打开关闭项目

        /// <summary>
        /// 获取所有的项目
        /// </summary>
        /// <returns></returns>
        List<TMOSProject> ProvideAllProjects();

      

        /// <summary>
        /// 增加数据库,这个方法会校验是否有重复
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        Task<CommonExecuteResult<TMOSProject>> AddProject(string name);

     

        /// <summary>
        /// 删除数据库
        /// </summary>
        /// <param name="TMOSProject"></param>
        void DeleteProject(TMOSProject TMOSProject);

        /// <summary>
        /// 更新任务
        /// </summary>
        /// <param name="TMOSProject"></param>
        /// <param name="newName"></param>
        CommonExecuteResult UpdateProject(TMOSProject TMOSProject, string newName);

        #endregion
    }
}

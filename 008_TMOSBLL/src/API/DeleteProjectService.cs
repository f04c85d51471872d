/*
 * Deletes a project named in the request. The name is found by exact match among all projects, and
 * an unknown name returns a NotExistsProjectFormat error. For a found project, its running tasks
 * are ended, its Ts connections are removed and then the project is deleted, in that order. On
 * success the content is an empty string, and Task.FromResult wraps every reply because the work
 * is synchronous.
 */
using AlveTix.GalrerenComunication;
using System;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using QuariLor;
using System.Linq;

namespace TMOS_BLL.API
{
    /// <summary>
    /// Mqtt - 删除项目
    /// </summary>
    public class DeleteProjectService : BaseService, IService
    {
        /// <summary>
        /// 删除项目
        /// </summary>
        /// <returns>操作结果</returns>
        public Task<CommonHttpResponseData> Action(string content)
        {
            var getModelRes = GetModel<Args>(content);
            if (!getModelRes.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage));
            }
            var projectName = getModelRes.Content.ProjectName;
            var pjList = ProjectController.ProvideAllProjects();
            TMOSProject projModel = pjList.FirstOrDefault(t => t.ProjectName == projectName);
            if (projModel == null)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("NotExistsProjectFormat", projectName)));
            }
            // Tasks are ended before the Ts connections and the project record are removed, so no
            // running task is left holding a project that is being taken away.
            TaskRunningController.EndTasks(projModel);

            TsConnController.RemoveTs(projModel);

            ProjectController.DeleteProject(projModel);
            return Task.FromResult(new CommonHttpResponseData().SetContent(string.Empty));
        }
        /// <summary>
        /// uri
        /// </summary>
        public string URL { get; } = "/Project/DeleteTemp";

        public int ServiceId { get; } = TMOSService.DeleteProjectServiceId;

        /// <summary>
        /// The request field must be ProjectName; unlike AddProjectService.Args, this type carries
        /// no JsonProperty attribute.
        /// </summary>
        class Args
        {
            /// <summary>
            /// 项目名
            /// </summary>
            public string ProjectName { get; set; }
        }
    }
}

/*
 * Renames a project named in the request. OldName and NewName are parsed, and the project is found
 * by exact match on OldName; an unknown name returns a NotExistsProjectFormat error. The found
 * project and NewName go to ProjectController.UpdateProject. On success the content is an empty
 * string; on failure it is the error message UpdateProject returned.
 */
using AlveTix.GalrerenComunication;
using System;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using QuariLor;

namespace TMOS_BLL.API
{
    /// <summary>
    /// Mqtt - 修改项目
    /// </summary>
    public class UpdateProjectService : BaseService, IService
    {
        /// <summary>
        /// 修改项目名
        /// </summary>
        /// <returns>操作结果</returns>
        public Task<CommonHttpResponseData> Action(string content)
        {
            var getModelRes = GetModel<Args>(content);
            if (!getModelRes.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage));
            }
            // Lookup uses OldName only, with string ==, so it is case-sensitive: "Dam" does not
            // find a project named "dam".
            var projectName = getModelRes.Content.OldName;
            var pjList = ProjectController.ProvideAllProjects();
            TMOSProject projModel = pjList.FirstOrDefault(t => t.ProjectName == projectName);
            if (projModel == null)
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("NotExistsProjectFormat", projectName)));
            }
            // Unlike AddProjectService, this handler does not check NewName against existing names
            // itself; whatever UpdateProject returns is passed back to the caller.
            var updateRes = ProjectController.UpdateProject(projModel, getModelRes.Content.NewName);
            if (updateRes.IsSuccess)
            {
                return Task.FromResult(new CommonHttpResponseData().SetContent(string.Empty));
            }
            else
            {
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(updateRes.ErrorMessage));
            }
        }
        /// <summary>
        /// uri
        /// </summary>
        public string URL { get; } = "/Project/UpdateTemp";

        public int ServiceId { get; } = TMOSService.UpdateProjectServiceId;

        /// <summary>
        /// The request must carry OldName and NewName; this type has no JsonProperty attributes.
        /// </summary>
        class Args
        {
            /// <summary>
            /// 旧项目名
            /// </summary>
            public string OldName { get; set; }
            /// <summary>
            /// 新项目名
            /// </summary>
            public string NewName { get; set; }
        }
    }
}

/*
 * Creates a project from a request whose JSON holds a Name. Args is parsed first, and the request
 * is refused if any existing project already has exactly that name. Otherwise
 * ProjectController.AddProject creates the project, and the reply carries its name and DBName as a
 * Pj. The parse, the duplicate check and the add each report a failure as an error message in the
 * response.
 */
using AlveTix.GalrerenComunication;
using System;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using QuariLor;
using Newtonsoft.Json;

namespace TMOS_BLL.API
{
    /// <summary>
    /// Mqtt - 新增项目
    /// </summary>
    public class AddProjectService : BaseService, IService
    {
        /// <summary>
        /// 新增项目
        /// </summary>
        /// <returns>操作结果</returns>
        public async Task<CommonHttpResponseData> Action(string content)
        {
            // GetModel turns the raw content into Args; if parsing fails, its message goes
            // straight back as the response error.
            var getModelRes = GetModel<Args>(content);
            if (!getModelRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage);
            }
            var args = getModelRes.Content;
            var pjList = ProjectController.ProvideAllProjects();
            // Names are compared with string ==, which is ordinal and case-sensitive, so "Site A"
            // and "site a" count as different projects.
            TMOSProject existProject = pjList.FirstOrDefault(t => t.ProjectName == args.Name);
            if (existProject != null)
            {
                return new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("ProjectExistsFormat", args.Name));
            }
            var addProjectRes = await ProjectController.AddProject(args.Name);
            if (addProjectRes.IsSuccess)
            {
                // ProjectId in the reply is the project's DBName, the same identifier
                // GetProjectListService reports.
                return new CommonHttpResponseData().SetContent(new Pj() { Name = addProjectRes.Content.ProjectName, ProjectId = addProjectRes.Content.DBName });
            }
            else
            {
                return new CommonHttpResponseData().SetErrorMsg(addProjectRes.ErrorMessage);
            }
        }
        /// <summary>
        /// uri
        /// </summary>
        public string URL { get; } = "/Project/AddNew";

        public int ServiceId { get; } = TMOSService.AddProjectServiceId;
        /// <summary>
        /// 参数类型
        /// </summary>
        public class Args
        {
            /// <summary>
            /// 项目名
            /// </summary>
            [JsonProperty("Name")]
            public string Name { get; set; }
        }
    }
}

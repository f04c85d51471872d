/*
 * Lists every project known to ProjectController as a name paired with its DBName, which is used
 * as ProjectId. The request content is ignored, so the result is always the full list. Pj, the
 * reply type, is declared here and is also used by AddProjectService.
 */
using Newtonsoft.Json;
using AlveTix.GalrerenComunication;
using System;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using QuariLor;

namespace TMOS_BLL.API
{
    /// <summary>
    /// Mqtt - 列出项目
    /// </summary>
    public class GetProjectListService : BaseService, IService
    {
        /// <summary>
        /// 列出所有项目
        /// </summary>
        /// <returns>操作结果</returns>
        public Task<CommonHttpResponseData> Action(string content)
        {
            // The content argument is not read, so no filter can narrow this list.
            var projs = ProjectController.ProvideAllProjects();
            var res = projs.Select(t => new Pj { Name = t.ProjectName, ProjectId = t.DBName }).ToArray();
            return Task.FromResult(new CommonHttpResponseData().SetContent(res));
        }
        /// <summary>
        /// uri
        /// </summary>
        public string URL { get; } = "/Project/ListAll";

        public int ServiceId { get; } = TMOSService.GetProjectListServiceId;
    }
    /// <summary>
    /// Pj is the shared reply shape for project endpoints; ProjectId always carries a project's
    /// DBName, never its display name.
    /// </summary>
    class Pj
    {
        public string Name { get; set; }
        public string ProjectId { get; set; }
    }
}

using QuariLor;
using AlveTix.GalrerenComunication;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TMOS_BLL.API;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.API.Station
{
    /// <summary>
    /// 用于删除某个项目的某个测站
    /// </summary>
    public class DeleteStationService : BaseService, IService
    {
        private class Args
        {
            /// <summary>
            /// 项目名称
            /// </summary>
            public string ProjectName { get; set; }
            /// <summary>
            /// 测站名称
            /// </summary>
            public string StationName { get; set; }
            /// <summary>
            /// 是否把测站当做观测点删除
            /// </summary>
            public bool IsAsStudyPoint { get; set; }
        }

        public int ServiceId
        {
            get
            {
                // A fixed identifier for this service, which must stay distinct from other
                // IService implementations.
                return 22;
            }
        }

        /// <summary>
        /// Parses the request body into Args, looks the project up by exact name, then deletes the
        /// station from that project's database. Every outcome is returned through ToResult.
        /// </summary>
        public Task<CommonHttpResponseData> Action(string content)
        {
            var res = GetModel<Args>(content);
            // A malformed body ends the call here with the parse error as the message, so nothing
            // is deleted.
            if (!res.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(res.ErrorMessage).ToResult();
            }
            var projectName = res.Content.ProjectName;

            var allProjects = ProjectController.ProvideAllProjects();
            // The match is exact and case-sensitive. If two projects share a name, only the first
            // is used.
            var searchProject = allProjects.FirstOrDefault(t => t.ProjectName == projectName);
            if (searchProject == null)
            {
                return new CommonHttpResponseData().SetErrorMsg("NotExistsProjectFormat".GetWord(projectName)).ToResult();
            }

            // The third argument is the negation of IsAsStudyPoint, so a request with
            // IsAsStudyPoint false passes true here.
            StudyPointController.DeleteStation(searchProject.DBName, res.Content.StationName, !res.Content.IsAsStudyPoint);

            // On success the response content is an empty string. The return value of
            // DeleteStation is not checked here.
            return new CommonHttpResponseData().SetContent(string.Empty).ToResult();
        }

        public string URL { get; } = "/Station/DeleteTemp";
    }
}

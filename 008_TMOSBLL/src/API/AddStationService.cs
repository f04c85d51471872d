/*
 * Saves one measurement station into a project chosen by name, for the "/Station/AddOrUpdate"
 * route with service id 21. Action parses the content into Args and rejects a missing station. It
 * then finds the project among all projects and passes the station's name, coordinates, height and
 * instrument name to StudyPointController.AddOrUpdateStation against the project's DBName. Every
 * failure returns a response holding a message, success echoes the submitted station, and all work
 * runs synchronously and comes back as an already completed Task.
 */
using QuariLor;
using AlveTix.GalrerenComunication;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor.Manager;

namespace TMOS_BLL.API
{
    public class AddStationService : BaseService, IService
    {
        private class Args
        {
            public string ProjectName { get; set; }
            public StationArgs Station { get; set; }

        }

        public int ServiceId => 21;

        public Task<CommonHttpResponseData> Action(string content)
        {
            var res = GetModel<Args>(content);
            if (!res.IsSuccess)
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(res.ErrorMessage));
            if (res.Content.Station == null)
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("Measurement_station_must_be_set_up")));
            var projectName = res.Content.ProjectName;
            var allProjects = ProjectController.ProvideAllProjects();
            // The name match is exact and case-sensitive, and if several projects share the name
            // the first one is used.
            var project = allProjects.FirstOrDefault(t => t.ProjectName == projectName);
            if (project == null)
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("NotExistsProjectFormat", res.Content.ProjectName)));

            var station = res.Content.Station;
            var addTemp = StudyPointController.AddOrUpdateStation(project.DBName, station.Name, station.N, station.E,
                station.Z, station.StationHeight, station.TsName);
            if (addTemp.IsSuccess)
                return Task.FromResult(new CommonHttpResponseData().SetContent(station));
            else
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(addTemp.ErrorMessage));
        }

        public string URL { get; } = "/Station/AddOrUpdate";


    }
}

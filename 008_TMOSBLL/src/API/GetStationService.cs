/*
 * Lists a project's stations for "/Station/ListAll" with service id 35. GetModel resolves the
 * project from the request, StudyPointController.GetStations supplies its StudyPoint records, and
 * each record is mapped to a StationArgs, the same shape the add route accepts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveTix.GalrerenComunication;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using TsControlor.BLL;
using TsControlor.Manager;
using TsControlor.Model;

namespace TMOS_BLL.API
{
    public class GetStationService : BaseService, IService
    {
        public int ServiceId => 35;

        public Task<CommonHttpResponseData> Action(string content)
        {
            var res = GetModel<ProjectInfoArgs>(content, out var existProject);
            if (!res.IsSuccess)
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(res.ErrorMessage));
            List<StudyPoint> allStations = StudyPointController.GetStations(existProject);
            // STATION_HIGHT becomes StationHeight and Instrument_Name becomes TsName; a project
            // with no stations yields an empty list, not an error.
            return Task.FromResult(new CommonHttpResponseData().SetContent(allStations.Select(t => new StationArgs
            {
                Name = t.POINT_NAME,
                N = t.N,
                E = t.E,
                Z = t.Z,
                StationHeight = t.STATION_HIGHT,
                TsName = t.Instrument_Name
            }).ToList()));
        }

        public string URL { get; } = "/Station/ListAll";

    }
}

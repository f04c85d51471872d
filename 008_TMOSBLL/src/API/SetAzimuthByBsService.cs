/*
 * Orients the instrument from a back-sight point for "/Station/SetAzimuthByBackSight", service id
 * 24. The azimuth from the station's N/E to the back-sight's N/E is computed here. The call is
 * then handed to SetAzimuthService.SetAzimuth with the already resolved project and instrument, so
 * saving the station, locking, turning and timeout handling all happen there.
 */
using AlveTix.GalrerenComunication;
using System.Threading.Tasks;
using QuariLor;
using TsControlor.BLL;

namespace TMOS_BLL.API
{
    public class SetAzimuthByBsService : BaseService, IService
    {
        public int ServiceId => 24;

        public async Task<CommonHttpResponseData> Action(string content)
        {

            var (getProjTsRes, args) = await GetProjTs<SetAzimuthArgs>(content);
            if (!getProjTsRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getProjTsRes.ErrorMessage);
            }

            var station = args.Station;
            if (station == null)
                return new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("Station_information_must_be_set"));

            // Heights play no part; only the plane coordinates of station and back-sight enter the
            // azimuth.
            var azimuth = AngCoordCaculater.GetAzimuth(station.N, station.E, args.BsN, args.BsE);
            var setRes = await new SetAzimuthService().SetAzimuth(new SetAzimuthService.SetAzimuthArgs
            {
                Station = station,
                Azimuth = azimuth,
                IsSearchBackSight = args.IsSearchBackSight,
                ProjectName = args.ProjectName,
                TsName = args.TsName
            }, getProjTsRes.Content);
            return setRes;
        }



        public string URL { get; } = "/Station/SetAzimuthByBackSight";

        /// <summary>
        /// Matches SetAzimuthService.SetAzimuthArgs except that back-sight coordinates take the
        /// place of a given azimuth.
        /// </summary>
        class SetAzimuthArgs : ProjTsInfoArgs
        {
            public StationArgs Station { get; set; }

            public bool IsSearchBackSight { get; set; }

            public double BsN { get; set; }
            public double BsE { get; set; }
        }
    }
}

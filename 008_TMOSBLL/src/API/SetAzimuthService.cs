/*
 * Saves a station and then turns a locked instrument to a target azimuth, for
 * "/Station/SetAzimuth", service id 23; the back-sight route also goes through this step. Action
 * only resolves the project and instrument before calling SetAzimuth. SetAzimuth stores the
 * station first, locks and stops the instrument, starts SetAngle, and waits up to 45 seconds while
 * success or failure callbacks fill res and clear isTiming. Every exit after the lock masks and
 * unlocks the instrument.
 */
using QuariLor;
using AlveTix.GalrerenComunication;
using System;
using System.Threading;
using System.Threading.Tasks;
using TsControlor.Manager;
using TsControlor.Model;

namespace TMOS_BLL.API
{
    public class SetAzimuthService : BaseService, IService
    {
        public class SetAzimuthArgs : ProjTsInfoArgs
        {
            public StationArgs Station { get; set; }

            public bool IsSearchBackSight { get; set; }

            public double Azimuth { get; set; }
        }

        public int ServiceId => 23;

        public async Task<CommonHttpResponseData> Action(string content)
        {
            var (getProjTsRes, args) = await GetProjTs<SetAzimuthArgs>(content);
            if (!getProjTsRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getProjTsRes.ErrorMessage);
            }
            return await SetAzimuth(args, getProjTsRes.Content);
        }

        /// <summary>
        /// Callers pass a ProjTs whose project and instrument are already resolved; the station is
        /// saved before the instrument moves, so a failed save returns without touching it.
        /// </summary>
        public Task<CommonHttpResponseData> SetAzimuth(SetAzimuthArgs args, ProjTs projTs)
        {
            var project = projTs.Project;
            var ts = projTs.Ts;
            var station = args.Station;
            if (station == null)
                return Task.FromResult(new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("Station_information_must_be_set")));

            var addTemp = StudyPointController.AddOrUpdateStation(project.DBName, station.Name, station.N, station.E, station.Z, station.StationHeight, args.TsName);
            var res = new CommonHttpResponseData();
            if (!addTemp.IsSuccess)
            {
                return Task.FromResult(res.SetErrorMsg(addTemp.ErrorMessage));
            }

            var isTiming = true;
            // As in the measuring route, the action given to LockTs stops the instrument and
            // clears isTiming, which ends the wait loop whenever it runs.
            TsConnController.LockTs(ts, () =>
            {
                ts.MaskSignal();
                ts.StopMeasureAndMotor();
                isTiming = false;
            });

            var timeOutTime = DateTime.Now.AddSeconds(45);
            var parm = new SetAngleParmeter
            {
                TargetAzimuth = args.Azimuth,
                IsCheckAngleByMsSd = false,
                Reflector = args.IsSearchBackSight ? TsControlor.Model.ReflectorDefine.L_MINI_PRISM : ReflectorDefine.REFLECTOR_LESS
            };
            // Both callbacks mask, unlock and clear isTiming; failure stores the error log text,
            // and success stores the station as content.
            parm.SetAngleFailCallBack = (_, er) =>
            {
                res.SetErrorMsg(parm.GetErrorLog(er));
                ts.MaskSignal();
                TsConnController.UnLockTs(ts);
                isTiming = false;
            };
            parm.SetAngleSuccessCallBack = (_, angle) =>
            {
                res.SetContent(station);
                ts.MaskSignal();
                TsConnController.UnLockTs(ts);
                isTiming = false;
            };

            ts.StopMeasureAndMotor();
            Thread.Sleep(500);
            var setRes = ts.SetAngle(parm);
            // If SetAngle refuses to start, the instrument is released here and the error returned
            // at once instead of waiting out the 45 seconds.
            if (!setRes.IsSuccess)
            {
                ts.MaskSignal();
                TsConnController.UnLockTs(ts);
                return Task.FromResult(res.SetErrorMsg(setRes.ErrorMessage));
            }

            while (isTiming
                   && DateTime.Now < timeOutTime)
            {
                Thread.Sleep(100);
            }
            ts.MaskSignal();
            TsConnController.UnLockTs(ts);
            // Timeout is judged by isTiming still being true after the deadline, not by the state
            // of res.
            if (isTiming)
            {
                return Task.FromResult(res.SetErrorMsg(FormatHelper.GetWord("OperationTimeOut")));
            }
            return Task.FromResult(res);
        }

        public string URL { get; } = "/Station/SetAzimuth";
    }
}

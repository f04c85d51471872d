/*
 * Aims a project's total station from a given station toward a given point. Action checks that
 * both are supplied, gets the instrument named by the station and locks it. It computes the
 * horizontal and vertical angles from the two coordinate sets and sends a turn command. Handlers
 * set on the instrument beforehand fill the shared response, clear a wait flag and unlock, and
 * Action polls that flag for up to 40 seconds.
 */
namespace TMOS_BLL.API
{
    using QuariLor;
    using AlveTix.GalrerenComunication;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using TMOS_DAL.MODEL;

    /// <summary>
    /// 测站瞄准定位
    /// </summary>
    public class TurnToStudyService : BaseService, IService
    {
        /// <summary>
        /// Only N, E and Z of Point are read; the station also supplies TsName and StationHeight.
        /// </summary>
        private class Args : ProjectInfoArgs
        {
            public StationArgs Station { get; set; }
            public MonitorPoint Point { get; set; }
        }

        public async Task<CommonHttpResponseData> Action(string content)
        {
            CommonExecuteResult<Args> getModelRes= GetModel<Args>(content,out TMOSProject existProject);
            if (!getModelRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getModelRes.ErrorMessage);
            }
            var args = getModelRes.Content;
            if (args.Point == null)
            {
                return new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("Point_parameter_must_be_filled_in"));
            }
            if (args.Station == null)
            {
                return new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("Station_parameters_must_be_filled_in"));
            }
            CommonExecuteResult<TMOS_BLL.Model.TMOSTS> getTsRes = await TsConnController.GetTs(existProject, args.Station.TsName);
            if (!getTsRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getTsRes.ErrorMessage);
            }

            bool isTiming = true;
            var ts = getTsRes.Content;
            TsConnController.LockTs(ts, () =>
            {
                isTiming = false;
                ts.StopMeasureAndMotor();
                ts.MaskSignal();
            });
            DateTime timeOutTime = DateTime.Now.AddSeconds(40);
            // The horizontal angle needs only the two plan positions, while the vertical angle
            // also takes both heights and the station height.
            double har = AngCoordCaculater.CulTsHarPosition(args.Station.N,args.Station.E,args.Point.N,args.Point.E, 0);
            double var = AngCoordCaculater.CulTsVarPosition(args.Station.N,args.Station.E,args.Station.Z,args.Station.StationHeight,args.Point.N,args.Point.E,args.Point.Z, 0);
            CommonHttpResponseData res = new CommonHttpResponseData();
            // The three handlers are assigned on the instrument object on each call, so they
            // replace any set earlier; on success the response content is an empty string.
            ts.DoAfterFinishTurning = (_) =>
            {
                res.SetContent(string.Empty);
                isTiming = false;
                TsConnController.UnLockTs(ts);
            };
            ts.DoAfterTurningTimeOut = (_) =>
            {
                res.SetErrorMsg(FormatHelper.GetWord("MakePositionTimeOut"));
                isTiming = false;
                TsConnController.UnLockTs(ts);
            };
            ts.DoAfterTurnPositionAbnormal = (_, er) =>
            {
                res.SetErrorMsg(TsControlor.CMD.ExecuteResultToString.ToFullExplainString(er));
                isTiming = false;
                TsConnController.UnLockTs(ts);
            };
            // A failed send means no handler will fire, so the lock is released and a connection
            // error is returned immediately.
            var sendCmdRes = ts.TurnPosition(har, var, true);
            if (!sendCmdRes.IsSuccess)
            {
                TsConnController.UnLockTs(ts);
                return new CommonHttpResponseData()
                    .SetErrorMsg(FormatHelper.GetWord("AbnormalInstrumentConnectFormat", args.Station.TsName));
            }
            while (isTiming && DateTime.Now < timeOutTime)
            {
                Thread.Sleep(100);
            }
            ts.MaskSignal();
            TsConnController.UnLockTs(ts);
            // A response still unsuccessful after the wait gets the OperationTimeOut message.
            if (!res.IsSuccess)
            {
                res.SetErrorMsg(FormatHelper.GetWord("OperationTimeOut"));
            }
            return res;
        }
        public string URL { get; } = "/Study/TurnTo";
        public int ServiceId { get; } = 8;
    }
}

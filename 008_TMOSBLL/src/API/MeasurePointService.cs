/*
 * Measures horizontal angle, vertical angle and slope distance to one target and returns the
 * averages, for "/Station/GetHVAngSd" with service id 25. GetProjTs resolves the project and
 * instrument, and the instrument is then locked, stopped and asked for single-face readings with
 * the reflector from the request. Results arrive through callbacks that fill res, clear isTiming
 * and unlock, while Action polls isTiming for up to 45 seconds. After the loop the instrument is
 * always masked and unlocked, and any unsuccessful response goes back with the localized timeout
 * text.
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
    public class MeasurePointService : BaseService, IService
    {
        private class Args : ProjTsInfoArgs
        {
            public ReflectorArgs Reflector { get; set; }
            public string PointName { get; set; }
        }

        /// <summary>
        /// Reply shape: averaged horizontal angle, vertical angle and slope distance, plus the
        /// point name from the request.
        /// </summary>
        private class ReArgs
        {
            public double Har { get; set; }
            public double Var { get; set; }
            public double Sd { get; set; }
            public string PointName { get; set; }
        }

        public int ServiceId => 25;

        public async Task<CommonHttpResponseData> Action(string content)
        {
            var (getProjTsRes, args) = await GetProjTs<Args>(content);
            if (!getProjTsRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getProjTsRes.ErrorMessage);
            }
            var ts = getProjTsRes.Content.Ts;

            var isTiming = true;
            // The action handed to LockTs masks and stops the instrument and clears isTiming, so
            // whenever it is invoked the wait loop below ends at once.
            TsConnController.LockTs(ts, () =>
            {
                ts.MaskSignal();
                ts.StopMeasureAndMotor();
                isTiming = false;
            });

            var reflector = args.Reflector.GetReflectorDefine();


            var res = new CommonHttpResponseData();
            var timeOutTime = DateTime.Now.AddSeconds(45);

            ts.StopMeasureAndMotor();
            Thread.Sleep(500);
            // Readings repeat once, with allowed differences of 2 on horizontal angle, vertical
            // angle and distance each, and the horizontal-distance check turned off.
            var chSdParmeter = new TsControlor.Manager.GetSdParmeter<SigleFaceSdResult>(true)
            {
                CheckReadingDiffParam =
                {
                    HarReadingDiff = 2,
                    VarReadingDiff = 2,
                    SdReadingDiff = 2,
                    GetSdRepeatTime = 1,
                    CheckHddiff = false
                },
                GetSdDataCallBack = (_, sd) =>
                {
                    res.SetContent(new ReArgs
                    {
                        Har = sd.AvgSdData.Har,
                        Var = sd.AvgSdData.Var,
                        Sd = sd.AvgSdData.SD,
                        PointName = args.PointName
                    });
                    isTiming = false;
                    TsConnController.UnLockTs(ts);
                },
                NotIgnorableErrorCallBack = (_, er) =>
                {
                    res.SetErrorMsg(er.GetErrorMsg());
                    TsConnController.UnLockTs(ts);
                    isTiming = false;
                }
            };
            ts.GetSingleFaceSdDatas(reflector, chSdParmeter);

            // Polling every 100 ms against a 45-second deadline gives at most about 450 checks
            // before giving up.
            while (isTiming
                   && DateTime.Now < timeOutTime)
            {
                Thread.Sleep(100);
            }

            ts.MaskSignal();
            TsConnController.UnLockTs(ts);
            if (!res.IsSuccess)
            {
                return res.SetErrorMsg(FormatHelper.GetWord("OperationTimeOut"));
            }
            return res;
        }

        public string URL { get; } = "/Station/GetHVAngSd";
    }
}

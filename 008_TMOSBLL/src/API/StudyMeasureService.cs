/*
 * Handles the study measurement request: it returns a stored study point by name, or else measures
 * the named target with the project's total station and stores the result. Action resolves the
 * reflector from the built-in defaults, then the project database, then a new record. It locks the
 * instrument and starts a one-face or two-face distance measurement. It then polls a flag that the
 * measurement callbacks clear after they fill the response and unlock the instrument, and it saves
 * the point only if the response ends successful.
 */
namespace TMOS_BLL.API
{
    using AlveTix.GalrerenComunication;
    using QuariLor;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using TMOS_DAL.MODEL;
    using TsControlor.Manager;
    using TsControlor.Model;

    /// <summary>
    /// 执行观测采集实验数据
    /// </summary>
    public class StudyMeasureService : BaseService, IService
    {
        /// <summary>
        /// Prints the JSON shape of a sample Args to the console; Action does not call it.
        /// </summary>
        public static void Test()
        {
            var args = new Args()
            {
                Station = new StationArgs()
                {
                    Name = "IX", N = 999.8375, E = 999.3422, Z = 9.8483
                },
                Reflector = new ReflectorArgs()
                {
                    Name = "L", PrismConst = -25.4, ReflectorType = 0
                },
                IsTwoFace = false,
                ProjectName = "foban",
                TsName = "IX",
                PointName = "a2"
            };
            var seri = new System.Web.Script.Serialization.JavaScriptSerializer();
            Console.WriteLine(seri.Serialize(args));
        }



        /// <summary>
        /// Request body for Action: ReadTime becomes the repeat count for readings, and IsTwoFace
        /// selects the measuring routine and its timeout.
        /// </summary>
        public class Args : ProjTsInfoArgs
        {
            public bool IsTwoFace { get; set; } = false;
            public int ReadTime { get; set; } = 1;

            public Args()
            {

            }
            public StationArgs Station { get; set; }
            public ReflectorArgs Reflector { get; set; }
            public double PrismHeight { get; set; }
            public string PointName { get; set; }
            public bool IsControlPoint { get; set; }

        }

        public async Task<CommonHttpResponseData> Action(string content)
        {
            var (pnt, args) = await GetProjTs<Args>(content);
            if (!pnt.IsSuccess)
                return new CommonHttpResponseData().SetErrorMsg(pnt.ErrorMessage);
            var proj = pnt.Content.Project;
            var ts = pnt.Content.Ts;

            var studyPntBLL = new StudyPointBLL(proj.DBName);

            string pn = args.PointName;
            // An existing point skips measuring and comes back as a plain MonitorPoint, so the
            // request's reflector and station are ignored.
            if (studyPntBLL.GetModel(t => t.POINT_NAME == pn, out var sp))
            {
                return new CommonHttpResponseData().SetContent(new MonitorPoint(sp));
            }

            // Without a Reflector, the lookup uses prism constant 0 and the default ReflectorType.
            double psc = 0;
            if (args.Reflector != null)
                psc = args.Reflector.PrismConst;
            var pst = args.Reflector != null ? (TsControlor.CMD.ReflectorType)args.Reflector.ReflectorType : default(TsControlor.CMD.ReflectorType);
            var pref = TMOSReflectorDefineBLL.DefaultReflectors.FirstOrDefault(t => t.Prism_Constant == psc && t.RefressType == pst);
            if (pref == null)
            {
                var bll = new TMOSReflectorDefineBLL(proj.DBName);
                // The project's own reflector table is searched with the same constant and type.
                // Only when it has no match is a new define built and saved, and a failed save
                // ends the request with the exception text.
                if (bll.GetModel(t => t.Prism_Constant == psc && (int)t.RefressType == (int)pst,
                    out var re))
                {
                    pref = re;
                }
                else
                {
                    pref = (args.Reflector ?? new ReflectorArgs()).GetReflectorDefine();
                    var newPref = new TMOSReflectorDefine(pref);
                    if (!bll.Add(newPref))
                    {
                        return new CommonHttpResponseData()
                            .SetErrorMsg(bll.LastException.ToString());
                    }
                    newPref = null;
                }
                bll = null;
                re = null;
            }




            CommonHttpResponseData res = new CommonHttpResponseData();



            // Station is read here without a null check, so the request must include it.
            sp = new StudyPoint()
            {
                POINT_NAME = args.PointName,
                Reflector = pref,
                ReflectorName = pref.NAME,
                ReflectorId = pref.ID,
                TargetHeight = args.PrismHeight,
                StationName = args.Station.Name,
                IsControlPoint = args.IsControlPoint
            };




            // Reading-difference limits of 2 for angles and distance go to the instrument routine,
            // and Apply below sets GetSdRepeatTime from ReadTime.
            var chkPa = new CheckReadingDiffParam()
            {
                HarReadingDiff = 2,
                VarReadingDiff = 2,
                SdReadingDiff = 2
            };
            var st = new BaseStData()
            {
                N = args.Station.N,
                E = args.Station.E,
                Z = args.Station.Z,
                STATION_HIGHT = args.Station.StationHeight
            };

            // The wait loop and every callback share isTiming; a callback that clears it ends the
            // wait.
            bool isTiming = true;

            // The lambda given to LockTs also clears isTiming and stops measuring and the motor
            // when TsConnController invokes it.
            TsConnController.LockTs(ts, () =>
            {
                isTiming = false;
                ts.StopMeasureAndMotor();
                ts.MaskSignal();
            });


            CommonExecuteResult res2;
            DateTime timeOutTime;
            // A two-face measurement gets 60 seconds and a single-face one gets 45.
            if (args.IsTwoFace)
            {
                res2 = ts.GetOneChSdData(pref, new GetSdParmeter<ChSdResult>(true)
                {
                    CheckReadingDiffParam = chkPa,
                    GetSdDataCallBack = (a, chs) =>
                    {
                        // Coordinates are computed from the averaged readings and the station
                        // data, and the point's detail view becomes the response content.
                        sp.CalCoordinate(chs.GetAvg(), st);
                        res.SetContent(new MonitorPointDetail(sp));
                        isTiming = false;
                        TsConnController.UnLockTs(ts);
                    },
                    NotIgnorableErrorCallBack = (a, er) =>
                    {
                        res.SetErrorMsg(er.GetErrorMsg());
                        isTiming = false;
                        TsConnController.UnLockTs(ts);
                    }
                }.Apply(it => it.CheckReadingDiffParam.GetSdRepeatTime = args.ReadTime));

                timeOutTime = DateTime.Now.AddSeconds(60);
            }
            else
            {
                res2 = ts.GetSingleFaceSdDatas(pref, new GetSdParmeter<SigleFaceSdResult>(true)
                {
                    CheckReadingDiffParam = chkPa,
                    GetSdDataCallBack = (a, sdResult) =>
                    {
                        sp.CalCoordinate(sdResult.AvgSdData, st);
                        res.SetContent(new MonitorPointDetail(sp));
                        isTiming = false;
                        TsConnController.UnLockTs(ts);
                    },
                    NotIgnorableErrorCallBack = (a, er) =>
                    {
                        res.SetErrorMsg(er.GetErrorMsg());
                        isTiming = false;
                        TsConnController.UnLockTs(ts);
                    }
                }.Apply(it => it.CheckReadingDiffParam.GetSdRepeatTime = args.ReadTime));
                timeOutTime = DateTime.Now.AddSeconds(45);
            }

            // If the command could not be sent, no callback will arrive, so the instrument is
            // unlocked and a connection error naming TsName is returned at once.
            if (!res2.IsSuccess)
            {
                TsConnController.UnLockTs(ts);
                return new CommonHttpResponseData()
                    .SetErrorMsg(FormatHelper.GetWord("AbnormalInstrumentConnectFormat", args.TsName));
            }
            // Polls every 100 ms until isTiming is cleared or the deadline passes.
            while (isTiming && DateTime.Now < timeOutTime)
            {
                Thread.Sleep(100);
            }
            ts.MaskSignal();
            TsConnController.UnLockTs(ts);
            // Only a successful response leads to saving the point through AddSpWithOutCheck, and
            // a failed save turns the response into its error message.
            if (res.IsSuccess)
            {
                var ex = StudyPointController.AddSpWithOutCheck(proj, sp);
                if (!ex.IsSuccess)
                {
                    res.SetErrorMsg(ex.ErrorMessage);
                }
            }
            else
            {
                // A response still unsuccessful after the wait gets the OperationTimeOut message.
                res.SetErrorMsg(FormatHelper.GetWord("OperationTimeOut"));
            }

            return res;
        }

        public int ServiceId { get; } = 12;

        public string URL { get; } = "/Study/Measure";


    }
}

/*
 * Handles requests at /Station/Resection under service id 36. Action reads project and ts details
 * from the request content and turns each BsPoints entry into a resection target on a ResectionBLL
 * whose three reading differences are set to 3. It rejects the request when fewer than two targets
 * have a positive dAvgSD. Otherwise it stops measuring and the motor on ts and masks its signal
 * while ts is locked, then unlocks it and returns a new response. The static helpers pair each
 * point's control-point approximation with observation data and pass the pairs to
 * BaseAdjustor.CountST.
 */
using QuariLor;
using QuariLor.TraverseNet;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.AdjustDataSimulator;
using AlveTix.GalrerenComunication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using TsControlor;
using TsControlor.Manager;
using TsControlor.BLL;
using TsControlor.BLL.Resection;
using TsControlor.Sensor;

namespace TMOS_BLL.API
{
    public class ResectionService : BaseService, IService
    {
        /// <summary>
        /// Request payload adding the backsight points and a station name to the inherited project
        /// and ts fields.
        /// </summary>
        public class Args : ProjTsInfoArgs
        {
            public List<MonitorPointDetail> BsPoints { get; set; }
            public string StationName { get; set; }
        }

        public int ServiceId => 36;

        public async Task<CommonHttpResponseData> Action(string content)
        {
            // If resolving project and ts fails, its error message is passed straight back and no
            // target is built.
            var (getProjTsRes, args) = await GetProjTs<Args>(content);
            if (!getProjTsRes.IsSuccess)
            {
                return new CommonHttpResponseData().SetErrorMsg(getProjTsRes.ErrorMessage);
            }

            var ts = getProjTsRes.Content.Ts;
            var bll = new ResectionBLL
            {
                SelectCss = ts,
                SdReadingDiff = 3,
                HarReadingDiff = 3,
                VarReadingDiff = 3
            };

            // Every point is added to SearchDates, but only those with dAvgSD above zero are
            // counted. For example, dAvgSD values 12.3, 0 and 8.1 give a count of 2 and pass,
            // while 12.3, 0 and 0 give 1 and fail.
            var haveSdCount = 0;
            foreach (var bp in args.BsPoints)
            {
                TsControlor.BLL.Resection.ResectionTarget resectionTarget = bp.GetResectionTarget();
                bll.SearchDates.Add(resectionTarget);
                if (resectionTarget.dAvgSD > 0)
                {
                    haveSdCount++;
                }
            }

            if (haveSdCount < 2)
                return new CommonHttpResponseData().SetErrorMsg(FormatHelper.GetWord("The_number_of_measurement_points_is_less_than_2"));

            var executeRes = new CommonHttpResponseData();
            // The stop and mask calls run inside the callback given to LockTs, and UnLockTs is
            // called after LockTs returns.
            TsConnController.LockTs(ts, () =>
            {
                ts.StopMeasureAndMotor();
                ts.MaskSignal();
            });
            TsConnController.UnLockTs(ts);

            // Nothing is set on executeRes after construction, so the caller gets a default
            // response.
            return executeRes;
        }

        /// <summary>
        /// The horizontal angle is converted from both Har and Var, and the vertical angle from Var
        /// alone. HD and VD are derived from Sd and that converted vertical angle. The fixed
        /// StationName puts every observation on one shared station.
        /// </summary>
        private static BaseAdjData GetBaseAdjResult(MonitorPointDetail p)
        {
            var har = AngCoordCaculater.GetLeftHar(p.Har, p.Var);
            var ver = AngCoordCaculater.GetLeftVar(p.Var);
            var sd = p.Sd;
            return new BaseAdjData
            {
                POINT_NAME = p.PointName,
                N = p.N,
                E = p.E,
                Z = p.Z,
                dAvgHar = har,
                dAvgVar = ver,
                AvgHD = AngCoordCaculater.GetHD(sd, ver),
                AvgVD = AngCoordCaculater.GetVD(sd, ver),
                TargetHeight = p.PrismHeight,
                StationName = "后交测站"
            };
        }

        /// <summary>
        /// Each point is flagged as both a horizontal and a vertical control point.
        /// </summary>
        private static BaseApproximateValue GetApp(MonitorPointDetail p)
        {
            return new BaseApproximateValue
            {
                N = p.N,
                E = p.E,
                Z = p.Z,
                POINT_NAME = p.PointName,
                IsControlPoint = true,
                IsVerControlPoint = true
            };
        }

        /// <summary>
        /// Each point yields one approximate-value and observation pair; CountST receives null and
        /// 0 for its remaining arguments, and its result is returned unchanged.
        /// </summary>
        private static CommonExecuteResult<Coordinate> CulApproStation(IEnumerable<MonitorPointDetail> haveSdPoints)
        {
            var needData = new List<KeyValuePair<BaseApproximateValue, IAdjData>>();
            foreach (var p in haveSdPoints)
            {
                needData.Add(new KeyValuePair<BaseApproximateValue, IAdjData>(GetApp(p), GetBaseAdjResult(p)));
            }
            return BaseAdjustor.CountST<BaseApproximateValue>(needData, null, 0d);
        }


        public string URL { get; } = "/Station/Resection";

        public class ResectionStation : ICoordinate, INE
        {
            public double N { get; set; }
            public double E { get; set; }
            public double Z { get; set; }
            public double AccN { get; set; }
            public double AccE { get; set; }
            public double AccZ { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// SetValue copies the shared coordinate fields, and the three accuracy values are then
            /// assigned explicitly.
            /// </summary>
            public ResectionStation(TsStInfo tsStInfo)
            {
                this.SetValue(tsStInfo);
                AccN = tsStInfo.AccN;
                AccE = tsStInfo.AccE;
                AccZ = tsStInfo.AccZ;
            }
        }

        public class ResectionTarget : MonitorPoint
        {
            public double InversedN { get; set; }
            public double InversedE { get; set; }
            public double InversedZ { get; set; }

            /// <summary>
            /// Maps the source's field names onto MonitorPoint: POINT_NAME to PointName, and
            /// dAvgHar, dAvgVar and dAvgSD to Har, Var and Sd.
            /// </summary>
            public ResectionTarget(TsControlor.BLL.Resection.ResectionTarget target)
            {
                this.SetValue(target);
                PointName = target.POINT_NAME;
                InversedE = target.InversedE;
                InversedN = target.InversedN;
                InversedZ = target.InversedZ;
                Har = target.dAvgHar;
                Var = target.dAvgVar;
                Sd = target.dAvgSD;
                IsControlPoint = target.IsControlPoint;
            }
        }

        public class ReturnArgs
        {
            public ResectionStation Station { get; set; }
            /// <summary>
            /// A capacity of 4 only presizes the list; more targets can still be added.
            /// </summary>
            public List<ResectionTarget> Targets { get; set; } = new List<ResectionTarget>(4);
        }

        public class MsTargetsManager : BaseMeasureTargetsManager<PointPosition>
        {
            /// <summary>
            /// Every instance starts with MaxTryTimePerPrism and SecontsToReMeasure set to 1.
            /// </summary>
            public MsTargetsManager()
            {
                MaxTryTimePerPrism = 1;
                SecontsToReMeasure = 1;
            }
        }

        private class ResectionBLL : BaseResectionBLL<BaseCsPoint>
        {
            /// <summary>
            /// Returns a default result with no content set.
            /// </summary>
            protected override CommonExecuteResult<ICoordinate> GetReferSt(BaseCsPoint target)
            {
                return new CommonExecuteResult<ICoordinate>();
            }

            /// <summary>
            /// Also returns a default result with no content set.
            /// </summary>
            protected override CommonExecuteResult<SDdata> GetTargetHistoryData(BaseCsPoint target)
            {
                return new CommonExecuteResult<SDdata>();
            }

            public ResectionBLL()
            {
                // Forwards angle-set success to OnSetAzimuthSuccess with resectionSetAzimuthSummy
                // and ignores the callback's own arguments; with no handler attached, the
                // null-conditional call does nothing.
                OnSetAngleSuccess = (css, summy) =>
                {
                    OnSetAzimuthSuccess?.Invoke(resectionSetAzimuthSummy);
                };
            }
        }
    }
}

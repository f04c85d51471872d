/*
 * Measures a list of target positions with the total station Ts by chaining its callbacks. Setting
 * the reflector leads to a turn, a finished turn leads to a distance measurement, and an accepted
 * distance advances CurrentTargetIndex to the next target. Each distance must match the target's
 * expected horizontal distance and must not repeat an earlier point. Failures are retried, and
 * after too many of them OnTargetMsAbormal decides whether to stop, skip or keep trying. A
 * base-class timer restarts the current target when no distance response comes in time, and
 * connection failures end the run.
 */
using AlveTix;
using QuariLor;
using System;
using AlveTix.GalrerenComunication;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using TsControlor.Model;
using TsControlor.Sensor;
using TsControlor.CMD;
using TsControlor.Manager;

namespace TsControlor.Sensor
{
    public class BaseMeasureTargetsManager<T> : BaseTsOperaManager, IOperaManager where T : PointPosition
    {
        /// <summary>
        /// Targets in measurement order. Start sets each Index to its list position, and
        /// CurrentTargetIndex reaches Count when all are done.
        /// </summary>
        public List<T> TargetPositions { get; set; } = new List<T>();

        /// <summary>
        /// The handler is consulted once failures exceed this count, so with 3 it runs on the
        /// fourth failure of a target.
        /// </summary>
        [Description("每个棱镜最多尝试次数")]
        public int MaxTryTimePerPrism { get; set; } = 3;

        public double MaxHdAllowDifference { get; set; } = 0.50;

        /// <summary>
        /// Wait before a retry after a timeout, a missing target, an instrument error or a distance
        /// off by 1 or more. Duplicates and smaller distance misses retry at once.
        /// </summary>
        [Description("重测间隔")]
        public int SecontsToReMeasure { get; set; } = 10;

        public ReflectorDefine ReflectorDefine { get; set; }
        protected int CurrentTargetIndex { get; set; }

        /// <summary>
        /// Holds one entry per accepted distance. Nothing shown clears it, so duplicate checks span
        /// every target this instance has measured. The 10 is only the initial capacity.
        /// </summary>
        protected List<Tuple<SDdata, Coordinate>> SdBuffers { get; } = new List<Tuple<SDdata, Coordinate>>(10);
        private BaseStData st = new BaseStData();

        public BaseMeasureTargetsManager()
        {
            Description = FormatHelper.GetWord("During_prism_measurement");
        }

        /// <summary>
        /// The handler sets IsContinueMs and IsMeasureNext on the args and may set the target's
        /// LSDdata. Without a handler, failures are retried indefinitely.
        /// </summary>
        public Action<OnTargetAbormalArgs<T>> OnTargetMsAbormal { get; set; }
        public Action OnFinishTotalMeasure { get; set; }

        [Description("测量到的距离，必须要和既定目标相接近，dHD < MaxHdAllowDifference")]
        public Action<T> OnGetSdData { get; set; }

        /// <summary>
        /// Needs a non-empty TargetPositions when ReflectorDefine is null. It only sends
        /// SetReflector; the success callback starts the turn to the first target, so measuring
        /// happens after this returns.
        /// </summary>
        public virtual CommonExecuteResult Start()
        {
            Ts.MaskSignal();
            for (int i = 0; i < TargetPositions.Count; i++)
            {
                TargetPositions[i].Index = i;
            }
            if (this.ReflectorDefine == null)
            {
                this.ReflectorDefine = TargetPositions[0].ReflectorDefine;
            }
            SetTs();
            var ex = Ts.SetReflector(ReflectorDefine, true, true);
            if (!ex.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
                return new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("AbnormalInstrumentConnect"));
            }
            StartTimmer(this.OnTimmerTimeOut);
            tsGetSdTime = DateTime.Now;
            return ex;
        }

        /// <summary>
        /// Resumes at CurrentTargetIndex without renumbering the targets. After Stop, or with no
        /// Ts, it only returns a failure.
        /// </summary>
        public CommonExecuteResult Goon()
        {
            if (Ts == null || IsStopped)
            {
                return new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("Measurement_completed"));
            }
            SetTs();
            var ex = Ts.SetReflector(ReflectorDefine, true, true);
            if (!ex.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
                return new CommonExecuteResult().SetInnerExecption(FormatHelper.GetWord("AbnormalInstrumentConnect"));
            }
            StartTimmer(this.OnTimmerTimeOut);
            tsGetSdTime = DateTime.Now;
            return CommonExecuteResult.Success;
        }

        protected DateTime tsGetSdTime { get; set; }
        /// <summary>
        /// Returning true re-arms the watchdog and false ends it. The base timer calls this only
        /// after SecondsOfTsResponseTimeOut since its last reset, so recovery comes one to two
        /// timeouts after the last response. With 30, a response at 20 s is still fresh at the 30 s
        /// check, and the 60 s check sees 40 s of silence.
        /// </summary>
        private bool OnTimmerTimeOut()
        {
            if ((DateTime.Now - tsGetSdTime).TotalSeconds < SecondsOfTsResponseTimeOut)
            {
                return true;
            }
            if (CurrentTargetIndex >= TargetPositions.Count)
            {
                return false;
            }
            OnMsgBroadCast?.Invoke(FormatHelper.GetWord("The_instrument_has_no_response_for_a_period_of_time_foramt", Description));
            // After stopping and a one-second pause, setting the reflector again leads through its
            // success callback back to the current target.
            Ts.StopMeasureAndMotor();
            System.Threading.Thread.Sleep(1000);


            if (this.IsStopped)
            {
                return false;
            }
            SetTs();
            var ex = Ts.SetReflector(ReflectorDefine, true, true);
            if (!ex.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
                return false;
            }
            tsGetSdTime = DateTime.Now;
            return true;
        }

        /// <summary>
        /// Timeout events go to the lower-case handlers, which retry. Abnormal events go to the
        /// capitalised ones, which broadcast the error text first and then retry.
        /// </summary>
        private void SetTs()
        {
            Ts.DoAfterGetSD = doAfterGetSd;
            Ts.DoAfterGetSDTimeOut = (ts) =>
            {
                OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("GetSdTimeOut"));
                ts.StopMeasureAndMotor();
                SetTs();
                this.doAfterGetSDAbnormal(ts, true);
            };
            Ts.DoAfterNoTargetFoundOnGetSD = this.doAfterTargetNoFound;
            Ts.DoAfterGetSDAbnormal = this.DoAfterGetSDAbnormal;

            Ts.DoAfterFinishTurning = GetSd;
            Ts.DoAfterTurningTimeOut = doAfterTurnAbnormal;
            Ts.DoAfterTurnPositionAbnormal = DoAfterTurnAbnormal;

            Ts.DoAfterSetReflectorSuccess = TurnPosition;
            Ts.DoAfterSetReflectorAbnormal = DoAfterSetReflectorAbnormal;
            Ts.DoAfterSetReflectorTimeOut = doAfterSetReflectorAbnormal;
        }
        /// <summary>
        /// Any reply resets the watchdog clock, even a rejected one. The distance check runs before
        /// IsSDRepeat, so a rejected reading is never added to SdBuffers.
        /// </summary>
        private void doAfterGetSd(TSComunicationManager css, SDdata sd)
        {
            tsGetSdTime = DateTime.Now;
            if (this.IsStopped)
            {
                return;
            }
            if (this.IsSdOverFlow(sd, out var isBlocked))
            {
                this.doAfterGetSDAbnormal(css, isBlocked);
                return;
            }

            if (this.IsSDRepeat(sd))
            {
                OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("The_current_measurement_target_is_duplicated"));
                doAfterGetSDAbnormal(css, false);
                return;
            }

            // Advancing first means rp, at the index minus one, is the target just measured, and
            // the index now names the next target.
            CurrentTargetIndex++;
            var rp = this.TargetPositions[CurrentTargetIndex - 1];
            rp.LSDdata = sd;
            rp.State = FormatHelper.GetWord("MeasurementComplete");
            getSdTime = 0;
            OnGetSdData?.Invoke(rp);

            if (CurrentTargetIndex < TargetPositions.Count)
            {
                SetReflectorOrTurnPosition();
                return;
            }
            Stop();
            OnFinishTotalMeasure?.Invoke();
        }

        /// <summary>
        /// A reading is a repeat when its 3-D coordinate lies within 0.100 of any earlier accepted
        /// one, even one from another target; two readings 0.05 apart are repeats. Only new points
        /// are added.
        /// </summary>
        protected virtual bool IsSDRepeat(SDdata sd)
        {
            //用三维坐标判断
            double maxdSd = 0.100;
            var coord = AngCoordCaculater.GetCoordinate(0, sd.SD, sd.Har, sd.Var, st);

            var coordLast = SdBuffers.FirstOrDefault(t => VectorTool.GetLenght(t.Item2.N - coord.N, t.Item2.E - coord.E, t.Item2.Z - coord.Z) < maxdSd);
            if (coordLast != null)
            {
                return true;
            }
            SdBuffers.Add(new Tuple<SDdata, Coordinate>(sd, coord));
            return false;
        }

        /// <summary>
        /// Example: an expected horizontal distance of 25.300 and a measured 25.950 give dHD
        /// -0.650. Since 0.650 exceeds 0.50, the reading is rejected, the warning shows -650
        /// against 500, and isBlocked stays false. A difference of 1.2 also sets isBlocked, so the
        /// retry waits.
        /// </summary>
        protected virtual bool IsSdOverFlow(SDdata sd, out bool isBlocked)
        {
            var rp = this.TargetPositions[CurrentTargetIndex];
            double disManagerHD = AngCoordCaculater.GetHD(rp.ExpectedSd, rp.ExpectedLVar);
            double tsSdHd = AngCoordCaculater.GetHD(sd.SD, sd.Var);
            var dHD = disManagerHD - tsSdHd;
            double dAbsHD = Math.Abs(dHD);
            bool res = dAbsHD > this.MaxHdAllowDifference;
            isBlocked = dAbsHD >= 1;
            if (res)
            {
                OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("HdDiffOverFlowFormat", dHD * 1000, MaxHdAllowDifference * 1000));
            }
            return res;
        }

        private void doAfterTargetNoFound(TSComunicationManager css, AngleData ad)
        {
            if (this.IsStopped)
            {
                return;
            }
            OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("NotTargetFound"));
            doAfterGetSDAbnormal(css, true);
        }

        private void DoAfterGetSDAbnormal(TSComunicationManager css, ExecuteResult ex)
        {
            if (this.IsStopped)
            {
                return;
            }
            OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("Distance_measurement_anomal_format", ExecuteResultToString.ToFullExplainString(ex)));
            doAfterGetSDAbnormal(css, true);
        }
        private void doAfterGetSDAbnormal(TSComunicationManager css, bool isUseTimming)
        {
            if (this.IsStopped)
            {
                return;
            }
            getSdTime++;
            if (getSdTime > MaxTryTimePerPrism && OnTargetMsAbormal != null)
            {
                var args = new OnTargetAbormalArgs<T>();
                args.PointPosition = TargetPositions[CurrentTargetIndex];
                // Kept so that, after the handler runs, the code can tell whether the handler
                // stored a new distance.
                double lastSd = args.PointPosition.LSDdata != null ? args.PointPosition.LSDdata.SD : 0;

                OnTargetMsAbormal(args);

                if (!args.IsContinueMs)
                {
                    args.PointPosition.State = FormatHelper.GetWord("MeasureStop");
                    this.Stop();
                    return;
                }

                // Moving on marks the target Skip unless a new distance was stored, then advances
                // as a success would.
                if (args.IsMeasureNext)
                {
                    if (args.PointPosition.LSDdata == null || args.PointPosition.LSDdata.SD == lastSd)
                    {
                        args.PointPosition.State = FormatHelper.GetWord("Skip");
                    }
                    else
                    {
                        args.PointPosition.State = FormatHelper.GetWord("MeasurementComplete");
                    }
                    SetTs();
                    OnMsgBroadCast?.Invoke(FormatHelper.GetWord("Jump_to_the_next_target"));
                    getSdTime = 0;
                    this.CurrentTargetIndex++;
                    if (CurrentTargetIndex < TargetPositions.Count)
                    {
                        SetReflectorOrTurnPosition();
                        return;
                    }
                    this.Stop();
                    OnFinishTotalMeasure?.Invoke();
                    
                    return;
                }

                // Staying on the same target starts a fresh round of attempts.
                getSdTime = 0;
            }


            // The countdown blocks this thread one second at a time and ends early on Stop. The
            // retry then turns to the target again rather than only re-measuring.
            int sleeptime = isUseTimming ? SecontsToReMeasure : 0;
            while (!this.IsStopped && sleeptime > 0)
            {
                OnMsgBroadCast?.Invoke(FormatHelper.GetWord("Distance_re_measurement_in_seconds_format", sleeptime--));
                System.Threading.Thread.Sleep(1000);
            }
            if (this.IsStopped)
            {
                return;
            }
            OnMsgBroadCast?.Invoke(FormatHelper.GetWord("Turn_around_again"));
            SetTs();
            TurnPosition(css);
        }

        private int getSdTime = 0;

        /// <summary>
        /// A differing reflector on the next target is set first, and its success callback does the
        /// turn. A null reflector on the target keeps the current one.
        /// </summary>
        private void SetReflectorOrTurnPosition()
        {
            if (TargetPositions[CurrentTargetIndex].ReflectorDefine != null && TargetPositions[CurrentTargetIndex].ReflectorDefine.IsDifferentFrom(this.ReflectorDefine))
            {
                this.ReflectorDefine = TargetPositions[CurrentTargetIndex].ReflectorDefine;
                var ex = Ts.SetReflector(ReflectorDefine, true, true);
                if (!ex.IsSuccess)
                {
                    risDoAfterInstrumentConnectAbnormal();
                    return;
                }
                return;
            }
            TurnPosition(Ts);
        }
        /// <summary>
        /// Reached after a finished turn, so it clears the turn retry count. The distance arrives
        /// later through the DoAfterGetSD callbacks.
        /// </summary>
        private void GetSd(TSComunicationManager ts)
        {
            turnTime = 0;
            if (this.IsStopped)
            {
                return;
            }
            var rp = TargetPositions[CurrentTargetIndex];
            rp.State = FormatHelper.GetWord("Measuring_distance");
            if (!ts.GetSD(true, false).IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
                return;
            }

        }

        private void DoAfterTurnAbnormal(TSComunicationManager ts, ExecuteResult ex)
        {
            if (this.IsStopped)
            {
                return;
            }
            OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("TurnErrorFormat", ExecuteResultToString.ToFullExplainString(ex)));
            doAfterTurnAbnormal(ts);
        }
        int turnTime = 0;
        /// <summary>
        /// Waits a second per attempt and treats the fourth consecutive turn failure as a lost
        /// connection. GetSd resets the count.
        /// </summary>
        private void doAfterTurnAbnormal(TSComunicationManager ts)
        {
            if (this.IsStopped)
            {
                return;
            }
            turnTime++;
            System.Threading.Thread.Sleep(1000);
            if (turnTime > 3)
            {
                risDoAfterInstrumentConnectAbnormal();
                return;
            }
            SetTs();
            var ex = ts.TurnPosition(TargetPositions[CurrentTargetIndex].ExpectedLHar, TargetPositions[CurrentTargetIndex].ExpectedLVar, true);
            if (!ex.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
            }
        }

        /// <summary>
        /// Reached after SetReflector succeeds, so it clears the reflector retry count. An index
        /// past the end finishes the run.
        /// </summary>
        private void TurnPosition(TSComunicationManager css)
        {
            setRefTime = 0;
            if (this.IsStopped)
            {
                return;
            }
            if (CurrentTargetIndex >= TargetPositions.Count)
            {
                Stop();
                OnFinishTotalMeasure?.Invoke();
                return;
            }
            T rp = TargetPositions[CurrentTargetIndex];
            rp.State = FormatHelper.GetWord("ExecutingTurn");
            OnMsgBroadCast?.Invoke(FormatHelper.GetWord("TrunToPositionFormat", rp.TargetName, rp.ExpectedLHar, rp.ExpectedLVar));
            var execResult = Ts.TurnPosition(rp.ExpectedLHar, rp.ExpectedLVar, false);
            if (!execResult.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
                return;
            }
        }

        private void DoAfterSetReflectorAbnormal(TSComunicationManager css, ExecuteResult ex)
        {
            if (this.IsStopped)
            {
                return;
            }
            OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("Set_reflector_abnormality_format", ExecuteResultToString.ToFullExplainString(ex)));
            doAfterSetReflectorAbnormal(css);
        }

        int setRefTime = 0;
        /// <summary>
        /// Follows the same pattern as the turn retries. TurnPosition resets the count.
        /// </summary>
        private void doAfterSetReflectorAbnormal(TSComunicationManager css)
        {
            if (this.IsStopped)
            {
                return;
            }
            setRefTime++;
            System.Threading.Thread.Sleep(1000);
            if (setRefTime > 3)
            {
                risDoAfterInstrumentConnectAbnormal();
                return;
            }
            if (this.IsStopped)
            {
                return;
            }
            SetTs();
            var execResult = Ts.SetReflector(ReflectorDefine, true, false);
            if (!execResult.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
            }
        }
    }

}

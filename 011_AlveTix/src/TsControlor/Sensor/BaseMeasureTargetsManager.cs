/*
 * Drives a total station through a list of target points by chaining its callbacks. Setting the
 * reflector leads to TurnPosition, a finished turn leads to GetSd, and doAfterGetSd checks each
 * distance reading before CurrentTargetIndex moves on. SetTs wires those callbacks on the shared
 * Ts and runs again before each restart of the chain. Failures go to retry handlers whose counters
 * (getSdTime, turnTime, setRefTime) limit attempts. BaseOperaManager supplies a one-second
 * watchdog timer and the IsStopped flag that the handlers check before acting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using TsControlor.Manager;
using TsControlor.Model;
using TsControlor.CMD;
using QuariLor;

namespace TsControlor.Sensor
{
    /// <summary>
    /// Adds a typed Target coordinate to a point; the name is passed on to the base constructor.
    /// </summary>
    public class PointPosition<T> : PointPosition where T : ICoordinate
    {
        public PointPosition(string targetName) : base(targetName) { }

        public T Target { get; set; }
    }

    public class PointPosition : BaseTargetPosition, IMeasurePoint
    {
        public string TargetName { get; set; }

        public PointPosition() { }
        public PointPosition(string targetName)
        {
            TargetName = targetName;
        }

        /// <summary>
        /// Copies N, E and Z from the coordinate; TargetName stays null with this constructor.
        /// </summary>
        public PointPosition(ICoordinate coordinate, ReflectorDefine reflectorDefine )
        {
            N = coordinate.N;
            E = coordinate.E;
            Z = coordinate.Z;

            ReflectorDefine = reflectorDefine;
        }

        public virtual string State { get; set; }
        /// <summary>
        /// 测量得到的盘左数据
        /// </summary>
        [Description("测量得到的盘左数据")]
        public virtual SDdata LSDdata { get; set; }

        /// <summary>
        /// 测量得到的盘左数据
        /// </summary>
        [Description("测量得到的盘左数据")]
        public virtual SDdata RSDdata { get; set; }

        /// <summary>
        /// 在测量列表中的顺序号
        /// </summary>
        [Description("在测量列表中的顺序号")]
        public int Index { get; set; }

        /// <summary>
        /// When set and different from the manager's current reflector, SetReflectorOrTurnPosition
        /// switches the instrument to it before turning to this point.
        /// </summary>
        public ReflectorDefine ReflectorDefine { get; set; }

    }


    /// <summary>
    /// The type parameter lets callers keep their own point subclass in TargetPositions and get it
    /// back through OnGetSdData and OnTargetMsAbormal.
    /// </summary>
    public class BaseMeasureTargetsManager<T> : BaseTsOperaManager, IOperaManager where T : PointPosition
    {
        /// <summary>
        /// Default station passed to AngCoordCaculater.GetCoordinate, so all readings compared in
        /// IsSDRepeat are converted in the same frame.
        /// </summary>
        private readonly BaseStData st = new BaseStData();


        public List<T> TargetPositions { get; set; } = new List<T>();

        /// <summary>
        /// 重测间隔
        /// </summary>
        [Description("重测间隔")]
        public int SecontsToReMeasure { get; set; } = 10;

        /// <summary>
        /// Checked with a strict greater-than: with the default 3, the fourth failed distance
        /// attempt on a target consults OnTargetMsAbormal.
        /// </summary>
        [Description("每个棱镜最多尝试次数")]
        public int MaxTryTimePerPrism { get; set; } = 3;

        /// <summary>
        /// Failed distance attempts on the current target; reset when a reading is accepted and
        /// when the handler chooses to skip or retry.
        /// </summary>
        private int getSdTime = 0;

        /// <summary>
        /// Consecutive turn failures; reset only by GetSd, that is, after a turn completes.
        /// </summary>
        private int turnTime = 0;

        /// <summary>
        /// Consecutive reflector-setting failures; reset whenever TurnPosition runs.
        /// </summary>
        private int setRefTime = 0;

        /// <summary>
        /// Largest accepted gap between expected and measured horizontal distance; the warning text
        /// shows both values multiplied by 1000, so the default 0.5 appears as 500.
        /// </summary>
        public double MaxHdAllowDifference { get; set; } = 0.5;

        /// <summary>
        /// Coordinates of each reading accepted by IsSDRepeat, used to reject a new reading that
        /// lands on a target already measured.
        /// </summary>
        protected List<Tuple<SDdata, QuariLor.Coordinate>> SdBuffers { get; } = new List<Tuple<SDdata, QuariLor.Coordinate>>(10);

        public BaseMeasureTargetsManager()
        {
            Description = FormatHelper.GetWord("During_prism_measurement");
        }

        public ReflectorDefine ReflectorDefine { get; set; }

        /// <summary>
        /// Index of the target being aimed at and measured; it reaches TargetPositions.Count once
        /// every target has been handled.
        /// </summary>
        protected int CurrentTargetIndex { get; set; } = 0;

        public Action<OnTargetAbormalArgs<T>> OnTargetMsAbormal { get; set; }

        /// <summary>
        /// Stop does not clear this, so it still fires after the run has been stopped at the last
        /// target.
        /// </summary>
        public Action OnFinishTotalMeasure { get; set; }

        /// <summary>
        /// 测量到的距离，必须要和既定目标相接近，dHD &lt; MaxHdAllowDifference
        /// </summary>
        [Description("测量到的距离，必须要和既定目标相接近，dHD < MaxHdAllowDifference")]
        public Action<T> OnGetSdData { get; set; }


        /// <summary>
        /// Numbers the targets and takes the first target's reflector when none is set, so an empty
        /// TargetPositions then throws. It binds the callbacks and sets the reflector, whose
        /// success callback starts the turn to target 0. The watchdog starts only when that command
        /// succeeds.
        /// </summary>
        public virtual CommonExecuteResult Start()
        {
            Ts.MaskSignal();
            for (var i = 0; i < TargetPositions.Count; i++)
            {
                TargetPositions[i].Index = i; //预先设置棱镜 在列表中的顺序
            }
            if (ReflectorDefine == null)
            {
                ReflectorDefine = TargetPositions[0].ReflectorDefine;  //首先使用第一个棱镜
            }
            SetTs();
            var re = Ts.SetReflector(ReflectorDefine, true, true);
            if (!re.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
                return new CommonExecuteResult().
                    SetInnerExecption(FormatHelper.GetWord("AbnormalInstrumentConnect"));
            }
            StartTimmer(OnTimmerTimeOut);
            tsGetSdTime = DateTime.Now;
            return re;
        }

        /// <summary>
        /// Resumes from CurrentTargetIndex after Pause: rebinds callbacks, sets the reflector again
        /// and re-arms the watchdog, without renumbering targets or clearing SdBuffers. Returns an
        /// error once the manager is stopped or has no instrument.
        /// </summary>
        public CommonExecuteResult Goon()
        {
            if (Ts == null || IsStopped)
            {
                return new CommonExecuteResult().
                    SetInnerExecption(FormatHelper.GetWord("Measurement_completed"));
            }
            SetTs();
            var re = Ts.SetReflector(ReflectorDefine, true, true);
            if (!re.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
                return new CommonExecuteResult().
                    SetInnerExecption(FormatHelper.GetWord("AbnormalInstrumentConnect"));
            }
            StartTimmer(OnTimmerTimeOut);
            tsGetSdTime = DateTime.Now;
            return CommonExecuteResult.Success;
        }



        /// <summary>
        /// Time of the last sign of progress: set by Start, Goon, every distance reading and each
        /// watchdog restart.
        /// </summary>
        protected DateTime tsGetSdTime { get; set; }

        /// <summary>
        /// Watchdog callback, reached once SecondsOfTsResponseTimeOut has passed since the timer
        /// window began. Returns true to keep the timer running: either a reading arrived recently,
        /// or the instrument was halted, given one second, and the chain restarted by setting the
        /// reflector again. Returns false, letting the timer lapse, when all targets are done, the
        /// manager stopped during the pause, or the reflector command failed.
        /// </summary>
        private bool OnTimmerTimeOut()
        {
            if ((DateTime.Now - tsGetSdTime).TotalSeconds < SecondsOfTsResponseTimeOut)
            {
                return true;
            }
            if (CurrentTargetIndex < TargetPositions.Count)
            {
                OnMsgBroadCast?.Invoke(FormatHelper.GetWord("The_instrument_has_no_response_for_a_period_of_time_foramt",
                    Description));
                Ts.StopMeasureAndMotor();
                Thread.Sleep(1000);
                if (IsStopped)
                {
                    return false;
                }
                SetTs();
                var re = Ts.SetReflector(ReflectorDefine, true, true);
                if (!re.IsSuccess)
                {
                    risDoAfterInstrumentConnectAbnormal();
                    return false;
                }
                tsGetSdTime = DateTime.Now;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Points every Ts callback this manager uses at its own handlers: reflector set leads to
        /// TurnPosition, finished turn to GetSd, distance reading to doAfterGetSd, and each failure
        /// or timeout to its retry handler.
        /// </summary>
        private void SetTs()
        {
            Ts.DoAfterGetSD = doAfterGetSd;
            // A distance timeout halts the instrument, rebinds the callbacks and retries through
            // the countdown path.
            Ts.DoAfterGetSDTimeOut = (ts) =>
            {
                OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("GetSdTimeOut"));
                ts.StopMeasureAndMotor();
                SetTs();
                doAfterGetSDAbnormal(ts, true);
            };
            Ts.DoAfterNoTargetFoundOnGetSD = doAfterTargetNoFound;
            Ts.DoAfterGetSDAbnormal = DoAfterGetSDAbnormal;

            Ts.DoAfterFinishTurning = GetSd;
            Ts.DoAfterTurningTimeOut = doAfterTurnAbnormal;
            Ts.DoAfterTurnPositionAbnormal = DoAfterTurnAbnormal;

            Ts.DoAfterSetReflectorSuccess = TurnPosition;
            Ts.DoAfterSetReflectorAbnormal = DoAfterSetReflectorAbnormal;
            Ts.DoAfterSetReflectorTimeOut = doAfterSetReflectorAbnormal;
        }

        /// <summary>
        /// Handles one distance reading. The overflow check must run before the index moves,
        /// because it compares against TargetPositions[CurrentTargetIndex]; a reading rejected
        /// there is never added to SdBuffers.
        /// </summary>
        private void doAfterGetSd(TSComunicationManager css, SDdata sd)
        {
            // Any reply counts as progress for the watchdog, even one rejected below.
            tsGetSdTime = DateTime.Now;
            if (IsStopped)
            {
                return;
            }
            // isBlocked (a gap of 1 or more) selects the countdown before retrying; a smaller
            // overflow retries at once.
            if (IsSdOverFlow(sd, out bool isBlocked))
            {
                doAfterGetSDAbnormal(css, isBlocked);
                return;

            }

            if (IsSDRepeat(sd))
            {
                OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("The_current_measurement_target_is_duplicated"));
                doAfterGetSDAbnormal(css, false);
                return;
            }

            // Advanced first, so the accepted reading is stored on the target at
            // CurrentTargetIndex - 1 while the index already points at the next one.
            CurrentTargetIndex++;

            T newT = TargetPositions[CurrentTargetIndex - 1];
            // Only LSDdata is filled here; RSDdata is left untouched.
            newT.LSDdata = sd;
            newT.State = FormatHelper.GetWord("MeasurementComplete");
            getSdTime = 0;

            OnGetSdData?.Invoke(newT);

            if (CurrentTargetIndex < TargetPositions.Count)
            {
                SetReflectorOrTurnPosition();
            }
            else
            {
                base.Stop();
                OnFinishTotalMeasure?.Invoke();
            }
        }

        /// <summary>
        /// Converts the reading to a coordinate and treats it as a repeat when any earlier accepted
        /// coordinate lies within 0.10 of it. For example, earlier (10, 0, 0) and new (10.05, 0.05,
        /// 0) are about 0.071 apart, so the new one is rejected. Only non-repeats are added to
        /// SdBuffers.
        /// </summary>
        protected virtual bool IsSDRepeat(SDdata sd)
        {
            const double maxdSd = 0.10;

            var coord = AngCoordCaculater.GetCoordinate(0, sd.SD, sd.Har, sd.Var, st);

            var oldOne = SdBuffers.FirstOrDefault(t => VectorTool.GetLenght(t.Item2.N - coord.N, t.Item2.E - coord.E, t.Item2.Z - coord.Z) < maxdSd);

            if (oldOne != null)
            {
                return true;
            }
            SdBuffers.Add(new Tuple<SDdata, Coordinate>(sd, coord));
            return false;
        }

        /// <summary>
        /// Compares horizontal distances computed from the expected and the measured slope distance
        /// and vertical angle. With the default limit 0.5, expected 50.0 and measured 49.4 give a
        /// gap of 0.6: an overflow with isBlocked false. Measured 48.5 gives 1.5: an overflow with
        /// isBlocked true.
        /// </summary>
        protected virtual bool IsSdOverFlow(SDdata sd,out bool isBlocked)
        {
            var expecttarget = TargetPositions[CurrentTargetIndex];
            var expectHd = AngCoordCaculater.GetHD(expecttarget.ExpectedSd, expecttarget.ExpectedLVar);
            var hd = AngCoordCaculater.GetHD(sd.SD, sd.Var);
            var val = expectHd - hd;
            var abs = Math.Abs(val);
            var isOverflow = abs > MaxHdAllowDifference;
            isBlocked = abs >= 1;
            if (isOverflow)
            {
                OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("HdDiffOverFlowFormat", val * 1000, MaxHdAllowDifference * 1000));
            }
            return isOverflow;
        }

        private void doAfterTargetNoFound(TSComunicationManager css, AngleData angle)
        {
            if (IsStopped)
            {
                return;
            }
            OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("NotTargetFound"));
            doAfterGetSDAbnormal(css, true);
        }

        private void DoAfterGetSDAbnormal(TSComunicationManager css, ExecuteResult ex)
        {
            if (IsStopped)
            {
                return;
            }
            OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("Distance_measurement_anomal_format",
                ExecuteResultToString.ToFullExplainString(ex)));
            doAfterGetSDAbnormal(css, true);
        }


        /// <summary>
        /// Common retry path for failed distance readings. It blocks the calling thread during the
        /// countdown, then turns to the same target again. Without an OnTargetMsAbormal handler the
        /// attempts go on without limit, since getSdTime only grows.
        /// </summary>
        private void doAfterGetSDAbnormal(TSComunicationManager css, bool isUseTimming)
        {
            if (IsStopped)
            {
                return;
            }
            getSdTime += 1;
            if (getSdTime > MaxTryTimePerPrism && OnTargetMsAbormal != null)
            {
                var arhs = new OnTargetAbormalArgs<T>()
                {
                    PointPosition = TargetPositions[CurrentTargetIndex]
                };

                // Recorded before the handler runs, so a reading the handler stores on the point
                // can be told apart from the old one.
                var oldDist = arhs.PointPosition.LSDdata != null ? arhs.PointPosition.LSDdata.SD : 0;

                OnTargetMsAbormal(arhs);
                if (!arhs.IsContinueMs)
                {
                    arhs.PointPosition.State = FormatHelper.GetWord("MeasureStop");
                    Stop();
                    return;
                }
                else if (arhs.IsMeasureNext)
                {
                    // An unchanged distance means the handler did not measure the point, so it is
                    // marked as skipped.
                    if (arhs.PointPosition.LSDdata == null ||
                       (arhs.PointPosition.LSDdata != null && arhs.PointPosition.LSDdata.SD == oldDist))
                    {
                        arhs.PointPosition.State = FormatHelper.GetWord("Skip");
                    }
                    else
                    {
                        arhs.PointPosition.State = FormatHelper.GetWord("MeasurementComplete");
                    }
                    SetTs();
                    OnMsgBroadCast?.Invoke(FormatHelper.GetWord("Jump_to_the_next_target"));
                    getSdTime = 0;
                    CurrentTargetIndex++;
                    if (CurrentTargetIndex < TargetPositions.Count)
                    {
                        SetReflectorOrTurnPosition();
                    }
                    else
                    {
                        Stop();
                        OnFinishTotalMeasure?.Invoke();
                    }
                    return;
                }
                else
                {
                    // Retries the same target; the reset grants another MaxTryTimePerPrism
                    // attempts.
                    getSdTime = 0;
                }
            }

            // With the default 10 the loop runs ten times, announcing 10, 9, ... 1 seconds, and
            // ends early once the manager is stopped.
            var time = isUseTimming ? SecontsToReMeasure : 0;
            while (!IsStopped && time-- > 0)
            {
                OnMsgBroadCast?.Invoke(FormatHelper.GetWord("Distance_re_measurement_in_seconds_format", time + 1));
                Thread.Sleep(1000);
            }
            if (IsStopped)
            {
                return;
            }
            OnMsgBroadCast?.Invoke(FormatHelper.GetWord("Turn_around_again"));
            SetTs();
            TurnPosition(css);

        }

        /// <summary>
        /// When the next target needs another reflector, only SetReflector is issued; its success
        /// callback, TurnPosition, then performs the turn. A failed command ends the run through
        /// risDoAfterInstrumentConnectAbnormal.
        /// </summary>
        private void SetReflectorOrTurnPosition()
        {
            if (TargetPositions[CurrentTargetIndex].ReflectorDefine != null 
                && TargetPositions[CurrentTargetIndex].ReflectorDefine.IsDifferentFrom(ReflectorDefine))
            {
                ReflectorDefine = TargetPositions[CurrentTargetIndex].ReflectorDefine;
                var re = Ts.SetReflector(ReflectorDefine, true, true);
                if (!re.IsSuccess)
                {
                    risDoAfterInstrumentConnectAbnormal();
                    return;
                }
                return;
            }
            TurnPosition(Ts);
        }

        /// <summary>
        /// Runs after a finished turn: clears the turn-failure count and requests a distance, whose
        /// result arrives through doAfterGetSd or a failure callback.
        /// </summary>
        private void GetSd(TSComunicationManager ts)
        {
            turnTime = 0;
            if (IsStopped)
            {
                return;
            }
            var target = TargetPositions[CurrentTargetIndex];
            target.State = FormatHelper.GetWord("Measuring_distance");
            var re = ts.GetSD(true, false);
            if (!re.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
            }
        }

        private void DoAfterTurnAbnormal(TSComunicationManager ts, ExecuteResult ex)
        {
            if (IsStopped)
            {
                return;
            }
            OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("TurnErrorFormat", ExecuteResultToString.ToFullExplainString(ex)));
            doAfterTurnAbnormal(ts);
        }
        /// <summary>
        /// Retries the turn after one second; the fourth consecutive failure (turnTime 4 &gt; 3)
        /// ends the run through risDoAfterInstrumentConnectAbnormal.
        /// </summary>
        private void doAfterTurnAbnormal(TSComunicationManager ts)
        {
            if (IsStopped)
            {
                return;
            }
            turnTime += 1;
            Thread.Sleep(1000);
            if (turnTime > 3)
            {
                risDoAfterInstrumentConnectAbnormal();
                return;
            }
            SetTs();
            var re = ts.TurnPosition( TargetPositions[CurrentTargetIndex].ExpectedLHar, TargetPositions[CurrentTargetIndex].ExpectedLVar, true);
            if (!re.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
            }
        }





        /// <summary>
        /// Also the success callback of SetReflector, so it clears the reflector-failure count.
        /// Past the last target it stops and reports completion instead of turning.
        /// </summary>
        private void TurnPosition(TSComunicationManager css)
        {
            setRefTime = 0;
            if (IsStopped)
            {
                return;
            }
            if (CurrentTargetIndex >= TargetPositions.Count)
            {
                Stop();
                OnFinishTotalMeasure?.Invoke();
                return;
            }
            var target = TargetPositions[CurrentTargetIndex];
            target.State = FormatHelper.GetWord("ExecutingTurn");
            OnMsgBroadCast?.Invoke(FormatHelper.GetWord("TrunToPositionFormat", target.TargetName, target.ExpectedLHar, target.ExpectedLVar));
            var re = Ts.TurnPosition( target.ExpectedLHar, target.ExpectedLVar, false);
            if (!re.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
            }
        }

        private void DoAfterSetReflectorAbnormal(TSComunicationManager css, ExecuteResult ex)
        {
            if (IsStopped)
            {
                return;
            }
            OnWarningMsgBroadCast?.Invoke(FormatHelper.GetWord("Set_reflector_abnormality_format", ExecuteResultToString.ToFullExplainString(ex)));
            doAfterSetReflectorAbnormal(css);
        }

        /// <summary>
        /// Same pattern as the turn retries: a one-second pause, and the fourth consecutive failure
        /// ends the run through risDoAfterInstrumentConnectAbnormal.
        /// </summary>
        private void doAfterSetReflectorAbnormal(TSComunicationManager css)
        {
            if (IsStopped)
            {
                return;
            }
            setRefTime += 1;
            Thread.Sleep(1000);
            if (setRefTime > 3)
            {
                risDoAfterInstrumentConnectAbnormal();
                return;
            }
            if (IsStopped)
            {
                return;
            }
            SetTs();
            var re = Ts.SetReflector(ReflectorDefine, true, false);
            if (!re.IsSuccess)
            {
                risDoAfterInstrumentConnectAbnormal();
            }
        }
    }

    /// <summary>
    /// Holds the message callbacks, the stop flag and a polling watchdog timer shared by the
    /// operation managers.
    /// </summary>
    public class BaseOperaManager : IOperaManager
    {

        protected string Description { get; set; } = FormatHelper.GetWord("During_the_execution_of_measurement_tasks");

        /// <summary>
        /// Seconds without progress before the watchdog callback runs.
        /// </summary>
        public int SecondsOfTsResponseTimeOut { get; set; } = 30;

        public BaseOperaManager()
        {
            createTimer();
        }

        private void createTimer()
        {
            // AutoReset is false, so each tick fires once and Timer_Elapsed re-arms it; a slow
            // callback therefore cannot overlap the next tick.
            timer = new System.Timers.Timer() { Interval = 1000, AutoReset = false };
            timer.Elapsed += Timer_Elapsed;
        }

        public Action<string> OnWarningMsgBroadCast { get; set; }

        public Action<string> OnErrorMsgBroadCast { get; set; }

        public Action<string> OnMsgBroadCast { get; set; }

        private System.Timers.Timer timer { get; set; }

        public Action DoAfterInstrumentAbnormal { get; set; }

        /// <summary>
        /// 测站断开后，timmer也要中断
        /// </summary>
        [Description("测站断开后，timmer也要中断")]
        protected void risDoAfterInstrumentConnectAbnormal()
        {
            // Taken before Stop, which clears DoAfterInstrumentAbnormal, so the handler is still
            // invoked afterwards.
            var handler = DoAfterInstrumentAbnormal;
            Stop();
            handler?.Invoke();
        }

        /// <summary>
        /// Polls once per second: until SecondsOfTsResponseTimeOut has passed since startTimerTime
        /// it just re-arms. Then it calls the callback; true opens a new window and re-arms, while
        /// false or no callback leaves the timer stopped.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            timer.Stop();
            if (IsStopped)
            {
                return;
            }
            if ((DateTime.Now - startTimerTime).TotalSeconds < SecondsOfTsResponseTimeOut)
            {
                // The null-conditional calls allow for Stop disposing and clearing the timer from
                // another thread.
                timer?.Start();
                return;
            }
            if (timeOutCallBack != null)
            {
                if (timeOutCallBack())
                {
                    startTimerTime = DateTime.Now;
                    timer?.Start();
                }
            }
        }

        private Func<bool> timeOutCallBack { get; set; }

        protected void StartTimmer(Func<bool> callBack)
        {
            startTimerTime = DateTime.Now;
            timer?.Start();
            this.timeOutCallBack = callBack;
        }

        protected void StopTimmer()
        {
            timer?.Stop();
            this.timeOutCallBack = null;
        }

        /// <summary>
        /// Recreates the timer that Stop disposed and clears IsStopped; callbacks cleared by Stop
        /// stay unset until assigned again.
        /// </summary>
        protected virtual void ReStart()
        {
            if (timer == null)
            {
                createTimer();
            }
            IsStopped = false;
        }

        protected bool IsStopped { get; private set; }

        protected void ShowErrorMsg(ExecuteResult er)
        {
            if (IsStopped)
            {
                return;
            }
            var msg = FormatHelper.GetFormatString("ANonNegligibleErrorHasOccurredFormat",
                ExecuteResultToString.ToFullExplainString(er),
                FormatHelper.GetWord("CheckTSWhenContinuous"));
            OnErrorMsgBroadCast?.Invoke(msg);
        }

        private DateTime startTimerTime;


        /// <summary>
        /// Only the first call has effect. It clears every callback and disposes the timer, so a
        /// stopped manager cannot restart its watchdog until ReStart.
        /// </summary>
        public virtual void Stop()
        {
            if (IsStopped)
            {
                return;
            }
            IsStopped = true;
            OnWarningMsgBroadCast = null;
            OnErrorMsgBroadCast = null;
            OnMsgBroadCast = null;
            DoAfterInstrumentAbnormal = null;
            timeOutCallBack = null;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Only halts the watchdog; StartTimmer re-arms it, as Goon does.
        /// </summary>
        public virtual void Pause()
        {
            timer?.Stop();
        }


    }

    /// <summary>
    /// Adds the instrument connection and halts its measurement and motor on Pause and Stop.
    /// </summary>
    public class BaseTsOperaManager : BaseOperaManager
    {
        public TSComunicationManager Ts { get; set; }

        public BaseTsOperaManager()
        {

        }

        /// <summary>
        /// Kept apart from IsStopped so the instrument is halted only on the first Stop.
        /// </summary>
        private bool isStoped = false;

        public override void Pause()
        {
            base.Pause();
            if (Ts != null)
            {
                Ts.StopMeasureAndMotor();
                Ts.MaskSignal();
            }
        }

        public override void Stop()
        {
            if (isStoped) return;
            isStoped = true;
            base.Stop();
            if (Ts != null)
            {
                Ts.StopMeasureAndMotor();
                Ts.MaskSignal();
            }
        }
    }

    /// <summary>
    /// Answer from OnTargetMsAbormal: IsContinueMs false stops the whole run; true with
    /// IsMeasureNext moves to the next target; true alone retries the current target with a fresh
    /// attempt count.
    /// </summary>
    public class OnTargetAbormalArgs<T>
    {
        public T PointPosition { get; set; }
        /// <summary>
        /// 默认为true；为 false 时停止整个测量任务
        /// </summary>
        public bool IsContinueMs { get; set; } = true;
        public bool IsMeasureNext { get; set; } = false;
    }
}

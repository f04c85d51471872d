/*
 * Gives the user direct control of the selected total station: turning left, right, up and down,
 * stopping, changing face, switching the laser, searching for a target, setting the angle to 0 or
 * 180, and reading the tilt compensator. Apart from DisBuble, each action returns quietly when no
 * instrument is selected, and most broadcast a busy notice and return when the instrument is busy.
 * Motion, face and laser commands are also throttled by IsOperationTooOften, and a rejected call
 * is dropped without any message. Search, compensator and angle results arrive through callbacks
 * set on the instrument just before the command.
 */
using QuariLor;
using AlveTix.OtherModel;
using System;
using System.ComponentModel;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TsControlor.BLL
{
    public class SpnBLL : MsgBroadcaster, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the time of the last throttled action. Because it starts at construction time, an
        /// action within half a second of creation is rejected.
        /// </summary>
        private DateTime lastMesureTime = DateTime.Now;
        private int speed = 10;
        /// <summary>
        /// SetTuringSpeed is sent to the instrument on every assignment, but the change is raised
        /// only when the value differs.
        /// </summary>
        public int Speed
        {
            get => speed;
            set
            {
                if (speed != value) { speed = value; risPropertyChanged("Speed"); }
                if (CSS != null)
                { CSS.SetTuringSpeed(value); }
            }
        }
        AngleData disBubleData;
        public AngleData DisBubleData
        {
            get => disBubleData;
            // Null and equal values are ignored, so the property never returns to null once set.
            set { if (value != null && !value.Equals(disBubleData)) { disBubleData = value; risPropertyChanged("DisBubleData"); } }
        }
        private bool isLightOn = false;
        public bool IsLightOn
        {
            get => isLightOn;
            set { isLightOn = value; risPropertyChanged("IsLightOn"); }
        }

        private TSComunicationManager cSS = null;
        /// <summary>
        /// Reassigning the same instrument does nothing. A new instrument is given the current
        /// Speed, and IsLightOn is read from it. Setting null stores it and raises the change.
        /// </summary>
        public TSComunicationManager CSS
        {
            get => cSS;
            set
            {
                if (value != null && value.Equals(cSS))
                { return; }
                cSS = value;

                risPropertyChanged("CSS");
                if (value != null)
                {
                    value.SetTuringSpeed(Speed);
                    IsLightOn = value.IsLightOn;
                }

            }
        }
        #region 功能方法
        /// <summary>
        /// 向左转动
        /// </summary>
        public void Left()
        {
            if (CSS == null) { return; }
            // The busy check broadcasts a message and returns, so nothing is sent to a busy
            // instrument.
            if (CSS.IsBusy()) { risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later")); return; }
            if (IsOperationTooOften()) { return; }
            CSS.KeepTurningLeft((it) => risMsgBroadCast(ExecuteResultToString.ToFullExplainString(it)));
        }
        /// <summary>
        /// 向上转动
        /// </summary>
        public void Up()
        {
            if (CSS == null)
            { return; }
            if (CSS.IsBusy()) { risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later")); return; }
            if (IsOperationTooOften()) { return; }
            CSS.KeepTurningUp((it) => risMsgBroadCast(ExecuteResultToString.ToFullExplainString(it)));
        }
        /// <summary>
        /// 向右转动
        /// </summary>
        public void Right()
        {
            if (CSS == null)
            { return; }
            if (CSS.IsBusy()) { risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later")); return; }
            if (IsOperationTooOften()) { return; }
            CSS.KeepTurningRight((it) => risMsgBroadCast(ExecuteResultToString.ToFullExplainString(it)));
        }
        /// <summary>
        /// 停止转动
        /// </summary>
        public void Stop()
        {
            // Unlike the other moves, a busy instrument still receives StopTurning after the
            // notice.
            if (CSS == null)
            { return; }
            if (CSS.IsBusy()) { risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later")); }
            CSS.StopTurning();

        }
        /// <summary>
        /// 向下
        /// </summary>
        public void Down()
        {
            if (CSS == null)
            { return; }
            if (CSS.IsBusy()) { risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later")); return; }
            if (IsOperationTooOften()) { return; }
            CSS.KeepTurningDown((it) => risMsgBroadCast(ExecuteResultToString.ToFullExplainString(it)));

        }
        /// <summary>
        /// 倒镜
        /// </summary>
        public void Dao()
        {
            if (CSS == null)
            { return; }
            if (CSS.IsBusy()) { risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later")); return; }
            if (IsOperationTooOften()) { return; }
            // The face change is throttled like the turning commands.
            CSS.ChangeFace(true);

        }

        /// <summary>
        /// 激光开关
        /// </summary>
        public void LightOn(bool on)
        {
            if (CSS == null)
            { return; }
            if (CSS.IsBusy()) { risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later")); return; }
            if (IsOperationTooOften()) { return; }
            // IsLightOn is not updated here; Refresh or a new CSS reads the state back.
            if (on)
            { CSS.LaserLightON(); }
            else
            {
                CSS.LaserLightOFF();
            }
        }
        /// <summary>
        /// Not throttled. Three callbacks are installed before FineAdjust; whichever fires
        /// (timeout, no target, or found) clears all three, so later fine adjustments run without
        /// these messages.
        /// </summary>
        public void Search()
        {
            if (CSS == null)
            { return; }
            if (CSS.IsBusy()) { risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later")); return; }

            CSS.DoAfterGetFineAdjustTimeOut = (css) =>
            {
                CSS.DoAfterGetFineAdjustTimeOut = null;
                CSS.DoAfterFineAdjustTargetNoFound = null;
                CSS.DoAfterGetFineAdjust = null;

                risMsgBroadCast(FormatHelper.GetWord("SearchTimeout"));
            };
            CSS.DoAfterFineAdjustTargetNoFound = (css, er) =>
            {
                CSS.DoAfterGetFineAdjustTimeOut = null;
                CSS.DoAfterFineAdjustTargetNoFound = null;
                CSS.DoAfterGetFineAdjust = null;
                risMsgBroadCast(FormatHelper.GetWord("NoTargetFound"));
            };
            CSS.DoAfterGetFineAdjust = (css) =>
            {
                //重置回调方法
                CSS.DoAfterGetFineAdjustTimeOut = null;
                CSS.DoAfterFineAdjustTargetNoFound = null;
                CSS.DoAfterGetFineAdjust = null;
                risMsgBroadCast(FormatHelper.GetWord("TargetFound"));
            };
            CSS.FineAdjust(true);
        }
        /// <summary>
        /// Not throttled. Sets the angle to 0 reflectorless, with ATR off, no distance check and a
        /// re-read tolerance of 1.
        /// </summary>
        public void SetAngleZero()
        {
            if (CSS == null)
            { return; }
            if (CSS.IsBusy()) { risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later")); return; }

            CSS.SetAngle(new SetAngleParmeter()
            {
                AutoSetATR = false,
                Reflector = ReflectorDefine.REFLECTOR_LESS,
                TargetAzimuth = 0,
                IsCheckAngleByMsSd = false,
                ReReadAngleDiff = 1,
                SetAngleSuccessCallBack = new Action<TSComunicationManager, double>((css, d) => { risMsgBroadCast(FormatHelper.GetWord("Set_Zeroing_successful")); })
            });
        }
        /// <summary>
        /// Uses the same settings as SetAngleZero, except for the 180 target and a generic success
        /// message.
        /// </summary>
        public void SetAngle180()
        {
            if (CSS == null)
            { return; }
            if (CSS.IsBusy()) { risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later")); return; }
            CSS.SetAngle(new SetAngleParmeter()
            {
                AutoSetATR = false,
                Reflector = ReflectorDefine.REFLECTOR_LESS,
                TargetAzimuth = 180,
                IsCheckAngleByMsSd = false,
                ReReadAngleDiff = 1,
                SetAngleSuccessCallBack =
                new Action<TSComunicationManager, double>((css, d) => { risMsgBroadCast(FormatHelper.GetWord("Success")); })
            });
        }
        #endregion
        /// <summary>
        /// 动作间隔太短，抛出提示给界面在判断，以免连续动作损坏马达
        /// </summary>
        /// <returns>间隔过短返回true</returns>
        private bool IsOperationTooOften()
        {
            // The timestamp is refreshed on rejected calls too, so rapid presses keep failing. For
            // example, calls at 0, 0.3 and 0.6 s give pass, fail, fail, because each gap is 0.3 s.
            if ((DateTime.Now - lastMesureTime).TotalSeconds < 0.5)
            {
                lastMesureTime = DateTime.Now;

                return true;
            }
            else
            {
                lastMesureTime = DateTime.Now;
                return false;
            }
        }

        /// <summary>
        /// Copies the instrument's light state into IsLightOn, which always raises the change.
        /// </summary>
        public void Refresh()
        {
            if (CSS != null)
            {
                IsLightOn = CSS.IsLightOn;
            }
        }
        /// <summary>
        /// 获取倾斜补偿器数据
        /// </summary>
        public void DisBuble()
        {
            // Unlike the other actions, a missing instrument is reported, and no busy check is
            // made. The handlers are replaced on each call and stay on the instrument afterwards.
            // Data updates DisBubleData, while timeouts and errors are broadcast with the
            // instrument name.
            if (CSS == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("ConnectedInstrumentSelectPlease4ECE4E2D2"));
                return;
            }
            CSS.DoAfterGetBubleDataTimeOut = (Ts) => { risMsgBroadCast(FormatHelper.GetWord("Instrument_Communication_timeout_format", Ts.Instrument.Name)); };
            CSS.DoAfterGetBubleData = (Ts, cmpa) =>
            {
                DisBubleData = cmpa;
            };
            CSS.DoAfterGetBubleDataAbnormal = (Ts, Er) =>
            {
                risMsgBroadCast(FormatHelper.GetWord("Occurred_when_obtaining_skewed_data_format", Ts.Instrument.Name, ExecuteResultToString.ToFullExplainString(Er)));
            };
            CSS.GetBubleData(true);
        }
    }
}

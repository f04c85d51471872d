/*
 * Drives manual control of a selected total-station connection: turning, face change, laser,
 * target search, setting the azimuth to 0 or 180, and bubble readout, with outcomes reported as
 * broadcast messages. Assigning CSS pushes the current Speed to the instrument and copies its
 * laser state, and every later Speed assignment is pushed again. Most commands share one gate:
 * return silently without a connection, or broadcast a busy message and return if the instrument
 * is busy. Turning, face change and laser commands also drop calls that come within half a second
 * of the previous one. Search and DisBuble register their handlers on the connection before
 * starting the request.
 */
using System;
using System.ComponentModel;
using System.Windows;
using TsControlor.Manager;
using TsControlor.Model;
using QuariLor;
using AlveTix.OtherModel;
using TsControlor.CMD;

namespace TsControlor.BLL
{
    public class SpnBLL : MsgBroadcaster, INotifyPropertyChanged
    {

        /// <summary>
        /// Time of the last gated command, which IsOperationTooOften checks and resets. It starts
        /// at construction, so a gated command within half a second of creation is dropped.
        /// </summary>
        DateTime lastMesureTime = DateTime.Now;

        int speed = 10;
        public int Speed
        {
            get => speed; set
            {
                if (speed != value)
                {
                    speed = value;
                    risPropertyChanged("Speed");
                }
                // Sent to the instrument on every assignment, even when the value is unchanged and
                // no notification was raised.
                if (CSS != null)
                {
                    CSS.SetTuringSpeed(value);
                }
            }
        }
        AngleData disBubleData;
        /// <summary>
        /// 盘度气泡数据
        /// </summary>
        public AngleData DisBubleData
        {
            get => disBubleData; set
            {
                // Null and values equal to the current data are ignored, so repeated identical
                // readings raise no notification.
                if (value == null) { return; }
                if (value.Equals(disBubleData)) { return; }
                disBubleData = value;
                risPropertyChanged("DisBubleData");
            }
        }

        bool isLightOn = false;

        public bool IsLightOn { get => isLightOn; set { isLightOn = value; risPropertyChanged("IsLightOn"); } }

        TSComunicationManager cSS;
        public TSComunicationManager CSS
        {
            get => cSS; set
            {
                // Reassigning the same connection does nothing, while assigning null always clears
                // it and raises the notification.
                if (value != null && value.Equals(cSS)) return;
                cSS = value;
                risPropertyChanged("CSS");
                if (value != null)
                {
                    value.SetTuringSpeed(Speed);
                    IsLightOn = value.IsLightOn;
                }
            }
        }

        public void Left()
        {
            if (CSS == null)
                return;
            // A busy instrument raises a message and nothing is sent to it.
            if (CSS.IsBusy())
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later"));
                return;
            }
            // Checked after the busy test, so a busy refusal does not reset the timer; a call
            // rejected here is dropped with no message.
            if (IsOperationTooOften()) return;
            CSS.KeepTurningLeft(it => risMsgBroadCast(ExecuteResultToString.ToFullExplainString(it)));
        }

        public void Up()
        {
            if (CSS == null)
                return;
            if (CSS.IsBusy())
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later"));
                return;
            }
            if (IsOperationTooOften()) return;
            CSS.KeepTurningUp(it => risMsgBroadCast(ExecuteResultToString.ToFullExplainString(it)));
        }

        public void Right()
        {
            if (CSS == null)
                return;
            if (CSS.IsBusy())
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later"));
                return;
            }
            if (IsOperationTooOften()) return;
            CSS.KeepTurningRight(it => risMsgBroadCast(ExecuteResultToString.ToFullExplainString(it)));
        }

        /// <summary>
        /// Unlike the other commands, a busy instrument only produces the message here and
        /// StopTurning is still sent. There is no frequency check either, so repeated stop requests
        /// are not rejected.
        /// </summary>
        public void Stop()
        {
            if (CSS == null)
                return;
            if (CSS.IsBusy())
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later"));
            }
            CSS.StopTurning();
        }

        public void Down()
        {
            if (CSS == null)
                return;
            if (CSS.IsBusy())
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later"));
                return;
            }
            if (IsOperationTooOften()) return;
            CSS.KeepTurningDown(it => risMsgBroadCast(ExecuteResultToString.ToFullExplainString(it)));
        }

        public void Dao()
        {
            if (CSS == null)
                return;
            if (CSS.IsBusy())
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later"));
                return;
            }
            if (IsOperationTooOften()) return;
            CSS.ChangeFace(true);
        }

        public void LightOn(bool on)
        {
            if (CSS == null)
                return;
            if (CSS.IsBusy())
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later"));
                return;
            }
            if (IsOperationTooOften()) return;
            if (on)
                CSS.LaserLightON();
            else
                CSS.LaserLightOFF();
        }

        public void Search()
        {
            if (CSS == null)
                return;
            if (CSS.IsBusy())
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later"));
                return;
            }
            // Each outcome handler clears all three handlers before broadcasting, so a later
            // outcome cannot repeat a message from this search. They are assigned before
            // FineAdjust starts so that the first outcome is caught. Search has no frequency
            // check.
            CSS.DoAfterGetFineAdjustTimeOut = css =>
            {
                //清除连接关联
                CSS.DoAfterGetFineAdjustTimeOut = null;
                CSS.DoAfterFineAdjustTargetNoFound = null;
                CSS.DoAfterGetFineAdjust = null;
                risMsgBroadCast(FormatHelper.GetWord("SearchTimeout"));
            };
            CSS.DoAfterFineAdjustTargetNoFound = (css, er) =>
            {
                //清除连接关联
                CSS.DoAfterGetFineAdjustTimeOut = null;
                CSS.DoAfterFineAdjustTargetNoFound = null;
                CSS.DoAfterGetFineAdjust = null;
                risMsgBroadCast(FormatHelper.GetWord("NoTargetFound"));
            };
            CSS.DoAfterGetFineAdjust = css =>
            {
                //清除连接关联
                CSS.DoAfterGetFineAdjustTimeOut = null;
                CSS.DoAfterFineAdjustTargetNoFound = null;
                CSS.DoAfterGetFineAdjust = null;
                risMsgBroadCast(FormatHelper.GetWord("TargetFound"));
            };
            CSS.FineAdjust(true);
        }

        public void SetAngleZero()
        {
            if (CSS == null)
                return;
            if (CSS.IsBusy())
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later"));
                return;
            }

            // Sets the azimuth to 0 with REFLECTOR_LESS, AutoSetATR off and IsCheckAngleByMsSd
            // off; only success is broadcast.
            CSS.SetAngle(new SetAngleParmeter() { AutoSetATR=false,Reflector=ReflectorDefine.REFLECTOR_LESS,
                TargetAzimuth = 0, IsCheckAngleByMsSd = false, ReReadAngleDiff = 1, SetAngleSuccessCallBack = (css, d) => risMsgBroadCast(FormatHelper.GetWord("Set_Zeroing_successful")) });
        }
        public void SetAngle180()
        {
            if (CSS == null)
                return;
            if (CSS.IsBusy())
            {
                risMsgBroadCast(FormatHelper.GetWord("The_instrument_is_busy_please_try_again_later"));
                return;
            }

            // Uses the same settings as SetAngleZero except the target of 180 and a generic
            // success message.
            CSS.SetAngle(new SetAngleParmeter()
            {
                AutoSetATR = false,
                Reflector = ReflectorDefine.REFLECTOR_LESS,
                TargetAzimuth = 180,
                IsCheckAngleByMsSd = false,
                ReReadAngleDiff = 1,
                SetAngleSuccessCallBack = (css, d) => risMsgBroadCast(FormatHelper.GetWord("Success"))
            });
        }

        /// <summary>
        /// Returns true when less than 0.5 s has passed since the previous call, and the timestamp
        /// is updated either way, so rapid calls keep extending the block. For calls at 0, 0.3 and
        /// 0.6 s, the second is rejected (0.3 s gap). The third is rejected too, since its gap is
        /// measured from 0.3 s and not from 0.
        /// </summary>
        private bool IsOperationTooOften()
        {
            if ((DateTime.Now - lastMesureTime).TotalSeconds < 0.5)
            {
                lastMesureTime = DateTime.Now;
                return true;
            }
            lastMesureTime = DateTime.Now;
            return false;
        }

        /// <summary>
        /// Re-reads the laser state from the connection and does nothing without one.
        /// </summary>
        public void Refresh()
        {
            if (CSS != null)
            {
                IsLightOn = CSS.IsLightOn;
            }
        }

        public void DisBuble()
        {
            if (CSS == null)
            {
                risMsgBroadCast(FormatHelper.GetWord("ConnectedInstrumentSelectPlease4ECE4E2D2"));
                return;
            }
            // The handlers are assigned before GetBubleData so its response is caught. Received
            // data goes through DisBubleData, which skips null and repeated values.
            CSS.DoAfterGetBubleDataTimeOut = (Ts) =>
            {
                risMsgBroadCast(FormatHelper.GetWord("Instrument_Communication_timeout_format", Ts.Instrument.Name));
            };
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

/*
 * Drives a total station through a search for a backsight target: it reads the current angle,
 * fine-adjusts onto a target, measures slope distance and compares it with the stored distances of
 * study points. Control moves through callbacks that Start assigns on the communication manager,
 * so each instrument reply issues the next command, from angle to turn to fine adjust to distance.
 * When a direction yields no target, the horizontal angle steps forward and the cycle repeats.
 * CurrentHar, SearchTimes and haveCheckTheOrglDir are shared by these callbacks and hold the
 * search position; Stop halts the motors and detaches the listener and message handler.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL;
using TsControlor;
using TsControlor.CMD;
using TsControlor.Manager;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 查找后视点流程中
    /// </summary>
    public class FindBackSightBLL : AlveTix.OtherModel.MsgBroadcaster, INotifyPropertyChanged, TMOS_TsControl.Manager.ITsConnectStateListener
    {
        TSComunicationManager cSS;
        TMOS_DAL.MODEL.TMOSProject CurrentProject;
        /// <summary>
        /// Counts fine-adjust timeouts in the current direction; doAfterGetFineAdjustTimeOut resets
        /// it after the third.
        /// </summary>
        int SearchTimes = 0;
        /// <summary>
        /// 目标竖角平均水平竖角
        /// </summary>
        double avgVar = 90;
        /// <summary>
        /// Replaces the default vertical angle of 90 with the mean of stored ones. It finds the
        /// study point whose Instrument_Name matches the connected instrument and collects the
        /// distinct orglVar strings of points whose StationId is that point's ID. Non-blank strings
        /// are parsed to degrees and converted with GetLeftVar, and the positive results are
        /// averaged. If nothing qualifies, avgVar stays 90.
        /// </summary>
        public FindBackSightBLL(TSComunicationManager CSS, TMOS_DAL.MODEL.TMOSProject currentProject)
        {
            CurrentProject = currentProject;
            this.CSS = CSS;
            //是否有相同的可选主控制点
            TMOS_DAL.MODEL.StudyPoint spt;
            var spb = new StudyPointBLL(currentProject.DBName);
            string insName = ((AlveTix.GalrerenComunication.CommunicationParam)CSS.Instrument).Name;
            if (spb.GetModel(s => s.Instrument_Name == insName, out spt) && spb.SelectDistinct(t => t.orglVar, t => t.StationId == spt.ID, out List<string> Vars))
            {
                var vardegs = Vars.Where(t => t != null && t.Trim() != string.Empty)
                .Select(c => QuariLor.FormatHelper.ParseAngleToDegree(c));
                var leftvardegs = vardegs.Select(c => QuariLor.AngCoordCaculater.GetLeftVar(c)).Where(c => c > 0);
                // Average throws on an empty sequence, so this check is what keeps the default in
                // that case.
                if (leftvardegs.Count() > 0)
                {
                    avgVar = leftvardegs.Average();
                }
            }
        }

        private double? startHar;
        public double? StartHar
        {
            get { return startHar; }
            set { startHar = value; risPropertyChanged("StartHar"); }
        }
        private double currentHar;
        public double CurrentHar
        {
            get { return currentHar; }
            set { currentHar = value; risPropertyChanged("CurrentHar"); }
        }
        private double orglHar = -1;//测量起始水平角

        /// <summary>
        /// HarR goes to SetSearchRange together with VarR, and turnToNextDir also uses it to size
        /// the horizontal step between search directions.
        /// </summary>
        private double harR = 10;

        public double HarR
        {
            get { return harR; }
            set { harR = value; }
        }
        private double varR = 10;

        public TSComunicationManager CSS
        {
            get { return cSS; }
            set { cSS = value; }
        }


        public double VarR
        {
            get { return varR; }
            set { varR = value; }
        }
        private double var;
        public TSComunicationManager Ts { get => CSS; set => CSS = value; }

        /// <summary>
        /// 切入查找体模式
        /// </summary>
        public void Start()
        {
            // All callbacks must be in place before the GetAngle call at the end, because its
            // reply starts the chain in doAfterGetAngle.
            CSS.MaskSignal();
            CSS.DoAfterGetAngle = doAfterGetAngle;
            CSS.DoAfterDip_Angle_Gauge = doAfterDip_Angle_Gauge;
            CSS.SetSearchRange(this.HarR, this.VarR);
            CSS.DoAfterGetFineAdjust = doAfterGetFineAdjust;
            CSS.DoAfterInadequateEnvironmentConditionsOnGetSD = doAfterInadequateEnvironmentConditionsOnGetSD;
            // Environment failures during fine adjust reuse the distance handler, passing
            // BlackInfAheadTelescope as the reported result, so they also move the search to the
            // next direction.
            CSS.DoAfterFindAdjustInadequateEnvironmentConditions = (css) => { doAfterInadequateEnvironmentConditionsOnGetSD(css, TsControlor.CMD.ExecuteResult.BlackInfAheadTelescope); };
            CSS.DoAfterGetFineAdjustTimeOut = doAfterGetFineAdjustTimeOut;
            CSS.DoAfterFineAdjustTargetNoFound = doAfterFineAdjustTargetNoFound;
            CSS.DoAfterTurningTimeOut = doAfterTurningTimeOut;
            CSS.DoAfterFinishTurning = doAfterTurning;
            // Distance replies where only the angle measurement is valid go to the same handler.
            CSS.DoAfterGetSD = CSS.DoAfterOnlyAngleMeasurementValidOnGetSD = doAfterGetSD;
            CSS.RegistConnectEventListener(this);
            CSS.TsMsgBroadCastEvent += CSS_TsMsgBroadCastEvent;
            CSS.GetAngle(true);
        }

        /// <summary>
        /// Non-command messages are always forwarded; command messages are forwarded only while the
        /// manager's IsBroadCastCmd is set.
        /// </summary>
        private void CSS_TsMsgBroadCastEvent(TSComunicationManager ts, string msg, bool isCmd)
        {
            if (isCmd)
            {
                if (ts.IsBroadCastCmd)
                {
                    risMsgBroadCast(msg);
                }
            }
            else
            {
                risMsgBroadCast(msg);
            }
        }

        private void doAfterGetSD(TSComunicationManager CSS, SDdata sd)
        {
            this.risMsgBroadCast(QuariLor.FormatHelper.GetFormatString("CurrentTargetSdFormat", sd.SD.ToString("F4")));
            var spb = new StudyPointBLL(CurrentProject.DBName);
            // The match tolerance is 0.1 in the units of SD. For example, a measured 125.34
            // matches a stored orglSd of 125.40 but not one of 125.50.
            if (spb.GetModel(p => Math.Abs(p.orglSd - sd.SD) <= 0.1, out var sp))
            {
                this.risMsgBroadCast(QuariLor.FormatHelper.GetFormatString("BackSightMaybeFormatFormat", sp.POINT_NAME));
            }
            else
            {
                this.risMsgBroadCast(QuariLor.FormatHelper.GetWord("CannotFoundMatchAmongSp"));
            }
        }

        public void Stop()
        {
            CSS.StopMeasureAndMotor();
            CSS.UnRegistConnectEventListener(this);
            CSS.TsMsgBroadCastEvent -= CSS_TsMsgBroadCastEvent;
            CSS.MaskSignal();
        }

        public Task OnConnectEvent(TMOS_TsControl.Manager.TsConnectEvent happen)
        {
            // After a reconnect, asking for the angle again restarts the chain from wherever the
            // instrument now points.
            if (happen == TMOS_TsControl.Manager.TsConnectEvent.ReLink)
            {
                CSS.GetAngle(true);
            }
            return Task.CompletedTask;
        }

        public Task OnConnectEvent(TMOS_TsControl.Manager.TsConnectEvent happen, AlveTix.GalrerenComunication.Tcp.DisConnectArgs args)
        {

            return Task.CompletedTask;
        }


        private void doAfterDip_Angle_Gauge(TSComunicationManager css, TsControlor.CMD.ExecuteResult SR)
        {
            this.risMsgBroadCast(QuariLor.FormatHelper.GetFormatString("AbormalHappendWhileMeasureFormat", TsControlor.CMD.ExecuteResultToString.ToFullExplainString(SR)));
            // A tilt gauge error ends the search through Stop instead of moving to another
            // direction.
            Stop();
        }

        private void doAfterGetAngle(TSComunicationManager css, AngleData ang)
        {


            if (StartHar.HasValue == false) { StartHar = ang.Har; }
            CurrentHar = ang.Har;
            var = ang.Var;
            if (orglHar == -1) { orglHar = CurrentHar + 0.05; }
            this.risMsgBroadCast(QuariLor.FormatHelper.GetFormatString("CurrentDirectionHarFormat", CurrentHar));
            // The first angle reading searches in place without turning and then sets the flag.
            // Later readings, such as after a turning timeout or a reconnect, first turn to the
            // current horizontal angle at the averaged vertical angle avgVar.
            if (haveCheckTheOrglDir == true)
            {
                CSS.TurnPosition(CurrentHar, avgVar, true);
                this.risMsgBroadCast(QuariLor.FormatHelper.GetWord("MakingPosition"));
            }
            else
            {
                doAfterTurning(this.CSS); haveCheckTheOrglDir = true;
            }

        }

        private void doAfterTurning(TSComunicationManager CSS)
        {
            this.risMsgBroadCast(QuariLor.FormatHelper.GetWord("SearchingTarget"));
            // The result arrives through doAfterGetFineAdjust, doAfterGetFineAdjustTimeOut or
            // doAfterFineAdjustTargetNoFound.
            this.CSS.FineAdjust(true);
        }

        bool haveCheckTheOrglDir = false;
        private void doAfterGetFineAdjust(TSComunicationManager CSS)
        {
            this.risMsgBroadCast(QuariLor.FormatHelper.GetWord("TargetFound"));
            // The distance reply continues in doAfterGetSD, which reports a match but issues no
            // further command.
            this.CSS.GetRichSD(true, true);
        }

        private void doAfterGetFineAdjustTimeOut(TSComunicationManager CSS)
        {
            this.risMsgBroadCast(QuariLor.FormatHelper.GetWord("SearchTargetTimeOut"));
            // The counter is incremented before the check. The first two timeouts stop the
            // instrument, block this thread for 5 seconds and retry in the same direction; the
            // third resets the counter and moves on.
            SearchTimes++;
            if (SearchTimes < 3)
            {
                CSS.StopMeasureAndMotor();
                System.Threading.Thread.Sleep(5000);
                CSS.FineAdjust(true);
            }
            else
            {
                SearchTimes = 0;
                this.risMsgBroadCast(QuariLor.FormatHelper.GetWord("NotTargetFoundOnCurrentDirection"));
                turnToNextDir();
            }

        }

        private void doAfterFineAdjustTargetNoFound(TSComunicationManager CSS, TsControlor.CMD.ExecuteResult er)
        {
            this.risMsgBroadCast(QuariLor.FormatHelper.GetWord("NotTargetFoundOnCurrentDirection"));
            turnToNextDir();
        }

        private void turnToNextDir()
        {
            // The step is twice HarR. For example, HarR 10 and CurrentHar 350 give 370, which is
            // broadcast before CastAzimuth is applied. The turn that follows uses a vertical angle
            // of 90, not avgVar.
            CurrentHar = CurrentHar + 2 * HarR;
            this.risMsgBroadCast(QuariLor.FormatHelper.GetFormatString("NextSearchDirectionFormat", CurrentHar));
            CurrentHar = QuariLor.AngCoordCaculater.CastAzimuth(CurrentHar);
            CSS.TurnPosition(CurrentHar, 90, true);
        }

        private void doAfterInadequateEnvironmentConditionsOnGetSD(TSComunicationManager CSS, TsControlor.CMD.ExecuteResult SR)
        {
            this.risMsgBroadCast(QuariLor.FormatHelper.GetFormatString("AbormalHappendWhileMeasureFormat", TsControlor.CMD.ExecuteResultToString.ToFullExplainString(SR)));
            turnToNextDir();
        }
        private void doAfterTurningTimeOut(TSComunicationManager CSS)
        {
            this.risMsgBroadCast(QuariLor.FormatHelper.GetWord("MakePositionTimeOut"));
            // Reading the angle again sends control back through doAfterGetAngle. By the time any
            // turn is issued the flag is already set, so that path turns to avgVar before it
            // searches.
            CSS.GetAngle(true);
        }


    }
}

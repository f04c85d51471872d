/*
 * Drives the total station through a list of grid points one after another and collects one
 * distance reading per point. StartScan installs callbacks on the station manager and sets the
 * reflector. Each successful step then triggers the next through those callbacks: reflector set,
 * fast distance mode, turn to the current point's expected angles, measure, store, advance.
 * measureIndex is the shared cursor into GridPoints. The inherited SDdatas list holds the readings
 * until FinishMeasureEvent hands them over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TsControlor.BLL.MeasurePoints;
using QuariLor;

namespace TsControlor.BLL.Scan
{
    /// <summary>
    /// 区域网格扫描
    /// </summary>
    public abstract class BaseGridScaner : BaseScaner
    {
        protected int measureIndex = 0;
        /*需要扫描的网格点*/
        List<BaseMeasurePoint> gridPoints = new List<BaseMeasurePoint>();
        /*构造器*/
        public BaseGridScaner(TsControlor.Manager.TSComunicationManager ts, List<BaseMeasurePoint> GridPoints)
            : base()
        {
            // The GridPoints argument is kept as the list of points to scan.
            this.Ts = ts;
            this.gridPoints = GridPoints ?? this.gridPoints;
        }
        public List<BaseMeasurePoint> GridPoints
        {
            get { return this.gridPoints; }
        }
        
        /// <summary>
        /// Turns toward the expected horizontal and vertical angles of the point at measureIndex,
        /// so GridPoints must hold an entry at that index whenever this runs.
        /// </summary>
        protected CommonExecuteResult TurnToPosition()
        {
            return Ts.TurnPosition(gridPoints[measureIndex].ExpectedLHar, gridPoints[measureIndex].ExpectedLVar, true);
        }

        /// <summary>
        /// 开始扫描，启动Ts的交互模式
        /// </summary>
        /// <returns></returns>
        public bool StartScan()
        {
            // Without a station manager nothing is wired and false is returned.
            if (this.Ts != null)
            {
                //设置反射器之后的事件，回滚到直接转动
                Ts.DoAfterSetReflectorSuccess = SetMsModeIfSetReflSucAndTurnToPosition;
                //设置反射器异常之后，回滚到广播异常信息
                Ts.DoAfterSetReflectorAbnormal = BroadCastMsgAfterSetReflectorAbnormal;
                //设置反射器超时之后，回滚到重新设置反射器
                Ts.DoAfterSetReflectorTimeOut = s=> 
                                                 {//回滚到重新设置反射器
                                                     // On timeout the reflector is set again, which
                                                     // restarts the chain at the success callback.
                                                     risMsgBroadCast(FormatHelper.GetWord("Communication_timeout"));
                                                     SetReflector(s);
                                                 };
                //转动超时之后，回滚到直接转动
                Ts.DoAfterTurningTimeOut = s =>
                                            {
                                                risMsgBroadCast(FormatHelper.GetWord("Communication_timeout"));
                                               // Retries the turn for the same point, since
                                               // measureIndex has not moved.
                                               TurnToPosition();//回滚到直接转动
                                           };
                //完成转动之后，回滚到快速测距
                Ts.DoAfterFinishTurning = s=>Ts.GetRichSD(false, true);
                //测量shu
                Ts.DoAfterGetSD = ProcessSdDataAndJudgeIfContinue;
                Ts.DoAfterGetSDAbnormal = (s, d) =>
                                        {
                                                risMsgBroadCast(FormatHelper.GetWord("There_is_an_unprocessed_exception_in_the_distance_measurement")+ d.ToString());
                                                // Measures again at the same point, since
                                                // measureIndex only moves on a successful reading.
                                                Ts.GetRichSD(false, true);
                                        };

                // Starts the chain. Results arrive later through the callbacks, so true only means
                // the scan was started.
                SetReflector(this.Ts);


                return true;
            }
            else
                return false;
        }

        protected void BroadCastMsgAfterSetReflectorAbnormal(TsControlor.Manager.TSComunicationManager CSS, CMD.ExecuteResult er)
        {
            risMsgBroadCast(FormatHelper.GetWord("SetReflectorErrorFormat", CMD.ExecuteResultToString.ToFullExplainString(er)));   
        }

        protected void SetMsModeIfSetReflSucAndTurnToPosition(TsControlor.Manager.TSComunicationManager CSS)
        {
            Ts.SetMsSdMode(CMD.MeasureSdMode.Fast);
            TurnToPosition();
        }

        /// <summary>
        /// Stores the reading, moves the cursor, and either turns to the next point or, after the
        /// last one, raises FinishMeasureEvent. For example, with 3 grid points the third reading
        /// makes measureIndex 3 and ends the scan.
        /// </summary>
        void ProcessSdDataAndJudgeIfContinue(TsControlor.Manager.TSComunicationManager CSS, TsControlor.SDdata sDdata)
        {
            SDdatas.Add(sDdata);
            measureIndex++;
            if (measureIndex < gridPoints.Count)
            {
                TurnToPosition();
            }
            else
            {
                risFinishMeasureEvent();
            }
        }
    }
}

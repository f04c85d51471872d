/*
 * Command sender built on the NS10 sender, with CMD_ALLAVO producing the command strings. Full
 * measurement and tracking work the same way: a string receive callback is registered first, then
 * a command is written, and each incoming line goes to the callback. Track chains four
 * asynchronous steps and stops at the first non-OK result. GetSdWhileTracking shares the
 * lastGetCoordTime stamp with Track, and uses it both to space out queries and to average response
 * times.
 */
using System;
using System.Diagnostics;
using TMOS_TsControl.CMD;
using TsControlor.CMD;
using TsControlor.Model;
using AlveTix.GalrerenComunication;
using QuariLor;

namespace TsControlor.Manager
{
    /// <summary>
    /// 瑞得全站仪指令集
    /// </summary>
    public class AllavoCMDSender : NS10CMDSender
    {
        CMD_ALLAVO allavoCmd;
        public AllavoCMDSender(ICommunicator Owner, BaseInstrument Setting) : base(Owner, Setting)
        {
            // One object fills both fields: CmdProductor for the base class, and allavoCmd with
            // its concrete type so Is_GetFullMeas can be called.
            CmdProductor = allavoCmd = new CMD_ALLAVO();
        }

        protected override CommonExecuteResult GetFullMea(int time, TMC_INCLINE_PRG TMC_INCLINE_PRG, Func<GetMeasureResult, CommonExecuteResult> callBack)
        {
            Action<string> cmdStringReceiveCallBack = (string Data) =>
            {
                int SR = 0;
                double Hz = 0.0, Ha = 0.0, da = 0.0, db = 0.0, angleAcc = 0.0, distAcc = 0.0; ;
                float T = 0;
                // Lines that don't parse are ignored and the callback stays registered, waiting
                // for a reply that does.
                if (allavoCmd.Is_GetFullMeas(Data, ref Hz, ref Ha, ref da, ref db, ref angleAcc, ref distAcc, ref SR, ref T))
                {
                    // Unregistered before invoking, so only the first parsed reply reaches
                    // callBack. The value parsed into distAcc is passed on as SD, and SR is cast
                    // to ExecuteResult.
                    this.SetCmdStringReceiveCallBack(null, false);
                    callBack?.Invoke(new GetMeasureResult() { SR = (ExecuteResult)SR, Har = Hz, Var = Ha, SD = distAcc, CrossIncl = da, LenIncl = db, AngleAcc = angleAcc, Temperature = T });
                }
            };

            // Registered before the write, so a fast reply is not lost.
            this.SetCmdStringReceiveCallBack(cmdStringReceiveCallBack, false);
            return this.WriteLine(this.CmdProductor.CMD_GetFullMeas(time, TMC_INCLINE_PRG), true);
        }

        public override CommonExecuteResult Track(Action<ExecuteResult> callBack)
        {
            // Order: EDM mode Track, then user lock state, then fine adjust, then lock in. Each
            // step runs only if the one before returned OK, and any failure is passed to callBack.
            return SetEdmModeForNTS(CMD_NS10.EdmMode.Track, (setEdmModeRes) =>
            {
                if (setEdmModeRes != ExecuteResult.OK) { callBack?.Invoke(setEdmModeRes); return; }//切换红外模式失败
                AUS_SetUserLockState((setUserLockRes) =>
                {
                    if (setUserLockRes != ExecuteResult.OK) { callBack?.Invoke(setUserLockRes); return; }//切换设置用户锁定模式结果失败
                    FineAdjust((setFindAdjRes) =>
                    {
                        if (setFindAdjRes != ExecuteResult.OK) { callBack?.Invoke(setFindAdjRes); return; }//执行精确瞄准指令失败 
                        AUT_LockIn((setLockInRes) =>
                        {
                            if (setLockInRes != ExecuteResult.OK) { callBack?.Invoke(setLockInRes); return; }//执行锁定到测量指令失败
                            // If this write fails, callBack is not called at all; the returned
                            // value is only the first step's result.
                            CommonExecuteResult result = WriteLine("", true);
                            if (result.IsSuccess)
                            {
                                // Stamping here makes GetSdWhileTracking wait at least 1000 ms
                                // before its first query.
                                lastGetCoordTime = DateTime.Now;
                                callBack?.Invoke(ExecuteResult.OK);//切换到跟踪模式成功
                            }
                        });
                    });
                });
            });


        }

        /// <summary>
        /// Shared by Track and GetSdWhileTracking. MinValue makes the first tracking call query at
        /// once.
        /// </summary>
        DateTime lastGetCoordTime = DateTime.MinValue;
        public override CommonExecuteResult GetSdWhileTracking(Action<ExecuteResult, double, double, double, long> callBack)
        {
            Action<string> cmdStringReceiveCallBack = (string cmdStr) =>
             {
                 // Measures from the last stamp, which is set when a query is sent, so this is
                 // roughly the query-to-reply time.
                 var totalMs = (DateTime.Now - lastGetCoordTime).TotalMilliseconds;
                 // Gaps of 20000 ms or more are left out of the average; responseTimes counts the
                 // samples taken in.
                 if (totalMs < 20000)
                 {
                     AvgResponseInv = MathTool.GetAvg(AvgResponseInv, totalMs, responseTimes++);
                 }
                 unsafe
                 {
                     double* ptr = stackalloc double[8];
                     // Reads up to 8 comma-separated numbers after "%R1P,0,0:" into a stack
                     // buffer; a reply with fewer is dropped.
                     int allCount = MathTool.GetValues(cmdStr, "%R1P,0,0:", ptr: ptr, cmdCount: 8, splitChar: ',');
                     if (allCount < 8) return;

                     // Field 0 is cast to ExecuteResult, fields 4 and 5 go from radians to
                     // degrees, field 6 is passed as the distance, and field 7 is truncated to
                     // long.
                     var srr = (ExecuteResult)((int)(*ptr));
                     var Hz = MathTool.RadToDeg(ptr[4]);
                     var Va = MathTool.RadToDeg(ptr[5]);
                     var sd = ptr[6];
                     var dt = (long)ptr[7];

                     callBack?.Invoke(srr, Hz, Va, sd, dt);

                     // Stamping on receipt lets the next call send a new query 1000 ms after this
                     // reply.
                     lastGetCoordTime = DateTime.Now;
                 }
             };
            this.SetCmdStringReceiveCallBack(cmdStringReceiveCallBack, false);

            // Throttle: a call 400 ms after the last stamp writes nothing, yet still replaces the
            // callback and returns Success.
            if ((DateTime.Now - lastGetCoordTime).TotalMilliseconds > 1000)
            {
                lastGetCoordTime = DateTime.Now;
                WriteLine("%R1Q,100030:1", true);
            }
            return CommonExecuteResult.Success;

        }
        #region 简化函数
        /// <summary>
        /// Thin wrappers over the base methods; DebuggerHidden keeps the debugger from stepping
        /// into them.
        /// </summary>
        [DebuggerHidden]
        private void SetCmdStringReceiveCallBack(Action<string> cmdStringReceiveCallBack, bool shutDownReceiveIfCallBackNull = false) => base.SetCmdStringReceiveCallBack(cmdStringReceiveCallBack, shutDownReceiveIfCallBackNull);
        [DebuggerHidden]
        private CommonExecuteResult WriteLine(string inputCmd, bool isTsCmd = true) => base.WriteLine(inputCmd, isTsCmd);
        [DebuggerHidden]
        private double GetAvgResponseInv() => AvgResponseInv;
        #endregion
    }

}

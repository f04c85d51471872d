/*
 * Measures one target the user aims at by hand and delivers one averaged distance record. Measure
 * sends a request through Ts, either two-face (the left/right result is averaged with GetAvg) or
 * single-face. If the request is accepted, it starts the response timer. Three outcomes can end
 * the operation: the data callback stops the timer and the manager and forwards the record; the
 * non-ignorable error callback stops and broadcasts the error; the timeout broadcasts and stops. A
 * stopped manager refuses any later Measure call.
 */
using QuariLor;
using System;
using System.ComponentModel;
using TsControlor.Manager;
using TsControlor.Model;

namespace TsControlor.Sensor
{
    /// <summary>
    /// 用于用户手动瞄准一个目标完成测量的业务
    /// </summary>
    [Description("用户手动瞄准")]
    public class MeasureOneTargetManager : BaseTsOperaManager, IOperaManager
    {
        public bool IsMeasureTwoFace { get; set; } = false;
        public MeasureOneTargetManager() { }
        /// <summary>
        /// 测距使用的反射器定义
        /// </summary>
        public ReflectorDefine ReflectorDefine { get; set; }
        /// <summary>
        /// 取距离数据成功完成后触发
        /// </summary>
        public Action<SDdata> DoAfterGetSdData { get; set; }

        /// <summary>
        /// Stops first, so the manager has already ended when the subscriber receives the data.
        /// </summary>
        private void risDoAfterGetSdData(SDdata sd)
        {
            this.Stop();
            this.DoAfterGetSdData?.Invoke(sd);
        }

        private void risDoAfterError(TSComunicationManager ts, SdError er)
        {
            this.Stop();
            this.OnErrorMsgBroadCast?.Invoke(FormatHelper.GetWord("GetDistanceAbnormalFormat", er.GetErrorMsg()));
        }
        /// <summary>
        /// 开始测量目标
        /// </summary>
        public CommonExecuteResult Measure()
        {
            if (this.IsStopped) return new CommonExecuteResult(new Exception(FormatHelper.GetWord("Single_measurement_task_has_ended")));
            CommonExecuteResult cer = new CommonExecuteResult();
            // Every reading-difference limit is 2 and the Hd check is off. The Apply calls below
            // also set GetSdRepeatTime to 1 on this same object in either branch.
            var cdp = new CheckReadingDiffParam()
            {
                CheckHddiff = false,
                HarReadingDiff = 2,
                HdReadingDiff = 2,
                SdReadingDiff = 2,
                VarReadingDiff = 2,
            };
            if (this.IsMeasureTwoFace)
            {
                cer = this.Ts.GetOneChSdData(ReflectorDefine, new GetSdParmeter<ChSdResult>(true)
                {
                    CheckReadingDiffParam = cdp,
                    GetSdDataCallBack = (ts, chSd) =>
                    {
                        this.doAfterGetSd(ts, chSd.GetAvg());
                    },
                    NotIgnorableErrorCallBack = risDoAfterError
                }.Apply(it => it.CheckReadingDiffParam.GetSdRepeatTime = 1));
            }
            else
            {
                cer = this.Ts.GetSingleFaceSdDatas(ReflectorDefine, new GetSdParmeter<SigleFaceSdResult>(true)
                {
                    CheckReadingDiffParam = cdp,
                    GetSdDataCallBack = (ts, chSd) =>
                    {
                        this.doAfterGetSd(ts, chSd.AvgSdData);
                    },
                    NotIgnorableErrorCallBack = risDoAfterError
                }.Apply(it => it.CheckReadingDiffParam.GetSdRepeatTime = 1));
            }

            // When the request is rejected, no timer starts and cer carries the failure back to
            // the caller.
            if (cer.IsSuccess)
            {
                this.StartTimmer(this.onMeasureTimeOut);
            }
            return cer;
        }

        private bool onMeasureTimeOut()
        {
            this.OnErrorMsgBroadCast?.Invoke(QuariLor.FormatHelper.GetWord("The_instrument_is_No_response_within_second_measurement_failed_format", this.SecondsOfTsResponseTimeOut));
            this.Stop();
            return false;
        }

        /// <summary>
        /// The timer is stopped before the IsStopped check, so a late timeout cannot fire after
        /// data has arrived. Data that arrives after a timeout or Stop is dropped.
        /// </summary>
        private void doAfterGetSd(TSComunicationManager css, SDdata sd)
        {
            this.StopTimmer();
            if (this.IsStopped) return;
            this.risDoAfterGetSdData(sd);
        }
    }
}

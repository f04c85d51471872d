/*
 * Runs single-point distance measurements on a selected total station and holds the measurement
 * settings that go with them. A caller picks an instrument (SelectCss) and a reflector, then calls
 * MeasureAsync or the obsolete Measure. Each of these first checks the instrument, its busy state
 * and the reflector, then builds a GetSdParmeter from the shared settings and passes it to the
 * instrument. Errors during measurement come back through the two hooks wired in SetGetSdParmeter:
 * ignorable ones may ask the user through AsynMsgAskEvent, and non-ignorable ones stop the
 * instrument. The two generic subclasses add a typed station selection and, for study work, a name
 * and N, E, Z values.
 */
using QuariLor;
using QuariLor.TraverseNet;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using TsControlor.CMD;
using TsControlor.Manager;
using TsControlor.Model;

namespace TsControlor.BLL
{
    /// <summary>
    /// Adds a typed station selection to the base. Setting null always raises the change, even when
    /// the selection is already null, while assigning the same reference again does nothing.
    /// </summary>
    public class BaseMeasureOnePointBLL<T> : BaseMeasureOnePointBLL where T : BaseCsPoint
    {
        private T selectStation;
        public virtual T SelectStation
        {
            get => selectStation;
            set
            {
                if (value == null)
                {
                    selectStation = value;
                    risPropertyChanged("SelectStation");
                    return;
                }
                if (value == selectStation)
                {
                    return;
                }
                selectStation = value;
                risPropertyChanged("SelectStation");
            }
        }
    }
    /// <summary>
    /// Extends the station-selecting base with a point name and N, E, Z values, each stored through
    /// Set.
    /// </summary>
    public class BaseStudyBLL<T> : BaseMeasureOnePointBLL<T> where T : BaseCsPoint
    {
        private string spName;
        public string SpName
        {
            get => spName;
            set => Set(ref spName, value);
        }
        private double n;
        public double N
        {
            get => n;
            set => Set(ref n, value);
        }
        private double e;
        public double E
        {
            get => e;
            set => Set(ref e, value);
        }
        private double z;
        public double Z
        {
            get => z;
            set => Set(ref z, value);
        }

    }

    /// <summary>
    /// The constructor is protected, so only subclasses create it and reach the protected measure
    /// methods and error handlers.
    /// </summary>
    public abstract class BaseMeasureOnePointBLL : MsgBroadcaster, INotifyPropertyChanged
    {
        public Func<string, Task<bool>> AsynMsgAskEvent { get; set; } = null;
        /// <summary>
        /// Static, so the target height is one value shared by every instance; TargetHeight reads
        /// and writes it through Set.
        /// </summary>
        public static double targetHight;
        public double TargetHeight
        {
            get => targetHight;
            set { Set(ref targetHight, value); }
        }
        /// <summary>
        /// 发生不可忽略错误后的回调
        /// </summary>
        [Obsolete]
        public Action<string> OnNotIgnorableErrorCallBack { get; set; } = null;
        /// <summary>
        /// 测距后是否操作状态为Busy
        /// </summary>
        public bool isMeasuring = false;
        /// <summary>
        /// Kept as the negation of isMeasuring only by the IsMeasuring setter; writing either
        /// public field directly skips that pairing and the change notification.
        /// </summary>
        public bool isNotMeasuring = true;

        protected BaseMeasureOnePointBLL()
        {
        }

        private TSComunicationManager selectCSS;

        /// <summary>
        /// Raises SelectCss on every assignment, even when the same instrument is set again.
        /// </summary>
        public virtual TSComunicationManager SelectCss
        {
            get => selectCSS;
            set
            {
                selectCSS = value;
                risPropertyChanged("SelectCss");
            }
        }
        /// <summary>
        /// This field and the static settings that follow it (getSdTimes, harReadingDiff,
        /// varReadingDiff, sdReadingDiff, chCount) are shared by all instances. A change raises
        /// PropertyChanged only on the instance whose setter ran, although every instance reads the
        /// new value.
        /// </summary>
        public static bool isMeasureTwoFace = false;
        [Description("是否盘左盘右观测")]
        public bool IsMeasureTwoFace
        {
            get => isMeasureTwoFace;
            set
            {
                if (value != isMeasureTwoFace)
                {
                    isMeasureTwoFace = value;
                    risPropertyChanged("IsMeasureTwoFace");
                }
            }
        }
        /// <summary>
        /// Defaults to 2 and is copied into GetSdRepeatTime of every parameter that
        /// SetGetSdParmeter fills.
        /// </summary>
        public static int getSdTimes = 2;
        public int GetSdTimes
        {
            get => getSdTimes;
            set
            {
                if (value != getSdTimes)
                {
                    getSdTimes = value;
                    risPropertyChanged("GetSdTimes");
                }
            }
        }
        public static int harReadingDiff = 1;
        public int HarReadingDiff
        {
            get => harReadingDiff;
            set
            {
                if (value != harReadingDiff)
                {
                    harReadingDiff = value;
                    risPropertyChanged("HarReadingDiff");
                }
            }
        }
        public static int varReadingDiff = 1;
        public int VarReadingDiff
        {
            get => varReadingDiff;
            set
            {
                if (value != varReadingDiff)
                {
                    varReadingDiff = value;
                    risPropertyChanged("VarReadingDiff");
                }
            }
        }
        public static int sdReadingDiff = 1;
        public int SdReadingDiff
        {
            get => sdReadingDiff;
            set
            {
                if (value != sdReadingDiff)
                {
                    sdReadingDiff = value;
                    risPropertyChanged("SdReadingDiff");
                }
            }
        }
        /// <summary>
        /// The channel count that the obsolete two-face Measure passes to GetMulChSdData;
        /// MeasureAsync takes its count as an argument instead.
        /// </summary>
        public static int chCount = 1;
        public int ChCount
        {
            get => chCount;
            set
            {
                if (value != chCount)
                {
                    chCount = value;
                    risPropertyChanged("ChCount");
                }
            }
        }

        /// <summary>
        /// Keeps IsNotMeasuring as the negation. For example, setting true raises IsMeasuring, then
        /// sets IsNotMeasuring to false and raises that too.
        /// </summary>
        public bool IsMeasuring
        {
            get => isMeasuring;
            set
            {
                if (value != isMeasuring)
                {
                    isMeasuring = value;

                    risPropertyChanged("IsMeasuring");
                    IsNotMeasuring = !value;
                }
            }
        }


        public bool IsNotMeasuring
        {
            get => isNotMeasuring;
            set
            {
                if (value != isNotMeasuring)
                {
                    isNotMeasuring = value;
                    risPropertyChanged("IsNotMeasuring");
                }
            }
        }

        /// <summary>
        /// 是否自动瞄准
        /// </summary>
        private bool autoSetATR = true;
        /// <summary>
        /// Uses the current SelectedReflctor and IsMeasureTwoFace settings.
        /// </summary>
        [Obsolete]
        protected virtual CommonExecuteResult Measure() => Measure(SelectedReflctor, IsMeasureTwoFace);

        [Obsolete]
        protected CommonExecuteResult Measure(ReflectorDefine reflector)
        {
            return Measure(reflector, IsMeasureTwoFace);
        }
        
        /// <summary>
        /// The guards run in order: no instrument, instrument busy, no reflector. The first that
        /// fails returns a result that carries only a localized InnerException, and nothing is
        /// broadcast. Otherwise IsMeasuring is true while the multi-channel read is awaited, and
        /// the instrument's result is returned as is.
        /// </summary>
        protected async Task<CommonExecuteResult<List<ChSdResult>>> MeasureAsync(ReflectorDefine reflector, int chCount)
        {
            var res = new CommonExecuteResult<List<ChSdResult>>();
            if (SelectCss == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectConnectedTs"));

                return res;
            }
            if (SelectCss.IsBusy())
            {
                res.InnerException = new Exception(FormatHelper.GetWord("TsBusyTips"));
                return res;
            } 
            if (reflector == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectReflector"));
                return res;
            }     
            IsMeasuring = true;           
            res = await SelectCss.GetMulChSdData(reflector, getSdParmeter(), chCount);
           IsMeasuring = false;
            return res;
        }

        /// <summary>
        /// Uses the same guards and the same IsMeasuring bracket as the multi-channel overload, but
        /// awaits a single-face read.
        /// </summary>
        protected async Task<CommonExecuteResult<SigleFaceSdResult>> MeasureAsync(ReflectorDefine reflector)
        {
            var res = new CommonExecuteResult<SigleFaceSdResult>();
            if (SelectCss == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectConnectedTs"));

                return res;
            }
            if (SelectCss.IsBusy())
            {
                res.InnerException = new Exception(FormatHelper.GetWord("TsBusyTips"));
                return res;
            }
            if (reflector == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectReflector"));
                return res;
            }
            IsMeasuring = true;
            res = await SelectCss.GetSingleFaceSdDatasAsync(reflector, getSdParmeter());
            IsMeasuring = false;
            return res;
        }

        
        /// <summary>
        /// Guard failures are broadcast as well as returned. The returned value carries no measured
        /// data; that data reaches the caller only through GetChSdDataCallBack or
        /// GetSdDataCallBack, which the parameter builders attach.
        /// </summary>
        [Obsolete]
        protected CommonExecuteResult Measure(ReflectorDefine reflector, bool measureTwoFace = false)
        {
            var res = new CommonExecuteResult();
            if (SelectCss == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectConnectedTs"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            if (SelectCss.IsBusy())
            {
                res.InnerException = new Exception(FormatHelper.GetWord("TsBusyTips"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            if (reflector == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectReflector"));
                risMsgBroadCast(res.ErrorMessage);
                return res;

            }
            CommonExecuteResult b;
            // The two-face path needs both conditions. For example, measureTwoFace true on an
            // instrument whose IsAutoTS is false falls through to the single-face read.
            if (measureTwoFace && SelectCss.IsAutoTS)
            {
                b = SelectCss.GetMulChSdData(reflector, GetDoubleFaceSdParmeter(), ChCount);
                if (!b.IsSuccess)
                {
                    risMsgBroadCast(b.ErrorMessage);
                    return b;
                }
            }
            else
            {

                b = SelectCss.GetSingleFaceSdDatas(reflector, GetSigleFaceSdParmeter());
                if (!b.IsSuccess)
                {
                    risMsgBroadCast(b.ErrorMessage);
                    return b;
                }
            }

            // Reached only when the read call succeeded. IsMeasuring is set here and is not reset
            // in this method.
            ShowMeasureMsg(FormatHelper.GetWord("Measuring"));
            IsMeasuring = true;

            res.IsSuccess = true;

            return res;
           
        }

        /// <summary>
        /// Both builders pass autoSetATR, which starts as true and is not reassigned in this class.
        /// The matching setGetSdParmeter overload then adds the shared settings and the result
        /// callback of the same type.
        /// </summary>
        private GetSdParmeter<SigleFaceSdResult> GetSigleFaceSdParmeter()
        {
            var parmeter = new GetSdParmeter<SigleFaceSdResult>(autoSetATR);
            setGetSdParmeter(parmeter);

            return parmeter;
        }
        private GetSdParmeter<List<ChSdResult>> GetDoubleFaceSdParmeter()
        {
            var parmeter = new GetSdParmeter<List<ChSdResult>>(autoSetATR);
            setGetSdParmeter(parmeter);
            return parmeter;
        }

        /// <summary>
        /// 测距结束回调
        /// </summary>
        [Obsolete]
        protected Action<TSComunicationManager, List<ChSdResult>> GetChSdDataCallBack { get; set; }
        /// <summary>
        /// 测距结束回调
        /// </summary>
        [Obsolete]
        protected Action<TSComunicationManager, SigleFaceSdResult> GetSdDataCallBack { get; set; }

        /// <summary>
        /// 设置测距控制参数
        /// </summary>
        /// <param name="parmeter"></param>
        private void setGetSdParmeter(GetSdParmeter<List<ChSdResult>> parmeter)
        {
            // Applies the base settings first, then the list-typed callback, which is null if
            // GetChSdDataCallBack was never set.
            SetGetSdParmeter(parmeter);
            parmeter.GetSdDataCallBack = GetChSdDataCallBack;
        }
        private void setGetSdParmeter(GetSdParmeter<SigleFaceSdResult> parmeter)
        {
            SetGetSdParmeter(parmeter);
            parmeter.GetSdDataCallBack = GetSdDataCallBack;
        }

        /// <summary>
        /// 获得基站的测距参数，测距的数据将会返回一个列表，数值索引的内容需要以单测回测距数据为准
        /// </summary>
        /// <returns></returns>
        protected virtual GetSdParmeter getSdParmeter()
        {
            // No result callback is attached here; the async callers get their data from the
            // awaited result.
            var parmeter = new GetSdParmeter( autoSetATR);         
            SetGetSdParmeter( parmeter);
            return parmeter;
        }

        /// <summary>
        /// 原始方法
        /// </summary>
        /// <param name="parmeter"></param>
        protected virtual void SetGetSdParmeter(GetSdParmeter parmeter)
        {
            // Copies the static reading-difference limits and the repeat count into each new
            // parameter, so a settings change affects only measurements started afterwards.
            parmeter.CheckReadingDiffParam.HarReadingDiff = HarReadingDiff;
            parmeter.CheckReadingDiffParam.VarReadingDiff = VarReadingDiff;
            parmeter.CheckReadingDiffParam.SdReadingDiff = SdReadingDiff;
            parmeter.CheckReadingDiffParam.GetSdRepeatTime = GetSdTimes;
            //测距中不可忽略的错误发生回调
            parmeter.NotIgnorableErrorCallBack = new Action<TSComunicationManager, SdError>(NotIgnorableErrorCallBack);
            //测距中可忽略的错误发生后的判断是否继续测距的回调
            parmeter.IsContinueWhileIgnorableErrorCallBack = new Func<TSComunicationManager, ExecuteResult, Task<bool>>(HandleIgnorableError);
        }

        /// <summary>
        /// 选中的棱镜
        /// </summary>
        private ReflectorDefine reflectorDefine = ReflectorDefine.REFLECTOR_LESS;
        /// <summary>
        /// Never null: assigning null stores REFLECTOR_LESS and raises the change, and assigning
        /// the current value is ignored.
        /// </summary>
        public virtual ReflectorDefine SelectedReflctor
        {
            get => reflectorDefine; set
            {
                if (value == null) { reflectorDefine = ReflectorDefine.REFLECTOR_LESS; risPropertyChanged("SelectedReflctor"); return; }

                if (value == reflectorDefine)
                { return; }
                reflectorDefine = value;
                risPropertyChanged("SelectedReflctor");
            }
        }
        /// <summary>
        /// 处理可忽略的测距错误
        /// </summary>
        /// <param name="css"></param>
        /// <param name="er"></param>
        [Description("处理可忽略的测距错误")]
        private async Task<bool> HandleIgnorableError(TSComunicationManager css, ExecuteResult er)
        {

            // With an asker attached, the user decides; an answer of false stops the instrument
            // and is returned. Without an asker, the error is handled like a non-ignorable one and
            // false is returned.
            if (AsynMsgAskEvent != null)
            {
                var isContinue = await AsynMsgAskEvent(FormatHelper.GetWord("ConfirmContinueWhileMeasureErrorFormat", ExecuteResultToString.ToFullExplainString(er)));
                if (!isContinue)
                {
                    Stop(css);
                }
                return isContinue;
            }
            NotIgnorableErrorCallBack(css, ExecuteResultToString.ToFullExplainString(er));
            return false;
        }
        /// <summary>
        /// 显示测量消息
        /// </summary>
        protected virtual void ShowMeasureMsg(string msg)
        {
            risMsgBroadCast( msg);
        }
        /// <summary>
        /// 停止测量
        /// </summary>
        /// <param name="css"></param>
        protected void Stop(TSComunicationManager css)
        {
            // IsMeasuring is cleared before the instrument commands, and MaskSignal is sent before
            // StopMeasureAndMotor.
            IsMeasuring = false;
            css.MaskSignal();
            css.StopMeasureAndMotor();
        }
        /// <summary>
        /// 发生无法忽略的错误
        /// </summary>
        /// <param name="css"></param>
        /// <param name="sdError"></param>
        [Description("发生不可忽略的错误")]
        protected void NotIgnorableErrorCallBack(TSComunicationManager css, SdError sdError)
        {
            // Turns the SdError into its message and reuses the string overload.
            NotIgnorableErrorCallBack(css, sdError.GetErrorMsg());
        }
        protected void NotIgnorableErrorCallBack(TSComunicationManager css, string errorMsg)
        {
            // Stops first, then notifies the obsolete callback and broadcasts the message.
            // LaserLightON is called afterwards whenever css.IsLightOn is true.
            Stop(css);
            OnNotIgnorableErrorCallBack?.Invoke(errorMsg);
            ShowMeasureMsg(errorMsg);
            if (css.IsLightOn)
            {
                css.LaserLightON();
            }
        }
    }
}

/*
 * Runs a single-point distance measurement on a selected total-station connection and tracks, for
 * bound views, whether one is in progress. Each measure entry first checks for a connection, then
 * for a busy instrument, then for a reflector, and reports the first failure in its result.
 * Otherwise it builds a reading parameter from the shared tolerance settings and error handlers
 * and passes it to the connection. Ignorable measuring errors go to HandleIgnorableError, which
 * can ask through AsynMsgAskEvent whether to continue; non-ignorable ones go through
 * NotIgnorableErrorCallBack, which stops the instrument. Target height, face mode, tolerances,
 * repeat count and channel count live in static fields, so every instance shares them.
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
    public abstract class BaseMeasureOnePointBLL : MsgBroadcaster, INotifyPropertyChanged
    {
        /// <summary>
        /// 测站仪器高仪
        /// </summary>
        public static double targetHight = 0;
        private TSComunicationManager selectCSS;
        public double TargetHeight { get => targetHight; set => Set(ref targetHight, value); }
        public virtual TSComunicationManager SelectCss
        {
            get
            {
                return selectCSS;
            }

            set
            {
                selectCSS = value;
                risPropertyChanged("SelectCss");
            }
        }
        /// <summary>
        /// These settings are static and shared by every instance, and their properties raise a
        /// change notification only when the new value differs. SetGetSdParmeter copies GetSdTimes
        /// in as the repeat count and the three diffs in as reading-difference tolerances.
        /// </summary>
        public static bool isMeasureTwoFace = false;
        public static int getSdTimes = 2;
        public static int harReadingDiff = 1;
        public static int varReadingDiff = 1;
        public static int sdReadingDiff = 1;
        [Description("是否盘左盘右观测")]
        public bool IsMeasureTwoFace { get => isMeasureTwoFace; set { if (value != isMeasureTwoFace) { isMeasureTwoFace = value; risPropertyChanged("IsMeasureTwoFace"); } } }
        public int GetSdTimes { get => getSdTimes; set { if (value != getSdTimes) { getSdTimes = value; risPropertyChanged("GetSdTimes"); } } }
        public int HarReadingDiff { get => harReadingDiff; set { if (value != harReadingDiff) { harReadingDiff = value; risPropertyChanged("HarReadingDiff"); } } }
        public int VarReadingDiff { get => varReadingDiff; set { if (value != varReadingDiff) { varReadingDiff = value; risPropertyChanged("VarReadingDiff"); } } }
        public int SdReadingDiff { get => sdReadingDiff; set { if (value != sdReadingDiff) { sdReadingDiff = value; risPropertyChanged("SdReadingDiff"); } } }

        /// <summary>
        /// Channel count passed to the multi-channel read in the two-face branch of the obsolete
        /// Measure.
        /// </summary>
        public static int chCount = 1;
        public int ChCount { get => chCount; set { if (value != chCount) { chCount = value; risPropertyChanged("ChCount"); } } }
        /// <summary>
        /// When set, HandleIgnorableError awaits this question and continues only on true; when
        /// null, an ignorable error is escalated as a non-ignorable one.
        /// </summary>
        public Func<string, Task<bool>> AsynMsgAskEvent { get; set; } = null;
        [Obsolete]
        public Action<string> OnNotIgnorableErrorCallBack { get; set; } = null;

        /// <summary>
        /// Both flags are public fields, so they stay opposite only when changed through
        /// IsMeasuring, whose setter also sets IsNotMeasuring.
        /// </summary>
        public bool isMeasuring = false;
        public bool isNotMeasuring = true;
        public bool IsMeasuring
        {
            get => isMeasuring; set
            {
                if (value != isMeasuring)
                {
                    isMeasuring = value;
                    risPropertyChanged("IsMeasuring");
                    // Keeps the inverse flag in step, so bindings to either property update
                    // together.
                    IsNotMeasuring = !value;
                }
            }
        }

        public bool IsNotMeasuring
        {
            get => isNotMeasuring; set
            {
                if (value != isNotMeasuring)
                {
                    isNotMeasuring = value;
                    risPropertyChanged("IsNotMeasuring");
                }
            }
        }

        /// <summary>
        /// 开始测量
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        protected virtual CommonExecuteResult Measure() => Measure(SelectedReflctor, IsMeasureTwoFace);
        /// <summary>
        /// 开始测量
        /// </summary>
        /// <param name="reflector"></param>
        /// <returns></returns>
        [Obsolete]
        protected CommonExecuteResult Measure(ReflectorDefine reflector) => Measure(reflector, IsMeasureTwoFace);

        /// <summary>
        /// The guards run in a fixed order: no connection, then a busy instrument, then a missing
        /// reflector. The first guard that fails is stored in InnerException and returned without
        /// sending anything to the instrument. Otherwise IsMeasuring is true for the length of the
        /// awaited multi-channel read, and the connection's result is returned as is.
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
        /// Uses the same guard order and IsMeasuring handling as the multi-channel overload, but
        /// performs one single-face read.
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
        /// 开始测量
        /// </summary>
        /// <returns></returns>
        [Obsolete]
        protected CommonExecuteResult Measure(ReflectorDefine reflector, bool measureTwoFace = false)
        {
            // Unlike the async overloads, each failure here is also broadcast through
            // risMsgBroadCast. IsMeasuring is set only after the read call reports success, and
            // the success result carries no readings. The parameter carries GetChSdDataCallBack or
            // GetSdDataCallBack instead.
            var result = new CommonExecuteResult();

            if (SelectCss == null)
            {
                result.InnerException = new Exception(FormatHelper.GetWord("NeedSelectConnectedTs"));
                risMsgBroadCast(result.ErrorMessage);
                return result;
            }
            if (SelectCss.IsBusy())
            {
                result.InnerException = new Exception(FormatHelper.GetWord("TsBusyTips"));
                risMsgBroadCast(result.ErrorMessage);
                return result;
            }
            if (reflector == null)
            {
                result.InnerException = new Exception(FormatHelper.GetWord("NeedSelectReflector"));
                risMsgBroadCast(result.ErrorMessage);
                return result;
            }
            //使用盘左盘右观测
            if (measureTwoFace && SelectCss.IsAutoTS)
            {
                // Two-face observation is used only when it was requested and the connection
                // reports IsAutoTS; every other case takes the single-face read below.
                var sdParameter = GetDoubleFaceSdParmeter();
                var readResult = SelectCss.GetMulChSdData(reflector, sdParameter, ChCount);
                // A failed read result is broadcast and returned in place of result.
                if (!readResult.IsSuccess)
                {
                    risMsgBroadCast(readResult.ErrorMessage);
                    return readResult;
                }
            }
            else
            {
                //开始测距
                var readResult = SelectCss.GetSingleFaceSdDatas(reflector, GetSigleFaceSdParmeter());
                if (!readResult.IsSuccess)
                {
                    risMsgBroadCast(readResult.ErrorMessage);
                    return readResult;
                }
            }
            //显示准备观测
            ShowMeasureMsg(FormatHelper.GetWord("Measuring"));
            IsMeasuring = true;
            result.IsSuccess = true;
            return result;
        }

        /// <summary>
        /// Each typed builder passes autoSetATR to the constructor, then applies the shared
        /// settings and the matching obsolete completion callback.
        /// </summary>
        private GetSdParmeter<SigleFaceSdResult> GetSigleFaceSdParmeter()
        {
            var sdParameter = new GetSdParmeter<SigleFaceSdResult>(autoSetATR);
            setGetSdParmeter(sdParameter);
            return sdParameter;
        }

        private GetSdParmeter<List<ChSdResult>> GetDoubleFaceSdParmeter()
        {
            var sdParameter = new GetSdParmeter<List<ChSdResult>>(autoSetATR);
            setGetSdParmeter(sdParameter);
            return sdParameter;
        }
        /// <summary>
        /// 开始测量完成后的回调
        /// </summary>
        [Obsolete]
        protected Action<TSComunicationManager, List<ChSdResult>> GetChSdDataCallBack { get; set; }

        /// <summary>
        /// 开始测量完成后的回调
        /// </summary>
        [Obsolete]
        protected Action<TSComunicationManager, SigleFaceSdResult> GetSdDataCallBack { get; set; }

        /// <summary>
        /// Copies the common settings first and then attaches the multi-channel completion
        /// callback; the single-face overload below does the same with GetSdDataCallBack.
        /// </summary>
        private void setGetSdParmeter(GetSdParmeter<List<ChSdResult>> parmeter)
        {
            SetGetSdParmeter(parmeter);
            parmeter.GetSdDataCallBack = GetChSdDataCallBack;
        }

        private void setGetSdParmeter(GetSdParmeter<SigleFaceSdResult> parmeter)
        {
            SetGetSdParmeter(parmeter);
            parmeter.GetSdDataCallBack = GetSdDataCallBack;
        }

        /// <summary>
        /// Both MeasureAsync overloads use this parameter, so overriding it changes what the
        /// connection receives for async reads.
        /// </summary>
        protected virtual GetSdParmeter getSdParmeter()
        {
            GetSdParmeter sdParameter = new GetSdParmeter(autoSetATR);
            SetGetSdParmeter(sdParameter);
            return sdParameter;
        }

        /// <summary>
        /// The property values are read when this runs, so a parameter that has already been built
        /// keeps the tolerances of that moment. Ignorable errors are routed to
        /// HandleIgnorableError.
        /// </summary>
        protected virtual void SetGetSdParmeter(GetSdParmeter parmeter)
        {
            parmeter.CheckReadingDiffParam.HarReadingDiff= HarReadingDiff;
            parmeter.CheckReadingDiffParam.VarReadingDiff= VarReadingDiff;
            parmeter.CheckReadingDiffParam.SdReadingDiff= SdReadingDiff;
            parmeter.CheckReadingDiffParam.GetSdRepeatTime = GetSdTimes;
            parmeter.NotIgnorableErrorCallBack = NotIgnorableErrorCallBack;
            parmeter.IsContinueWhileIgnorableErrorCallBack = HandleIgnorableError;
        }

        /// <summary>
        /// Never reassigned in the shown code, so each parameter built here receives true.
        /// </summary>
        private bool autoSetATR = true;
        ReflectorDefine reflectorDefine = ReflectorDefine.REFLECTOR_LESS;
        public virtual ReflectorDefine SelectedReflctor
        {
            get { return reflectorDefine; }
            set
            {
                // Null maps to REFLECTOR_LESS and always raises a change notification, even if
                // reflectorless was already selected; a non-null value equal to the current one
                // raises nothing.
                if (value == null)
                {
                    reflectorDefine = ReflectorDefine.REFLECTOR_LESS;
                    risPropertyChanged("SelectedReflctor");
                }
                else
                {
                    if (value == reflectorDefine) return;
                    reflectorDefine = value;
                    risPropertyChanged("SelectedReflctor");
                }
            }

        }
        [Description("处理可忽略的测距错误")]
        private async Task<bool> HandleIgnorableError(TSComunicationManager css, ExecuteResult er)
        {
            // With an asker, the user's answer decides, and false stops the instrument through
            // Stop before returning. Without an asker, the error is escalated to
            // NotIgnorableErrorCallBack, which also stops the instrument.
            if (AsynMsgAskEvent != null)
            {
                var isContinue = await AsynMsgAskEvent(FormatHelper.GetWord("ConfirmContinueWhileMeasureErrorFormat", ExecuteResultToString.ToFullExplainString(er)));
                if (!isContinue) Stop(css);//如果无需继续，则停止
                return isContinue;
            }
            NotIgnorableErrorCallBack(css, ExecuteResultToString.ToFullExplainString(er));
            return false;//如果无需继续，则停止
        }
        protected virtual void ShowMeasureMsg(string msg)
        {
            risMsgBroadCast(msg);
        }

        /// <summary>
        /// Clears IsMeasuring before commanding the instrument, then calls MaskSignal and
        /// StopMeasureAndMotor in that order.
        /// </summary>
        protected void Stop(TSComunicationManager css)
        {
            IsMeasuring = false;
            css.MaskSignal(); //解除锁定
            //停止所有转动
            css.StopMeasureAndMotor();
        }
        [Description("发生不可忽略的错误")]
        protected void NotIgnorableErrorCallBack(TSComunicationManager css, SdError sdError)
        {
            NotIgnorableErrorCallBack(css, sdError.GetErrorMsg());
        }
        /// <summary>
        /// Stops first, then notifies the obsolete callback and broadcasts the message. Finally it
        /// calls LaserLightON when the connection reports IsLightOn.
        /// </summary>
        protected void NotIgnorableErrorCallBack(TSComunicationManager css, string errorMsg)
        {
            Stop(css);
            OnNotIgnorableErrorCallBack?.Invoke(errorMsg);
            ShowMeasureMsg(errorMsg);


            if (css.IsLightOn)
                css.LaserLightON();//停止测量时打开激光
        }
    }
    /// <summary>
    /// Adds a selected station of point type T to the measuring base.
    /// </summary>
    public class BaseMeasureOnePointBLL<T> : BaseMeasureOnePointBLL where T : BaseCsPoint
    {
        private T selectStation;

        public BaseMeasureOnePointBLL() : base()
        {
        }
        public virtual T SelectStation
        {
            get { return selectStation; }
            set
            {
                // Assigning null always raises SelectStation, while assigning the same non-null
                // instance again is ignored.
                if (value == null)
                {
                    selectStation = value;
                    risPropertyChanged("SelectStation");
                }
                else
                {
                    if (value == selectStation) return;
                    selectStation = value;
                    risPropertyChanged("SelectStation");
                }
            }

        }
    }
    /// <summary>
    /// Extends the station-aware base with a target point name and N, E, Z coordinates, each stored
    /// through Set.
    /// </summary>
    public class BaseStudyBLL<T> : BaseMeasureOnePointBLL<T> where T : BaseCsPoint
    {
        /// <summary>
        /// 目标点名
        /// </summary>
        string spName;
        double n;
        double e;
        double z;

        public string SpName { get => spName; set => Set(ref spName, value); }
        public double N { get => n; set => Set(ref n, value); }
        public double E { get => e; set => Set(ref e, value); }
        public double Z { get => z; set => Set(ref z, value); }


        public BaseStudyBLL():base()
        {
        }
    }
}

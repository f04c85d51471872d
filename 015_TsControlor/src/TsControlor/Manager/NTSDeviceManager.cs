/*
 * Parameter types for instrument communication and measurement calls. ProtectCoverConnArgs is a
 * communication parameter with TimeRefresh switched on. GetSdParmeter carries the ATR switch,
 * reading-difference checks, and error and log callbacks for distance measurement; its generic
 * form adds a typed data callback. GetPrismCoordinateArgs bundles the inputs of a prism coordinate
 * request.
 */
using System;
using TsControlor.CMD;
using TsControlor.Model;
using MathNet.Numerics.LinearAlgebra;
using QuariLor;

namespace TsControlor.Manager
{
    public class ProtectCoverConnArgs : AlveTix.GalrerenComunication.CommunicationParam
    {
        public ProtectCoverConnArgs() : base()
        {
            // Set in the constructor body, after the base constructor has run, so it overrides
            // whatever default the base gives.
            this.TimeRefresh = true;
        }

    }

    /// <summary>
    /// 获取距离需要使用的参数
    /// </summary>
    public class GetSdParmeter : IGetSdErrorCallBack
    {
        /// <summary>
        /// Every instance gets its own CheckReadingDiffParam object.
        /// </summary>
        public CheckReadingDiffParam CheckReadingDiffParam { get; set; } = new CheckReadingDiffParam();
       
        public GetSdParmeter(bool autoSetATR)
        {
            AutoSetATR = autoSetATR;
        }
        /// <summary>
        /// 是否启用自动照准
        /// </summary>
        public bool AutoSetATR { get; set; }
        
        public Action<TSComunicationManager, string> InnerLogDisplayCallBack { get; set; }
        public Func<TSComunicationManager, ExecuteResult, System.Threading.Tasks.Task<bool>> IsContinueWhileIgnorableErrorCallBack { get; set; }
        public Action<TSComunicationManager, SdError> NotIgnorableErrorCallBack { get; set; }
    }
    /// <summary>
    /// 获取距离需要使用的参数
    /// </summary>
    public class GetSdParmeter<T> : GetSdParmeter
    {
        /// <summary>
        /// Copies the ATR switch, the three callbacks and six reading-difference settings into this
        /// object's own CheckReadingDiffParam, so later changes to the source's object do not reach
        /// the copy. GetSdDataCallBack starts unset.
        /// </summary>
        public GetSdParmeter(GetSdParmeter parmeter):base(parmeter.AutoSetATR)
        {
            this.CheckReadingDiffParam.GetSdRepeatTime = parmeter.CheckReadingDiffParam.GetSdRepeatTime;
            this.InnerLogDisplayCallBack = parmeter.InnerLogDisplayCallBack;
            this.NotIgnorableErrorCallBack = parmeter.NotIgnorableErrorCallBack;
            this.IsContinueWhileIgnorableErrorCallBack = parmeter.IsContinueWhileIgnorableErrorCallBack;
            this.CheckReadingDiffParam.HarReadingDiff = parmeter.CheckReadingDiffParam.HarReadingDiff;
            this.CheckReadingDiffParam.VarReadingDiff = parmeter.CheckReadingDiffParam.VarReadingDiff;
            this.CheckReadingDiffParam.SdReadingDiff = parmeter.CheckReadingDiffParam.SdReadingDiff;
            this.CheckReadingDiffParam.CheckHddiff = parmeter.CheckReadingDiffParam.CheckHddiff;
            this.CheckReadingDiffParam.HdReadingDiff = parmeter.CheckReadingDiffParam.HdReadingDiff;

        }

        public GetSdParmeter(bool autoSetATR) : base(autoSetATR)
        {
        }

        /// <summary>
        /// 距离数据成功获取回调
        /// </summary>
        public Action<TSComunicationManager, T> GetSdDataCallBack { get; set; }

    }

    /// <summary>
    /// 获取棱镜坐标参数
    /// </summary>
    public class GetPrismCoordinateArgs
    {
        public int SecondsOfTsResponseTimeOut { get; set; } = 20;//仪器响应超时时间，单位：秒
        public string PrismName { get; set; }//反射体名字
        public ReflectorDefine Reflector { get; set; }//反射体
        public Action<string, Coordinate, ReflectorDefine, ExecuteResult> DoAfetGetPrismCoordiante { get; set; }//获取坐标后执行的事情
    }
}

/*
 * Holds the inputs for a set-angle operation and turns its errors into readable log text,
 * alongside result types that pair temperature and pressure readings with an execution result.
 * SetAngleParmeter carries the target azimuth and a tolerance. SetAngleError records the target,
 * the re-read azimuth, their difference and a result code. GetErrorLog compares that difference
 * with the tolerance to choose a message.
 */
using System;
using System.ComponentModel;
using TsControlor.CMD;
using TsControlor.Model;

namespace TsControlor.Manager
{
    public class SetAngleParmeter: GetSdParmeter
    {
        public bool IsSearchPrismAgain { get; set; } = true;
        /// <summary>
        /// 目标angle，调用设置角度的时候必须将该属性指定，不然Angle的默认值为0，设置角度是必然成功
        /// </summary>
        public double TargetAzimuth { get; set; } = 0;
        public bool IsCheckAngleByMsSd { get; set; } = false;
        /// <summary>
        /// 设置角度后会重新读取角度并判断设置角度与重新读取角度之差
        /// </summary>
        [Obsolete]
        [Description("设置角度回调， 检查角度：设置角度与设置后读取的角度之差")]
        public Action<TSComunicationManager, double> SetAngleSuccessCallBack { get; set; } = null;
        /// <summary>
        /// 设置角度后验证失败回调
        /// </summary>
        [Obsolete]
        public Action<TSComunicationManager, SetAngleError> SetAngleFailCallBack { get; set; } = null;
        /// <summary>
        /// Reflector 仪器的反射镜，用于对T&P的修正,这个只有仪器是0760系列的才需要设置这个属性
        /// </summary>
        public ReflectorDefine Reflector { get; set; } = null;
        /// <summary>
        /// 与目标角度的差多少认为设置角度失败，再次读角度，因为角度读数可能会有波动 1秒
        /// </summary>
        public double ReReadAngleDiff { get; set; } = 2;

        /// <summary>
        /// autoSetATR is handed straight to the base constructor, and the parameterless constructor
        /// passes true.
        /// </summary>
        public SetAngleParmeter(bool autoSetATR) : base(autoSetATR)
        {
        }
        public SetAngleParmeter(): this(true) { }

        /// <summary>
        /// Builds a localized message. The angle-difference branch is used only for ConfirmFail,
        /// and every other code gets its explanation plus any inner result.
        /// </summary>
        public string GetErrorLog(SetAngleError errorCode)
        {
            if (errorCode.ResultCode == SetAngleErrorCode.ConfirmFail)
            {
                // A strict greater-than against the tolerance. With the default 2, a diff of 3
                // gives the detailed failure text that quotes the tolerance, while a diff of 2 or
                // 1.5 gives the shorter target/read/diff text.
                if(errorCode.AngleDiff > this.ReReadAngleDiff)
                {
                    return string.Format(QuariLor.FormatHelper.GetWord("Setting_angle_failed_detail_format"), // "设置角度失败,设置角度为: {0},读取到的角度为: {1}, 角度之差{2}大于{3}认为设置角度失败"
                       QuariLor.FormatHelper.DegreeAngToStringAng(errorCode.TargetAzimuth, 0, QuariLor.AngleStrFormat.DMS),
                       QuariLor.FormatHelper.DegreeAngToStringAng(errorCode.ReReadAzimuth, 0, QuariLor.AngleStrFormat.DMS),
                       errorCode.AngleDiff,
                       this.ReReadAngleDiff);
                }
                else
                {
                    return string.Format(QuariLor.FormatHelper.GetWord("TipsAngleSetRead540E518DFormat"), // "设置角度{0},回读角度{1},角度差{2}"
                       QuariLor.FormatHelper.DegreeAngToStringAng(errorCode.TargetAzimuth, 0, QuariLor.AngleStrFormat.DMS),
                       QuariLor.FormatHelper.DegreeAngToStringAng(errorCode.ReReadAzimuth, 0, QuariLor.AngleStrFormat.DMS),
                       errorCode.AngleDiff);
                }
            }
            else
            {
                // A null inner result appends the localized "Empty" word, so the code's
                // explanation always comes first.
                string innerResult = errorCode.InnerErrorResult != null ?
                    QuariLor.FormatHelper.GetWord("DetailFormat", errorCode.InnerErrorResult.Value.ToFullExplainString())
                    : QuariLor.FormatHelper.GetWord("Empty");
                return errorCode.ResultCode.ToExplianString() + innerResult;
            }
        }

    }

    public class SetAngleError
    {
        public ExecuteResult? InnerErrorResult { get; set; } = null;
        /// <summary>
        /// 目标角度
        /// </summary>
        public double TargetAzimuth { get; set; } = 0;
        /// <summary>
        /// 回读角度(重新读取)
        /// </summary>
        public double ReReadAzimuth { get; set; } = 0;
        /// <summary>
        /// Defaults to ConfirmFail, so an instance whose code is never set is logged through the
        /// angle-difference branch.
        /// </summary>
        public SetAngleErrorCode ResultCode { get; set; } = SetAngleErrorCode.ConfirmFail;
        /// <summary>
        /// 设置角度与回读角度差
        /// </summary>
        public double AngleDiff { get; set; } = 0;

    }


    /// <summary>
    /// Adds the ExecuteResult of the reading to the inherited temperature and pressure values.
    /// </summary>
    public class TemperatureAndPressureResult : TsControlor.Model.TempPressure
    {
        public ExecuteResult ExecuteResult { get; set; }

    
    }

    /// <summary>
    /// Adds Lambda and WetTemperature, which the code here only stores.
    /// </summary>
    public class LeicaTemperatureAndPressureResult: TemperatureAndPressureResult
    {
        public double Lambda { get; set; }
        public double WetTemperature { get; set; }

     
    }
}

/*
 * Declares the commands that change instrument settings: search range, station coordinates and
 * height, angle, reflector constant, ATR, SD mode, temperature and pressure, incline switch and
 * reading count. Most of them report through an Action<ExecuteResult>, while SetMeasureSdMode and
 * SetSdReadingTime take no callback. SetTemperatureAndPressure returns a cancelable operation
 * instead.
 */
using QuariLor;
using System;
using QuataLor.Async;
using TsControlor.CMD;
using TsControlor.Model;
namespace TsControlor.Manager
{
    public interface ISetTsState
    {

        CommonExecuteResult SetSearchRange(double srchHz, double srchV, Action<ExecuteResult> DoAfterTsAlysDataReceive);

        CommonExecuteResult SetStationNEZ(double N, double E, double Z, double stationHight, Action<ExecuteResult> DoAfterTsAlysDataReceive);

        CommonExecuteResult SetAngle(double angle, Action<ExecuteResult> DoAfterTsAlysDataReceive);

        /// <summary>
        /// The autoSetATR flag is passed together with the reflector setting, and the callback
        /// receives a ReflectorDefine next to the result.
        /// </summary>
        CommonExecuteResult SetRefectorConst(ReflectorDefine ReflectorDefine, bool autoSetATR, Action<ExecuteResult, ReflectorDefine> DoAfterTsAlysDataReceive);

        bool IsATROpen { get; }

        /// <summary>
        /// 运行中远程关闭ATR后通知调用方ATR状态已经改变
        /// </summary>
        Action<bool> ATRStateChanged { get; set; }

        /// <summary>
        /// 设置ATR状态
        /// </summary>
        /// <param name="ON_OFF_TYPE"></param>
        /// <param name="DoAfterAnalyseDataReceive"></param>
        /// <returns></returns>
        CommonExecuteResult SetUserAtrState(ON_OFF_TYPE ON_OFF_TYPE, Action<ExecuteResult> DoAfterAnalyseDataReceive);

        CommonExecuteResult SetMeasureSdMode(MeasureSdMode mode);

        /// <summary>
        /// Unlike the other setters, this takes its timeout as a long and carries a TempPressure in
        /// the returned operation.
        /// </summary>
        CancelableOperation<TSExecuteResult<TempPressure>> SetTemperatureAndPressure(double temp, double pres, long timeOutMs);

        CommonExecuteResult SetInclineSwitch(bool onoff, Action<ExecuteResult> DoAfterAnalyseDataReceive);

        /// <summary>
        /// 设置测量模式和次数
        /// </summary>
        /// <param name="times">1-99 次</param>
        /// <returns></returns>
        CommonExecuteResult SetSdReadingTime(int times);
    }
}

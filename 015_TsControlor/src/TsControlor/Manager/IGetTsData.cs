/*
 * Declares the reading side of an instrument controller: angles, distances, station values, level,
 * face, identity, temperature and pressure, prism coordinates, power and incline switch. Each
 * method returns a CommonExecuteResult, while the reading itself reaches the caller only through
 * the Action passed in, so work that needs the value belongs inside that callback.
 */
using QuariLor;
using System;
using TsControlor.CMD;

namespace TsControlor.Manager
{
    public interface IGetTsData
    {
        CommonExecuteResult GetRefectorConst(Action<double> doAfterGetPrismConst);

        CommonExecuteResult ReflectorPreScan(double startHar, double startVar, double finishHar, double finishVar, Action<AngleData> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetHVAngle(Action<AngleData> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetHightPrecSD(bool haveRef, Action<SDdata> DoAfterTsAlysDataReceive);

        /// <summary>
        /// Overload of the two-argument form that also takes an isFirstRead flag; both deliver an
        /// SDdata through the callback.
        /// </summary>
        CommonExecuteResult GetHightPrecSD(bool haveRef, bool isFirstRead, Action<SDdata> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetSD(Action<SDdata> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetFastSD(Action<SDdata> DoAfterTsAlysDataReceive);

        /// <summary>
        /// Unlike the other SD readers, this callback receives an ExecuteResult, three doubles and
        /// a long rather than an SDdata.
        /// </summary>
        CommonExecuteResult GetSdWhileTracking(Action<ExecuteResult, double, double, double, long> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetStationNEZH(Action<GetStationResult> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetStationHight(Action<double, ExecuteResult> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetBubleData(Action<AngleData> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetFace(Action<FaceData> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetInstrumentID(Action<string> GetInstrumentID);

        CommonExecuteResult GetInstrumentName(Action<string> callBack);

        CommonExecuteResult GetTemperatureAndPressure(Action<TemperatureAndPressureResult> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetPrismCoordiante(string name, Model.ReflectorDefine reflectorDefine, int escapeTime, Action<string, Coordinate, Model.ReflectorDefine, ExecuteResult> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetPowerPercentage(Action<double, ExecuteResult> DoAfterTsAlysDataReceive);

        CommonExecuteResult GetInclineSwitch(Action<GetInclineSwitchResult> DoAfterAnalyseDataReceive);
    }
}

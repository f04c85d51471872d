/*
 * Declares the commands that move or change the instrument: fine adjust, stop, turn to a position,
 * turn horizontally either way, keep turning, turning speed, power, laser, face change and
 * tracking. Most commands report through an Action<ExecuteResult>. SetStopMeasureAndMotor takes a
 * plain Action, and SetStopTurning, StopTurning, TrackStop, KeepTurning, SetTuringSpeed and the
 * laser calls take no callback at all. SetPowerOn and SetPowerOFF return a CancelableOperation
 * wrapping a TSExecuteResult<Unit> instead of a CommonExecuteResult.
 */
using QuariLor;
using System;
using QuataLor.Async;
using TsControlor.CMD;
namespace TsControlor.Manager
{
    public interface ISetTsAction
    {
        CommonExecuteResult FineAdjust(Action<ExecuteResult> DoAfterAnalyseDataReceive);

        CommonExecuteResult SetStopMeasureAndMotor(Action onStop);

        CommonExecuteResult SetStopTurning();

        CommonExecuteResult SetTurnToPosition(string Har, string Var, Action<ExecuteResult> DoAfterTsAlysDataReceive);

        /// <summary>
        /// Same turn as the string overload, but takes the two angles as numbers.
        /// </summary>
        CommonExecuteResult SetTurnToPosition(double Har, double Var, Action<ExecuteResult> DoAfterTsAlysDataReceive);

        /// <summary>
        /// Takes both the target and the current Har and Var, plus a varCW flag; SetHarAC below has
        /// the same parameter list.
        /// </summary>
        CommonExecuteResult SetHarCW(bool varCW, double TargetHar, double TargetVar, double nowHar, double nowVar, Action<ExecuteResult> DoAfterTsAlysDataReceive);

        CommonExecuteResult SetHarAC(bool varCW, double TargetHar, double TargetVar, double nowHar, double nowVar, Action<ExecuteResult> DoAfterTsAlysDataReceive);

        #region Motorized telescopes        全电动型
        /// <summary>
        /// 向左持续转
        /// </summary>
        /// <param name="onError">异常处理</param>
        /// <returns></returns>
        CommonExecuteResult KeepTurningLeft(Action<ExecuteResult> onError);

        /// <summary>
        /// 向右持续转
        /// </summary>
        /// <param name="onError">异常处理</param>
        /// <returns></returns>
        CommonExecuteResult KeepTurningRight(Action<ExecuteResult> onError);

        /// <summary>
        /// 指令Tps1200向上转
        /// </summary>
        /// <param name="onError"></param>
        /// <returns></returns>
        CommonExecuteResult KeepTurningUp(Action<ExecuteResult> onError);

        /// <summary>
        /// 指令Tps1200向下转
        /// </summary>
        /// <param name="onError"></param>
        /// <returns></returns>
        CommonExecuteResult KeepTurningDown(Action<ExecuteResult> onError);



        /// <summary>
        /// 停止转动
        /// </summary>
        /// <returns></returns>
        CommonExecuteResult StopTurning();

        CommonExecuteResult SetTuringSpeed(double Speed);

        /// <summary>
        /// Pairs with SetTuringSpeed, but returns a plain double rather than a CommonExecuteResult.
        /// </summary>
        double GetTurningSpeed();

        CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> SetPowerOn(long miniSecond);
        void CancelPoon();
        CancelableOperation<TSExecuteResult<QuataLor.Async.Unit>> SetPowerOFF();

        CommonExecuteResult SetLaserLightON();

        CommonExecuteResult SetLaserLightOFF();
        #endregion

        CommonExecuteResult SetChangeFace(Action<ExecuteResult> DoAfterTsAlysDataReceive);

        CommonExecuteResult Track(Action<ExecuteResult> DoAfterTsAlysDataReceive);

        CommonExecuteResult TrackStop();

        CommonExecuteResult KeepTurning(KeepTurnParam KeepTurnParam);

    }
}

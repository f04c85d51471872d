/*
 * Failure causes for setting an angle; shares most members with SdErrorCode and adds ConfirmFail.
 */
namespace TsControlor.Manager
{
    public enum SetAngleErrorCode
    {
        ComnAbnormal,
        TimeOut,
        DipAngleGauge,
        UnHandleAngleError,
        TargetNotFound,
        UnHandleTurningError,
        UnHandleSetReflectorError,
        ConfirmFail
    }
}

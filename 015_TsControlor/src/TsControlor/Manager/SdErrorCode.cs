/*
 * Failure causes for an SD reading, from communication and timeout faults to unhandled errors.
 */
namespace TsControlor.Manager
{
    public enum SdErrorCode
    {
        ComnAbnormal,
        TimeOut,
        ReadDiffOverFlow,
        DipAngleGauge,
        TargetNotFound,
        UnHandleAngleError,
        UnHandleTurningError,
        UnHandleGetSdError,
        UnHandleSetReflectorError
    }
}

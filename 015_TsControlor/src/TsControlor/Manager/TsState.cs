/*
 * Waiting on or answered by the instrument, connection state, or powered off.
 */
namespace TsControlor.Manager
{
    public enum TsState
    {
        WaitingForTsResponse,
        TsHasResponsed,
        CnnIsNormal,
        CnnIsAbnormal,
        PowerOff
    }
}

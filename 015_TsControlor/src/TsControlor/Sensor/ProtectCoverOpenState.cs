/*
 * Cover states: in motion, at rest, stuck, or not known.
 */
namespace TsControlor.Sensor
{
    public enum ProtectCoverOpenState
    {
        Opening,
        Closing,
        Opened,
        Closed,
        Stuck,
        UnKnow
    }
}

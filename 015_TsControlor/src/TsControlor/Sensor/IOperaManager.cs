/*
 * Offers two controls over a running operation: Stop and Pause.
 */
namespace TsControlor.Sensor
{
    public interface IOperaManager
    {
        void Stop();
        void Pause();
    }
}

using AlveTix.GalrerenComunication;

namespace TsControlor.Manager
{
    /// <summary>
    /// An instrument reached through the allavo service: its link is at the same time the command
    /// executor, so CMDSenderFactory hands it back as it is.
    /// </summary>
    public interface IAllavoTs : ISendReceiveController, ITsFunctionExecutor
    {
    }
}

using AlveTix.GalrerenComunication;

namespace TsControlor.BLL
{
    public interface IComSetController
    {
        /// <summary>
        /// These Parity and StopBits are the AlveTix.GalrerenComunication enums, not the
        /// System.IO.Ports ones.
        /// </summary>
        Parity Parity { get; set; }
        int BaudRate { get; set; }
        int DataBits { get; set; }
        StopBits StopBits { get; set; }
    }
}

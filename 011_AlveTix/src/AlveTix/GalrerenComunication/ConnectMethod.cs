using System.ComponentModel;
using AlveTix.OtherModel;

namespace AlveTix.GalrerenComunication
{
    public enum ConnectMethod
    {
        /// <summary>
        /// Each Description sits at the end of one line but applies to the member after it, so
        /// AllavoService carries "Unknown".
        /// </summary>
        [Description("Com")]
        COM, [Description("Tcp Server")]
        TcpServer, [Description("Bluetooth")]
        Bluetooth, [Description("Tcp Client")]
        TcpClient, [Description("Unknown")]
        AllavoService,
        [Description("CAN")]
        CAN
    };
}

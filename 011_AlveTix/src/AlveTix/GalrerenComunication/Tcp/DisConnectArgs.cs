/*
 * Event arguments for a disconnect; a handler sets CancelReConnect to true to ask that no
 * reconnect follows, and the client subclass adds nothing.
 */
namespace AlveTix.GalrerenComunication.Tcp
{
    public class DisConnectArgs
    {

        /// <summary>
        /// 关闭设备重连 
        /// </summary>
        public bool CancelReConnect { get; set; } = false;
    }

    public class DisConnectClientArgs : DisConnectArgs
    {
    }
}

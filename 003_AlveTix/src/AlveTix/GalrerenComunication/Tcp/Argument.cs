/*
 * Event arguments whose CancelReConnect flag lets a handler veto the listener restart or
 * idle-client disconnect that follows the event.
 */
namespace AlveTix.GalrerenComunication.Tcp
{
    /// <summary>
    /// 当远程客户端发生断线行为时引起的事件携带的数据
    /// </summary>
    public class DisConnectArgs
    {
        public bool CancelReConnect
        {
            get;
            set;
        } = false;
    }
    /// <summary>
    /// 客户端超时断开前引起的事件携带的数据
    /// </summary>
    public class DisConnectClientArgs : DisConnectArgs
    {
    }

}

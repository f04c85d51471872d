namespace TsControlor.Model
{
    /// <summary>
    /// How the instrument gets powered on; TsTunnel is 0 and so is the default.
    /// </summary>
    public enum PowerControlMode
    {
        /// <summary>
        /// 主机内置隧道开机
        /// </summary>
        TsTunnel = 0,
        /// <summary>
        /// SDK
        /// </summary>
        ApiSms,
        /// <summary>
        /// SMS模块
        /// </summary>
        ComSmsModem
    }
}

namespace FHttpUpLoad.AllaVoPlatform
{
    /// <summary>
    /// 星瑞达监测平台的用户参数，保存为base64字符串的用户数据
    /// </summary>
    public class AllaVoPlatformArgs
    {
        /// <summary>
        /// 平台上的项目码
        /// </summary>
        public string ProjectCode { get; set; }
    }
}

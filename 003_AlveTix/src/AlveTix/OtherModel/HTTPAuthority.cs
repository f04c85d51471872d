namespace AlveTix.OtherModel
{
/// <summary>
///HTTP授权设置
/// </summary>
    public class HttpAuthority
    {
        /// <summary>
        /// 访问类型，post or get
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 访问限制，time or count
        /// </summary>
        public string restrictType { get; set; }
        /// <summary>
        /// 时间日期
        /// </summary>
        public string date { get; set; }
        /// <summary>
        /// 访问次数
        /// </summary>
        public int times { get; set; }
        /// <summary>
        /// Extra data; its format is not defined here.
        /// </summary>
        public string attach { get; set; }
    }
}

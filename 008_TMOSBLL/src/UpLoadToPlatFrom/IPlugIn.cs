namespace TMOS_BLL.UpLoadToPlatFrom
{
    /// <summary>
    /// 插件
    /// </summary>
    public interface IPlugIn
    {

        /// <summary>
        /// 插件名字
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 初始化方法
        /// </summary>
        void Initial();

        /// <summary>
        /// 执行方法
        /// </summary>
        /// <returns></returns>
        bool Do();
    }
}

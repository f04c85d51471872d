namespace QuariLor.TraverseNet.Adjust
{
    using System.ComponentModel;
    /// <summary>
    /// 归心改化数据
    /// </summary>
    public interface ICenralCorrection
    {
        /// <summary>
        /// 测站名
        /// </summary>
        [Description("测站名")]
        string StationName { get; }

        /// <summary>
        /// 目标点名
        /// </summary>
        [Description("目标点名")]
        string POINT_NAME { get; }

        /// <summary>
        /// 归心到此目标
        /// </summary>
        [Description("归心到此目标")]
        string ToTarget { get; }
    }
}

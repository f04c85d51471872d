using QuataLor.Async;

namespace TsControlor.Manager
{
    /// <summary>
    /// 保持转动参数
    /// </summary>
    public class KeepTurnParam
    {
        /// <summary>
        /// 水平方向速度
        /// </summary>
        public int HorizontalSpeed { get; set; }

        /// <summary>
        /// 垂直方向速度
        /// </summary>
        public int VerticalSpeed { get; set; }

        /// <summary>
        /// 水平方向旋转方向
        /// </summary>
        public RotationDirection HRotDir { get; set; }

        /// <summary>
        /// 垂直方向旋转方向
        /// </summary>
        public RotationDirection VRotDir { get; set; }
    }

}

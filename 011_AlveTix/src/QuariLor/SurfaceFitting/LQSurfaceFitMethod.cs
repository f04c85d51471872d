using QuariLor.Extend;

namespace QuariLor.SurfaceFitting
{
    /// <summary>
    /// 拟合算法
    /// </summary>
    public enum LQSurfaceFitMethod
    {
        /// <summary>
        /// 依据曲面参数的个数，自动选择
        /// </summary>
        [LQSFDescription("根据参数个数自动选择", Name = "自动")]
        AUTO = 0,
        /// <summary>
        /// 平面
        /// </summary>
        [LQSFDescription("曲面方程：ax + by + cz + d = 0", Name = "平面拟合")]
        OnePower = 1,
        /// <summary>
        /// 二次曲面
        /// </summary>
        [LQSFDescription("曲面方程：ax + by + cx² + dy² + exy + f = z", Name = "二次曲面")]
        Square = 2,
        /// <summary>
        /// 三次曲面
        /// </summary>
        [LQSFDescription("曲面方程：ax + by + cx² + dy² + exy + fx³ + gy³ + hx²y + iy²x + j = z", Name = "三次曲面")]
        Triple = 3
    }
}

/*
 * Marker interface for surface fitters, plus a sphere whose residual is a point's signed distance
 * from its surface.
 */
namespace QuariLor.SurfaceFitting
{
    /// <summary>
    /// 可用于局部最小二乘曲面拟合（按样本数选用）的曲面拟合器
    /// </summary>
    public interface ILQSurfaceFitter : ISurfaceFitter
    {
    }

    /// <summary>
    /// 球参数
    /// </summary>
    public class BallParmeter
    {
        public XYZ Center { get; set; }

        public double Radius { get; set; }

        /// <summary>
        /// 点到球面的距离（球外为正）
        /// </summary>
        public double GetResidual(XYZ p)
        {
            // E.g. center at the origin, radius 2: (3,0,0) gives 1, and the center itself gives
            // -2.
            return p.DistanceTo(Center) - Radius;
        }
    }
}

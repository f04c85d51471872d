/*
 * A plain, mutable two-dimensional point that holds x and y coordinates as doubles.
 */
namespace QuariLor.TIN
{
    /// <summary>
    /// 2维的点对象。
    /// </summary>
    public class Point2d
    {
        public double x { get; set; }
        public double y { get; set; }
    }
}

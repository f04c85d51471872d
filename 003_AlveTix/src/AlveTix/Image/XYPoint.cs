/*
 * A heat-map point: X and Y in map coordinates, a name drawn beside it, and the Value fitted and
 * signed.
 */
using QuariLor;

namespace AlveTix.Image
{
    /// <summary>
    /// 拥有XY的点
    /// </summary>
    public class XYPoint : IXY
    {
        public long ID { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public string PointName { get; set; }

        /// <summary>
        /// 对应的值
        /// </summary>
        public double Value { get; set; }
    }
}

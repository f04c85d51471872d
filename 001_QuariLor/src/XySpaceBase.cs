/*
 * Holds an origin and two axis vectors that place planar XY coordinates into three-dimensional
 * space.
 */
using System.ComponentModel;

namespace QuariLor
{
    [Description("用于平面XY投影到三维空间的基")]
    public class XySpaceBase
    {
        [Description("X轴单位向量")]
        public Coordinate XAxisVectorBase { get; set; }
        [Description("Y轴单位向量")]
        public Coordinate YAxisVectorBase { get; set; }
        [Description("原点")]
        public Coordinate Origin { get; set; }
    }
}

using QuariLor.Geometry;
using QuariLor.RoadDesign;
using System.ComponentModel;
namespace QuariLor
{
    /// <summary>
    /// 直导线数据
    /// </summary>
    public class VectorLine
    {

        /// <summary>
        /// 自定义坐标系北方向方位起点N
        /// </summary>
        [Pro(DisplayName = "自定义坐标系北方向方位起点N")]
        public double BeginN { get; set; } = 0;

        /// <summary>
        /// 自定义坐标系北方向方位起点E
        /// </summary>
        [Pro(DisplayName = "自定义坐标系北方向方位起点E")]
        public double BeginE { get; set; } = 0;

        /// <summary>
        /// 自定义坐标系坐标终点北方向方位N
        /// </summary>
        [Pro(DisplayName = "自定义坐标系北方向方位终点N")]
        public double EndN { get; set; } = 0;

        /// <summary>
        /// 自定义坐标系坐标终点北方向方位E
        /// </summary>
        [Pro(DisplayName = "自定义坐标系北方向方位终点E")]
        public double EndE { get; set; } = 0;
    }
    /// <summary>
    /// 绝对断面
    /// </summary>
    public class BaseSection : VectorLine
    {

        /// <summary>
        /// 修正测点坐标
        /// </summary>
        /// <param name="coord"></param>
        /// <param name="st"></param>
        public void CorrectCoord(ICoordinate coord, ICoordinate st)
        {
            // Final coordinate = measured - station + base point, e.g. measured N 1050, station N
            // 1000, BaseN 20 gives N 70. Z is never changed.
            coord.N = (coord.N - st.N) + BaseN;
            coord.E = (coord.E - st.E) + BaseE;
        }
        /// <summary>
        /// 工作点坐标x，最终坐标 = 计算坐标 - 测站坐标 + 工作坐标，如果断面起终点坐标是绝对坐标，这个坐标必须不为(0,0)，除非测站绝对坐标为(0,0)
        /// </summary>
        [Description("工作点坐标x，最终坐标 = 计算坐标 - 测站坐标 + 工作坐标，如果断面起终点坐标是绝对坐标，这个坐标必须不为(0,0)，除非测站绝对坐标为(0,0)")]
        [Pro(DisplayName = "基点N")]
        public double BaseN { get; set; } = 0;        /// <summary>
                                                      /// 工作点坐标y，最终坐标 = 计算坐标 - 测站坐标 + 工作坐标，如果断面起终点坐标是绝对坐标，这个坐标必须不为(0,0)，除非测站绝对坐标为(0,0)
                                                      /// </summary>
        [Description("工作点坐标y，最终坐标 = 计算坐标 - 测站坐标 + 工作坐标，如果断面起终点坐标是绝对坐标，这个坐标必须不为(0,0)，除非测站绝对坐标为(0,0)")]
        [Pro(DisplayName = "基点E")]
        public double BaseE { get; set; } = 0;
    }
}

/*
 * Holds a section centre circle result: an availability flag, a centre, a vector and a radius R,
 * which start out unavailable and zero.
 */
namespace TMOS_BLL.DataBrowseBLL.TunnelAnalysis
{
    public class SectionCenterCircleResult
    {
        public bool IsAvailable { get; set; } = false;

        /// <summary>
        /// 圆心坐标,x,y,z参数可用
        /// <para> X作为断面中心点纬度（通常向左为正），Y为左右水平方向（通常向左为负，向右为正），Z为高程（通常向上为负）</para>
        /// </summary>
        public QuariLor.Coordinate Center { get; } = new QuariLor.Coordinate();

        /// <summary>
        /// XYZ分量为 v[0]，v[1]，v[2],w 分量为 0
        /// </summary>
        public QuariLor.Coordinate Vector { get; } = new QuariLor.Coordinate();

        public double R { get; set; } = 0;
    }

}

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 提供描述误差椭圆的各种要素
    /// </summary>
    public interface IErrorEllipse
    {

        /// <summary>
        /// 长半轴E
        /// </summary>
        double EllipseE { get; set; }

        /// <summary>
        /// 短半轴F
        /// </summary>
        double EllipseF { get; set; }

        /// <summary>
        /// 长轴方位角
        /// </summary>
        double EllipseAzimuth { get; set; }
    }
}

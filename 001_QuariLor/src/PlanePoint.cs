namespace QuariLor
{
    /// <summary>
    /// 平面点对象
    /// </summary>
    public class PlanePoint
    {
        /// <summary>
        /// 测量点数据
        /// </summary>
        public ICoordinate PointData { get;set;}

        /// <summary>
        /// 测量点的点名
        /// </summary>
        public string POINT_NAME => (PointData as QuariLor.TraverseNet.Adjust.ICoordinatePoint)?.POINT_NAME;

        /// <summary>
        /// 点到平面距离
        /// </summary>
        public double Dis { get;set;}

        /// <summary>
        /// 点到平面的投影
        /// </summary>
        public Coordinate PlaneProjection { get;set;}

        /// <summary>
        /// 投影到轴线剖面的坐标
        /// </summary>
        public Coordinate SectionProjection { get; set; }
    }
}

namespace TsControlor.BLL.TsGpsBaseLineAdjustor
{
    /// <summary>
    /// Gps基线向量
    /// </summary>
   public class GpsBaseLineData
    {
        /// <summary>
        /// 起点
        /// </summary>
        public string Point1 { get; set; }
        /// <summary>
        /// 终点
        /// </summary>
        public string Point2 { get; set; }
        /// <summary>
        /// Components of the vector from Point1 to Point2, by point name.
        /// </summary>
        public double dX { get; set; }
        public double dY { get; set; }
        public double dZ { get; set; }

    }
}

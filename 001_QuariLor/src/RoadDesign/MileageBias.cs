namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 里程和偏距
    /// </summary>
    public class MileageBias
    {
        /// <summary>
        /// 里程
        /// </summary>
        public double Mileage { get; set; }

        /// <summary>
        /// 偏距
        /// </summary>
        public double Bias { get; set; }
    }
}

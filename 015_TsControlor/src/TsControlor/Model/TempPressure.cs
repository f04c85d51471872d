namespace TsControlor.Model
{
    /// <summary>
    /// Weather values for distance correction; the defaults apply when nothing is measured.
    /// </summary>
    public class TempPressure
    {
        /// <summary>
        /// 温度 单位，℃，默认值20
        /// </summary>
        public double Temperature { get; set; } = 20;
        /// <summary>
        /// 气压 hpa，单位毫巴，默认值为标准大气压
        /// </summary>
        public double Pressure { get; set; } = 1013.25;
        /// <summary>
        /// 湿度
        /// </summary>
        public double Humidity { get; set; } = 0;
    }
}

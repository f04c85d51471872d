using TsControl.Manager.TempPressureProvider;

namespace TsControlor
{
    /// <summary>
    /// 气象站通道信息
    /// </summary>
    public class BaseTempPressureProviderInfo : BaseSensorReadingSetting
    {
        /// <summary>
        /// 服务器端IP
        /// </summary>
        public string SeverIp { get; set; } = string.Empty;

        /// <summary>
        /// 服务器端端口
        /// </summary>
        public int SeverPort { get; set; } = 0;

        /// <summary>
        /// 最大温度均值误差
        /// </summary>
        public double MaxTempMeanError { get; set; } = 1;
        /// <summary>
        /// 最大气压均值误差
        /// </summary>
        public double MaxPressMeanError { get; set; } = 10;
        /// <summary>
        /// 最大湿度均值误差
        /// </summary>
        public double MaxHumidityMeanError { get; set; } = 10;


        /// <summary>
        /// 最大温度
        /// </summary>
        public double MaxTemp { get; set; } = 60;
        /// <summary>
        /// 最小温度
        /// </summary>
        public double MinTemp { get; set; } = -40;
        /// <summary>
        ///  最大气压
        /// </summary>
        public double MaxPress { get; set; } = 1050;
        /// <summary>
        /// 最小气压
        /// </summary>
        public double MinPress { get; set; } = 1000;
        /// <summary>
        /// 最大湿度%
        /// </summary>
        public double MaxHumidity { get; set; } = 100;
        /// <summary>
        /// 最小湿度%
        /// </summary>
        public double MinHumidity { get; set; } = 0;
    }
}

namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 与测站相关的属性
    /// </summary>
    public interface IStInfo : IBaseStData, ICoordinate, INE, IErrorEllipse
    {
        /// <summary>
        /// 测站名
        /// </summary>
        string STATION_NAME { get; set; }

        /// <summary>
        /// 位置参数N方向的中误差
        /// </summary>
        double AccN { get; set; }

        /// <summary>
        /// 位置参数E方向的中误差
        /// </summary>
        double AccE { get; set; }

        /// <summary>
        /// 位置参数Z方向的中误差
        /// </summary>
        double AccZ { get; set; }

        /// <summary>
        /// 二维的中误差，AccE和AccN的合成
        /// </summary>
        double AccNE { get; set; }

        /// <summary>
        /// 测站平差后坐标X
        /// </summary>
        double Xn { get; set; }

        /// <summary>
        /// 测站平差后坐标Y
        /// </summary>
        double Xe { get; set; }

        /// <summary>
        /// 测站平差后坐标Z
        /// </summary>
        double Xz { get; set; }

        /// <summary>
        /// //高程的方向观测权倒数
        /// </summary>
        double HarPar { get; set; }

        /// <summary>
        /// 高程值与理论值的差值
        /// </summary>
        double VZo { get; set; }
    }
}

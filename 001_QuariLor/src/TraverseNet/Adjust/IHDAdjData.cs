namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 平距（改化值都是基于）
    /// </summary>
    public interface IHDAdjData
    {

        /// <summary>
        ///  推估值（水平长度）
        /// </summary>
        double HDApproximate { get; set; }

        /// <summary>
        /// 改正数
        /// </summary>
        double HDResidual { get; set; }

        /// <summary>
        /// 平距权倒数
        /// </summary>
        double Vhd { get; set; }

        /// <summary>
        /// 平均平距，必须参与计算的平距，如果多余也可以，点名|平距
        /// </summary>
        double AvgHD { get; set; }

        /// <summary>
        /// 原始平距，未经过任何改化的数值
        /// </summary>
        double OrglHD { get; }
    }


}

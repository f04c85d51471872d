namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 垂直方向近似值改正
    /// </summary>
    public interface IVDAdjData
    {
        /// <summary>
        /// 平均垂直角，参与计算的平均垂直角
        /// </summary>
        double AvgVD { get; set; }

        /// <summary>
        /// 平均天顶距（包含经过改化的各个参数，比如指标差，等等）
        /// </summary>
        double dAvgVar { get; set; }


        /// <summary>
        /// 垂直角推算近似值
        /// </summary>
        double VDApproximate { get; set; }

        /// <summary>
        /// 垂直角改正数
        /// </summary>
        double VDResidual { get; set; }

        /// <summary>
        /// 垂直角的权
        /// </summary>
        double Vvd { get; set; }

        /// <summary>
        /// 目标高
        /// </summary>
        double TargetHeight { get; set; }

        /// <summary>
        /// 地球曲率和大气折光改正
        /// </summary>
        double CurvatureReftCorrection { get; set; }

        /// <summary>
        /// 原始的垂直值数据，原始垂直角观测值，比如度分秒格式
        /// </summary>
        double OrglVD { get; }

    }
}

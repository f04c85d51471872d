namespace QuariLor.TraverseNet.Adjust
{
    /// <summary>
    /// 和数据改正相关的
    /// </summary>
    public interface IHarAdjData
    {
        /// <summary>
        /// 参与计算的方向值
        /// </summary>
        double dAvgHar { get; set; }

        /// <summary>
        /// 测站视向值近似值  单位秒
        /// </summary>
        double AzimuthApproximate { get; set; }

        /// <summary>
        /// 方向改正数：精确到1秒，秒单位
        /// </summary>
        double HarResidual { get; set; }

        /// <summary>
        /// 方向值的权倒数
        /// </summary>
        double HarPar { get; set; }

        /// <summary>
        /// 方向观测的权倒数
        /// </summary>
        double Vhar { get; set; }

        /// <summary>
        /// 调整角度（平衡角度）,或者说调整角度，平差后的角度减去调整角度就是需要的零方向角度
        /// </summary>
        double AdjustAngle { get; set; }

        /// <summary>
        /// 全组合的时候0方向的平均值
        /// </summary>
        double dAvgZeroAng { get; set; }

        /// <summary>
        /// 是否为已知边方向
        /// </summary>
        bool IsKnowEdge { get; set; }
    }
}

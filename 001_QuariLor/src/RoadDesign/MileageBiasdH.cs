namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 里程 偏距 偏高
    /// </summary>
    public class MileageBiasdH : MileageBias
    {
        //
        // Summary:
        //     构造
        public MileageBiasdH()
        {
        }

        //
        // Summary:
        //     构造
        public MileageBiasdH(MileageBias mileageBias, double dh, double tangentAzimuth)
        {
            // Copies only the two values; later changes to mileageBias are not reflected.
            Mileage = mileageBias.Mileage;
            Bias = mileageBias.Bias;
            dH = dh;
            TangentAzimuth = tangentAzimuth;
        }

        /// <summary>
        /// 高差
        /// </summary>
        public double dH { get; set; }

        /// <summary>
        /// 切线方向角度
        /// </summary>
        public double TangentAzimuth { get; set; }
    }
}

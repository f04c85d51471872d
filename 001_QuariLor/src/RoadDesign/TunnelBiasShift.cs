namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 隧道偏位修正
    /// </summary>
    public class TunnelBiasShift : BaseTunnelShift
    {
        /// <summary>
        /// 属性数量
        /// </summary>
        public const int PropertiesCount = 5;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="pros"></param>
        public TunnelBiasShift(double[] pros) : base(pros)
        {
        }

        #region 属性

        /// <summary>
        /// 偏距
        /// </summary>
        public double Bias { get; set; }

        #endregion

        /// <summary>
        /// 索引器
        /// </summary>
        /// <remarks>
        /// 索引器目的为：降低 基于字符串 数值对象属性设置的 反射次数</remarks>
        public override double this[int index]
        {
            get
            {
                // Slot 0 holds the offset; slots 1 to 4 come from the base, giving the five file
                // columns.
                if (index == 0)
                {
                    return Bias;
                }

                return base[index];
            }
            set
            {
                if (index == 0)
                {
                    Bias = value;
                }
                else
                {
                    base[index] = value;
                }
            }
        }
    }
}

namespace QuariLor.RoadDesign
{
    /// <summary>
    ///隧道高度修正
    /// </summary>
    public class TunnelHShift : BaseTunnelShift
    {
        /// <summary>
        /// 属性数量
        /// </summary>
        public const int PropertiesCount = 5;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="pros"></param>
        public TunnelHShift(double[] pros) : base(pros)
        {
        }

        /// <summary>
        /// 高修
        /// </summary>
        public double H { get; set; }

        /// <summary>
        /// 索引器
        /// </summary>
        /// <remarks>
        /// 索引器目的为：降低 基于字符串 数值对象属性设置的 反射次数</remarks>
        public override double this[int index]
        {
            get
            {
                // Slot 0 holds the height correction; slots 1 to 4 come from the base, giving the
                // five file columns.
                if (index == 0)
                {
                    return this.H;
                }

                return base[index];
            }
            set
            {
                if (index == 0)
                {
                    this.H = value;
                }
                else
                {
                    base[index] = value;
                }
            }
        }
    }
}

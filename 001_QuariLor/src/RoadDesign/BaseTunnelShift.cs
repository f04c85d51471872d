/*
 * Base for the tunnel correction bands. It holds the front and rear transition lengths and exposes
 * them, together with the inherited start and end mileage, as indexer slots 1 to 4. The
 * constructor writes array value k into slot k, so a derived class's slot 0 is filled through its
 * own override.
 */
namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 隧道修正基础元素
    /// </summary>
    public abstract class BaseTunnelShift : BaseLineElement
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="properties"></param>
        public BaseTunnelShift(double[] properties)
        {
            // this[i] is virtual, so the derived override runs here before the derived constructor
            // body. Indexes that no override handles are ignored by the setter.
            for (int i = 0; i < properties.Length; i++)
            {
                this[i] = properties[i];
            }
        }

        #region 属性

        /// <summary>
        /// 前缓和段长度
        /// </summary>
        public double FrontTransLenght { get; set; }

        /// <summary>
        /// 后缓和段长度
        /// </summary>
        public double AfterTransLenght { get; set; }

        #endregion

        /// <summary>
        /// 索引器
        /// </summary>
        /// <remarks>
        /// 索引器目的为：降低 基于字符串 数值对象属性设置的 反射次数</remarks>
        public virtual double this[int index]
        {
            // Any other slot, including 0 at this level, reads as 0.
            get
            {
                switch (index)
                {
                    case 1: return FrontTransLenght;
                    case 2: return AfterTransLenght;
                    case 3: return StartMileage;
                    case 4: return EndMileage;
                    default: return 0;
                }
            }
            set
            {
                switch (index)
                {
                    case 1: FrontTransLenght = value; break;
                    case 2: AfterTransLenght = value; break;
                    case 3: StartMileage = value; break;
                    case 4: EndMileage = value; break;
                }
            }
        }
    }
}


/*
 * A superelevation band that turns a mileage and a lateral offset into a height correction. The
 * constructor fills seven indexer slots: slope, front and rear transition lengths, start and end
 * mileage, standard width and turn direction. getHCorrection reads them back through the same
 * indexer, so the slot numbering ties the file layout to the calculation. Between the transitions,
 * slope times offset is returned. Inside a transition the slope is scaled linearly, divided by the
 * standard width and multiplied by the direction number.
 */
namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 超高修正带
    /// </summary>
    public class SuperelevationCorrection : BaseVerCorrection
    {
        /// <summary>
        /// 属性数量
        /// </summary>
        public const int PropertiesCount = 7;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="properties"></param>
        public SuperelevationCorrection(double[] properties)
        {
            // The setter ignores indexes outside 0 to 6, so extra array values are dropped. A
            // shorter array leaves the remaining properties at their defaults.
            for (int i = 0; i < properties.Length; i++)
            {
                this[i] = properties[i];
            }
        }

        #region 属性

        /// <summary>
        /// 横坡
        /// </summary>
        public double Superelevation { get; set; }

        /// <summary>
        /// 前缓和段长度 单位m
        /// </summary>
        public double FrontTranLenght { get; set; }

        /// <summary>
        /// 后缓和段长度 单位m
        /// </summary>
        public double AfterTranLenght { get; set; }

        /// <summary>
        /// 设计标准横断面宽度
        /// </summary>
        public double StandardWidth { get; set; }

        /// <summary>
        /// 转角方向
        /// </summary>
        public TurnDirection TurnDirection { get; set; }

        #endregion

        #region 方法

        /// <summary>
        /// 索引器
        /// </summary>
        /// <remarks>索引器目的为：降低 基于字符串 数值对象属性设置的 反射次数</remarks>
        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return Superelevation;
                    case 1: return FrontTranLenght;
                    case 2: return AfterTranLenght;
                    case 3: return StartMileage;
                    case 4: return EndMileage;
                    case 5: return StandardWidth;
                    case 6: return TurnDirection.ToNum();
                    default: return 0;
                }
            }
            set
            {
                switch (index)
                {
                    case 0: Superelevation = value; break;
                    case 1: FrontTranLenght = value; break;
                    case 2: AfterTranLenght = value; break;
                    case 3: StartMileage = value; break;
                    case 4: EndMileage = value; break;
                    case 5: StandardWidth = value; break;
                    // Slot 6 is stored as a direction via ToLRDirection and read back as a number
                    // via ToNum.
                    case 6: TurnDirection = value.ToLRDirection(); break;
                }
            }
        }

        /// <summary>
        /// 计算高度修正值
        /// </summary>
        /// <param name="mileage"></param>
        /// <param name="bias"></param>
        /// <returns>null：不在该修正带内</returns>
        protected override double? getHCorrection(double mileage, double bias)
        {
            double hCorrection = 0;
            double range = 1;
            double frontValue = 1;
            double standardHeight = 0; //标准横宽对应的 横坡
            int turnD = 0; //转角方向

            // A negative mileage is mirrored to positive before distances from the band ends are
            // measured.
            if (mileage < 0)
            {
                mileage = -mileage;
                turnD = 1;
            }

            var t_SE = this;

            // These are the distances past the band start and still to go before the band end. For
            // example, a band from 100 to 300 at mileage 110 gives 10 and 190.
            var frontMileage = mileage - t_SE[3];
            var afterMileage = t_SE[4] - mileage;

            standardHeight = t_SE[0];

            // Inside the front transition the slope is scaled by frontMileage divided by the
            // transition length in slot 1.
            if (frontMileage < t_SE[1])
            {
                // Inside a transition the slope is also divided by the standard width and
                // multiplied by the turn-direction number. Outside both transitions, range and
                // frontValue stay 1 and only the slope applies.
                range = t_SE[5];
                frontValue = t_SE[6];
                standardHeight = t_SE[0] * frontMileage / t_SE[1];
            }

            // This test comes after the front one, so where both transitions overlap, the rear one
            // sets the result.
            if (afterMileage < t_SE[2])
            {
                range = t_SE[5];
                frontValue = t_SE[6];
                standardHeight = t_SE[0] * afterMileage / t_SE[2];
            }

            // Worked example: slope 0.04, front length 20, start 100 and mileage 110 give 0.04 *
            // 10 / 20 = 0.02. With width 10 this becomes 0.002 times the direction number, and an
            // offset of 5 gives 0.01 times that number.
            double gether = standardHeight / range * frontValue;

            hCorrection = gether * bias;

            return hCorrection;
        }

        /// <summary>
        /// 计算高度修正值
        /// </summary>
        /// <param name="mileage"></param>
        /// <param name="bias"></param>
        /// <returns>null：不在该修正带内</returns>
        protected double? getHCorrection_(double mileage, double bias)
        {
            double hCorrection = 0;
            var t_SE = this;
            double sdbzhkd = 1;
            double zhlbz = 1;
            double hengpo = 0;

            var m = mileage;
            var qianhuanmileage = m - t_SE[3];
            var houhuanmileage = t_SE[4] - m;
            hengpo = t_SE[0];
            if (qianhuanmileage < t_SE[1])
            {
                sdbzhkd = t_SE[5];
                zhlbz = t_SE[6];
                hengpo = t_SE[0] * qianhuanmileage / t_SE[3];
            }
            if (houhuanmileage < t_SE[2])
            {
                sdbzhkd = t_SE[5];
                zhlbz = t_SE[6];
                hengpo = t_SE[0] * (1 - (houhuanmileage / t_SE[3]));
            }
            var gether = hengpo / sdbzhkd * zhlbz;
            hCorrection = gether * bias;
            return hCorrection;
        }

        #endregion
    }
}

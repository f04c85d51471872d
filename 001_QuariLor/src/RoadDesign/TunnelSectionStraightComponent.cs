/*
 * A straight-walled tunnel section part. It adds left wall length A, right wall length B and crown
 * width C as indexer slots 5 to 7 on top of the base component's slots. It hands both the
 * in-section test and the deviation calculation to RoadDesignAPI, passing itself.
 */
namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 直线断面组成
    /// </summary>
    public class TunnelSectionStraightComponent : BaseTunnelSectionComponent
    {
        #region 方法

        /// <summary>
        /// 获取断面组成参数
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override double this[int index]
        {
            get
            {
                // Reading slot 0 always gives 0 here, while writing slot 0 still goes to the base
                // setter.
                if (index == 0)
                {
                    return 0;
                }

                // Slots 1 to 4 come from the base component. Indexes above 7 read as 0 and are
                // ignored on write.
                if (index < 5)
                {
                    return base[index];
                }
                else
                {
                    switch (index)
                    {
                        case 5: return A;
                        case 6: return B;
                        case 7: return C;
                        default: return 0;
                    }
                }
            }

            set
            {
                if (index < 5)
                {
                    base[index] = value;
                }
                else
                {
                    switch (index)
                    {
                        case 5: A = value; break;
                        case 6: B = value; break;
                        case 7: C = value; break;
                    }
                }
            }
        }

        /// <summary>
        /// 判断Y位置是否在断面内
        /// </summary>
        /// <param name="y"></param>
        /// <param name="h"></param>
        /// <returns></returns>
        public override bool IsCoordInSection(double y, double h)
        {
            // Tests whether a cross-section coordinate, given as lateral position y and height h,
            // falls inside this section.
            return RoadDesignAPI.isCoordInSection(this, y, h);
        }

        /// <summary>
        /// 获取拱顶 全断面和弓形 偏差
        /// </summary>
        /// <param name="y"></param>
        /// <param name="h"></param>
        /// <returns></returns>
        public override TunnelSectionDiff GetTurnSectionDiff(double y, double h)
        {
            // Returns the deviation between a measured y, h and this section as a
            // TunnelSectionDiff.
            return RoadDesignAPI.getTurnSectionDiff(this, y, h);
        }

        /// <summary>
        /// 左侧墙长度
        /// </summary>
        public double A { get; set; }

        /// <summary>
        /// 右侧墙长度
        /// </summary>
        public double B { get; set; }

        /// <summary>
        /// 拱顶部分 F宽度
        /// </summary>
        public double C { get; set; }

        #endregion
    }
}

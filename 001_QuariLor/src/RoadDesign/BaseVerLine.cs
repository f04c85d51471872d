namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 垂直平面基本元素模型
    /// </summary>
    public abstract class BaseVerLine : BaseLineElement
    {
        #region 属性

        /// <summary>
        /// 起始点高度结果
        /// </summary>
        public double StartPointZ { get; set; }

        #endregion

        #region 方法

        /// <summary>
        /// 索引器
        /// </summary>
        /// <remarks>
        /// 索引器目的为：降低 基于字符串 数值对象属性设置的 反射次数</remarks>
        public virtual double this[int index]
        {
            get
            {
                // Indices 1 to 3 are shared with subclasses, which add their own from 4 up; any
                // other index reads as 0.
                switch (index)
                {
                    case 1: return this.StartMileage;
                    case 2: return this.EndMileage;
                    case 3: return this.StartPointZ;
                    default: return 0;
                }
            }
        }

        /// <summary>
        /// 获取当前里程对应的H值
        /// </summary>
        /// <param name="mileage">根据路线方向判断，有正负之分</param>
        /// <returns></returns>
        public abstract double? GetH(double mileage);

        #endregion
    }
}

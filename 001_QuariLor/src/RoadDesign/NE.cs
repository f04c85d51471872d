namespace QuariLor.RoadDesign
{
    /// <summary>
    /// N向，E向
    /// </summary>
    public class NE
    {
        #region 构造

        /// <summary>
        /// 默认构造
        /// </summary>
        public NE()
        {
        }

        /// <summary>
        /// 参数构造
        /// </summary>
        public NE(double n, double e)
        {
            // X and Y below alias N and E, so X is the north and Y the east component.
            N = n;
            E = e;
        }

        #endregion

        #region 属性

        /// <summary>
        /// N向
        /// </summary>
        public double N { get; set; }

        /// <summary>
        /// E向
        /// </summary>
        public double E { get; set; }

        /// <summary>
        /// X
        /// </summary>
        public double X { get => N; set => N = value; }

        /// <summary>
        /// Y
        /// </summary>
        public double Y { get => E; set => E = value; }

        #endregion
    }
}

namespace QuariLor.SurfaceFitting
{
    /// <summary>
    /// 升高模型里一个点的信息
    /// </summary>
    public class ElvaData
    {
        private double orglX;
        private double orglY;

        public ElvaData()
        {

        }

        public ElvaData(ICoordinate Point)
        {
            // N is stored as X and E as Y, so the model's X axis is the north component of the
            // source point.
            OrglX = Point.N;
            OrglY = Point.E;
            Zgh = Point.Z;
        }

        /// <summary>
        /// 计算使用的X
        /// </summary>
        public double OrglX
        {
            get { return orglX; }
            // Setting the original X also resets the reduced X; assign X after OrglX if a reduced
            // value must survive.
            set { orglX = value; X = value; }
        }
        /// <summary>
        /// 计算使用的Y
        /// </summary>
        public double OrglY
        {
            get { return orglY; }
            // Setting the original Y also resets the reduced Y, so order of assignment matters as
            // with OrglX.
            set { orglY = value; Y = value; }
        }
        /// <summary>
        /// 归算后的X
        /// </summary>
        public double X { get; set; }
        /// <summary>
        /// 归算后的Y
        /// </summary>
        public double Y { get; set; }
        /// <summary>
        /// 本点的高程异常值
        /// </summary>
        public double Zgh { get; set; }
        /// <summary>
        /// 参考的基准物的高程异常值
        /// </summary>
        public double Znh { get; set; }
        /// <summary>
        /// 本次模型计算出来的高程异常值
        /// </summary>
        public double CalHeightAnomaly { get; set; }

        /// <summary>
        /// 期望的高程异常值
        /// </summary>
        public double KnownHeightAnomaly { get { return Zgh - Znh; } }

        /// <summary>
        /// 计算的精度
        /// </summary>
        public double Accuracy { get { return this.KnownHeightAnomaly - this.CalHeightAnomaly; } }

        public ICoordinate Tag { get; set; }
    }
}

/*
 * Holds one row of a manually entered grade design table (start mileage, start elevation and curve
 * radius), readable and writable by index so rows can be filled from a double array.
 */
namespace QuariLor.RoadDesign {
    /// <summary>
    ///  原始数据，手动输入坡度设计竖曲表
    /// </summary>
    public class VerRawDesignElement {
        //3 属性数量
        public const int PropertiesCount = 3;
        public VerRawDesignElement() { }
        /// <summary>
        /// Copies by index over the whole array; elements past index 2 are ignored by the setter,
        /// and a shorter array leaves the rest at 0.
        /// </summary>
        public VerRawDesignElement(double[] properties) {
            for (int i = 0; i < properties.Length; i++) {
                this[i] = properties[i];
            }
        }
        /// <summary>
        /// 起点里程
        /// </summary>
        public double StartMileage { get; set; }
        /// <summary>
        /// 起点高程
        /// </summary>
        public double StartPointZ { get; set; }
        /// <summary>
        /// 曲线半径
        /// </summary>
        public double Radius { get; set; }
        /// <summary>
        /// 获取和设置某项数据
        /// 0~2 下标依次为以上 3个属性
        /// </summary>
        /// <param name="index">下标</param>
        /// <returns></returns>
        public double this[int index] {
            get {
                switch (index) {
                    case 0: return this.StartMileage;
                    case 1: return this.StartPointZ;
                    case 2: return this.Radius;
                }
                // Indexes outside 0–2 read as 0.
                return 0;
            }
            set {
                switch (index) {
                    case 0: this.StartMileage = value; break;
                    case 1: this.StartPointZ = value; break;
                    case 2: this.Radius = value; break;

                }
            }
        }
    }
}

/*
 * Holds one row of a tunnel section design, a straight or curved piece of the alignment, and reads
 * or writes its five values by position, so a CSV row of numbers can fill the object column by
 * column.
 */
namespace QuariLor.RoadDesign
{
    /// <summary>
    /// 一个隧道设计要素，其中一行，表示线形中的直线或者曲线
    /// </summary>
    public class TunnelSectionDesignElement
    {
        public double Bias { get; set; }
        public double dH { get; set; }
        public double Radius { get; set; }
        public double TurnAngle { get; set; }

        public TunnelSectionLineType LineType { get; set; }

        /// <summary>
        /// 索引里的顺序就是CSV文件中一行的顺序
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public double this[int index]
        {
            get
            {
                // Indexes 0 to 4 follow the column order; any other index reads as 0, and the
                // setter below ignores it.
                switch (index)
                {
                    case 0: return this.Bias;
                    case 1: return this.dH;
                    case 2: return this.Radius;
                    case 3: return this.TurnAngle;
                    // The line type is kept as an enum but travels as a number, so it is converted
                    // both ways through EnumProperties.
                    case 4: return EnumProperties.ToNum(this.LineType);
                }
                return 0;
            }

            set
            {
                switch (index)
                {
                    case 0: this.Bias = value;
                        break;
                    case 1: this.dH = value;
                        break;
                    case 2: this.Radius = value;
                        break;
                    case 3: this.TurnAngle = value;
                        break;
                    case 4: this.LineType = EnumProperties.ToTunnelSectionLineType(value);
                        break;
                }
            }
        }

        /// <summary>
        /// 用一个双精浮点数组构造
        /// </summary>
        /// <param name="properties"></param>
        public TunnelSectionDesignElement(double[] properties)
        {
            // For {100, 2.5, 500, 30, 1} the five properties get those values in order; entries
            // past index 4 are dropped, and a shorter array leaves the remaining properties at
            // their defaults.
            for (int i = 0; i < properties.Length; i++)
            {
                this[i] = properties[i];
            }
        }
    }
}

/*
 * Stores one alignment point or design intersection point as nine numbers addressed by index,
 * built from an 8- or 9-value array and printed back in index order. Index 0 is a sequence number
 * kept as a double; indexes 1–8 follow the declared property order.
 */
using System;
using System.Linq;

namespace QuariLor.RoadDesign {
    /// <summary>
    /// 线型构成点  或 设计交点
    /// </summary>
    public class PointElement {
        //9 属性数量
        public const int PropertiesCount = 9;

        #region 属性
        //序号
        public double Index { get; set; }
        /// <summary>
        /// 起点里程
        /// </summary>
        public double StartMileage { get; set; }//（1） 
        /// <summary>
        /// 起点X
        /// </summary>
        public double StartPointX { get; set; }//（2）
        /// <summary>
        /// 起点Y
        /// </summary>
        public double StartPointY { get; set; }//(3)
        /// <summary>
        /// 第一缓和曲线长
        /// </summary>
        public double FstTransCurveLen { get; set; }//（4）
        /// <summary>
        /// 圆曲线半径
        /// </summary>
        public double Radius { get; set; }//（5）
        /// <summary>
        /// 第二缓和曲线长
        /// </summary>
        public double SecTransCurveLen { get; set; }//（6）
        /// <summary>
        ///  第一超高渐变率
        /// </summary>
        public double FstTransCurveRadius { get; set; }//（7）
        /// <summary>
        /// 第二超高渐变率
        /// </summary>
        public double SecTransCurveRadius { get; set; }//（8）

        #endregion
        /// <summary>
        /// 获取和设置某项数据
        /// </summary>
        /// <param name="index">下标</param>
        /// <returns></returns>
        public double this[int index] {
            get {
                switch (index) {
                    case 0: return this.Index;
                    case 1: return this.StartMileage;
                    case 2: return this.StartPointX;
                    case 3: return this.StartPointY;
                    case 4: return this.FstTransCurveLen;
                    case 5: return this.Radius;
                    case 6: return this.SecTransCurveLen;
                    case 7: return this.FstTransCurveRadius;
                    case 8: return this.SecTransCurveRadius;
                }
                // Indexes outside 0–8 read as 0, and writes to them are ignored.
                return 0;
            }
            set {
                switch (index) {
                    case 0: this.Index = value; break;
                    case 1: this.StartMileage = value; break;
                    case 2: this.StartPointX = value; break;
                    case 3: this.StartPointY = value; break;
                    case 4: this.FstTransCurveLen = value; break;
                    case 5: this.Radius = value; break;
                    case 6: this.SecTransCurveLen = value; break;
                    case 7: this.FstTransCurveRadius = value; break;
                    case 8: this.SecTransCurveRadius = value; break;
                }
            }
        }
        /// <summary>
        /// Prints the nine values to six decimals, two spaces apart, so the output has nine columns
        /// even when the element was built from eight values.
        /// </summary>
        public override string ToString() {
            return string.Join("  ", new string[] { 
                this[0].ToString("F6"), 
                this[1].ToString("F6"), 
                this[2].ToString("F6") ,
                this[3].ToString("F6") ,
                this[4].ToString("F6") ,
                this[5].ToString("F6") ,
                this[6].ToString("F6") ,
                this[7].ToString("F6") ,
                this[8].ToString("F6") 
            });
        }
        public PointElement() { }
        public PointElement(double[] properties) {
            // An 8-value array is taken as lacking StartMileage: element 0 goes to Index and
            // elements 1–7 shift to indexes 2–8, so StartMileage stays 0. For example, [3, x, y,
            // L1, R, L2, p1, p2] sets Index to 3 and StartPointX to x.
            if (properties.Length == 8) {
                this[0] = properties[0];
                // j runs one ahead of i so that index 1 is skipped.
                int j = 2;
                for (int i = 1; i < properties.Length; i++)
                    this[j++] = properties[i];

            } else {
                // Any other length reads exactly nine elements: a shorter array throws
                // IndexOutOfRangeException, and extra elements are ignored.
                for (int i = 0; i < PointElement.PropertiesCount; i++)
                    this[i] = properties[i];
            }
        }
    }
}

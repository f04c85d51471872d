/*
 * Holds one vertical alignment element, either a straight grade or a vertical curve, as eight
 * numbers addressed by index, and converts itself into a VerStraightLine or VerCurveLine. End
 * mileage and length are stored in paired fields that each setter keeps consistent with
 * StartMileage. Filling the indexer from an array in index order therefore sets StartMileage
 * before EndMileage, which is what the length calculation needs.
 */
using System.Linq;

namespace QuariLor.RoadDesign {
    /// <summary>
    ///  竖曲线设计
    /// </summary>
    public class VerDesignElement {

        #region 属性
        /// <summary>
        /// Backing fields for EndMileage and Lenght; each setter updates both, measured from the
        /// StartMileage current at that moment.
        /// </summary>
        private double endMileage;
        private double lenght;
        /// <summary>
        /// 获取和设置某项数据
        /// 约定：index=0 枚举 
        /// 0~7 下标依次为以下 8个属性
        /// </summary>
        /// <param name="index">下标</param>
        /// <returns></returns>
        public double this[int index] {
            get {

                switch (index) {
                    case 0: return EnumProperties.ToNum(this.VerLineType);
                    case 1: return this.StartMileage  ;
                    case 2: return this.EndMileage;
                    case 3: return this.StartPointZ;
                    case 4: return this.Radius;
                    case 5: return this.FrontSlope;
                    case 6: return this.AfterSlope;
                    case 7: return this.TangentLength;
                    

                }
                // Indexes outside 0–7 read as 0. Lenght has no index of its own and follows from
                // indexes 1 and 2.
                return 0;
            }
            set {
                switch (index) {
                    // Index 0 decodes the number to a VerLineType; writes to indexes outside 0–7
                    // are ignored.
                    case 0: this.VerLineType = EnumProperties.ToVerLineType(value); break;
                    case 1: this.StartMileage = value; break;
                    case 2: this.EndMileage = value; break;
                    case 3: this.StartPointZ = value; break;
                    case 4: this.Radius = value; break;
                    case 5: this.FrontSlope = value; break;
                    case 6: this.AfterSlope = value; break;
                    case 7: this.TangentLength = value; break;
                   
                }
            }
        }
        /// <summary>
        /// Prints the eight indexed values to six decimals, two spaces apart; Lenght is not
        /// printed.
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
                this[7].ToString("F6") 
            });
        }
        //线型
        public VerLineType VerLineType { get; set; }
        /// <summary>
        /// 起点里程
        /// </summary>
        public double StartMileage { get; set; }
        /// <summary>
        /// 终点里程
        /// </summary>
        public double EndMileage {
            get { return endMileage; }
            // Sets the end and recomputes the length from the current start: start 1200 and end
            // 1350 give length 150. Setting StartMileage later leaves both unchanged.
            set {
                endMileage = value;
                this.lenght = value - StartMileage;
            }
        }
        /// <summary>
        /// 起点高程
        /// </summary>
        public double StartPointZ { get; set; }
        /// <summary>
        /// 长度
        /// </summary>
        public double Lenght {
            get { return lenght; }
            // Sets the length and moves the end to StartMileage plus that length: start 1200 and
            // length 80 give end 1280.
            set {
                this.lenght = value;
                this.endMileage = StartMileage + value;
            }
        }
        /// <summary>
        /// 半径
        /// </summary>
        public double Radius { get; set; }
        /// <summary>
        /// 前坡
        /// </summary>
        public double FrontSlope { get; set; }
        /// <summary>
        /// 后坡
        /// </summary>
        public double AfterSlope { get; set; }
        /// <summary>
        /// 竖曲线切线长度
        /// </summary>
        public double TangentLength { get; set; }

        #endregion

        public BaseVerLine ToVerLine() {
            switch (this.VerLineType) {
                // A straight grade uses FrontSlope as its single slope; Radius, AfterSlope and
                // TangentLength are not passed on.
                case VerLineType.StraightLine:
                    return new VerStraightLine() {
                        StartMileage = this.StartMileage,
                        EndMileage = this.EndMileage,
                        StartPointZ = this.StartPointZ,
                        Slope = this.FrontSlope
                    };
                // A curve receives both slopes, the radius and the tangent length, along with the
                // start mileage and start elevation.
                case VerLineType.Curve:
                    return new VerCurveLine() {
                        StartMileage = this.StartMileage,
                        EndMileage = this.EndMileage,
                        AfterSlope = this.AfterSlope,
                        FrontSlope = this.FrontSlope,
                        Radius = this.Radius,
                        TangentLength = this.TangentLength,
                        StartPointZ = this.StartPointZ
                    };

            }
            // Any other line type returns null, which callers must handle.
            return null;
        }
    }
}

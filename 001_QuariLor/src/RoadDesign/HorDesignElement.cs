/*
 * Holds one horizontal alignment element as ten numbers, so it can be read from or written to a
 * flat double array through the indexer, with line type and turn direction encoded by
 * EnumProperties. ToHorLine builds the matching straight, circular or easement line object from
 * these fields, and IsDataUnavailable reports whether any of the ten numbers is NaN. The index
 * order (type, X, Y, azimuth, radii, A, turn, mileages) differs from the declaration order, so
 * array producers must follow the indexer.
 */
using System.Linq;

namespace QuariLor.RoadDesign {
    /// <summary>
    /// 线段的设计含身 ,用于和元素互转
    /// 不对外可见，对外可见应该是包含的
    /// </summary>
    class HorDesignElement {
        //10 属性数量
        public const int PropertiesCount = 10;

        #region 属性
        public HorDesignElement() { }
        /// <summary>
        /// Copies the array by index; values past index 9 are dropped by the setter, and a shorter
        /// array leaves the remaining properties at their defaults.
        /// </summary>
        public HorDesignElement(double[] array) {
            for (int i = 0; i < array.Length; i++)
                this[i] = array[i];
        }
        //线型
        public HorLineType LineType { get; set; }
        /// <summary>
        /// 起点X
        /// </summary>
        public double StartPointX { get; set; }
        /// <summary>
        /// 起点Y
        /// </summary>
        public double StartPointY { get; set; }
        /// <summary>
        /// 起点方位角
        /// </summary>
        public double StartAzimuth { get; set; }
        /// <summary>
        /// 起点里程
        /// </summary>
        public double StartMileage { get; set; }
        /// <summary>
        /// 终点里程
        /// </summary>
        public double EndMileage { get; set; }
        /// <summary>
        /// 转向类型
        /// </summary>
        public TurnDirection TurnDirection { get; set; }
        /// <summary>
        /// 起点半径
        /// </summary>
        public double StartPointRadius { get; set; }
        /// <summary>
        /// 终点半径
        /// </summary>
        public double EndPointRadius { get; set; }
        /// <summary>
        /// 参数
        /// </summary>
        public double A { get; set; }

        #endregion

        /// <summary>
        /// 获取和设置某项数据
        /// 约定：index=0 枚举 
        /// 0~9 下标依次为以上 10个属性
        /// </summary>
        /// <param name="index">下标</param>
        /// <returns></returns>
        public double this[int index] {
            get {

                switch (index) {
                    case 0: return EnumProperties.ToNum(this.LineType);
                    case 1: return this.StartPointX;
                    case 2: return this.StartPointY;
                    case 3: return this.StartAzimuth;
                    case 4: return this.StartPointRadius;
                    case 5: return this.EndPointRadius;
                    case 6: return this.A;
                    case 7: return EnumProperties.ToNum(this.TurnDirection);
                    case 8: return this.StartMileage;
                    case 9: return this.EndMileage;

                }
                // Indexes outside 0–9 read as 0 rather than throwing.
                return 0;
            }
            // Writes to indexes outside 0–9 are ignored; indexes 0 and 7 decode the number back to
            // an enum.
            set {
                switch (index) {
                    case 0: this.LineType = EnumProperties.ToHorLineType(value); break;
                    case 1: this.StartPointX = value; break;
                    case 2: this.StartPointY = value; break;
                    case 3: this.StartAzimuth = value; break;
                    case 4: this.StartPointRadius = value; break;
                    case 5: this.EndPointRadius = value; break;
                    case 6: this.A = value; break;
                    case 7: this.TurnDirection = EnumProperties.ToLRDirection(value); break;
                    case 8: this.StartMileage = value; break;
                    case 9: this.EndMileage = value; break;
                }
            }
        }
        /// <summary>
        /// Prints all ten values with six decimals, two spaces apart, in the same index order the
        /// array constructor reads.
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
                this[8].ToString("F6") ,
                this[9].ToString("F6") 
            });
        }
        /// <summary>
        /// 转换为线路元素
        /// </summary>
        /// <returns></returns>
        public BaseHorLine ToHorLine() {
            // Chooses the concrete line from LineType and copies only the fields that line uses.
            switch (LineType) {
                case HorLineType.StraightLine:
                    // A straight line needs only the start point, azimuth and mileages; the radii,
                    // A and turn direction are dropped.
                    return new HorStraightLine() {
                        StartAzimuth = this.StartAzimuth,
                        StartMileage = this.StartMileage,
                        EndMileage = this.EndMileage,
                        StartPointX = this.StartPointX,
                        StartPointY = this.StartPointY
                    };
                // A circular curve takes its radius from StartPointRadius; EndPointRadius and A
                // are not passed on.
                case HorLineType.CircleCurve:
                    return new HorRoundCurve() {
                        StartAzimuth = this.StartAzimuth,
                        StartMileage = this.StartMileage,
                        EndMileage = this.EndMileage,
                        StartPointX = this.StartPointX,
                        StartPointY = this.StartPointY,
                        Radius = this.StartPointRadius,
                        TurnDirection = this.TurnDirection
                    };
                // An easement curve is the only kind that receives both radii and A.
                case HorLineType.EaseCurve:
                    return new HorEaseCurve() {
                        StartAzimuth = this.StartAzimuth,
                        StartMileage = this.StartMileage,
                        EndMileage = this.EndMileage,
                        StartPointX = this.StartPointX,
                        StartPointY = this.StartPointY,
                        StartPointRadius = this.StartPointRadius,
                        EndPointRadius = this.EndPointRadius,
                        A = this.A,
                        TurnDirection = this.TurnDirection
                    };
                // Any other line type yields null, so callers must check the result.
                default: return null;
            }
        }

        /// <summary>
        /// 字段中是否还含有默认值
        /// </summary>
        /// <returns></returns>
        public bool IsDataUnavailable() {
            // Scans all ten indexed values and returns true at the first NaN; zeros count as real
            // values.
            for (int i = 0; i < HorDesignElement.PropertiesCount; i++)
                if (double.IsNaN(this[i])) return true;
            return false;
        }
    }
}

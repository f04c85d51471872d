/*
 * Describes a baseline segment by its start mileage, derived end mileage and length, and a linked
 * Next segment, and decides whether a mileage belongs to this segment or to an overlapping next
 * one.
 */
namespace QuariLor.RoadDesign {
    public class BaseLineElement {
        public const double INFINITY = double.PositiveInfinity;

        private double endMileage;
        private double lenght;

        /// <summary>
        /// EndMileage and Lenght are both measured from the current StartMileage, so set
        /// StartMileage first; changing it afterwards updates neither.
        /// </summary>
        public double StartMileage { get; set; }
        public double EndMileage {
            get { return endMileage; } 
            set { 
                endMileage = value;
                this.lenght = value - StartMileage;
            }
        }
        public double Lenght {
            get { return lenght; }
            set {
                this.lenght = value;
                this.endMileage = StartMileage + value;
            }
        }
        public BaseLineElement Next { get; set; }

        private bool isMileageInRange(double mileage) {
            return mileage >= this.StartMileage && mileage <= this.EndMileage;
        }

        /// <summary>
        /// 判断桩号是否在范围之内
        /// </summary>
        /// <param name="mileage"></param>
        /// <param name="isUseNextWhileBreak">使用新数据,当桩号断链前段后段</param>
        /// <returns></returns>
        public bool IsMileageInRange(double mileage, bool isUseNextWhileBreak) {
            // The sign is dropped and the range is inclusive. With the flag set, a mileage that
            // also lies inside Next goes to Next: with this segment at 0–100 and Next at 95–200,
            // mileage 98 gives false, and gives true with the flag off.
            mileage = System.Math.Abs(mileage);
            //判断自己数据是否在里面
            bool isMe = this.isMileageInRange(mileage);
            //如果在里面且不是断链(最后一位)  继续判断是否完全在里面          
            if(!isMe)return false;
            //最后一位 判断完毕
            else if (this.Next == null) return true;
            //判断是否使用后面的数据
            else if (isUseNextWhileBreak && this.Next.isMileageInRange(mileage)) return false;
            else return true;
            
        }
    }
}

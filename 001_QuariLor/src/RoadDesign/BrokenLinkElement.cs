/*
 * Pairs a front mileage with an after mileage, filled from a two-element array or by index.
 */
namespace QuariLor.RoadDesign {
    public class BrokenLinkElement {
        //2 属性数量
        public const int PropertiesCount = 2;

        public double FrontMileage { get; set; }
        public double AfterMileage { get; set; }

        public BrokenLinkElement() { }
        public BrokenLinkElement(double[] properties) {
            this.FrontMileage = properties[0];
            this.AfterMileage = properties[1];
        }

        public double this[int index] {
            // Index 0 reads FrontMileage; every other index, such as 1 or 5, maps to AfterMileage.
            get { return index == 0 ? this.FrontMileage : this.AfterMileage; }
            set {
                if (index == 0) this.FrontMileage = value;
                else this.AfterMileage = value;
            }
        }
    }
}

/*
 * Plain holder for line parameters x0, y0, m and n, per-point errors with foot coordinate arrays,
 * and two end points X1 to Z2; nothing here computes or checks them.
 */
namespace QuariLor
{
    /// <summary>
    /// 直线参数
    /// </summary>
    public class SpaceLineArgs
    {
        public double x0 { get; set; }

        public double y0 { get; set; }

        public double m { get; set; }

        public double n { get; set; }

        public double[] Errors { get; set; }

        public double[] FootXs { get; set; }

        public double[] FootYs { get; set; }

        public double[] FootZs { get; set; }

        public double X1 { get; set; }
        public double Y1 { get; set; }

        public double Z1 { get; set; }

        public double X2 { get; set; }

        public double Y2 { get; set; }

        public double Z2 { get; set; }

    }
}

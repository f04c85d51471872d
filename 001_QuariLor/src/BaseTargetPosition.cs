/*
 * Target point record holding plane N, E and height Z, the prism height, and the expected values
 * for left and right face horizontal and vertical angles and for horizontal, vertical and slope
 * distances, all as plain settable doubles.
 */
using QuariLor.RoadDesign;
namespace QuariLor
{
    /// <summary>
    /// 测量点基础
    /// </summary>
    public class BaseTargetPosition : ICoordinate
    {
        public double ExpectedLHar { get; set; }
        public double ExpectedLVar { get; set; }
        public double ExpectedHD { get; set; }
        public double ExpectedVD { get; set; }
        public double ExpectedRHar { get; set; }
        public double ExpectedRVar { get; set; }


        public double N
        {
            get;
            set;
        }

        public double E
        {
            get;
            set;
        }

        public double Z
        {
            get;
            set;
        }

        public double ExpectedSd { get; set; }


        /// <summary>
        /// 棱镜高
        /// </summary>
        public double TargetHeight { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field, and since all fields are doubles the clone shares no
        /// state with the original.
        /// </summary>
        public BaseTargetPosition Clone()
        {
            return (BaseTargetPosition)this.MemberwiseClone();
        }
    }
}

/*
 * Holds one angle record: a vertical angle, back and fore adjustment data, a station name, an
 * angle difference and two clockwise angles.
 */
namespace QuariLor.TraverseNet.Adjust
{
    public class Ang
    {
        public double VAngle { get; set; }
        public IAdjData Back { get; set; }
        public IAdjData Font { get; set; }
        public string station { get; set; }
        public double dAngle { get; set; }
        // 与站点的夹角 顺时针
        public double BFAngle = 0f;
        public double BFAngle0 = 0f;
    }


}

/*
 * Holds an angle value together with the second plane forming it.
 */
namespace QuariLor.SurfaceFitting
{
    public class InnerAngle
    {
        /// <summary>
        /// 被夹角的另一个面
        /// </summary>
        public Plane AnotherPlane { get; set; }

        public double Angle { get; set; }

    }
}

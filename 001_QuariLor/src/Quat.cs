/*
 * Quaternion stored as four public double fields, q0 through q3.
 */
namespace QuariLor
{
    /// <summary>
    /// 四元数
    /// </summary>
    public struct Quat
    {
        public double q0;
        public double q1;
        public double q2;
        public double q3;
    }
}

/*
 * Holds four public, mutable double components, q0 to q3, in a struct.
 */
namespace QuariLor
{
    public struct Quat
    {
        public double q0;
        public double q1;
        public double q2;
        public double q3;
    }
}

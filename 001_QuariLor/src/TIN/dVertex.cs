/*
 * Plain value type holding one point's x, y and z coordinates as doubles.
 */
namespace QuariLor.TIN
{

    public struct dVertex
    {
        public double x;
        public double y;
        public double z;
    }
}

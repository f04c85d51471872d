/*
 * Names two or three coordinate dimensions, and ToInt maps them to a count.
 */
namespace QuariLor.TraverseNet.Adjust
{
    public enum CoordDimension
    {
        TWO = 2,
        THREE = 3,
    }
    public static class Cnvt
    {
        /// <summary>
        /// Any value other than THREE, including an out-of-range cast such as (CoordDimension)5,
        /// returns 2.
        /// </summary>
        public static int ToInt(this CoordDimension coordDimension)
        {
            return coordDimension == CoordDimension.THREE ? 3 : 2;
        }
    }
}

/*
 * Maps a CoordDimension to its axis count: 3 for THREE, and 2 for every other value.
 */
namespace QuariLor.TraverseNet.Adjust
{
    public static class Cnvt
    {
        public static int ToInt(this CoordDimension coordDimension)
        {
            if (coordDimension == CoordDimension.THREE)
            {
                return 3;
            }
            return 2;
        }
    }
}

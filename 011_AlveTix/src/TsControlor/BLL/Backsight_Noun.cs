using AlveTix.GalrerenComunication;
using QuariLor;
using TsControlor.Model;

namespace TsControlor.BLL
{
    /// <summary>
    /// 概念上的术语
    /// </summary>
    public enum DirMethod
    {
        /// <summary>
        /// First members are the defaults: KnownBs for DirMethod, Coordinate for BacksightFashion.
        /// </summary>
        KnownBs, Resection, SetAzimuth
    }

    public enum  BacksightFashion
    {
        Coordinate, Angle
    }
}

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
        KnownBs, Resection, SetAzimuth,
        // the names the stations and their exports use for the same three methods
        Prism = KnownBs, 固定后视 = KnownBs, NUCLEAR_DIRECTION = KnownBs,
        RESECTION = Resection, FreeStation = Resection, 自由设站 = Resection, AutoCollimation = Resection,
        SB_SET = SetAzimuth, Coordinate = SetAzimuth,
        // not set yet, and left to the station to decide
        None = -1, Auto = 3
    }

    public enum  BacksightFashion
    {
        Coordinate, Angle
    }
}

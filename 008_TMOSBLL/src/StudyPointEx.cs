/*
 * Converts a study point into a TsLineStation, copying its N, E and Z coordinates, station height
 * and point name.
 */
using QuariLor;
using QuariLor.TraverseNet;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;


namespace TMOS_BLL
{
    public static class StudyPointEx
    {
        static public TsLineStation ToLineStation(this StudyPoint s)
        {
            return new TsLineStation()
            {
                N = s.N,
                E = s.E,
                Z = s.Z,
                StationHeight = s.STATION_HIGHT,
                StationName = s.POINT_NAME
            };
        }

    }
}

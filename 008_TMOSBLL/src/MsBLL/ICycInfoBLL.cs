/*
 * Adds, checks and updates cycle info records, each reporting success as a bool.
 */
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public interface ICycInfoBLL
    {
        bool Add(CycInfo CycInfo);

        bool Exist(long TaskId, int Cyc, long StationId);

        bool Update(long TaskId, int Cyc,long PointId, CycInfo st);
    }
}

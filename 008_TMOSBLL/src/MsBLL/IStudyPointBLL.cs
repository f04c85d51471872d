/*
 * Looks up a study point by ID and returns success as a bool.
 */
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public interface IStudyPointBLL
    {
        bool GetModel(long PointId, out StudyPoint Sp);
    }
}

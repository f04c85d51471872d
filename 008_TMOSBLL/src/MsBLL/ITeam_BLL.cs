/*
 * Declares team lookup by name, wrapped in a result, or by id through an out value.
 */
using QuariLor;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    public interface ITeam_BLL
    {
        CommonExecuteResult< TMOS_DAL.MODEL.Team>  GetModel(string TeamName);

        bool GetModel(long teamId, out Team team);

    }
}

/*
 * Holds a backed-up team. ToTeam builds a Team from only the name and remark, so Id, which
 * defaults to -1, is not carried into the new record.
 */
namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    public class TeamBackUp
    {
        public TMOS_DAL.MODEL.Team ToTeam()
        {
            return new TMOS_DAL.MODEL.Team
            {
                TEAM_NAME = TeamName,
                REMARK = Remark
            };
        }
        public long Id { get; set; } = -1;
        public string TeamName { get; set; } = "";
        public string Remark { get; set; } = "";
    }
}

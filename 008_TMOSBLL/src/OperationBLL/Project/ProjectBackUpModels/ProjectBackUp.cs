/*
 * Groups one project's backed-up records: study points, teams, point members, tasks, cycle infos,
 * original data and reflectors. Every list starts empty rather than null, so a backup with no
 * records of a kind still has a list to enumerate.
 */
using System.Collections.Generic;

namespace TMOS_BLL.OperationBLL.Project.ProjectBackUpModels
{
    public class ProjectBackUp
    {
        public List<StudyPointBackUp> StudyPoints { get; set; } = new List<StudyPointBackUp>();
        public List<TeamBackUp> Teams { get; set; } = new List<TeamBackUp>();
        public List<PointMemberBackUp> PointMembers { get; set; } = new List<PointMemberBackUp>();
        public List<TmosTaskBackUp> Tasks { get; set; } = new List<TmosTaskBackUp>();
        public List<CycInfoBackUp> CycInfos { get; set; } = new List<CycInfoBackUp>();
        public List<OriginalDataBackUp> OriginalDatas { get; set; } = new List<OriginalDataBackUp>();
        public List<ReflectorBackUp> Reflectors { get; set; } = new List<ReflectorBackUp>();
    }
}

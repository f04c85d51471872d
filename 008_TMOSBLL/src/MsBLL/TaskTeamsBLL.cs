/*
 * Edits which teams belong to a task and which point each team uses as its base direction. The
 * constructor loads all teams into Teams, gathers every team's point members for name lookup, and
 * loads the task's existing team links with their display names filled in. Selecting a team
 * refreshes PointMembers so a base point can be chosen. Add and Delete write to the database first
 * and change TaskTeams only when that write succeeds.
 */
using AlveTix;
using AlveTix.OtherModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using QuariLor;
namespace TMOS_BLL.MsBLL
{
    public class TaskTeamsBLL : MsgBroadcaster
    {
        private readonly TMOSProject Project;
        private readonly TMOSTask Task;
        private readonly TaskTeamBLL taskTeamsBLL;

        private readonly TeamBLL teamBLL;
        /// <summary>
        /// Point members of all teams combined, used only to turn a base-direction point ID into a
        /// point name.
        /// </summary>
        List<PointMember> allPointMembers { get; } = new List<PointMember>();
        TaskTeam selectedTaskTeam;
        Team selectedTeam;

        public TaskTeamsBLL(TMOSProject project, TMOSTask task)
        {
            Project = project;
            Task = task;
            taskTeamsBLL = new TaskTeamBLL(project.DBName) { MsgBroadCast = risMsgBroadCast };
            teamBLL = new TeamBLL(project.DBName) { MsgBroadCast = risMsgBroadCast };
            if (teamBLL.ListAll(out List<Team> teams))
            {
                Teams.AddRange(teams);
            }
            teams.ForEach(s => allPointMembers.AddRange(s.PointMembers));
            // A link whose team is not among the loaded teams is left out of TaskTeams; BaseDir
            // keeps its loaded value when its point ID matches no member.
            if (taskTeamsBLL.List(s => s.TaskId == task.ID, out List<TaskTeam> taskteams))
            {
                foreach (var item in taskteams)
                {
                    Team team = teams.Find(s => s.ID == item.TeamId);
                    if (team != null)
                    {
                        item.TeamName = team.TEAM_NAME;
                        TaskTeams.Add(item);

                        PointMember basePointMember = allPointMembers.Find(s => s.PointId == item.BaseDirPointId);
                        if (basePointMember != null)
                        {
                            item.BaseDir = basePointMember.POINT_NAME;
                        }
                    }

                }
            }


        }
        public ObservableRangeCollection<TaskTeam> TaskTeams { get; } = new ObservableRangeCollection<TaskTeam>();
        public TaskTeam SelectedTaskTeam
        {
            get => selectedTaskTeam;
            set
            {
                selectedTaskTeam = value;
                risPropertyChanged(nameof(SelectedTaskTeam));
            }
        }

        public ObservableRangeCollection<Team> Teams { get; } = new ObservableRangeCollection<Team>();
        public ObservableRangeCollection<PointMember> PointMembers { get; } = new ObservableRangeCollection<PointMember>();
        public PointMember SelectPointMember { get; set; }
        public Team SelectedTeam
        {
            get => selectedTeam;
            // A null team keeps the previous PointMembers list; any other team replaces the list
            // with that team's members.
            set
            {
                selectedTeam = value;
                if (value != null)
                {
                    PointMembers.Clear();
                    PointMembers.AddRange(value.PointMembers);
                }
            }
        }

        /// <summary>
        /// Needs a selected team and refuses a team already linked to the task, broadcasting a
        /// message instead; with no point member selected, the link stores -1 as base point and an
        /// empty base name.
        /// </summary>
        public void Add()
        {
            if (SelectedTeam == null)
            {
                return;
            }
            if (TaskTeams.Exists(s => s.TeamId == SelectedTeam.ID))
            {
                risMsgBroadCast(FormatHelper.GetWord("RepeatPointTeamAdd"));
                return;
            }

            TaskTeam taskTeam = new TaskTeam()
            {
                TeamId = SelectedTeam.ID,
                TaskId = Task.ID,
                BaseDirPointId = SelectPointMember != null ? SelectPointMember.PointId : -1,
                TeamName = SelectedTeam.TEAM_NAME,
                BaseDir = SelectPointMember != null ? SelectPointMember.POINT_NAME : string.Empty
            };
            if (taskTeamsBLL.Add(taskTeam))
            {
                TaskTeams.Add(taskTeam);
            }
        }
        /// <summary>
        /// The link leaves TaskTeams only after the database delete reports success.
        /// </summary>
        public void Delete()
        {
            if (SelectedTaskTeam == null)
            {
                return;
            }
            if (taskTeamsBLL.Delete(SelectedTaskTeam))
            {
                TaskTeams.Remove(SelectedTaskTeam);
            }

        }
    }
}

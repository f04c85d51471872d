/*
 * Manages teams (named groups of study points) for the current project. It keeps a lock-guarded
 * in-memory cache of teams loaded through TeamBLL and mirrors that cache into observable
 * collections for binding. Setting CurrentProject creates a new TeamBLL and marks the cache stale,
 * so the next ProvideTeams call reloads it and makes sure a team named "All" exists. Refresh
 * rebuilds the station list and the bound TeamList, then runs Classify on a worker thread to split
 * the points into chosen and unchosen. Overloads that take a project or database name write to
 * that database, and they touch the cache only when it is the current project. Editing methods
 * work on SelectTeamElements, which UpdateTeam copies back into the selected team before saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using AlveTix;
using AlveTix.OtherModel;
using QuariLor.TraverseNet;
using System.Windows.Controls;
using QuariLor;

namespace TMOS_BLL.OperationBLL
{
  /// <summary>
  /// One instance serves both as ITeamController and ITeamProvider, so both roles share the same
  /// cache and the same selection state.
  /// </summary>
  public class TeamController : MsgBroadcaster, ITeamController,ITeamProvider
  {
    /// <summary>
    /// Bound team list, copied from the cache in Refresh only when the cache was flagged or the
    /// counts differ; AddTeam() and DeleteTeam(Team) edit it directly instead.
    /// </summary>
    public ObservableRangeCollection<Team> TeamList { get; } = new ObservableRangeCollection<Team>();
    TMOSProject currentProject;
    /// <summary>
    /// Used without null checks by GetStation, SetPointMemberIds, Classify and ImportTeam, so it
    /// must be assigned before any of them runs.
    /// </summary>
    public IStudyPointProvider StudyPointProvider { get; set; }
    /// <summary>
    /// Bound to CurrentProject.DBName and null until a project is set; the parameterless editing
    /// methods call it directly.
    /// </summary>
    protected TeamBLL teambll;
    Team selectTeam = null;
    /// <summary>
    /// Names of study points flagged IsStation, rebuilt by GetStation on each Refresh.
    /// </summary>
    public ObservableRangeCollection<string> Stations { get; } = new ObservableRangeCollection<string>();
    public TMOSProject CurrentProject
    {
      get
      {
        return currentProject;
      }
      set
      {
        // A null or equal project is ignored, so reassigning the same project keeps the existing
        // cache and BLL instead of reloading.
        if (value == null
          || value.Equals(currentProject))
        {
          return;
        }
        // Consumed by the next ProvideTeams call, which reloads the team cache from the new
        // project's database.
        needRefreshTeamList = true;

        currentProject = value;

        // Built after the field is assigned because it reads the DBName of the new project.
        teambll = new TeamBLL(CurrentProject.DBName)
        {
          MsgBroadCast = risMsgBroadCast
        };
      }
    }
    /// <summary>
    /// Stays true from a project change until ProvideTeams loads successfully.
    /// </summary>
    bool needRefreshTeamList = false;

    public async Task Refresh()
    {
      if (CurrentProject == null)
      {
        risMsgBroadCast(FormatHelper.GetWord("NeedSelectProject"));
        return;
      }

      GetStation();

      // Read before ProvideTeams, which resets the flag to false when it reloads.
      bool needRefresh = needRefreshTeamList;
      var teamlist = ProvideTeams(CurrentProject);
      // Example: the cache holds 5 teams and TeamList shows 4, so the counts differ and the list
      // is rebuilt; with equal counts and no flags the existing list is kept.
      if (needRefresh ||
        TeamListChanged || (TeamList.Count == 0 && teamlist.Count > 0) ||
        TeamList.Count != teamlist.Count)
      {
        TeamList.Clear();
        TeamList.AddRange(teamlist);
        TeamListChanged = false;
      }
      else
      {
        // Setting null and then the same team makes the setter run again, which refills
        // SelectTeamElements, TeamName and Remark from the possibly changed team.
        Team t = SelectTeam;
        if (t != null)
        {
          SelectTeam = null;
          SelectTeam = t;
          SelectTeam.RisPropertyChanged();
        }
      }

      List<PointTeam> hc = null;
      List<PointTeam> uc = null;

      // Classify runs off the calling thread and fills local lists; the bound collections are only
      // modified after the await.
      await Task.Run(
        () =>
        {
          Classify(out hc, out uc);
        });

      HaveChoosed.Clear();
      HaveChoosed.AddRange(hc);
      UnChoosed.Clear();
      UnChoosed.AddRange(uc);
    }

    /// <summary>
    /// Set whenever the cache is edited or reloaded; Refresh rebuilds TeamList and then clears it.
    /// </summary>
    protected bool TeamListChanged { get; set; } = false;

    private  void GetStation()
    {
      Stations.Clear();
      // The false argument is passed the same way to every ProvideStudyPoints call here.
      Stations.AddRange(StudyPointProvider.ProvideStudyPoints(CurrentProject, false).
        Where(s => s.IsStation).Select(s => s.POINT_NAME));

    }

    /// <summary>
    /// Assigning CurrentProject first may switch projects and mark the cache stale. Callers get a
    /// copy, so they can enumerate it without holding teamListLocker.
    /// </summary>
    public List<Team> ProvideTeams(TMOSProject TMOSProject)
    {

      CurrentProject = TMOSProject;

      if (needRefreshTeamList)
      {
        TeamListChanged = true;
        // On a failed load the cache is emptied and an empty list is returned; the stale flag
        // stays set, so the next call tries again.
        if (!teambll.ListAll(out List<Team> teamList))
        {
          lock (teamListLocker)
          {
            tempTeamList.Clear();
            return new List<Team>();
          }
        }

        lock (teamListLocker)
        {
          tempTeamList.Clear();
          tempTeamList.AddRange(teamList);
        }

        // Cleared only after a successful load.
        needRefreshTeamList = false;
        //add all team
        if (!teamList.Exists(s => s.TEAM_NAME == "All"))
        {
          Team alls = new Team()
          {
            TEAM_NAME = "All"
          };

          if (teambll.Add(alls))
          {
            lock (teamListLocker)
            {
              tempTeamList.Add(alls);
            }
          }
        }

        return tempTeamList.ToList();
      }
      else
      {
        lock (teamListLocker)
        {
          return new List<Team>(tempTeamList);
        }
      }
    }

    /// <summary>
    /// Guards tempTeamList, which is read by Classify on a worker thread while UI-side methods
    /// change it.
    /// </summary>
    object teamListLocker = new object();
    List<Team> tempTeamList = new List<Team>();

    /// <summary>
    /// Resolves the team by name, first from the cache (only when db is the current project's and
    /// the cache is non-empty), then from the database, and creates it when neither has it. It then
    /// replaces all of the team's memberships with the given point names. Example: points
    /// ["A","B","X"] where only A and B exist in PointNameID gives two members; a repeated name
    /// gives one member per repetition.
    /// </summary>
    public QuariLor.CommonExecuteResult<Team> AddOrUpdate(string db,
      string teamName, List<string> points)
    {
      Team theTeam = null;

      if (CurrentProject != null &&
        CurrentProject.DBName == db
        && tempTeamList.Count > 0)
      {
        lock (teamListLocker)
        {
          theTeam = tempTeamList
            .FirstOrDefault(t => t.TEAM_NAME == teamName);
        }
      }

      bool isNew = false;

      if (theTeam == null)
      {
        // A separate BLL for the db argument, which may differ from the current project.
        TeamBLL teamBLL = new TeamBLL(db);
        teamBLL.GetModel(teamName, out theTeam);
        if (theTeam == null)
        {
          theTeam = new Team
          {
            TEAM_NAME = teamName
          };
          // Tells later steps to skip deleting old memberships and to add the team to the cache.
          isNew = true;

          if (!teamBLL.Add(theTeam))
          {
            return new QuariLor.CommonExecuteResult<Team>(teamBLL.LastException);
          }
        }
      }

      PointMemberBLL pointMemberBLL = new PointMemberBLL(db);

      PointNameIDBLL pointNameIDBLL = new PointNameIDBLL(db);
      if (!pointNameIDBLL.ListAll(out List<PointNameID> pds))
      {
        return new QuariLor.CommonExecuteResult<Team>(pointNameIDBLL.LastException);
      }

      if (!isNew)
      {
        long teamId = theTeam.ID;
        // Removes existing rows so that the team ends up with exactly the points passed in.
        pointMemberBLL.Delete(t => t.TeamId == teamId);
      }

      List<PointMember> pmbs =
        new List<PointMember>(points.Count);

      foreach (var p in points)
      {
        // Names with no PointNameID match are skipped silently.
        var pm = pds.FirstOrDefault(t => t.POINT_NAME == p);
        if (pm == null)
        {
          continue;
        }
        PointMember pmb = new PointMember
        {
          POINT_NAME = p,
          PointId = pm.ID,
          TeamId = theTeam.ID,
          TEAM_NAME = teamName
        };
        pmbs.Add(pmb);
      }

      if (!pointMemberBLL.AddRange(pmbs))
      {
        return new QuariLor.CommonExecuteResult<Team>(pointMemberBLL.LastException); ;
      }

      //update loacl caches
      theTeam.PointMembers.Clear();
      // When theTeam came from the cache, this also updates the cached object.
      theTeam.PointMembers.AddRange(pmbs);
      if (isNew)
      {//need add new team to caches
        // New teams join the cache only when they were written to the current project's database.
        if (CurrentProject != null &&
          CurrentProject.DBName == db)
        {
          lock (teamListLocker)
          {
            tempTeamList.Add(theTeam);
          }
        }
      }

      return new QuariLor.CommonExecuteResult<Team>(theTeam);
    }

    /// <summary>
    /// Writes one membership row to the given project's database and, when that project is current,
    /// appends it to the cached team with the same name.
    /// </summary>
    public bool AddPointMember(TMOSProject project, string teamName, long pointId, string pointName)
    {
      TeamBLL tbll = new TeamBLL(project.DBName)
      {
        MsgBroadCast = risMsgBroadCast
      };
      // The lookup uses tbll, the given project's BLL. If no team is found, the
      // member is stored with TeamId -1.
      tbll.GetModel(t => t.TEAM_NAME == teamName, out Team team);

      PointMember pointMember = new PointMember()
      {
        TEAM_NAME = teamName,
        PointId = pointId,
        POINT_NAME = pointName,
        TeamId = team == null ? -1 : team.ID
      };

      PointMemberBLL pointMemberBLL = new PointMemberBLL(project.DBName)
      {
        MsgBroadCast = risMsgBroadCast
      };

      if (!pointMemberBLL.Add(pointMember))
      {
        return false;
      }
      // Compared with ==, so cache updates depend on how TMOSProject defines equality.
      if (CurrentProject == project)
      {
        lock (teamListLocker)
        {
          Team t = tempTeamList.FirstOrDefault(s => s.TEAM_NAME == teamName);
          if (t != null)
          {
            t.PointMembers.Add(pointMember);
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Deletes every membership of the point in all teams, and on success removes it from every
    /// cached team of the current project.
    /// </summary>
    public bool RemovePointMember(TMOSProject TMOSProject, long pointId)
    {
      PointMemberBLL pointMemberBLL = new PointMemberBLL(TMOSProject.DBName);

      if (!pointMemberBLL.Delete(s => s.PointId == pointId))
      {
        return false;
      }

      lock (teamListLocker)
      {
        if (CurrentProject == TMOSProject)
        {
          tempTeamList.ForEach(
          t => t.PointMembers.RemoveAll(
                  s => s.PointId == pointId)
                    );
        }
      }

      return true;
    }

    /// <summary>
    /// A name that already exists returns the existing team as a success. ProvideTeams makes this
    /// project current, so teambll targets it afterwards.
    /// </summary>
    public CommonExecuteResult<Team> AddTeam(TMOSProject TMOSProject,string teamName)
    {
      var teams = ProvideTeams(TMOSProject);
      var exsitTeam = teams.FirstOrDefault(t => t.TEAM_NAME == teamName);

      if (exsitTeam != null)
      {
        return new CommonExecuteResult<Team>(exsitTeam);
      }

      Team team = new Team() { TEAM_NAME = teamName };

      if (!teambll.Add(team))
      {
        return new CommonExecuteResult<Team>(teambll.LastException);
      }

      lock (teamListLocker)
      {
        tempTeamList.Add(team);
        TeamListChanged = true;
      }
      return new CommonExecuteResult<Team>(team);
    }

    /// <summary>
    /// Inserts the team and then its PointMembers; if the second insert fails, the result reports
    /// that failure after the team row has already been added.
    /// </summary>
    public CommonExecuteResult AddTeam(TMOSProject TMOSProject, Team team)
    {
      CommonExecuteResult res = new CommonExecuteResult();

      TeamBLL teamBLL;
      // The shared teambll is reused only for the current project; other projects get a temporary
      // BLL.
      if (TMOSProject == currentProject)
      {
        teamBLL = teambll;
      }
      else
      {
        teamBLL = new TeamBLL(TMOSProject.DBName);
      }

      res.IsSuccess = teamBLL.Add(team);
      if (!res.IsSuccess)
      {
        res.InnerException = teamBLL.LastException;
        return res;
      }

      PointMemberBLL pointMemberBLL = new PointMemberBLL(TMOSProject.DBName);

      res.IsSuccess = pointMemberBLL.AddRange(team.PointMembers);
      if (!res.IsSuccess)
      {
        res.InnerException = pointMemberBLL.LastException;
        return res;
      }

      if (TMOSProject == currentProject)
      {
        lock (teamListLocker)
        {
          tempTeamList.Add(team);
          TeamListChanged = true;
        }
      }
      return res;
    }

    /// <summary>
    /// Deletes through the current or a temporary BLL; the cache and TeamListChanged are touched
    /// only for the current project.
    /// </summary>
    public void RemoveTeam(TMOSProject TMOSProject, Team team)
    {
      QuariLor.CommonExecuteResult res = new QuariLor.CommonExecuteResult();

      TeamBLL teamBLL;
      if (TMOSProject == currentProject)
      {
        teamBLL = teambll;
      }
      else
      {
        teamBLL = new TeamBLL(TMOSProject.DBName);
      }

      teamBLL.Delete(team);

      if (TMOSProject == currentProject)
      {
        lock (teamListLocker)
        {
          tempTeamList.Remove(team);
          TeamListChanged = true;
        }
      }
    }

    /// <summary>
    /// Resolves -1 point ids, writes the memberships, then puts the team in the current project's
    /// cache in place of the one with the same ID. Example: cache [A(1), B(2), C(3)] updated with a
    /// new object with ID 2 replaces the entry at index 1, so the order is kept.
    /// </summary>
    public QuariLor.CommonExecuteResult UpdateTeam(TMOSProject TMOSProject, Team team)
    {
      QuariLor.CommonExecuteResult res = new QuariLor.CommonExecuteResult();

      TeamBLL teamBLL;
      if (TMOSProject == currentProject)
      {
        teamBLL = teambll;
      }
      else
      {
        teamBLL = new TeamBLL(TMOSProject.DBName);
      }

      // Runs before the database write so imported members are stored with real point ids where a
      // name match exists.
      SetPointMemberIds(TMOSProject, team);

      if (!teamBLL.UpdatePointsInTeam(team))
      {
        res.InnerException = teamBLL.LastException;
        return res;
      }

      if (TMOSProject != currentProject)
      {
        res.IsSuccess = true;
        return res;
      }

      lock (teamListLocker)
      {
        var exteam = tempTeamList.FirstOrDefault(t => t.ID == team.ID);
        if (exteam == null)
        {
          tempTeamList.Add(team);
        }
        else
        {
          // When the cached object already equals the argument, nothing is swapped.
          if (!exteam.Equals(team))
          {
            int idx = tempTeamList.IndexOf(exteam);
            tempTeamList.RemoveAt(idx);
            tempTeamList.Insert(idx, team);
          }
        }
        TeamListChanged = true;
      }
      res.IsSuccess = true;
      return res;
    }

    [Description("防止点组是导入的，导致点的PointId暂时被赋为-1")]
    private void SetPointMemberIds(TMOSProject TMOSProject, Team team)
    {
      var spts = StudyPointProvider.ProvideStudyPoints(TMOSProject, false);
      foreach (var item in team.PointMembers.Where(t => t.PointId == -1))
      {
        var sp = spts.FirstOrDefault(t => t.POINT_NAME == item.POINT_NAME);
        if (sp != null)
        {
          item.PointId = sp.ID;
        }
      }
    }
    
    
    PointMember selectTeamElement = null;
    /// <summary>
    /// The editable working list for the selected team: a separate list holding the same
    /// PointMember objects, written back by UpdateTeam.
    /// </summary>
    public AlveTix.ObservableRangeCollection<PointMember> SelectTeamElements { get; }
      = new ObservableRangeCollection<PointMember>();

    string teamName;
    string remark;
    string selectStation;

    public Team SelectTeam
    {
      get
      {
        return selectTeam;
      }
      set
      {
        // There is no equality check, so assigning the current team again still refills
        // everything; Refresh depends on this. Null clears the elements but leaves TeamName and
        // Remark as they were.
        selectTeam = value;
        risPropertyChanged("SelectTeam");
        SelectTeamElements.Clear();
        if (value == null)
        {
          return;
        }

        TeamName = value.TEAM_NAME;
        Remark = value.REMARK;
        SelectTeamElements.AddRange(value.PointMembers);
      }
    }

    public PointMember SelectTeamElement
    {
      get
      {
        return selectTeamElement;
      }
      set
      {
        // Null is ignored, so the selection cannot be cleared through this setter.
        if (value == null || value.Equals(selectTeam))
        {
          return;
        }
        selectTeamElement = value;
        risPropertyChanged("SelectTeamElement");
      }
    }

    public string TeamName
    {
      get
      {
        return teamName;
      }
      set
      {
        // Null is ignored; other values raise the change every time, even when unchanged.
        if (value == null)
        {
          return;
        }
        teamName = value;
        risPropertyChanged("TeamName");
      }
    }

    public string Remark
    {
      get
      {
        return remark;
      }
      set
      {
        if (remark == value)
        {
          return;
        }
        remark = value;
        risPropertyChanged("Remark");
      }
    }

    public string SelectStation
    {
      get
      {
        return selectStation;
      }
      set
      {
        if (value == null)
        {
          return;
        }

        selectStation = value;
        risPropertyChanged("SelectStation");
        StPoints.Clear();
        // Filters AllPointTeams, which reflects only the last Classify run.
        StPoints.AddRange(
          AllPointTeams.Where(t => t.StationName == value)
          );
      }
    }

    bool enabledSet = true;
    public bool EnabledSet
    {
      get
      {
        return enabledSet;
      }
      set
      {
        if (enabledSet == value)
        {
          return;
        }
        enabledSet = value;
        risPropertyChanged("EnabledSet");
      }
    }

    /// <summary>
    /// 添加一个点组
    /// </summary>
    /// <returns>添加是否成功</returns>
    public bool AddTeam()
    {

      // Checks that the name is non-empty and unique among cached teams. On success it adds the
      // team to TeamList and the cache directly and selects it, so Refresh does not need to
      // rebuild.
      if (string.IsNullOrEmpty(TeamName))
      {
        risMsgBroadCast(QuariLor.FormatHelper.GetWord("NeedInputName"));
        return false;
      }

      lock (teamListLocker)
      {
        if (tempTeamList.Exists(tt => tt.TEAM_NAME == TeamName))
        {
          risMsgBroadCast(QuariLor.FormatHelper.GetWord("CannotUseTheName"));
          return false;
        }
      }

      Team team = new Team()
      {
        TEAM_NAME = TeamName,
        REMARK = Remark
      };

      if (teambll.Add(team))
      {
        TeamList.Add(team);
        lock (teamListLocker)
        {
          tempTeamList.Add(team);
        }
        SelectTeam = team;
        return true;
      }
      return false;
    }

    /// <summary>
    /// 删除用户选择的PointTeam
    /// </summary>
    public void DeleteTeam()
    {

      if (SelectTeam == null)
      {
        return;
      }
      Team theTeam = SelectTeam;

      DeleteTeam(theTeam);
    }

    /// <summary>
    /// 删除用户选择的PointTeam
    /// </summary>
    public void DeleteTeam(Team team)
    {

      // The lists are changed only when the database delete succeeds.
      if (teambll.Delete(team))
      {
        long id = team.ID;
        lock (teamListLocker)
        {
          TeamList.Remove(team);
          tempTeamList.Remove(team);
        }
      }
    }

    /// <summary>
    /// 给点组更换名称
    /// </summary>
    public void UpdateBasicInfo(Team team)
    {
      // Uniqueness excludes the team itself by ID, so keeping a team's own name passes. Example:
      // team 3 renamed to its current name is accepted.
      lock (teamListLocker)
      {
        if (tempTeamList.Exists(
          p => p.TEAM_NAME == TeamName && p.ID != team.ID))
        {
          risMsgBroadCast(FormatHelper.GetWord("CannotUseTheName"));
          return;
        }
      }

      // Takes the values from the bound TeamName and Remark properties, not from the argument;
      // point members are not written here.
      team.TEAM_NAME = TeamName;
      team.REMARK = Remark;

      if (teambll.Update(team))
      {
        team.RisPropertyChanged();
      }
      else
      {
        risMsgBroadCast(teambll.LastException.Message);
      }
    }
    private bool IsUpdating { get; set; } = false;
    public async Task<CommonExecuteResult> UpdateTeam()
    {
      // Blocks a second call while the worker part of an earlier one is still awaited.
      if (IsUpdating)
      {
        risMsgBroadCast(FormatHelper.GetWord("LastOperationNotCompleted"));
        return new CommonErrorResult(FormatHelper.GetWord("LastOperationNotCompleted"));
      }
      if (SelectTeam == null)
      {
        return new CommonErrorResult(FormatHelper.GetWord("NeedSelectPointTeam")); ;
      }
      lock (teamListLocker)
      {
        if (tempTeamList.Exists(
          p => p.TEAM_NAME == TeamName && p.ID != SelectTeam.ID))
        {
          risMsgBroadCast(FormatHelper.GetWord("CannotUseTheName"));
          return new CommonErrorResult(FormatHelper.GetWord("CannotUseTheName"));
        }
      }

      SelectTeam.TEAM_NAME = TeamName;

      // Copies the working list back into the team and then resolves any -1 ids before saving.
      SelectTeam.PointMembers.Clear();
      SelectTeam.PointMembers.AddRange(SelectTeamElements);
      SetPointMemberIds(CurrentProject, SelectTeam);
      SelectTeam.REMARK = Remark;

      // Kept so the team can be reassigned to SelectTeam, which reruns the setter and refreshes
      // the bound fields.
      Team temp = SelectTeam;
      if (teambll.Update(SelectTeam))
      {
        temp.RisPropertyChanged();
        SelectTeam = temp;
      }

      IsUpdating = true;
      List<PointTeam> hc = null;
      List<PointTeam> uc = null;
      var res = await Task.Run(
        () =>
        {
          Classify(out hc, out uc);
          // Memberships are written in the background after the basic fields were saved above; the
          // message is broadcast only on success.
          if (teambll.UpdatePointsInTeam(temp))
          {
            risMsgBroadCast(FormatHelper.GetWord("UpdateSuccess"));
            return CommonExecuteResult.Success;
          }
          else
          {
            return new CommonExecuteResult(teambll.LastException);
          }

        });

      IsUpdating = false;
      HaveChoosed.Clear();
      HaveChoosed.AddRange(hc);
      UnChoosed.Clear();
      UnChoosed.AddRange(uc);
      return res;
    }

    /// <summary>
    /// Study points that belong to at least one cached team.
    /// </summary>
    public AlveTix.ObservableRangeCollection<PointTeam> HaveChoosed { get; }
  = new ObservableRangeCollection<PointTeam>();
    /// <summary>
    /// Study points that belong to no cached team.
    /// </summary>
    public AlveTix.ObservableRangeCollection<PointTeam> UnChoosed { get; }
  = new ObservableRangeCollection<PointTeam>();
    public AlveTix.ObservableRangeCollection<PointTeam> StPoints { get; }
      = new ObservableRangeCollection<PointTeam>();

    /// <summary>
    /// One PointTeam per study point, rebuilt by Classify and read by the filters and
    /// SelectStation.
    /// </summary>
    private List<PointTeam> AllPointTeams { get; } = new List<PointTeam>();
    /// <summary>
    /// Takes a snapshot of the cache under the lock, gathers all members, and builds a PointTeam
    /// for each study point with the distinct names of the teams holding it. Example: point ID 7
    /// listed twice in "All" and once in "North" gets InTeams ["All","North"] and goes to hc.
    /// </summary>
    private void Classify(out List<PointTeam> hc, out List<PointTeam> uc)
    {

      List<StudyPoint> sps = StudyPointProvider.ProvideStudyPoints(CurrentProject, false);

      List<PointMember> pms = new List<PointMember>();
      List<Team> temp;
      lock (teamListLocker)
      {
        temp = new List<Team>(tempTeamList);
      }
      foreach (var item in temp)
      {
        pms.AddRange(item.PointMembers);
      }

      hc = new List<PointTeam>();
      uc = new List<PointTeam>();

      // Rebuilt from scratch on every call, so filters show the latest classification.
      AllPointTeams.Clear();

      foreach (var sp in sps)
      {
        PointTeam pt = new PointTeam()
        {
          POINT_NAME = sp.POINT_NAME,
          Remark = sp.REMARK,
          StationName = sp.StationName,
          TypeOfPoint = sp.IsControlPoint
                      ? FormatHelper.GetWord("ControlPoint")
                      : FormatHelper.GetWord("MonitorPoint"),
          PointID = sp.ID
        };

        if (pms.Exists(p => p.PointId == sp.ID))
        {
          var tms = pms.Where(t => t.PointId == sp.ID)
             .Select(t => t.TEAM_NAME).Distinct();
          pt.InTeams.AddRange(tms);
          hc.Add(pt);
        }
        else
        {
          uc.Add(pt);
        }

        AllPointTeams.Add(pt);
      }

    }

    public AlveTix.ObservableRangeCollection<PointTeam> FiltResult { get; }
        = new ObservableRangeCollection<PointTeam>();

    /// <summary>
    /// Each filter copies the chosen set at call time and does not follow later changes.
    /// </summary>
    public void NotFilt()
    {
      FiltResult.Clear();
      FiltResult.AddRange(AllPointTeams);
    }

    public void FiltChoosed()
    {
      FiltResult.Clear();
      FiltResult.AddRange(HaveChoosed);
    }

    public void FiltUnChoosed()
    {
      FiltResult.Clear();
      FiltResult.AddRange(UnChoosed);
    }

    public void FiltStation(string st)
    {
      FiltResult.Clear();
      FiltResult.AddRange(
        AllPointTeams.Where(t => t.StationName == st)
        );
    }

    /// <summary>
    /// 加已选点
    /// </summary>
    public void AddPoint(List<PointTeam> selectPts)
    {
      if (SelectTeam == null)
      {
        return;
      }


      foreach (var selectPt in selectPts)
      {
        if (SelectTeamElements.Exists(p => p.PointId == selectPt.PointID))
        {
          continue;
        }
        PointMember pointmenber = new PointMember()
        {
          TEAM_NAME = selectTeam.TEAM_NAME,
          TeamId = selectTeam.ID,
          POINT_NAME = selectPt.POINT_NAME,
          TypeOfPoint = selectPt.TypeOfPoint,
          Idex = SelectTeamElements.Count,
          PointId = selectPt.PointID
        };
        SelectTeamElements.Add(pointmenber);
      }
    }

    /// <summary>
    /// 删除【选中的】已选点
    /// </summary>
    public void RePoint()
    {
      if (SelectTeam == null)
      {
        return;
      }

      if (SelectTeamElement == null)
      {
        return;
      }

      RePoint(SelectTeamElement);
    }
    /// <summary>
    /// 删除指定点组元素
    /// </summary>
    /// <param name="pointMember"></param>
    public void RePoint(PointMember pointMember)
    {
      if (pointMember == null)
      {
        return;
      }

      SelectTeamElements.Remove(pointMember);

      foreach (var item in SelectTeamElements)
      {
        item.Idex = SelectTeamElements.IndexOf(item);
        item.NotifyPropertiesChanged();
      }
    }

    /// <summary>
    /// 删除【选中的】已选点
    /// </summary>
    public void RemoveChoosedPoint()
    {
      if (SelectTeam == null)
      {
        return;
      }

      // Materialised with ToList so items can be removed while iterating.
      List<PointMember> chooseds = SelectTeamElements.Where(t => t.IsChoosed).ToList();
      foreach (var item in chooseds)
      {
        SelectTeamElements.Remove(item);
      }

      foreach (var item in SelectTeamElements)
      {
        item.Idex = SelectTeamElements.IndexOf(item);
      }
    }

    /// <summary>
    /// 序号上浮
    /// </summary>
    public void IndexUp()
    {
      if (SelectTeam == null)
      {
        return;
      }

      if (SelectTeamElement == null)
      {
        return;
      }
      IndexUp(SelectTeamElement);
    }

    /// <summary>
    /// Swaps Idex with the preceding element and re-sorts by Idex, which acts as a swap when Idex
    /// matches the position. Example: Idex [0,1,2], moving the third up gives [0,2,1], so the order
    /// becomes a, c, b; an index of 0 or -1 changes nothing.
    /// </summary>
    public void IndexUp(PointMember pointMember)
    {
      PointMember pm = pointMember;
      int idx = SelectTeamElements.IndexOf(pointMember);
      if (idx > 0)
      {
        SelectTeamElements[idx].Idex--;
        SelectTeamElements[idx - 1].Idex++;
        List<PointMember> ties = SelectTeamElements.OrderBy(t => t.Idex).ToList();
        SelectTeamElements.Clear();
        SelectTeamElements.AddRange(ties);
      }
    }

    /// <summary>
    /// 序号下沉
    /// </summary>
    public void IndexDown()
    {
      if (SelectTeam == null)
      {
        return;
      }

      if (SelectTeamElement == null)
      {
        return;
      }
      IndexDown(SelectTeamElement);
    }

    /// <summary>
    /// Swaps Idex with the following element and re-sorts, in the same way as IndexUp.
    /// </summary>
    public void IndexDown(PointMember pointMember)
    {
      PointMember pm = pointMember;
      int idx = SelectTeamElements.IndexOf(pointMember);
      if (idx >= 0 && idx < SelectTeamElements.Count - 1)
      {
        // This mirrors IndexUp. The last element is never moved down, and an item not in the list
        // (IndexOf -1) is ignored.
        SelectTeamElements[idx].Idex++;
        SelectTeamElements[idx + 1].Idex--;
        List<PointMember> ties = SelectTeamElements.OrderBy(t => t.Idex).ToList();
        SelectTeamElements.Clear();
        SelectTeamElements.AddRange(ties);
      }
    }

    public void AutoIndex()
    {
      AutoIndex(SelectTeam);
    }

    /// <summary>
    /// Numbers the members from 1 in the default string order of POINT_NAME. Example: "P2", "P10",
    /// "P1" sort as P1, P10, P2 and get 1, 2, 3. The team's own list keeps its order; only the
    /// working list is shown sorted, and only when the team is selected.
    /// </summary>
    public void AutoIndex(Team team)
    {
      if (team == null)
      {
        return;
      }

      List<PointMember> ties = team.PointMembers.OrderBy(t => t.POINT_NAME).ToList();

      int idx = 1;
      foreach (var item in ties)
      {
        item.Idex = idx++;
      }

      if (team.Equals(SelectTeam))
      {
        SelectTeamElements.Clear();
        SelectTeamElements.AddRange(ties);
      }
    }

    /// <summary>
    /// 读取记事本的点列表，并加入到队列
    /// </summary>
    /// <param name="fileName">文件名</param>
    public void ImportTeam(string fileName)
    {
      if (SelectTeam == null)
      {
        return;
      }

      ImportTeam(SelectTeam, fileName);

    }

    /// <summary>
    /// Reads point names split on CR, LF and commas, with empty entries dropped and tokens not
    /// trimmed, so " B" stays distinct from "B". Each name is appended, duplicates included, with
    /// Idex continuing from the highest existing value: if the max is 3, the first imported name
    /// gets 3. Unknown names keep PointId -1.
    /// </summary>
    public void ImportTeam(Team team, string fileName)
    {
      if (team == null)
      {
        return;
      }

      // Looks up study points in CurrentProject, whatever project the team belongs to.
      List<StudyPoint> sps = StudyPointProvider.ProvideStudyPoints(CurrentProject, false);
      string allText = File.ReadAllText(fileName);
      string[] pointnames =
        allText.Split(new char[] { '\r', '\n', ',' }, StringSplitOptions.RemoveEmptyEntries);

      int pos = team.PointMembers.Count > 0 ?
          team.PointMembers.Max(t => t.Idex)
          : 0;

      foreach (var pn in pointnames)
      {
        var sp = sps.FirstOrDefault(t => t.POINT_NAME == pn);
        PointMember pm = new PointMember()
        {
          TeamId = team.ID,
          PointId = -1,
          POINT_NAME = pn,
          Idex = pos++,
          TEAM_NAME = team.TEAM_NAME
        };

        if (sp != null)
        {
          pm.PointId = sp.ID;
        }

        team.PointMembers.Add(pm);
      }

      // Persists through the current project's BLL, and the result is not checked before the
      // working list is refreshed.
      teambll.UpdatePointsInTeam(team);

      SelectTeamElements.Clear();
      SelectTeamElements.AddRange(team.PointMembers);
    }
  }
}

/*
 * Manages the list of projects, each tied to its own database, for a UI that binds to its
 * properties and listens to its broadcast messages and progress reports. RefreshAsync loads the
 * projects and database names once, and it creates the project store manager that creating,
 * updating and deleting depend on, so it must run first. New and removed projects are held in
 * pending lists until Refresh merges them into ProjectList. The create, repair and select paths
 * make sure a project's database exists and has the right structure before it becomes the opening
 * database and FinishCheckSelectedProjectEvent is raised. Projects can also be backed up to and
 * restored from CSV, or rebuilt from a JSON backup downloaded by code, with each record's backup
 * IDs remapped to the IDs given on insert.
 */
using FreeSqlEx;
using AlveTix;
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.MsBLL;
using TMOS_BLL.OperationBLL.Project;
using TMOS_BLL.OperationBLL.Project.ProjectBackUpModels;
using TMOS_DAL.MODEL;
using TsControlor.Model;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// Acts as the project controller. It exposes editable fields (ProjectName, ProjectRemark,
    /// NotAllowAutoStartUp, SelectedDB) that mirror the selected project and are written back by
    /// SetModelProperties, and it reports status through the inherited broadcast and progress
    /// methods.
    /// </summary>
    public class ProjBLL : MsgBroadcaster, IProjectController
    {
        public const string PROJECT_STATES = "ProjectStates";
        /// <summary>
        /// 安全
        /// </summary>
        public bool NotAllowAutoStartUp { get => notAllowAutoStartUp; set { notAllowAutoStartUp = value; risPropertyChanged(nameof(NotAllowAutoStartUp)); } }
        /// <summary>
        /// 是否在新建项目的时候初始化数据库
        /// </summary>
        public bool CreateDbWhileAddProject { get => createDbWhileAddProject; set { createDbWhileAddProject = value; risPropertyChanged(nameof(CreateDbWhileAddProject)); } }

        private string selectedDB;
        /// <summary>
        /// 选择打开的数据库
        /// </summary>
        public string SelectedDB { get => selectedDB; set { selectedDB = value; Set(ref selectedDB, value); } }

        /// <summary>
        /// Code appended to the download endpoint by RecoverFromPlatform to choose which backup to
        /// fetch.
        /// </summary>
        public string DownLoadCode { get; set; }

        /// <summary>
        /// Values for CreateProjectMethod. Local creation only prepares the database, while
        /// platform creation also downloads and restores a backup into it after the project is
        /// created.
        /// </summary>
        public const int CREATE_MODE_LOCAL = 0;
        public const int CREATE_MODE_PLATFORM = 1;

        /// <summary>
        /// 建立项目方式，可选值有CREATE_MODE_LOCAL，CREATE_MODE_PLATFORM：云数据
        /// </summary>
        public int CreateProjectMethod
        {
            // Choosing platform mode writes the field behind CreateDbWhileAddProject directly.
            // This forces a fresh database but raises no change notification for that property,
            // and switching back to local leaves the field true.
            get => createProjectMethod; set
            {
                createProjectMethod = value;
                if (value == CREATE_MODE_PLATFORM)
                {
                    createDbWhileAddProject = true;
                }
            }
        }

        /// <summary>
        /// 获取项目列表，包含临时新建的项目
        /// </summary>
        /// <returns></returns>
        public List<TMOSProject> ProvideAllProjects()
        {
            // Builds a new list on each call, so callers get a snapshot that includes projects
            // staged by AddProject but not yet merged by Refresh.
            List<TMOSProject> returnValue = new List<TMOSProject>(ProjectList.Count + tempAddProjects.Count);
            returnValue.AddRange(ProjectList);
            returnValue.AddRange(tempAddProjects);
            return returnValue;
        }
        /// <summary>
        /// 选择的项目
        /// </summary>
        public TMOSProject SelectProject
        {
            get => selectProject;
            set
            {
                selectProject = value;
                // A non-null project copies its name, remark, start-up flag and database into the
                // editable properties. Setting null keeps the previous edit values and only
                // notifies.
                if (value != null)
                {
                    ProjectName = value.ProjectName;
                    ProjectRemark = value.ReMark;
                    NotAllowAutoStartUp = value.NotAllowAutoStartUp;
                    SelectedDB = value.DBName;
                }
                risPropertyChanged(nameof(SelectProject));
            }
        }

        /// <summary>
        /// 管理的项目列表,
        /// </summary>
        public ObservableRangeCollection<TMOSProject> ProjectList { get; } = new ObservableRangeCollection<TMOSProject>();
        /// <summary>
        /// 项目数据库名称列表
        /// </summary>
        public ObservableRangeCollection<string> DbLists { get; } = new ObservableRangeCollection<string>();

        /// <summary>
        /// 选择的项目的备注
        /// </summary>
        public string ProjectRemark { get => projectRemark; set { if (projectRemark != value) { projectRemark = value; risPropertyChanged(nameof(ProjectRemark)); } } }

        /// <summary>
        /// 选择的项目的名称
        /// </summary>
        public string ProjectName { get => projectName; set => Set(ref projectName, value); }

        /// <summary>
        /// Passed to the database availability checks in RefreshAsync and checkTable.
        /// </summary>
        public CancellationToken CancellationToken { get; set; } = CancellationToken.None;
        private bool notAllowAutoStartUp = false;
        private bool createDbWhileAddProject = true;
        private int createProjectMethod = CREATE_MODE_LOCAL;
        /// <summary>
        /// Set by the first RefreshAsync call so the load runs only once per instance.
        /// </summary>
        private bool haveInitial = false;
        private TMOSProject selectProject;
        private string projectRemark;
        private string projectName;
        private bool createDefaultTask;
        /// <summary>
        /// Projects deleted through DeleteProject that Refresh still has to remove from ProjectList
        /// and the staging list. Every access locks this list.
        /// </summary>
        private List<TMOSProject> deleteLists = new List<TMOSProject>();
        /// <summary>
        /// Projects created by AddProject, held here until Refresh moves them into ProjectList.
        /// Every access locks this list.
        /// </summary>
        private List<TMOSProject> tempAddProjects = new List<TMOSProject>();

        public ProjBLL()
        {
        }

        /// <summary>
        /// Created only in RefreshAsync, so the add, update and delete methods need that call to
        /// have run first.
        /// </summary>
        private TMOSProjectBLL projManager { get; set; }

        public void Refresh()
        {
            // Deletions are applied before additions. A project staged by AddProject and then
            // deleted is therefore dropped from the staging list and never reaches ProjectList.
            lock (deleteLists)
            {
                foreach (var item in deleteLists)
                {
                    ProjectList.Remove(item);
                    lock (tempAddProjects)
                    {
                        tempAddProjects.Remove(item);
                    }
                }
                deleteLists.Clear();
            }
            lock (tempAddProjects)
            {
                ProjectList.AddRange(tempAddProjects);
                tempAddProjects.Clear();
            }
            // Raises a change notification on every project so bound views pick up values edited
            // in place, such as a rename through UpdateProject.
            foreach (var item in ProjectList)
            {
                item?.RisPropertyChanged();
            }
        }

        public async Task<bool> RefreshAsync()
        {
            if (haveInitial)
            {
                return true;
            }
            // The flag is set before any work, so every later call returns true without reloading,
            // whatever the first call's result was.
            haveInitial = true;
            bool success = true;
            List<TMOSProject> projs = new List<TMOSProject>();
            List<string> dbList = new List<string>();
            projManager = new TMOSProjectBLL()
            {
                MsgBroadCast = risMsgBroadCast
            };
            // The database checks and queries run on the thread pool. The observable collections
            // are filled only after the await, outside that background task.
            await Task.Run(async () =>
            {
                // success tracks the overall result. A failed table check or an unavailable "fmos"
                // database sets it to false, but loading still continues so whatever can be listed
                // is shown.
                success = SyncStructureTool.CheckTable<TMOSProject>("fmos", DBSetting.GetSetting());
                var enSureRes = await SyncStructureTool.EnsureDbAvailable("fmos", DBSetting.GetSetting(), CancellationToken);
                if (!enSureRes.IsSuccess)
                {
                    risMsgBroadCast("fmos NotAvailable ! ");
                    success = false;
                    // Waits ten seconds after reporting the unavailable database before going on.
                    await Task.Delay(10000);
                }
                if (!success)
                {
                    if (SyncStructureTool.LastException != null)
                    {
                        risMsgBroadCast(SyncStructureTool.LastException.Message);
                    }
                    success = false;
                }

                // ListAll is the first operand of the conjunction, so the project list is always
                // read even when success is already false.
                success = projManager.ListAll(out projs) && success;
                dbList = FreeSqlHelper.GetExistedDbNames(DBSetting.GetSetting());
                // "fmos" holds the project records themselves, so it is removed from the databases
                // a project can be placed in.
                dbList.Remove("fmos");

                IAccountPermissionManager accountManager = DIC.GetInstanceOrNull<IAccountPermissionManager>();
                if (accountManager != null && accountManager.CurrentAccount != null)
                {
                    // Non-admin accounts see only their own projects plus those with an empty
                    // owner. With no account manager or no current account, nothing is filtered.
                    if (!accountManager.IsAdmin(accountManager.CurrentAccount))
                    {
                        //除了管理员，其他账户只能显示自己创建的账户
                        projs.RemoveAll(it => !FormatHelper.IsNullOrEmpty(it.Owner) && it.Owner != accountManager.CurrentAccount.UseName);
                    }
                }
            });
            ProjectList.AddRange(projs);
            DbLists.AddRange(dbList);
            // Preselects the first project database, so creating a project on an existing database
            // has a default.
            if (dbList.Count > 0)
            {
                SelectedDB = dbList[0];
            }

            await Task.Run(() => SetProjectSummary(projs));
            return success;
        }

        /// <summary>
        /// Raised with a project once its database is ready and it has become the opening one. The
        /// task a handler returns is not awaited by the raisers.
        /// </summary>
        public event Func<TMOSProject, Task> FinishCheckSelectedProjectEvent;

        /// <summary>
        /// 设置当前操作的项目为上次打开的项目
        /// </summary>
        /// <param name="isCheckTable">检查表是否需要修复</param>
        /// <returns></returns>
        public async Task SetDefaultProjectAsCurrentProject(bool isCheckTable)
        {
            var setting = DBSetting.GetSetting();
            // Finds the project whose database is the one recorded as opening in the shared
            // setting. If none matches, nothing changes.
            var pj = ProjectList.Find(p => p != null && p.DBName == setting.OpeningDB);
            if (pj == null)
            {
                return;
            }
            await SetProjectAsCurrentProject(pj, isCheckTable);
        }
        /// <summary>
        /// 设置选择的项目为当前的项目，如果方法执行完毕，选择的项目对象实例仍然是同一个对象
        /// </summary>
        /// <param name="pj"></param>
        /// <param name="isCheckTable"></param>
        /// <returns></returns>
        public async Task SetProjectAsCurrentProject(TMOSProject pj, bool isCheckTable = true)
        {
            // Existing database names are compared against the lowercased project database name. A
            // missing database is created, added to DbLists and given its table structure, so the
            // table check is skipped for it.
            var dbs = FreeSqlHelper.GetExistedDbNames(DBSetting.GetSetting());
            bool isNewDb = !dbs.Contains(pj.DBName.ToLower());
            if (isNewDb)
            {
                var res = FreeSqlHelper.CreateDbWhileDbNoExisted(pj.DBName, DBSetting.GetSetting());
                if (!res.IsSuccess)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("OperationFailFormat", res.ErrorMessage));
                    return;
                }
                DbLists.Add(pj.DBName);
                await StructureDb(pj.DBName, DBSetting.GetSetting());
            }
            else //非新数据库
            {
                if (isCheckTable)
                {
                    //修复数据库可能存在的问题
                    await checkTable(pj);
                }
            }
            // The database is recorded as opening and the project selected only after the database
            // is ready, so event handlers see a usable database.
            DBSetting.GetSetting().OpeningDB = pj.DBName;
            SelectProject = pj;
            // Handlers get the same instance rather than a copy. Their task is not awaited, so
            // this method can finish before they do.
            FinishCheckSelectedProjectEvent?.Invoke(pj);
        }

        private async Task checkTable(TMOSProject pj)
        {
            //修复数据库可能存在的问题
            var enSureRes = await FreeSqlEx.SyncStructureTool.EnsureDbAvailable(pj.DBName, DBSetting.GetSetting(), CancellationToken);
            // If the database is not available, the method reports it, waits ten seconds and then
            // still runs the table check.
            if (!enSureRes.IsSuccess)
            {
                risMsgBroadCast("fmos NotAvailable! ");
                await Task.Delay(10000);
            }

            // MDbStructure reports progress as (value, max), and the lambda swaps these into the
            // (max, value) order that risDisProcess takes. A returned exception is broadcast with
            // a repair hint and not rethrown.
            Exception ex = MDbStructure.CheckTable(pj.DBName, DBSetting.GetSetting(), (value, max) => { risDisProcess(max, value); });
            if (ex != null)
            {
                risMsgBroadCast(pj.ProjectName + " : " + ex.Message + ". " + FormatHelper.GetWord("DbRepairTips"));
            }
        }

        public async Task SetSelectedProjectAsCurrentProjectAsyn(TMOSProject TMOSProject, bool isCheckTable)
        {
            if (TMOSProject == null)
            {
                return;
            }

            // SelectProject is set first, so the editable properties are filled from this project
            // even if database preparation later fails and returns early.
            SelectProject = TMOSProject;
            await SetProjectAsCurrentProject(SelectProject, isCheckTable);
        }

        public async Task SetSelectedProjectAsCurrentProjectAsyn(bool isCheckTable)
        {
            if (SelectProject == null)
            {
                return;
            }
            await SetProjectAsCurrentProject(SelectProject, isCheckTable);
        }

        /// <summary>
        /// 删除选择的项目
        /// </summary>
        public void DeleteProject()
        {
            if (SelectProject == null)
            {
                return;
            }
            // The project is removed from ProjectList at once. The overload also queues it for
            // Refresh, which then finds nothing left to remove there.
            var deled = SelectProject;
            DeleteProject(deled);
            ProjectList.Remove(deled);
        }
        public void DeleteProject(TMOSProject TMOSProject)
        {
            // Deletes the stored record through projManager without checking its result. It then
            // queues the project so the next Refresh removes it from ProjectList and from the
            // staging list.
            projManager.Delete(TMOSProject);
            lock (deleteLists)
            {
                deleteLists.Add(TMOSProject);
            }
        }

        /// <summary>
        /// 更新选择的项目
        /// </summary>
        public void UpdataProject()
        {
            if (SelectProject == null)
            {
                return;
            }
            // The edited properties, plus the current account as owner, are written into the
            // selected object before saving. If the update fails, the object keeps the edited
            // values while the stored record does not.
            SetModelProperties(SelectProject);
            if (projManager.Update(SelectProject))
            {
                SelectProject.RisPropertyChanged();
                risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));
            }
            else
            {
                risMsgBroadCast(FormatHelper.GetFormatString("OperationFailFormat", projManager.LastException.Message));
            }
        }

        /// <summary>
        /// 修改项目的名称
        /// </summary>
        public CommonExecuteResult UpdateProject(TMOSProject TMOSProject, string newName)
        {
            // Uniqueness is checked against ProjectList only, so projects still in the staging
            // list are not compared. A duplicate returns a failed result without broadcasting.
            if (ProjectList.FirstOrDefault(t => t.ProjectName == newName) != null)
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetFormatString("CannotUseTheNameFormat", newName)));
            }
            // The in-memory name changes before the store is updated, so it stays changed even if
            // the update fails.
            TMOSProject.ProjectName = newName;
            var pjid = TMOSProject.ID; ;
            // Updates only the ProjectName column of the row with the matching ID. Other stored
            // fields are left unchanged.
            if (projManager.Update(t => t.ProjectName, newName, t => t.ID == pjid))
            {
                return CommonExecuteResult.Success;
            }
            else
            {
                return new CommonExecuteResult(projManager.LastException);
            }
        }
        /// <summary>
        /// 自动将ProjectName、ProjectRemark属性的值赋值到project当中
        /// </summary>
        private void SetModelProperties(TMOSProject project)
        {
            project.ProjectName = ProjectName;
            project.ReMark = ProjectRemark;
            project.NotAllowAutoStartUp = NotAllowAutoStartUp;
            // The owner is overwritten only when a current account exists; otherwise the project
            // keeps its existing owner.
            IAccountPermissionManager accountManager = DIC.GetInstanceOrNull<IAccountPermissionManager>();
            if (accountManager != null && accountManager.CurrentAccount != null)
            {
                project.Owner = accountManager.CurrentAccount.UseName;
            }
        }
        /// <summary>
        /// 异步创建一个项目，添加到数据库当中，并且返回执行结果，结果中包含新建的项目
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public async Task<CommonExecuteResult<TMOSProject>> AddProject(string name)
        {
            var res = new CommonExecuteResult<TMOSProject>();
            // Same ProjectList-only duplicate check as the rename, but here the failure is also
            // broadcast.
            if (ProjectList.Exists(p => p.ProjectName == name))
            {
                res.InnerException = new Exception(FormatHelper.GetFormatString("NameAlreadyExistFormat", name));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            var pj = new TMOSProject();
            pj.ProjectName = name;
            // The current database count selects the trailing letter of the generated name, as
            // worked through in GetRandomDbName.
            pj.DBName = GetRandomDbName(DbLists.Count);
            IAccountPermissionManager accountManager = DIC.GetInstanceOrNull<IAccountPermissionManager>();
            if (accountManager != null && accountManager.CurrentAccount!=null)
            {
                pj.Owner =accountManager.CurrentAccount.UseName;
            }
            // A failed insert stops here, before any database is created.
            if (!projManager.Add(pj))
            {
                res.InnerException = projManager.LastException;
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            // Repair creates and structures the database, or repairs an existing one, without
            // progress reporting and without switching the current project.
            var resPairRes = await Repair(pj, (value, max) => { }, false);
            if (resPairRes.IsSuccess)
            {
                // Only a successfully prepared project is staged. On failure the stored record
                // remains, but the project appears in neither list.
                lock (tempAddProjects)
                {
                    tempAddProjects.Add(pj);
                }
            }
            // The result carries the new project even when repair failed, with IsSuccess and the
            // error copied from the repair result.
            res.SetInnerExecption(resPairRes);
            res.IsSuccess = resPairRes.IsSuccess;
            res.Content = pj;
            return res;
        }
        public async Task RecoverFromPlatform(TMOSProject project)
        {
            // Read once at the start, so the same code is used for the whole download.
            var downloadCode = DownLoadCode;

            // Downloads go into a temp folder under the application base directory. If the folder
            // cannot be made, the method reports this and stops.
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");
            var res = FileHelper.CheckDirectory(dir);
            if (!res.IsSuccess)
            {
                risMsgBroadCast(res.ErrorMessage);
                return;
            }


            // The file is named after the project database. Any old copy is deleted first,
            // ignoring errors.
            string localPath = Path.Combine(dir, project.DBName + ".download.json");
            if (File.Exists(localPath))
            {
                try
                {
                    File.Delete(localPath);
                }
                catch
                {
                }
            }

            string url = "http://203.0.113.10:8080/api/files/download/" + downloadCode;

            // A failed download is broadcast and ends the restore before anything is read.
            var downLoadRes = await downLoadFile(url, localPath);//用异步在更新进度条

            if (!downLoadRes.IsSuccess)
            {
                risMsgBroadCast(downLoadRes.ErrorMessage);
                return;
            }

            ProjectBackUp projectBackUp;
            try
            {
                string json = File.ReadAllText(localPath);
                // The downloaded text is parsed as JSON into a ProjectBackUp. Read or parse errors
                // are broadcast and end the restore.
                System.Web.Script.Serialization.JavaScriptSerializer jss = new System.Web.Script.Serialization.JavaScriptSerializer();
                projectBackUp = jss.Deserialize<ProjectBackUp>(json);
            }
            catch (Exception ex)
            {
                risMsgBroadCast(ex.Message);
                return;
            }
            if (projectBackUp != null)
            {
                await RecoverProject(projectBackUp, project);
            }
            // Sets the progress to full at the end, including when deserialization produced null
            // and nothing was restored.
            risDisProcess(1, 1);
        }
        private async Task RecoverProject(ProjectBackUp projectBackUp, TMOSProject project)
        {
            ProgressMsg = FormatHelper.GetWord(TMOSBLLCONSTR.Restoring) + "...";
            // The progress scale has one step per task plus five. Steps one to four mark
            // reflectors, study points, teams and point members, and tasks then count up from
            // five. For example, three tasks give a maximum of eight, with the tasks reported as
            // five, six and seven.
            MaxProgressValue = projectBackUp.Tasks.Count + 5;
            //恢复仪器信息
            var instrument = new Instrument() { Name = project.ProjectName };

            // One instrument named after the project is added first. Its ID and name are then
            // copied into every restored study point.
            new InstrumentBLL(project.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            }.Add(instrument);

            //恢复棱镜信息
            TMOSReflectorDefineBLL reflectorBLL = new TMOSReflectorDefineBLL(project.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };
            // Records are restored in dependency order: reflectors, study points, teams, point
            // members, tasks, then original data and cycle info. Each parent's insert gives it a
            // new ID, and the loops that follow rewrite the matching backup references to that ID
            // before the child records are converted and inserted.
            foreach (var reflectorBackUp in projectBackUp.Reflectors)
            {
                var reflector = reflectorBackUp.GetTMOSReflector();
                // A reflector equal to one of the default reflectors reuses that default's ID
                // instead of being inserted. Any other reflector is inserted, and a failed insert
                // ends the restore with the earlier inserts kept.
                var defaultR = TMOSReflectorDefineBLL.DefaultReflectors.FirstOrDefault(t => t.IsSameAs(reflector));
                if (defaultR != null)
                {
                    reflector.ID = defaultR.ID;
                }
                else if (!reflectorBLL.Add(reflector))
                {
                    return;
                }
                //顺便修改所有测站棱镜编号
                foreach (var item in projectBackUp.StudyPoints.Where(t => t.ReflectorId == reflectorBackUp.Id))
                {
                    item.ReflectorId = reflector.ID;
                }
            }
            //恢复测站信息
            risDisProcess(1);
            StudyPointBLL spbll = new StudyPointBLL(project.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };
            foreach (var studyPointBackUp in projectBackUp.StudyPoints)
            {
                // Each point is linked to the new instrument, and a failed insert ends the
                // restore.
                var sp = studyPointBackUp.ToStudyPoint();
                sp.InstrumentID = instrument.ID;
                sp.Instrument_Name = instrument.Name;
                if (!spbll.Add(sp))
                {
                    return;
                }
                //顺便修改所有点号集合、点、后视，测站棱镜编号
                foreach (var item in projectBackUp.PointMembers.Where(t => t.PointId == studyPointBackUp.Id))
                {
                    item.PointId = sp.ID;
                }

                // Original data refers to a study point both as the measured point and as the
                // station. Either name left empty is filled from the inserted point.
                foreach (var item in projectBackUp.OriginalDatas.Where(t => t.PointId == studyPointBackUp.Id))
                {
                    item.PointId = sp.ID;
                    if (string.IsNullOrEmpty(item.PointName))
                    {
                        item.PointName = sp.POINT_NAME;
                    }

                }
                foreach (var item in projectBackUp.OriginalDatas.Where(t => t.StationId == studyPointBackUp.Id))
                {
                    item.StationId = sp.ID;
                    if (string.IsNullOrEmpty(item.StationName))
                    {
                        item.StationName = sp.POINT_NAME;
                    }
                }
                foreach (var item in projectBackUp.CycInfos.Where(t => t.StationId == studyPointBackUp.Id))
                {
                    item.StationId = sp.ID;
                }
                // Cycle info refers to study points as station and as back sight, and both
                // references are remapped.
                foreach (var item in projectBackUp.CycInfos.Where(t => t.BackSightId == studyPointBackUp.Id))
                {
                    item.BackSightId = sp.ID;
                }
                foreach (var item in projectBackUp.Tasks.Where(t => t.StationId == studyPointBackUp.Id))
                {
                    item.StationId = sp.ID;
                }
                // Study points refer to their station through StationId. Only points that come
                // after the station in the backup list are inserted with its new ID.
                foreach (var item in projectBackUp.StudyPoints.Where(t => t.StationId == studyPointBackUp.Id))
                {
                    item.StationId = sp.ID;
                }
            }
            risDisProcess(2);


            //恢复队伍信息
            TeamBLL tbll = new TeamBLL(project.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };
            foreach (var teamBackUp in projectBackUp.Teams)
            {
                // Each team's new ID is written into point members and tasks before those are
                // inserted. A failed insert ends the restore.
                var team = teamBackUp.ToTeam();
                if (!tbll.Add(team))
                {
                    return;
                }
                //将点号集合，任务中的对应历史队伍编号改为插入时的新编号
                foreach (var item in projectBackUp.PointMembers.Where(t => t.TeamId == teamBackUp.Id))
                {
                    item.TeamId = team.ID;
                }
                foreach (var item in projectBackUp.Tasks.Where(t => t.TeamId == teamBackUp.Id))
                {
                    item.TeamId = team.ID;
                }
            }
            risDisProcess(3);

            //恢复点号名称集合
            PointMemberBLL pmbll = new PointMemberBLL(project.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };
            // Point members are inserted in one batch after both their point and team references
            // have been remapped.
            pmbll.AddRange(projectBackUp.PointMembers.Select(t => t.ToPointMember()));
            risDisProcess(4);

            TMOSTaskBLL tbb = new TMOSTaskBLL(project.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };

            OriginalDataBLL orBll = new OriginalDataBLL(project.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };
            CycInfoBLL cycbll = new CycInfoBLL(project.DBName)
            {
                MsgBroadCast = risMsgBroadCast
            };

            // Task progress starts after the four fixed steps.
            int process = 5;

            //任务需要的最大Cyc-task编号
            List<Tuple<TMOSTask, int>> maxCycs = new List<Tuple<TMOSTask, int>>();
            //恢复任务信息
            foreach (var taskBackUp in projectBackUp.Tasks)
            {
                // For each task, a date task, a time task and a setting sharing the task's name
                // are created, and the task is linked to them by that name before it is inserted.
                var task = taskBackUp.ToTmosTask();
                // The backup ID is kept because the remapping below must find records by the old
                // ID after the task gets its new one.
                var oldTaskId = taskBackUp.Id;

                new DateTaskBLL(project.DBName) { MsgBroadCast = risMsgBroadCast }.Add(new DateTask() { DateTimeName = task.TaskName });

                new TimeTaskBLL(project.DBName) { MsgBroadCast = risMsgBroadCast }.Add(new TimeTask() { DateTaskName = task.TaskName, CH = 1, StartTimeType = TimeTaskStartTime.Timing });

                new TMOSSettingBLL(project.DBName) { MsgBroadCast = risMsgBroadCast }.Add(new TMOSSetting() { Name = task.TaskName });

                task.DateTaskName = task.TaskName;
                task.SettingName = task.TaskName;
                tbb.Add(task);
                //接轨O-INDEX中的STATIONID改变等
                long maxCyc = 0;
                // Also finds the highest cycle number among this task's original data, which is
                // used below to rebuild the per-cycle statistics. A task without data keeps 0.
                foreach (var item in projectBackUp.OriginalDatas.Where(t => t.TaskId == oldTaskId))
                {
                    item.TaskId = task.ID;
                    maxCyc = Math.Max(maxCyc, item.Cyc);
                }
                foreach (var item in projectBackUp.CycInfos.Where(t => t.TaskId == oldTaskId))
                {
                    item.TaskId = task.ID;
                }
                maxCycs.Add(new Tuple<TMOSTask, int>(task, (int)maxCyc));

                risDisProcess(process++);
            }
            // Original data and cycle info are inserted only after every task has been inserted,
            // so all their TaskId values already hold the new IDs.
            orBll.AddRange(projectBackUp.OriginalDatas.Select(t => t.ToOriginalData()));
            cycbll.AddRange(projectBackUp.CycInfos.Select(t => t.ToCycInfo()));

            // Statistics are computed for each task's cycles, from 1 up to its maximum, one await
            // per cycle. A maximum of 3 calls the handler with cycles 1, 2 and 3, and a maximum of
            // 0 skips the task.
            foreach (var item in maxCycs)
            {
                for (int i = 1; i <= item.Item2; i++)
                {
                    var dbsuccess = await AfterMsOneCycHandler.StatisticAndSaveAsync(project, item.Item1, i);
                }
            }
        }
        /// <summary>
        /// Streams the response body straight to the file. ResponseHeadersRead returns once the
        /// headers arrive, and a non-success status throws from EnsureSuccessStatusCode. Any
        /// exception, including network and file errors, becomes a failed result, and
        /// FileMode.Create overwrites an existing file.
        /// </summary>
        private static async Task<CommonExecuteResult> downLoadFile(string url, string localPath)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    using (HttpResponseMessage response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        // 确保请求成功
                        response.EnsureSuccessStatusCode();

                        // 创建本地文件流
                        using (Stream stream = await response.Content.ReadAsStreamAsync())
                        using (FileStream fileStream = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            // 将远程文件复制到本地文件流
                            await stream.CopyToAsync(fileStream);
                        }
                    }
                    return CommonExecuteResult.Success;
                }
                catch (Exception ex)
                {
                    return new CommonExecuteResult(ex);
                }
            }
        }

        /// <summary>
        /// 根据ProjectName等属性新建项目，必要时新建数据库，并且设置新建的项目为当前操作项目
        /// </summary>
        /// <returns></returns>
        [Description("新建项目、数据库，并且设置新建的项目为当前操作项目")]
        public async Task<CommonExecuteResult<TMOSProject>> CreateProjAndSetAsCurrentProjectAsync()
        {
            var res = new CommonExecuteResult<TMOSProject>();
            // Checks run in this order: empty name, duplicate name in ProjectList, then, when
            // reusing a database, whether one was selected. Each failure is broadcast and returned
            // without storing anything.
            if (string.IsNullOrEmpty(ProjectName))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NameCannotBeEmpty"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            if (ProjectList.Exists(p => p.ProjectName == ProjectName))
            {
                res.InnerException = new Exception(FormatHelper.GetFormatString("NameAlreadyExistFormat", ProjectName));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            if (!CreateDbWhileAddProject && string.IsNullOrEmpty(SelectedDB))
            {
                res.InnerException = new Exception(FormatHelper.GetWord("NeedSelectExistDataBase"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            var pj = new TMOSProject();
            SetModelProperties(pj);
            // A new project either gets a generated database name or shares the selected existing
            // database.
            if (CreateDbWhileAddProject)
            {
                pj.DBName = GetRandomDbName(DbLists.Count);
            }
            else
            {
                pj.DBName = SelectedDB;
            }
            if (!projManager.Add(pj))
            {
                res.InnerException = projManager.LastException;
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            // Unlike AddProject, the project goes straight into ProjectList before its database is
            // prepared, so it stays listed even if repair fails.
            ProjectList.Add(pj);
            // Repair prepares the database with visible progress but does not switch the current
            // project; that happens below.
            var repairRes = await Repair(pj, risDisProcess, false);
            if (repairRes.IsSuccess)
            {
                if (CreateProjectMethod == CREATE_MODE_PLATFORM)
                {
                    // In platform mode, the downloaded backup is restored into the freshly
                    // prepared database before it becomes current.
                    await RecoverFromPlatform(pj);
                }
                // Table checking is skipped because Repair has just prepared the database.
                await SetProjectAsCurrentProject(pj, false);
            }
            res.InnerException = repairRes.InnerException;
            res.IsSuccess = repairRes.IsSuccess;
            res.Content = pj;
            return res;
        }

        private static string GetRandomDbName(int existDbCount)
        {
            // The count modulo 25, plus 97, gives a code from 97 to 121, so the suffix is a
            // lowercase letter from 'a' to 'y'. For example, 27 existing databases give 2, code 99
            // and letter 'c'. The full name is "f", then a fourteen-digit local timestamp to the
            // second, then that letter.
            int a = existDbCount % 25;
            a += 97;
            if (a > 122)
            {
                a = 97;
            }
            return "f" + DateTime.Now.ToString("yyyyMMddHHmmss") + new string((char)(a), 1);
        }
        /// <summary>
        /// 修复选择的项目集合数据库
        /// </summary>
        /// <param name="projects"></param>
        /// <returns></returns>
        public async Task RepairSelectedProjects(List<TMOSProject> projects)
        {

            DBSetting dbSetting = DBSetting.GetSetting();
            int process = 1;
            // Detailed checking is requested only when a single project is repaired.
            bool checkDetail = projects.Count == 1;
            foreach (var p in projects)
            {
                // The message shows the share of projects reached, counting the current one; with
                // four projects, the second shows 50.00. The first failed repair stops the loop,
                // so later projects are left as they are and no success message appears.
                var res = await Repair(p, (max, value) =>
                {
                    risDisProcess(max, value, FormatHelper.GetFormatString("RepairingProjectFormat", "[" + p.ProjectName + "] ", (process * 100.0 / projects.Count).ToString("F2")));
                }, checkDetail);
                if (!res.IsSuccess)
                {
                    return;
                }
                process++;
            }
            // A single project's outcome is left to the progress display, so the overall success
            // message appears only when several were repaired.
            if (projects.Count > 1)
            {
                risMsgBroadCast(FormatHelper.GetWord("OperationSuccess"));
            }

        }
        private async Task<CommonExecuteResult> Repair(TMOSProject pj, Action<int, int> processCallback, bool setCurrentProject)
        {
            DBSetting setting = DBSetting.GetSetting();
            //检查是否数据库存在，不存在就创建一个新的
            var dbs = FreeSqlHelper.GetExistedDbNames(DBSetting.GetSetting());
            // Same lowercase name comparison as when selecting a project. A missing database is
            // created and structured, and no repair runs on it.
            bool isNewDb = !dbs.Contains(pj.DBName.ToLower());
            if (isNewDb)
            {
                var res = FreeSqlHelper.CreateDbWhileDbNoExisted(pj.DBName, DBSetting.GetSetting());
                if (!res.IsSuccess)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("OperationFailFormat", res.ErrorMessage));
                    return res;
                }
                DbLists.Add(pj.DBName);
                await StructureDb(pj.DBName, setting);
            }
            else
            {
                // For SQLite, the existing database file is copied before repair, leaving a
                // timestamped copy of the state before repair.
                if (setting.DBType == DBSetting.DBTYPE_SQLITE)
                {
                    BackUpSqliteDbFile(pj, setting);
                }

                bool success = await RepairDb(pj.DBName, setting, processCallback);
                // Completes the progress display whether or not the repair succeeded.
                processCallback.Invoke(1, 1);
                if (!success)
                {
                    // The failure result carries MDbStructure's last exception, which may be null.
                    // The message is broadcast only when there is one.
                    var ex = MDbStructure.LastException;
                    if (ex != null)
                    {
                        risMsgBroadCast(FormatHelper.GetFormatString("ProjectRepairFailFormat", pj.ProjectName, ex.Message));
                    }
                    return new CommonExecuteResult(ex);
                }
            }
            // When requested, the project's database becomes the opening one, and handlers get a
            // cloned copy of the project rather than the instance held in the lists.
            if (setCurrentProject)
            {
                DBSetting.GetSetting().OpeningDB = pj.DBName;


                FinishCheckSelectedProjectEvent?.Invoke(CloneTool.Clone<TMOSProject>(pj));

            }
            return CommonExecuteResult.Success;
        }

        public void SaveSetting()
        {
            // Within this class, OpeningDB is only assigned on the shared setting object; this is
            // the method here that asks that object to save itself.
            DBSetting.GetSetting().SaveSetting();
        }
        /// <summary>
        /// 备份选择的项目（开启线程）
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [Description("使用线程将各个表保存到CSV格式，使用[表名]作为每个表的间隔")]
        public async Task<CommonExecuteResult> BackUpSelectProjectToCsvAsync(TMOSProject pj, string fileName)
        {
            if (pj == null)
            {
                // A null project returns a failed result without broadcasting, unlike the CSV
                // restore.
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("MustSelectOneProject")));
            }
            CommonExecuteResult res = new CommonExecuteResult();

            // The export runs on the thread pool. An exception is broadcast and recorded in the
            // result, which is returned once the background work has finished.
            await Task.Run(() =>
            {
                try
                {
                    MDbStructure.BackUpToCsv(pj.DBName, DBSetting.GetSetting(), fileName, (val, max) =>
                    {
                        risDisProcess(max, val);
                    });
                    res.IsSuccess = true;
                }
                catch (Exception ex)
                {

                    risMsgBroadCast(ex.Message);
                    res.InnerException = ex;
                    res.IsSuccess = false;
                }
            });
            return res;
        }

        private async Task FixId(string db)
        {
            // Runs after a CSV restore. For every stored point name and ID pair, it calls
            // UpdateTriggers.UpdatePointId on the database and reports progress as (count,
            // position). If the pairs cannot be listed, it ends without a message.
            await Task.Run(() =>
            {
                PointNameIDBLL bll = new PointNameIDBLL(db);
                if (!bll.ListAll(out List<PointNameID> pointNameids))
                {
                    return;
                }
                int process = 1;
                foreach (var pointNameid in pointNameids)
                {
                    UpdateTriggers.UpdatePointId(db, DBSetting.GetSetting(), pointNameid.POINT_NAME, pointNameid.ID);

                    risDisProcess(pointNameids.Count, process++);
                }
            });
        }

        /// <summary>
        /// 还原选择的项目（开启线程）
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        [Description("使用线程将CSV格式还原到数据库")]
        public async Task<CommonExecuteResult> ReductSelectProjectFromCsvAsync(TMOSProject pj, string fileName)
        {
            CommonExecuteResult res = new CommonExecuteResult();
            if (pj == null)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("MustSelectOneProject"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }

            //先检查表是否有数据，如果有数据则拒绝操作
            StudyPointBLL spbll = new StudyPointBLL(pj.DBName);
            // Restoring is allowed only into a project whose study point table has no rows with a
            // positive ID. A failed count, or any such row, returns a failed result before
            // anything is written.
            if (!spbll.Count(t => t.ID > 0, out long spCount))
            {
                res.InnerException = spbll.LastException;
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            if (spCount > 0)
            {
                res.InnerException = new Exception(FormatHelper.GetWord("ProjectDbMustBeEmpty"));
                risMsgBroadCast(res.ErrorMessage);
                return res;
            }
            // The restore, the summary update and the change notification run on the thread pool,
            // and errors become a failed result.
            await Task.Run(() =>
            {
                try
                {
                    ReductFromCsv(pj.DBName, fileName);
                    SetProjectSummary(new TMOSProject[] { pj });
                    pj.RisPropertyChanged();
                    res.IsSuccess = true;
                }
                catch (Exception ex)
                {
                    risMsgBroadCast(ex.Message);
                    res.IsSuccess = false;
                    res.InnerException = ex;
                }
            });
            // FixId runs after the restore whether it succeeded or failed.
            await FixId(pj.DBName);
            return res;
        }
        private async Task<bool> RepairDb(string dbName, DBSetting setting, Action<int, int> processCallback)
        {
            return await Task.Run(() =>
            {
                // MDbStructure reports (value, max), and the wrapper passes (max, value) to the
                // callback, the order that Repair's callers use. Its bool result becomes Repair's
                // success.
                return MDbStructure.Repair(dbName, setting, (value, max) => processCallback.Invoke(max, value));

            });
        }

        private void ReductFromCsv(string db, string fileName)
        {
            var setting = DBSetting.GetSetting();
            // Progress arguments are swapped into risDisProcess's (max, value) order, the same as
            // for backup.
            MDbStructure.ReductFromCsv(db, setting, fileName, (val, max) =>
            {
                risDisProcess(max, val);
            });
        }

        private async Task StructureDb(string dbName, DBSetting setting)
        {
            await Task.Run(() =>
            {
                // Builds the table structure on the thread pool, reporting progress in
                // risDisProcess's (max, value) order.
                return MDbStructure.Structure(dbName, setting, (value, max) =>
                {
                    risDisProcess(max, value);
                });
            });
        }

        /// <summary>
        /// 备份前一次Sqlite数据库文件
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="pj"></param>
        private static void BackUpSqliteDbFile(TMOSProject pj, DBSetting setting)
        {
            string dbFileName = Path.Combine(setting.DBDirectory, pj.DBName + ".db");
            // The copy goes into a "backup" folder and is named with the database name and a
            // timestamp. Copy errors are ignored, and if the folder cannot be made, nothing is
            // backed up or pruned.
            if (!FileHelper.CheckDirectory(Path.Combine(setting.DBDirectory, "backup")).IsSuccess)
            {
                return;
            }
            try
            {
                File.Copy(dbFileName, Path.Combine(setting.DBDirectory, "backup", pj.DBName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".db"));
            }
            catch
            {
            }
            // Backups are matched by file names that contain the database name, including the copy
            // just made.
            var files = Directory.GetFiles(Path.Combine(setting.DBDirectory, "backup")).Where(s => s.Contains(pj.DBName));
            List<FileInfo> fs = new List<FileInfo>();
            foreach (var f in files)
            {
                try
                {
                    fs.Add(new FileInfo(f));
                }
                catch
                {
                }
            }
            //最多保存固定的数量的备份
            if (fs.Count < 5)
            {
                return;
            }
            // With fewer than five matching files, nothing is pruned. Otherwise the oldest files
            // by last write time are deleted until at most five remain, and a failed delete is
            // skipped without counting. Seven files lose the two oldest, while exactly five files
            // lose the oldest one and leave four.
            int left = fs.Count;
            foreach (var f in fs.OrderBy(f => f.LastWriteTime))
            {
                try
                {
                    File.Delete(f.FullName);
                    left--;
                }
                catch
                {
                }
                if (left <= 5)
                {
                    break;
                }
            }
        }

        private void SetProjectSummary(IEnumerable<TMOSProject> projects)
        {
        }

        /// <summary>
        /// 修复项目数据库的时候是否也顺便修复创建默认的任务以及其关联信息
        /// </summary>
        public bool CreateDefaultTask { get => createDefaultTask; set => Set(ref createDefaultTask, value); }
    }
}

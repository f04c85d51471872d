/*
 * Base for starters that turn a project and a task into a ready measurement operator. The
 * constructor opens every data-access object against the project's database name, and each
 * subclass implements InitialMsOperatorAsync to build and ready its own operator. Shared helpers
 * pick the setting the task runs with, clear buffered raw data and error points for one station,
 * and check the task's date-task schedule. CheckTask succeeds unless a subclass overrides it.
 */
using QuariLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using TsControlor;
using TMOS_BLL;

namespace TMOS_BLL.MsBLL
{
    public abstract class BaseTaskStarter
    {
        protected StationTaskStateBLL stationTaskStateBLL;
        protected OriginalDataBuffBLL originalDataBuffBLL;
        protected ErrorPointBuffBLL errorPointBuffBLL;
        protected TaskControlPlatformInfoBLL taskControlPlatformInfoBLL;
        protected TeamBLL teamBLL { get; set; }

        protected PointMemberBLL pteamBLL { get; set; }
        protected StudyPointBLL spBLL { get; set; }
        protected TMOSSettingBLL TMOSSettingBLL { get; set; }
        protected TMOSProject TMOSProject { get; set; }
        protected TMOSTask Task { get; set; }
        protected ITsProvider TsProvieder { get; set; }
        public ITMOSSettingProvider TMOSSettingProvider { get; set; }
        protected DateTaskBLL dtbll { get; set; }
        /// <summary>
        /// Every data-access object is bound to project.DBName, so all later reads and deletes run
        /// against that project's database; tsProvieder is stored exactly as given and may be null.
        /// </summary>
        public BaseTaskStarter(TMOSProject project, TMOSTask task, ITsProvider tsProvieder, ITMOSSettingProvider TMOSSettingProvider)
        {
            this.TMOSSettingProvider = TMOSSettingProvider;
            this.TMOSProject = project;
            this.Task = task;
            string projDB = project.DBName;
            spBLL = new StudyPointBLL(projDB);
            TMOSSettingBLL = new TMOSSettingBLL(projDB);
            pteamBLL = new PointMemberBLL(projDB);
            dtbll = new DateTaskBLL(projDB);
            teamBLL = new TeamBLL(projDB);
            TsProvieder = tsProvieder;
            stationTaskStateBLL = new StationTaskStateBLL(projDB);
            originalDataBuffBLL = new OriginalDataBuffBLL(projDB);
            errorPointBuffBLL = new ErrorPointBuffBLL(projDB);
            taskControlPlatformInfoBLL = new TaskControlPlatformInfoBLL(projDB);
        }
        public abstract Task<CommonExecuteResult<IMsOperator>> InitialMsOperatorAsync();

        /// <summary>
        /// Removes the buffered original data and the buffered error points for the current task at
        /// the given station; the IDs are copied into locals first so both delete predicates
        /// compare against plain values.
        /// </summary>
        protected void ClearOrgldBuff(StudyPoint Station)
        {
            long taskId = Task.ID;
            long stId = Station.ID;
            originalDataBuffBLL.Delete(s => s.TaskId == taskId && s.StationId == stId);
            errorPointBuffBLL.Delete(s => s.TaskId == taskId && s.StationId == stId);
        }
        /// <summary>
        /// Picks the setting in three steps: the provider's setting whose Name equals
        /// Task.SettingName, else the first one not in TMOSSettingBLL.DefaultSettings, else a new
        /// TMOSSetting, so the result is never null. For example, with an empty SettingName and a
        /// list holding only defaults, a fresh TMOSSetting is returned.
        /// </summary>
        protected TMOSSetting GetTMOSSetting()
        {
            List<TMOSSetting> tms = TMOSSettingProvider.ProviderSettings(TMOSProject);
            TMOSSetting res = tms.FirstOrDefault(t => t.Name == Task.SettingName);
            if (res == null)
            {
                res = tms.FirstOrDefault(t => !TMOSSettingBLL.DefaultSettings.Contains(t));
                if (res == null)
                {
                    res = new TMOSSetting();
                }
            }
            return res;
        }
        protected virtual CommonExecuteResult CheckTask()
        {
            return CommonExecuteResult.Success;

        }
        /// <summary>
        /// Fails when the task names no date task, when that date task can't be loaded (passing on
        /// dtbll.LastException), or when it has no time tasks; it succeeds only when at least one
        /// time task is set.
        /// </summary>
        protected virtual CommonExecuteResult CheckDateTimeTask()
        {
            CommonExecuteResult cres = new CommonExecuteResult();
            if (string.IsNullOrEmpty(Task.DateTaskName))
            {
                return new CommonExecuteResult(new Exception(FormatHelper.GetWord("TimeNoSetTask")));
            }
            else
            {
                if (dtbll.GetModel(Task.DateTaskName, out DateTask datetask))
                {
                    if (datetask.TimeTasks.Count < 1)
                    {
                        cres.InnerException = new Exception(FormatHelper.GetWord("The_selected_time_does_not_have_a_test_return_task_set_resulting_in_startup_failure"));
                        return cres;
                    }
                    else
                    {
                        cres.IsSuccess = true;
                        return cres;
                    }

                }
                else
                {
                    cres.InnerException = dtbll.LastException;
                    return cres;
                }
            }
        }


    }
}

/*
 * Uploads stored measurement cycles to a platform as a test run. The constructor assigns Project
 * before Task, because the Task setter builds the data-access objects from the project's database
 * name and reads the task's highest cycle to set the default selections. Test sends only the cycle
 * in SelectCyc as one collection. Test2 walks the range SelectCyc to SelectCyc2 through the batch
 * interface, filtering and auditing each cycle and gathering messages in Platform.Logs. Both
 * methods use getTeam to limit the data to a team when the platform info asks for it.
 */
using QuariLor;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TMOS_BLL.MsBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.OperationBLL
{
    /// <summary>
    /// 用于展示上传平台数据功能
    /// </summary>
    public class TestUpLoadToPlatformBLL : MsgBroadcaster
    {
        public int TheMaxCYC
        {
            get { return theMaxCYC; }
            set
            {
                theMaxCYC = value;
                // Raises the change notification after the field is stored, so observers of
                // TheMaxCYC read the new value.
                risPropertyChanged(nameof(TheMaxCYC));
            }
        }

        /// <summary>
        /// Lower bound of the range in Test2, and the only cycle that Test uploads.
        /// </summary>
        public int SelectCyc { get; set; }

        /// <summary>
        /// Inclusive upper bound of the range in Test2.
        /// </summary>
        public int SelectCyc2 { get; set; }
        TMOSProject Project { get; set; }
        TMOSTask Task
        {
            get => task; set
            {
                task = value;
                // Project must already be set here, because its DBName is read. Both data-access
                // objects are rebuilt on every assignment.
                orgldBLL = new OriginalDataBLL(Project.DBName) { MsgBroadCast = risMsgBroadCast };
                cycinfoBLL = new CycInfoBLL(Project.DBName) { MsgBroadCast = risMsgBroadCast };
                var taskId = this.task.ID;
                // TheMaxCYC and the selections change only when Max reports success.
                if (cycinfoBLL.Max(p => p.CYC, p => p.TaskId == taskId, out var max))
                {
                    this.TheMaxCYC = max;
                    // The selection defaults to the newest cycle only when the maximum cycle
                    // number is at least 1. Otherwise both selections keep their previous values.
                    if (max >= 1)
                    {
                        this.SelectCyc = max;
                        this.SelectCyc2 = max;
                    }
                }
            }
        }

        public IUpLoadToPlatform Platform { get; set; }

        PlatformInfo PlatformInfo { get; set; }
        private int theMaxCYC;
        private OriginalDataBLL orgldBLL;
        private CycInfoBLL cycinfoBLL;
        private TMOSTask task;

        /// <summary>
        /// 用于测试上传平台
        /// </summary>
        /// <param name="project"></param>
        /// <param name="task"></param>
        public TestUpLoadToPlatformBLL(TMOSProject project, TMOSTask task, PlatformInfo platformInfo, IUpLoadToPlatform platform)
        {

            this.Project = project;
            // Must come after Project is assigned, because the Task setter reads Project.DBName.
            this.Task = task;
            this.Platform = platform;
            // Applies the upload settings before any upload. PlatformInfo is kept because getTeam
            // reads it.
            platform.SetUpLoadSetting(platformInfo);
            this.PlatformInfo = platformInfo;
        }

        /// <summary>
        /// 上传选中的周期
        /// </summary>
        /// <returns></returns>
        public async Task Test()
        {
            var collection = GetDataCollection();
            // Each emptiness check runs only for a data kind the platform has enabled.
            if (this.Platform.IsEnableUpLoadOrglD)
            {
                if (collection.OriginalDatas.Count < 1)
                {
                    this.risMsgBroadCast(FormatHelper.GetWord("TheCycHaveNoDataToUpLoad"));

                    return;
                }
            }
            if (this.Platform.IsEnableUpLoadResultD)
            {
                if (collection.Cycs.Count < 1)
                {
                    this.risMsgBroadCast(FormatHelper.GetWord("TheCycHaveNoResultDataToUpLoad"));
                    return;
                }
            }
            this.risMsgBroadCast(FormatHelper.GetWord("PerformingUpload"));
            if (Task.IsUseUpLoadFilter)
            {
                Platform.SetFilter(new UpLoadDataFilter());
            }
            await Platform.UpLoadToPlatform(collection);
            // Logs are joined with commas and then cleared, so the next call starts with an empty
            // list.
            this.risMsgBroadCast(string.Join(",", Platform.Logs));
            Platform.Logs.Clear();
        }

        /// <summary>
        /// 上传多周期数据测试
        /// </summary>
        /// <returns></returns>
        public async Task Test2(CancellationToken token)
        {
            Platform.Logs.Clear();
            // Only platforms that implement the batch interface are handled. For any other
            // platform the method returns without a message.
            var platformBatch = Platform as IUpLoadToPlatformBatch;
            if (platformBatch == null)
            {
                return;
            }

            // Example: SelectCyc 3 and SelectCyc2 5 give 3 cycles. If SelectCyc2 is below
            // SelectCyc, the loop does not run.
            var max = this.SelectCyc2 - this.SelectCyc + 1;
            int process = 0;
            var team = getTeam();
            for (int cyc = this.SelectCyc; cyc <= this.SelectCyc2 && !token.IsCancellationRequested; cyc++)
            {
                // process is read before it is incremented, so the first cycle reports 0 of max.
                risDisProcess(max, process++, FormatHelper.GetWord("ExecutingUpLoadThePeroidData", cyc));
                // Messages from the previous cycle are broadcast at the start of the next one,
                // followed by a 300 ms pause. If cancellation interrupts the pause, the method
                // returns without the final broadcast.
                if (Platform.Logs.Count > 0)
                {
                    this.risMsgBroadCast(string.Join(",", Platform.Logs));
                    Platform.Logs.Clear();

                    try { await System.Threading.Tasks.Task.Delay(300, token); } catch { return; }
                }
                if (token.IsCancellationRequested)
                {
                    return;
                }
                var collection = AfterMsOneCycHandler.GetDataCollection(Project, Task, cyc, team);

                if (Task.IsUseUpLoadFilter)
                {
                    var filter = new UpLoadDataFilter();
                    // When filtering fails, the error is logged and the cycle is skipped.
                    // Otherwise the log records how many cycles the filter removed, which is the
                    // original count minus the filtered count.
                    var filtDataRes = filter.FiltDatas(collection, out var isStillUpLoad, out var overFlowPointNames);
                    if (!filtDataRes.IsSuccess)
                    {
                        Platform.Logs.Add(filtDataRes.ErrorMessage);
                        continue;
                    }
                    Platform.Logs.Add(BaseUpLoadPlatFormOperator.GetLog(collection.Cycs.Count - filtDataRes.Content.Cycs.Count, isStillUpLoad, overFlowPointNames));
                    // When the filter says the data should not be uploaded, the cycle is skipped
                    // after its log entry.
                    if (!isStillUpLoad)
                    {
                        continue;
                    }
                    collection = filtDataRes.Content;
                }
                // The auditor is optional and is resolved again for each cycle. Any exception it
                // throws is swallowed, so the upload goes on.
                var auditor = DIC.GetInstanceOrNull<IDataAuditor>();
                if (auditor != null)
                {
                    try { auditor.ReviewData(collection); } catch { }
                }
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // A failed send is logged for its cycle and does not stop the loop.
                var res = await platformBatch.SendCycAsync(collection);
                if (!res.IsSuccess)
                {
                    Platform.Logs.Add(FormatHelper.GetWord("UploadPeriodDataFailedFormat", cyc, res.ErrorMessage));
                }
                else
                {
                    Platform.Logs.Add(FormatHelper.GetWord("UploadTheProidDataFormat", cyc));
                }
            }
            // Resets the progress display when the loop ends normally or its condition sees
            // cancellation. The early returns inside the loop skip this step.
            risDisProcess(0, 0);
            if (Platform.Logs.Count > 0)
            {
                this.risMsgBroadCast(string.Join(",", Platform.Logs));
                Platform.Logs.Clear();
            }
        }


        private UpLoadDataCollection GetDataCollection()
        {
            var team = this.getTeam();

            var collection = AfterMsOneCycHandler.GetDataCollection<UpLoadDataCollection>(Project, Task, this.SelectCyc, team);
            if (team is { })
            {
                // Only this single-cycle path fills TeamMembers with the team's point ids.
                collection.TeamMembers = team.PointMembers.Select(t => t.PointId).ToList();
            }
            return collection;
        }
        /// <summary>
        /// Returns null when team-based upload is off or no team matches TeamId. Point members are
        /// added only when listing them succeeds.
        /// </summary>
        private Team getTeam()
        {
            Team team = null;
            if (PlatformInfo.IsUpLoadAccordingToTeam)
            {
                var teamId = PlatformInfo.TeamId;
                var bll = new TeamBLL(Project.DBName);
                if (bll.GetModel(t => t.ID == teamId, out team))
                {
                    var pointBll = new PointMemberBLL(Project.DBName);
                    if (pointBll.List(t => t.TeamId == teamId, out var points))
                    {
                        team.PointMembers.AddRange(points);
                    }
                }
            }
            return team;
        }

    }
}

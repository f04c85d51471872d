/*
 * Runs the follow-up work for one measured cycle of a task. It loads the cycle's original
 * observations into a DataCollection, can drop the cycle when too few control points were seen,
 * and can fill gaps from neighbouring cycles. It then redoes round (Ch) statistics and the
 * single-cycle adjustment, uploads to the task's platforms, exports reports, mails them and runs
 * alarm plug-ins. Progress goes out through risMsgBroadCast, and failures come back as
 * CommonExecuteResult values, with optional callbacks. Static helpers reload stored cycles, back
 * up original data to text files, and track failed uploads per cycle and platform so they can be
 * retried.
 */
using QuariLor;
using AlveTix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VELVIVIK.Page;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_BLL.MsBLL.HandleAfterMsOneCyc;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.MsBLL
{
    /// <summary>
    /// 完成测量工段数据后，执行步骤的控制器
    /// </summary>
    public class AfterMsOneCycHandler : HandleAfterMsOneCyc.BaseOneCycNewDataHandler, IOneCycNewDataHandler
    {
        /// <summary>
        /// 根目录
        /// </summary>
        public static string RootDir { get; set; } = Environment.CurrentDirectory;

        /// <summary>
        /// 同RootDir的另一个备份路径
        /// </summary>
        public static string ExteralPath { get; set; } =
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), TsControlor.TSCSTR.APPNAME);

        /// <summary>
        /// The mail server the cycle mails go out through (AlveTix SmtpInfo's defaults unless set).
        /// </summary>
        public static SmtpInfo SmtpInfo { get; set; } = new SmtpInfo();

        /// <summary>
        /// 最新周期数据上传失败后触发
        /// </summary>
        public Action<TMOSProject, TMOSTask, int, CommonExecuteResult> OnNewestCycSendFail { get; set; }

        /// <summary>
        /// Called by HandleWholeNewCycDatasAsync with the project, task, cycle number and the
        /// failed statistics result. It fires only when the setting's IsNotifyCycCalFail is on and
        /// a handler is attached.
        /// </summary>
        public Action<TMOSProject, TMOSTask, int, CommonExecuteResult> OnCycCulFail { get; set; }

        public Action<TMOSProject, TMOSTask, int, List<AbNormalCpInfo>> OnCheckAndExcludeCp { get; set; }

        /// <summary>
        /// This explicit interface event forwards add and remove to the base class's
        /// MsgBroadCastEvent. Listeners attached through IOneCycNewDataHandler therefore share one
        /// subscription list with those attached on the class itself.
        /// </summary>
        event Action<string, object> IOneCycNewDataHandler.MsgBroadCastEvent
        {
            add
            {
                base.MsgBroadCastEvent += value;
            }
            remove
            {
                base.MsgBroadCastEvent -= value;
            }
        }

        /// <summary>
        /// 构造一个周期数据处理类AfterMsOneCycHandler
        /// </summary>
        /// <param name="task"></param>
        /// <param name="TMOSProject"></param>
        public AfterMsOneCycHandler(TMOSTask task, TMOSProject TMOSProject) : base(task, TMOSProject)
        {
        }

        /// <summary>
        /// 处理测量工段文件后，将执行一系列的步骤
        /// 1，测回统计
        /// [1，]单周期数据平差
        /// 3，主数据库入库(取消)
        /// </summary>
        /// <param name="currentCyc">需要处理的周期号</param>
        /// <param name="setting">全局设置</param>
        /// <param name="token">可取消异步线程任务</param>
        /// <returns></returns>
        public async Task<CommonExecuteResult<DataCollection>> HandleWholeNewCycDatasAsync(int currentCyc, TMOSSetting setting, CancellationToken token)
        {
            // res is marked successful only at the very end. Every early return leaves it
            // unsuccessful, with the cause in InnerException or with the loading result passed
            // back as is.
            var res = new CommonExecuteResult<DataCollection>();
            risMsgBroadCast(FormatHelper.GetFormatString("ProcessTaskDataAfterOnePeriodFinishFormat", Task.TaskName, currentCyc, DateTime.Now));

            // The control-point check runs before anything is loaded. When it triggers, the
            // cycle's original data is deleted and a deletion record is written. The method then
            // returns without statistics, upload, reports, mail or alarms.
            if (Task.DelCpCountNoEnoughtCyc)
            {
                //判断是否存在控制点数量不够的情况，如果有，则删除。
                if (IsCpCountNotEnought(currentCyc))
                {
                    DeleteCycAndAddRecordWhileCpNoEnought(currentCyc);
                    res.InnerException = new Exception(FormatHelper.GetWord("ControlPointCountNoEnought"));
                    return res;
                }
            }
            // Loads the cycle's original data and its station info. If the original data query
            // fails, that result, with its exception, becomes this method's result directly.
            var dataCollectionRes = InitialDataCollection(Task, TMOSProject, currentCyc);
            if (!dataCollectionRes.IsSuccess)
            {
                risMsgBroadCast(FormatHelper.GetWord("QueryMaxPeriodErrorFormat", dataCollectionRes.ErrorMessage));
                return dataCollectionRes;
            }
            var dataCollection = dataCollectionRes.Content;

            // Gap filling needs a previous cycle, because SuppleLastCycDatas works on currentCyc -
            // 1, so cycle 1 skips it. A filling failure is only broadcast, and processing
            // continues with whatever data was gathered.
            if (Task.IsAutoSuppleData && currentCyc > 1)
            {
                risMsgBroadCast(FormatHelper.GetFormatString("ToCompleteCurrentPeriodFormat", Task.SuppleDataCycSearchRange));
                //因为，所需要补充的数据可能是已经入库的数据，所以需要最先补数据，然后因为以上数据发生变化，需要删除以上数据
                var sppRe = await AutoSuppleData(dataCollection, setting, token);
                if (sppRe.IsSuccess)
                    risMsgBroadCast(FormatHelper.GetWord("CompleteCurrentPeriodFinish"));
                else
                    risMsgBroadCast(FormatHelper.GetFormatString("CompleteCurrentPeriodFailFormat", sppRe.ErrorMessage));
            }

            //删除当前周期的数据.currentCyc是已经入库的数据，也是必须在补充数据后删除
            cycbll.Delete(d => d.CYC == currentCyc && d.TaskId == Task.ID);
            // Both this cycle's Cyc rows and its Ch rows for this task are removed before
            // recomputing. This keeps the statistics below from saving next to the results of an
            // earlier run of the same cycle.
            chBLL.Delete(d => d.CYC == currentCyc && d.TaskId == Task.ID);
            // When the statistics fail, the old Cyc and Ch rows are already gone. The cycle stays
            // without results until it is processed again.
            var ress = await StatisticAndSaveAsync(dataCollection);
            if (!ress.IsSuccess)
            {
                res.InnerException = ress.InnerException;
                if (setting.IsNotifyCycCalFail && OnCycCulFail != null)
                {
                    OnCycCulFail(TMOSProject, Task, currentCyc, ress);
                }
                return res;
            }

            // Upload failures never stop the run. They surface only through broadcast messages
            // and, when configured, OnNewestCycSendFail.
            await UpLoadData(setting, dataCollection.DeepClone());

            // The exported report paths become the mail attachments. An empty list makes
            // SendExcelEmail return before reading any mail settings; this happens when reports
            // are off, none are registered or all exports failed.
            var reports = await OutReport(currentCyc);
            //发送Excel到用户
            await SendExcelEmail(dataCollection, reports);

            //act after statistic
            Alarm(dataCollection, token);

            res.IsSuccess = true;
            res.Content = dataCollection;

            return res;
        }

        /// <summary>
        /// Picks recipients from the task's TaskEmailSetting and attaches the exported reports. A
        /// warning mail to the warning persons ends the method, so a cycle with a station over its
        /// limit gets no routine or customer mail. Otherwise the warning persons may get a routine
        /// mail, and the customers get one whenever addresses are set.
        /// </summary>
        private async Task SendExcelEmail(DataCollection dataCollection, List<string> excelFiles)
        {
            if (!dataCollection.Task.IsAutoSendExcelEmail)
            {
                return;
            }
            if (excelFiles.Count == 0)
            {
                return;
            }

            var taskEmlBLL = new TaskEmailSettingBLL(dataCollection.TMOSProject.DBName);
            var taskId = dataCollection.Task.ID;
            var res = new CommonExecuteResult();
            // With no TaskEmailSetting row for the task, or a failed query, nothing is sent.
            if (!taskEmlBLL.GetModel(t => t.TaskId == taskId, out TaskEmailSetting taskEmailSetting))
            {
                res.SetInnerExecption(taskEmlBLL.LastException);
                return;
            }

            EmailHelper emailHelper = new EmailHelper(SmtpInfo);

            // The over-limit points per station are computed at the setting's CheckAlarmLeval.
            // They drive the warning decision and the text of both summaries, and no mail goes out
            // when they can't be computed.
            var stOverFlowsRes = UpLoadToPlatFrom.UpLoadDataFilter.GetStOverPoints(dataCollection, taskEmailSetting.CheckAlarmLeval);
            if (!stOverFlowsRes.IsSuccess)
            {
                return;
            }
            var warmingPersonEmailSummy = GetWarmingPersonEmailSummy(dataCollection, stOverFlowsRes.Content);
            string[] warmingPersons = new string[] { };
            if (!string.IsNullOrEmpty(taskEmailSetting.WarningPersonEmails))
            {
                // Addresses are separated by semicolons. Empty pieces are dropped, so "A;;B;"
                // gives the two recipients A and B.
                warmingPersons = taskEmailSetting.WarningPersonEmails.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }

            var files = excelFiles.ToArray();

            string title = string.Format("第{0}周期数据", dataCollection.DataCyc);
            // One station with OverFlowPercentage above MaxOverFlowPercentage is enough to send
            // the warning mail. The warning needs IsCheckCycData and at least one warning address.
            if (taskEmailSetting.IsCheckCycData && warmingPersons.Length != 0)
            {
                //检查超限，发送报告
                if (stOverFlowsRes.Content.FirstOrDefault(t => t.OverFlowPercentage > taskEmailSetting.MaxOverFlowPercentage) != null)
                {
                    risMsgBroadCast("发送警告邮件到提醒人邮箱：" + taskEmailSetting.WarningPersonEmails);
                    CommonExecuteResult re1 = null;
                    // The blocking send runs on a thread-pool task. The method awaits the
                    // continuation, so the success or failure message is broadcast before the
                    // method moves on or returns.
                    await System.Threading.Tasks.Task.Run(() =>
                    {

                        re1 = emailHelper.Send(warmingPersons, warmingPersonEmailSummy, "[超限警告]" + title, files);
                    }).ContinueWith(t =>
                    {
                        var msg = (re1.IsSuccess) ? "发送成功" : "发送失败：" + re1.ErrorMessage;
                        risMsgBroadCast(msg);
                    });
                    // Returning here keeps the warning persons from getting a second, routine mail
                    // and skips the customer mail for this cycle.
                    return;
                }
            }
            // When no warning was sent, warning persons still get the reports if
            // IsAlWaysSendToWarningPerson is set. The subject then has no warning prefix.
            if (taskEmailSetting.IsAlWaysSendToWarningPerson && warmingPersons.Length != 0)
            {
                risMsgBroadCast("发送邮件到提醒人邮箱：" + taskEmailSetting.WarningPersonEmails);
                CommonExecuteResult re1 = null;
                await System.Threading.Tasks.Task.Run(() =>
                {
                    re1 = emailHelper.Send(warmingPersons, warmingPersonEmailSummy, title, files);
                }).ContinueWith(t =>
                {
                    var msg = (re1.IsSuccess) ? "发送给提醒人成功" : "发送给提醒人失败";
                    risMsgBroadCast(msg);
                });
            }

            // Customer mail does not depend on the warning-person flags. It goes out whenever
            // UltimateCustomerEmails is not empty.
            if (string.IsNullOrEmpty(taskEmailSetting.UltimateCustomerEmails))
            {
                return;
            }
            string[] clients = taskEmailSetting.UltimateCustomerEmails.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            {
                CommonExecuteResult re1 = null;
                risMsgBroadCast("发送邮件到客户邮箱：" + taskEmailSetting.UltimateCustomerEmails);
                await System.Threading.Tasks.Task.Run(() =>
                {
                    // Customers get the shorter summary, which lists only stations that have
                    // over-limit points and leaves out the suspected-move lists.
                    re1 = emailHelper.Send(clients, GetUserEmailSummy(stOverFlowsRes.Content), title, files);
                }).ContinueWith(t =>
                {
                    var msg = (re1.IsSuccess) ? "发送给客户成功" : "发送给客户失败";
                    risMsgBroadCast(msg);
                });
            }
        }

        /// <summary>
        /// Uploads only when the task's AutoUpLoadToPlatform is on. Any empty lists of the
        /// collection are first filled from the database, then the cycle is sent to each configured
        /// platform. Earlier failed cycles are retried after each platform.
        /// </summary>
        private async Task UpLoadData(TMOSSetting setting, DataCollection dataCollection)
        {
            if (dataCollection.Task.AutoUpLoadToPlatform)
            {
                CompleteDataCollection(dataCollection);
                //发送最新周期数据，重试
                var uploadRes = await UpLoadCurrentAndFailCycData(dataCollection, 5, true, msg =>
                {
                    risMsgBroadCast(msg);
                });
                // The callback needs both the setting flag and a failed upload. Failures of
                // earlier cycles' retries do not make uploadRes fail.
                if (setting.IsNotifyNewestCycSendFail)
                {
                    if (!uploadRes.IsSuccess && OnNewestCycSendFail != null)
                    {
                        OnNewestCycSendFail(TMOSProject, Task, dataCollection.DataCyc, uploadRes);
                    }
                }
            }
            else
            {
                risMsgBroadCast(FormatHelper.GetWord("DoNotSetAutoUpLoad"));
            }
        }

        /// <summary>
        /// Alarm handlers come from plug-in assemblies in Config.PlugInDllDir that match
        /// Config.CoreDllPatterns. They are looked up on each Alarm run.
        /// </summary>
        List<IAlarmHandler> getHandlers()
        {
            return AlveTix.OtherModel.PlugInTool.GetInstances<IAlarmHandler>(Config.PlugInDllDir, Config.CoreDllPatterns);
        }

        /// <summary>
        /// Upload platforms come from the same plug-in directory and patterns. UpLoadOneCycData
        /// picks the one whose PlatformName matches the task's PlatformInfo.
        /// </summary>
        public static List<UpLoadToPlatFrom.IUpLoadToPlatform> GetPlatForms()
        {
            return AlveTix.OtherModel.PlugInTool.GetInstances<UpLoadToPlatFrom.IUpLoadToPlatform>(Config.PlugInDllDir, Config.CoreDllPatterns);

        }

        /// <summary>
        /// 报警处理
        /// </summary>
        /// <param name="dataCollection">数据中心</param>
        /// <param name="token"></param>
        /// <returns></returns>
        async Task Alarm(DataCollection dataCollection, CancellationToken token)
        {
            // Each TaskSelfDefineArgs row of the task goes to the first plug-in whose AlarmType
            // equals the row's ArgsType, together with the row's UserData. Rows without a matching
            // handler are skipped. A failing handler is broadcast and the remaining rows still
            // run.
            if (!Task.IsUseAlarm)
            {
                return;
            }
            risMsgBroadCast(FormatHelper.GetWord("ExecuteTaskAlarm"));
            var taskId = Task.ID;
            var argsBLL = new TaskSelfDefineArgsBLL(TMOSProject.DBName) { MsgBroadCast = risMsgBroadCast };
            if (!argsBLL.List(it => it.TaskId == taskId, out List<TaskSelfDefineArgs> taskArgs))
            {
                risMsgBroadCast(argsBLL.LastException.InnerException.Message);
                return;
            }
            var handlers = getHandlers();
            foreach (var arg in taskArgs)
            {
                var handler = handlers.FirstOrDefault(it => it.AlarmType == arg.ArgsType);
                if (handler == null)
                {
                    continue;
                }
                // The handler's messages are routed into this instance's broadcast so that they
                // appear in the same stream as the cycle's progress.
                handler.MsgBroadCast = risMsgBroadCast;
                var alarmRes = await handler.Alarm(arg.UserData, dataCollection, token);
                if (!alarmRes.IsSuccess)
                {
                    risMsgBroadCast(alarmRes.ErrorMessage);
                }
            }
        }

        /// <summary>
        /// Builds a collection for a cycle already stored in the database. With orderbyTeam, its
        /// Cycs are limited to and ordered by that team's members.
        /// </summary>
        public static DataCollection GetDataCollection(TMOSProject TMOSProject, TMOSTask Task, int cyc, Team orderbyTeam = null)
        {
            var res = new DataCollection { DataCyc = cyc, Task = Task, TMOSProject = TMOSProject };

            CompleteDataCollection(res, orderbyTeam);
            return res;
        }

        /// <summary>
        /// Same as the non-generic overload, but it fills a caller-chosen DataCollection subtype,
        /// which needs a public parameterless constructor.
        /// </summary>
        public static T GetDataCollection<T>(TMOSProject project, TMOSTask task, int cyc, Team orderByTeam = null) where T : DataCollection, new()
        {
            var res = new T { Task = task, TMOSProject = project, DataCyc = cyc };
            CompleteDataCollection(res, orderByTeam);
            return res;
        }

        /// <summary>
        /// Each list is loaded only while it is still empty, so lists a caller already filled are
        /// kept as they are. A failed query leaves its list empty and reports nothing. Apart from
        /// Csp, every query is filtered by the collection's DataCyc and the task ID.
        /// </summary>
        public static void CompleteDataCollection(DataCollection collection, Team orderByTeam = null)
        {
            var currentCyc = collection.DataCyc;
            var taskId = collection.Task.ID;
            OriginalDataBLL originalDataBLL = new OriginalDataBLL(collection.TMOSProject.DBName);
            ChBLL chBLL = new ChBLL(collection.TMOSProject.DBName);
            // Cyc rows are read through a CycBLL built for the adjustor that
            // TaskExtend.GetAdjustorName returns for the task.
            CycBLL cycBLL = new CycBLL(TaskExtend.GetAdjustorName(collection.Task), collection.TMOSProject.DBName);
            ErrorPointBLL errorPointBLL = new ErrorPointBLL(collection.TMOSProject.DBName);
            WarmDataBLL warmBLL = new WarmDataBLL(collection.TMOSProject.DBName);
            CYCInfoBLL cycInfoBLL = new CYCInfoBLL(collection.TMOSProject.DBName);
            {
                List<OriginalData> originalDatas = null;
                if (collection.OriginalDatas.Count < 1 && originalDataBLL.List(t => t.CYC == currentCyc && t.TaskId == taskId, out originalDatas))
                    collection.OriginalDatas.AddRange(originalDatas);
            }
            {
                List<Ch> chs = null;
                if (collection.Chs.Count < 1 && chBLL.List(t => t.CYC == currentCyc && t.TaskId == taskId, out chs))
                    collection.Chs.AddRange(chs);
            }
            {
                List<Cyc> rcycs = null;
                if (collection.Cycs.Count < 1 && cycBLL.List(t => t.CYC == currentCyc && t.TaskId == taskId, out rcycs))
                {
                    // Without a team, all rows are taken in query order. With a team, members are
                    // sorted by Idex and each takes the first Cyc row with its PointId; rows of
                    // points outside the team are dropped. Members with Idex 2 (point 7) and Idex
                    // 1 (point 5) give Cycs [point 5, point 7], and a row for point 9 is left out.
                    if (orderByTeam == null)
                        collection.Cycs.AddRange(rcycs);
                    else
                    {
                        foreach (var m in orderByTeam.PointMembers.OrderBy(t => t.Idex))
                        {
                            var cyc = rcycs.FirstOrDefault(t => t.PointId == m.PointId);
                            if (cyc != null)
                            {
                                collection.Cycs.Add(cyc);
                            }
                        }
                    }
                }
            }
            {
                List<ErrorPoint> errorPoints = null;
                if (collection.ErrorPoints.Count < 1 && errorPointBLL.List(t => t.CYC == currentCyc && t.TaskId == taskId, out errorPoints))
                    collection.ErrorPoints.AddRange(errorPoints);
            }
            {
                List<WarmData> warmDatas = null;
                if (collection.WarmDatas.Count < 1 && warmBLL.List(t => t.CYC == currentCyc && t.TaskId == taskId, out warmDatas))
                    collection.WarmDatas.AddRange(warmDatas);
            }
            {
                List<CycInfo> cycInfos = null;
                if (collection.CycInfos.Count < 1 && cycInfoBLL.List(t => t.CYC == currentCyc && t.TaskId == taskId, out cycInfos))
                    collection.CycInfos.AddRange(cycInfos);
            }
            {
                List<Csp> csps = null;
                // Csp rows are loaded with ListAll, without a cycle or task filter, so
                // AjdIniCsPoints receives every Csp row in the project database.
                if (collection.AjdIniCsPoints.Count < 1 && new TMOSDbManager<Csp>(collection.TMOSProject.DBName).ListAll(out csps))
                    collection.AjdIniCsPoints.AddRange(csps);
            }
        }

        /// <summary>
        /// 周期的测回检查，解算，评判，入库
        /// </summary>
        [Description("周期和测回统计，并保存到数据库中。dataCollection需要放入原始数据OriginalDatas，完成后，会填充Chs、CycInfos、Cycs")]
        public static async Task<CommonExecuteResult> StatisticAndSaveAsync(TMOSProject project, TMOSTask task, int cyc)
        {
            // A handler is created only to reach the instance pipeline. Only original data and
            // station info are loaded. The control-point check, gap filling, deletion of old rows,
            // upload, reports, mail and alarms are not part of this path.
            var controller = new AfterMsOneCycHandler(task, project);

            var res = InitialDataCollection(task, project, cyc);
            if (!res.IsSuccess)
            {
                return res;
            }

            return await controller.StatisticAndSaveAsync(res.Content);
        }

        /// <summary>
        /// 周期的测回检查，解算，评判，入库
        /// </summary>
        protected async Task<CommonExecuteResult> StatisticAndSaveAsync(DataCollection dataCollection)
        {
            // The steps run in order: round statistics from OriginalDatas, control-point stability
            // (dVd) from those rounds, then the single-cycle adjustment. Each step's failure
            // returns that step's exception, and the collection fields set by later steps stay
            // untouched.
            CommonExecuteResult res = new CommonExecuteResult();
            risMsgBroadCast(FormatHelper.GetWord("ProcessingLoopStatistics"));

            // The computed rounds in chres.Content are the input of the stability check and,
            // without deleted rounds, of the adjustment.
            var chres = CHViewBLL.CalAndSave(dataCollection.OriginalDatas, TMOSProject.DBName, false);
            if (!chres.IsSuccess)
            {
                res.InnerException = chres.InnerException;
                risMsgBroadCast(FormatHelper.GetFormatString("LoopStatisticsFailFormat", chres.ErrorMessage));
                return res;
            }
            risMsgBroadCast(FormatHelper.GetWord("CheckingControlPointStability"));

            // The stability check runs on a separate CHViewBLL bound to this project and task.
            // SetTask is awaited before ReCaldVDAndSaveAsync.
            CHViewBLL chbll = new CHViewBLL() { SelectProj = this.TMOSProject };
            await chbll.SetTask(Task);
            var dvdRe = await chbll.ReCaldVDAndSaveAsync(chres.Content);

            if (!dvdRe.IsSuccess)
            {
                risMsgBroadCast(FormatHelper.GetFormatString("CheckControlPointFailFormat", dvdRe.ErrorMessage));
                res.InnerException = dvdRe.InnerException;
                return res;
            }
            risMsgBroadCast(FormatHelper.GetWord("FinishCheckControlPointStability"));

            // Suspected moves against the previous cycle and against the base cycle are broadcast
            // before the collection is updated.
            LogPointDvdResult(dvdRe.Content);


            // CycDvds is stored here so that GetWarmingPersonEmailSummy can later list the
            // suspected moves per station.
            dataCollection.CycDvds = dvdRe.Content;

            // The empty-rounds check comes after the stability step. dVd is therefore computed and
            // saved even when no rounds came out, and only then does the run fail.
            if (chres.Content.Count < 1)
            {
                risMsgBroadCast(FormatHelper.GetWord("LoopStatisticsFail"));
                res.InnerException = new Exception(FormatHelper.GetWord("LoopStatisticsFail"));
                return res;
            }
            // Rounds flagged IsDeleted are kept out of Chs, so the adjustment works only on rounds
            // still in force.
            dataCollection.Chs.AddRange(chres.Content.Where(t => !t.IsDeleted));
            risMsgBroadCast(FormatHelper.GetWord("LoopStatisticsSuccess"));

            risMsgBroadCast(FormatHelper.GetWord("ProcessingPeriodStatistics"));
            // CycInfos are handed over as StInfo through an as-cast. Any element that is not a
            // StInfo arrives as null.
            AdjustOneCycDataRes calRes = await CalAndSaveOneCycDataAsync(dataCollection.Chs, dataCollection.CycInfos.Select(s => s as StInfo).ToList());

            if (!calRes.IsSuccess)
            {
                res.InnerException = calRes.InnerException;
                return res;
            }
            // The adjustment output is appended: study points go into AjdIniCsPoints and per-point
            // cycle results go into Cycs.
            dataCollection.AjdIniCsPoints.AddRange(calRes.StudyPoints);
            dataCollection.Cycs.AddRange(calRes.Result);
            risMsgBroadCast(FormatHelper.GetWord("PeriodStatisticsSuccess"));
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// Uses a new AdjustCycDataBLL for this project and task, with IsAutoCalVerAndSaveToDb on.
        /// Its important messages are forwarded to this handler's broadcast.
        /// </summary>
        private async Task<AdjustOneCycDataRes> CalAndSaveOneCycDataAsync(List<Ch> chReport, List<StInfo> stInfos)
        {
            var res = new AdjustOneCycDataRes();
            var adjustBLL = new AdjustCycDataBLL(TMOSProject, Task) { IsAutoCalVerAndSaveToDb = true };
            adjustBLL.OnImportantMsgEvent += (cyc, msg) =>
            {
                risMsgBroadCast(msg);
            };
            // The message for an empty round list reads stInfos[0].CYC, so this branch needs at
            // least one station info.
            if (chReport.Count < 1)
            {
                string msg = string.Format("第{0}周期计算失败，原因：没有测回数据，请先进行测回统计。", stInfos[0].CYC);
                risMsgBroadCast(msg);
                res.InnerException = new Exception(msg);
                return res;
            }
            // Initial and InitialBeforeCalMulCycs are both called on the fresh adjuster before
            // AdjustOneCycData, in this order.
            adjustBLL.Initial();
            adjustBLL.InitialBeforeCalMulCycs();
            res = await adjustBLL.AdjustOneCycData(chReport, stInfos);
            if (!res.IsSuccess)
            {
                risMsgBroadCast(res.ErrorMessage);
            }
            return res;
        }

        /// <summary>
        /// Points flagged IsSuspectedMove are reported separately against the previous cycle and
        /// against the base cycle, as comma-joined POINT_NAME lists. A list with no such points
        /// sends no message.
        /// </summary>
        private void LogPointDvdResult(CycDvd cycDvd)
        {
            {
                var n = cycDvd.ToLastDvds.Where(t => t.IsSuspectedMove);
                var m2 = cycDvd.ToBaseDvds.Where(t => t.IsSuspectedMove);
                if (n.Count() > 0)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("PointsNotStableCompareToLastPeriodFormat", string.Join(",", n.Select(t => t.POINT_NAME))));
                }
                if (m2.Count() > 0)
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("PointsNotStableCompareToBasePeriodFormat", string.Join(",", m2.Select(t => t.POINT_NAME))));
                }

            }
        }

        /// <summary>
        /// Removes the cycle's original data rows for this task and adds a CycDeleteRecord with the
        /// limit in its remark and the current time. This keeps a record of why the cycle
        /// disappeared.
        /// </summary>
        private void DeleteCycAndAddRecordWhileCpNoEnought(int targetCYC)
        {
            risMsgBroadCast(string.Format("控制点个数不足{0}个，删除周期数据", Task.CpCountLimit));
            var taskId = Task.ID;
            orglBLL.Delete(p => p.TaskId == taskId && p.CYC == targetCYC);
            cycDelRecordBLL.Add(new CycDeleteRecord()
            {
                CYC = targetCYC,
                Remark = string.Format("控制点个数不足{0}个", Task.CpCountLimit),
                Time = DateTime.Now,
                TaskId = Task.ID
            });
        }

        /// <summary>
        /// Counts the cycle's distinct measured point ids that are control points and compares the
        /// count with CpCountLimit. Measured {1,2,3} with control points {2,3,8} gives 2; with a
        /// limit of 3, 2 &lt; 3 is true and the cycle gets deleted. If either query fails, the
        /// result is false and the cycle is kept.
        /// </summary>
        private bool IsCpCountNotEnought(int targetCyc)
        {
            int cpCount = 0;
            var taskId = Task.ID;
            var studyPointBLL = new StudyPointBLL(TMOSProject.DBName);
            if (!orglBLL.SelectDistinct(p => p.PointId, p => p.TaskId == taskId && p.CYC == targetCyc, out List<long> pointIds))
            {
                return false;
            }
            // Control points are taken from every study point in the database with IsControlPoint
            // set, not only those of this task.
            if (!studyPointBLL.Select(t => t.ID, t => t.IsControlPoint == true, out List<long> controlPointIds))
            {
                return false;
            }
            foreach (var id in pointIds)
            {
                if (controlPointIds.Contains(id))
                {
                    cpCount++;
                }
            }
            return cpCount < Task.CpCountLimit;
        }

        /// <summary>
        /// Returns the paths of all exported files. The list is empty when IsAutoReport is off or
        /// the report registrations can't be listed. Each AutoReportRegist row of the task is
        /// exported for targetCyc; a failed export is broadcast and skipped.
        /// </summary>
        protected async Task<List<string>> OutReport(int targetCyc)
        {
            List<string> ouputFiles = new List<string>(10);
            if (!Task.IsAutoReport)
            {
                return ouputFiles;
            }
            // A missing or unusable ReportDir is replaced with RootDir\temp on the Task object
            // itself. Later uses of this task instance then see the replacement.
            if (string.IsNullOrEmpty(Task.ReportDir) || !FileHelper.CheckDirectory(Task.ReportDir).IsSuccess)
            {
                Task.ReportDir = System.IO.Path.Combine(RootDir, "temp");
            }

            risMsgBroadCast(FormatHelper.GetWord("ExportingReport"));
            var taskId = Task.ID;
            if (!aRRBLL.List(m => m.TaskId == taskId, out List<AutoReportRegist> autoOupExRpts))
            {
                risMsgBroadCast(FormatHelper.GetFormatString("ExportReportFailFormat", aRRBLL.LastException)); return ouputFiles;
            }
            foreach (var rep in autoOupExRpts)
            {
                var ores = await OutPutReportBLL.OutputReport(rep, TMOSProject, Task, targetCyc);
                if (ores.IsSuccess)
                {
                    ouputFiles.AddRange(ores.Content);
                    risMsgBroadCast(FormatHelper.GetFormatString("OutputExcelSuccessFormat", rep.ReportName, "\r\n" + string.Join("\r\n", ores.Content)));
                }
                else
                {
                    risMsgBroadCast(FormatHelper.GetFormatString("OutputExcelFailFormat", rep.ReportName, ores.ErrorMessage));
                }
            }

            risMsgBroadCast(FormatHelper.GetWord("ExportReportsFinshed"));
            risMsgBroadCast(FormatHelper.GetFormatString("ReportsPathFormat", Task.ReportDir));
            return ouputFiles;
        }

        /// <summary>
        /// Appends the original data to RootDir\BackUpFiles\project\task\OriginalData\cycle.txt,
        /// and to the same relative path under ExteralPath when that is set. Only the first copy's
        /// outcome is returned. An empty list fails before any file is touched.
        /// </summary>
        public static CommonExecuteResult<string> BackUpToFile(string projectName, string taskName, List<OriginalData> originalDatas)
        {
            var res = new CommonExecuteResult<string>();
            if (originalDatas.Count < 1)
            {
                res.IsSuccess = false; res.SetInnerExecption("没有存储测量数据"); return res;
            }
            string folder = System.IO.Path.Combine(RootDir, "BackUpFiles", projectName, taskName, "OriginalData");
            var backRes = BackToDir(taskName, originalDatas, folder);
            if (!string.IsNullOrEmpty(ExteralPath))
            {
                string folder2 = System.IO.Path.Combine(ExteralPath, "BackUpFiles", projectName, taskName, "OriginalData");
                var backRes2 = BackToDir(taskName, originalDatas, folder2);
            }

            return backRes;
        }

        /// <summary>
        /// The file name comes from the first element's CYC, so every row is written into that
        /// cycle's file.
        /// </summary>
        static CommonExecuteResult<string> BackToDir(string taskName, List<OriginalData> originalDatas, string dir)
        {
            var result = new CommonExecuteResult<string>();

            var path = System.IO.Path.Combine(dir, $"{originalDatas[0].CYC}.txt");
            if (string.IsNullOrEmpty(dir))
            {
                return new CommonExecuteResult<string>(new Exception("备份路径不正确"));
            }
            try
            {

                if (!System.IO.Directory.Exists(dir))
                {
                    System.IO.Directory.CreateDirectory(dir);
                }
                // The file is opened in Append mode and the header is written only while it is
                // still empty. Repeated backups of the same cycle therefore add rows under a
                // single header.
                using (var stm = new System.IO.FileStream(path, System.IO.FileMode.Append, System.IO.FileAccess.Write))
                {
                    using (var sw = new System.IO.StreamWriter(stm))
                    {
                        if (stm.Length == 0)
                        {
                            sw.WriteLine(OrglDataSaveToSimpleFormat.BackUpFileCsvTitle);
                        }
                        foreach (var o in originalDatas)
                        {
                            sw.WriteLine(OrglDataSaveToSimpleFormat.ToSimpleFormat(o, taskName));
                        }
                    }

                }
                result.Content = path;
                result.IsSuccess = true;
            }
            catch (Exception e)
            {
                // Any IO exception, from creating the folder or writing the file, is returned in
                // InnerException and not thrown.
                result.InnerException = e;
            }
            return result;

        }

        /// <summary>
        /// 获取数据集
        /// </summary>
        /// <param name="Task">任务</param>
        /// <param name="TMOSProject">工程</param>
        /// <param name="targetCyc">周期</param>
        /// <returns></returns>
        public static CommonExecuteResult<DataCollection> InitialDataCollection(TMOSTask Task, TMOSProject TMOSProject, int targetCyc)
        {
            // Content is set before any query, so even a failed result carries a collection that
            // holds only the cycle, task and project.
            CommonExecuteResult<DataCollection> res = new CommonExecuteResult<DataCollection>();
            var dataCollection = res.Content = new DataCollection() { DataCyc = targetCyc, Task = Task, TMOSProject = TMOSProject };

            {
                OriginalDataBLL originalDataBLL = new OriginalDataBLL(TMOSProject.DBName);
                var taskId = Task.ID;
                {
                    //获取原始数据
                    if (!originalDataBLL.List(t => t.TaskId == taskId && t.CYC == targetCyc, out List<OriginalData> originalDatas))
                    {
                        // On a failed original data query, the result carries the BLL's
                        // LastException and station info is not loaded.
                        res.InnerException = originalDataBLL.LastException; return res;
                    }
                    dataCollection.OriginalDatas.AddRange(originalDatas);
                }
                {
                    //获取周期测站信息
                    var stInfos = AdjustCycDataBLL.GetStInfo(dataCollection.OriginalDatas.Select(c => c.StationId).Distinct(), targetCyc, Task.ID, TMOSProject.DBName);
                    // Station info is fetched for the distinct StationId values of the loaded
                    // data. With no original data, CycInfos stays empty.
                    dataCollection.CycInfos.AddRange(stInfos);
                }

            }
            res.IsSuccess = true;
            return res;
        }

        /// <summary>
        /// Each line is wrapped in a span followed by br, so the mail body shows one line per call
        /// when rendered as HTML.
        /// </summary>
        private static void AppendLine(StringBuilder sb, string msg)
        {
            sb.AppendLine("<span>" + msg + "</span><br>");
        }

        /// <summary>
        /// For each station, the summary shows its name, the number of over-limit points against
        /// DataCount, and their names. 3 over-limit points out of 40 gives "超限3个，占3/40". It then
        /// lists the station's suspected moves against the base and the last cycle, keeping only
        /// those with dVdSubAvgdVd above 2.5. CycDvds must already be set, as StatisticAndSaveAsync
        /// does.
        /// </summary>
        public static string GetWarmingPersonEmailSummy(DataCollection dataCollection, List<StationOverFlowPoints> stationOverFlowPoints)
        {
            var sb = new StringBuilder();
            AppendLine(sb, "摘要：");
            foreach (var item in stationOverFlowPoints)
            {
                AppendLine(sb, "[" + item.StationName + "]");
                AppendLine(sb, string.Format("超限{0}个，占{1}/{2} ", item.OverFlowPoints.Count, item.OverFlowPoints.Count, item.DataCount));
                AppendLine(sb, "超限点：" + string.Join(",", item.OverFlowPoints.Select(t => t.POINT_NAME)));
                var toBaseMoves = dataCollection.CycDvds.ToBaseDvds.Where(t => t.StationId == item.StationId && t.IsSuspectedMove && t.dVdSubAvgdVd > 2.5);
                AppendLine(sb, "对比基准周期，疑似移动点：" + string.Join(",", toBaseMoves.Select(t => t.POINT_NAME)));
                var toLastMoves = dataCollection.CycDvds.ToLastDvds.Where(t => t.StationId == item.StationId && t.IsSuspectedMove && t.dVdSubAvgdVd > 2.5);
                AppendLine(sb, "对比上一周期，疑似移动点：" + string.Join(",", toLastMoves.Select(t => t.POINT_NAME)));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Stations with no over-limit points are left out, so a cycle without any over-limit point
        /// yields only the heading line.
        /// </summary>
        private static string GetUserEmailSummy(List<StationOverFlowPoints> stationOverFlowPoints)
        {
            var sb = new StringBuilder();
            AppendLine(sb, "摘要：");
            foreach (var st in stationOverFlowPoints)
            {
                if (st.OverFlowPoints.Count < 1)
                {
                    continue;
                }
                AppendLine(sb, "[" + st.StationName + "]");
                AppendLine(sb, string.Format("超限{0}个，占{1}/{2}", st.OverFlowPoints.Count, st.OverFlowPoints.Count, st.DataCount));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Runs the whole pipeline on the opening database for task 1 at cycle int.MaxValue and
        /// writes its messages to the console.
        /// </summary>
        public static async void Test3()
        {
            var atf = new AfterMsOneCycHandler(new TMOSTask() { TaskName = "1", ID = 1 }, new TMOSProject() { DBName = DBSetting.GetSetting().OpeningDB, ProjectName = "f11" });
            atf.MsgBroadCastEvent += (msg, s) =>
            {
                Console.WriteLine(msg);
            };
            await atf.HandleWholeNewCycDatasAsync(int.MaxValue, new TMOSSetting(), CancellationToken.None);
        }

        /// <summary>
        /// Loads stored cycle 26 of task 1 and uploads it with failure retries, printing the
        /// messages to the console.
        /// </summary>
        public static async Task Test2()
        {
            var atf = new AfterMsOneCycHandler(new TMOSTask() { TaskName = "1", ID = 1 }, new TMOSProject() { DBName = DBSetting.GetSetting().OpeningDB, ProjectName = "f11" });
            atf.MsgBroadCastEvent += (msg, s) =>
            {
                Console.WriteLine(msg);
            };
            var collection = new DataCollection()
            {
                Task = new TMOSTask() { TaskName = "1", ID = 1 },
                TMOSProject = new TMOSProject() { DBName = DBSetting.GetSetting().OpeningDB, ProjectName = "f11" },
                DataCyc = 26
            };
            CompleteDataCollection(collection);
            await UpLoadCurrentAndFailCycData(collection, 5, true, Console.WriteLine);
        }

        /// <summary>
        /// Runs the whole pipeline for task 12 of the adms_nb database at cycle 2866, with auto
        /// upload on.
        /// </summary>
        public static async void Test()
        {
            var atf = new AfterMsOneCycHandler(new TMOSTask() { TaskName = "NB", ID = 12, AutoUpLoadToPlatform = true }, new TMOSProject() { DBName = "adms_nb", ProjectName = "DemoProject" });
            atf.MsgBroadCastEvent += (msg, s) =>
            {
                Console.WriteLine(msg);
            };
            await atf.HandleWholeNewCycDatasAsync(2866, new TMOSSetting(), CancellationToken.None);
        }

        /// <summary>
        /// First repairs the previous cycle, which can recompute it. Then it looks for points
        /// missing from this cycle within SuppleDataCycSearchRange and fills them only from earlier
        /// cycles. Each successful point result adds its SuppleOrglDs to dc.OriginalDatas, which
        /// the statistics use next. Failed points are skipped, and the overall supplement result is
        /// returned.
        /// </summary>
        [Description("补全数据")]
        public async Task<CommonExecuteResult> AutoSuppleData(DataCollection dc, TMOSSetting TMOSSetting, CancellationToken token)
        {
            await SuppleLastCycDatas(dc, TMOSSetting, token);
            var thisCycMissingPoints = DataCompleteBLL.GetInFactMissingPoint(dc.TMOSProject.DBName, dc.Task.ID, dc.Task.SuppleDataCycSearchRange, dc.OriginalDatas);
            var sppRe = AutoSuppleData(dc.Task, dc.TMOSProject, thisCycMissingPoints, FindDataMode.OnlyFromPrevious);
            if (sppRe.IsSuccess)
            {
                foreach (var psd in sppRe.Content)
                {
                    if (psd.IsSuccess)
                    {
                        dc.OriginalDatas.AddRange(psd.SuppleOrglDs);
                    }
                }
            }
            return sppRe;
        }

        [Description("补全上一个周期的数据")]
        private async Task SuppleLastCycDatas(DataCollection dc, TMOSSetting TMOSSetting, CancellationToken token)
        {
            int lastCyc = dc.DataCyc - 1;
            var orglPointInfoManager = new TMOSDbManager<OrglPointInfo>(dc.TMOSProject.DBName);
            var taskId = Task.ID;
            orglPointInfoManager.List(t => t.TaskId == taskId && t.CYC == lastCyc, out List<OrglPointInfo> lastCycPoints);
            // Without recorded points for the previous cycle there is nothing to compare, so no
            // filling happens.
            if (lastCycPoints.Count == 0)
            {
                return;
            }
            risMsgBroadCast(FormatHelper.GetWord("Search_for_missing_data_from_the_previous_cycle_in_this_cycle_format", lastCyc));
            var missingPoints = DataCompleteBLL.GetInFactMissingPoint(dc.TMOSProject.DBName, dc.Task.ID, dc.Task.SuppleDataCycSearchRange, lastCycPoints);
            if (missingPoints.Count == 0)
            {
                return;
            }
            risMsgBroadCast(FormatHelper.GetWord("StartCompleteLastPeroidFormat", lastCyc));
            bool needRecalculate = false;
            var sppRe = AutoSuppleData(Task, TMOSProject, missingPoints, FindDataMode.OnlyFromNext);
            if (!sppRe.IsSuccess || sppRe.Content.Count == 0)
            {
                return;
            }
            var studyPointBLL = new StudyPointBLL(dc.TMOSProject.DBName);
            if (!studyPointBLL.SelectDistinct(s => s.ID, s => s.IsControlPoint == true, out List<long> controlPointIds))
            {
                return;
            }
            // Public points are those seen from more than one station in the previous cycle.
            // Filling one of them can change the previous cycle's results, just like a control
            // point.
            var publicPointIds = GetPublicPointNames(lastCycPoints);
            var stationIds = lastCycPoints.Select(t => t.StationId).Distinct();
            foreach (var psd in sppRe.Content)
            {
                if (!psd.IsSuccess)
                {
                    continue;
                }
                risMsgBroadCast(FormatHelper.GetWord("Complete_point_of_peroid_format", lastCyc, psd.MissingPoint.POINT_NAME, psd.MissingPoint.SourceCyc));
                // Recalculation is needed when a filled point is a control point, a public point,
                // or belongs to a station that already measured in the previous cycle.
                if (controlPointIds.Contains(psd.MissingPoint.PointId) || publicPointIds.Contains(psd.MissingPoint.PointId) || stationIds.Contains(psd.MissingPoint.StationId))
                {
                    needRecalculate = true;
                }
            }
            if (!needRecalculate)
            {
                return;
            }
            risMsgBroadCast(FormatHelper.GetWord("StationPointControlPointCycleDataRecalculateFormat", lastCyc));
            // The recomputation uses a clone of the task with IsAutoSuppleData off. The nested run
            // therefore fills nothing and does not step back into still older cycles.
            var lastCycTask = dc.Task.Clone();
            lastCycTask.IsAutoSuppleData = false;
            var lastCycHandler = new AfterMsOneCycHandler(lastCycTask, dc.TMOSProject);
            lastCycHandler.MsgBroadCastEvent += (msg, sender) =>
            {
                risMsgBroadCast(msg);
            };
            // The nested handler's messages and important messages are forwarded, so they appear
            // in this cycle's stream under the previous cycle's number.
            lastCycHandler.OnImportanceMsgBroadCast += (pj, ts, cyc, msg) =>
            {
                risOnImportanceMsgBroadCast(cyc, msg);
            };
            await lastCycHandler.HandleWholeNewCycDatasAsync(lastCyc, TMOSSetting, token);
        }

        /// <summary>
        /// An entry counts as public when another entry has the same POINT_NAME under a different
        /// StationName. If P1 is seen from S1 and S2, both entries' PointIds are added. Ids are
        /// kept once each, in first-seen order.
        /// </summary>
        private static List<long> GetPublicPointNames(IEnumerable<IOrglPointInfo> points)
        {
            var pointIds = new List<long>();
            foreach (var p in points)
            {
                if (points.FirstOrDefault(t => t.POINT_NAME == p.POINT_NAME && t.StationName != p.StationName) != null)
                {
                    if (!pointIds.Contains(p.PointId))
                    {
                        pointIds.Add(p.PointId);
                    }
                }
            }
            return pointIds;
        }

        /// <summary>
        /// Finds the nearest cycle data for the missing points in the given direction, then
        /// supplements them. If the search fails, its exception is returned with no content.
        /// </summary>
        public static CommonExecuteResult<List<OnePointSuppleResult>> AutoSuppleData(TMOSTask task, TMOSProject project, List<MissingPoint> missingPoints, FindDataMode findDataMode)
        {
            var recentRes = DataCompleteBLL.FindRecentCycDatas(task, project, missingPoints, findDataMode, null);
            if (!recentRes.IsSuccess)
            {
                return new CommonExecuteResult<List<OnePointSuppleResult>>() { InnerException = recentRes.InnerException };
            }
            return DataCompleteBLL.SupplementData(task, project, recentRes.Content);
        }

        /// <summary>
        /// Uploads the cycle to each PlatformInfo of the task. After each platform, it resends that
        /// task's earlier failed cycles to the same platform instance. A failure to list the
        /// platform infos returns that exception before any upload.
        /// </summary>
        public static async Task<CommonExecuteResult> UpLoadCurrentAndFailCycData(DataCollection dataCollection, int maxFailCycCount = 5, bool addOrUpdateFailRecord = true, Action<string> msgBroadCast = null)
        {
            var pbll = new PlatformInfoBLL(dataCollection.TMOSProject.DBName)
            {
                MsgBroadCast = (msg, s) =>
                {
                    msgBroadCast?.Invoke(msg);
                }
            };
            var taskId = dataCollection.Task.ID;
            if (!pbll.List(P => P.TaskId == taskId, out List<PlatformInfo> platformInfos))
            {
                return new CommonExecuteResult() { InnerException = pbll.LastException };
            }
            var result = new CommonExecuteResult() { IsSuccess = true };
            foreach (var platformInfo in platformInfos)
            {
                IUpLoadToPlatform platform = null;
                // platform is null on each pass, so UpLoadOneCycData looks up, filters and
                // configures a fresh platform for every PlatformInfo.
                var res = await UpLoadOneCycData(platformInfo, dataCollection, platform, true);
                if (!res.IsSuccess)
                {
                    result.InnerException = res.InnerException;
                    result.IsSuccess = false;
                    msgBroadCast?.Invoke(res.ErrorMessage);
                }
                // Content is null only when no platform was resolved; there is then nothing to
                // retry with. After a failed current upload, the platform is still returned, so
                // the earlier failed cycles are still retried.
                if (res.Content == null)
                {
                    msgBroadCast?.Invoke(res.ErrorMessage);
                }
                else
                {
                    platform = res.Content.Item2;
                    msgBroadCast?.Invoke(res.Content.Item1);
                    await ReUpLoad(dataCollection.TMOSProject, dataCollection.Task, platformInfo, platform, maxFailCycCount, addOrUpdateFailRecord, msgBroadCast);
                }
            }
            msgBroadCast?.Invoke(FormatHelper.GetWord("UpLoadDataFinished"));
            // Failure is returned when the current cycle's upload to any platform fails; retry
            // failures of earlier cycles are only broadcast.
            return result;
        }

        /// <summary>
        /// When no platform is passed in, the one whose name matches is taken from the plug-ins. It
        /// gets an UpLoadDataFilter when the task uses upload filtering and is given the
        /// PlatformInfo settings. The platform is returned with the log text so the caller can
        /// reuse it for retries.
        /// </summary>
        [Description("上传一个周期的数据")]
        public static async Task<CommonExecuteResult<Tuple<string, IUpLoadToPlatform>>> UpLoadOneCycData(PlatformInfo platformInfo, DataCollection dataCollection, IUpLoadToPlatform platform, bool addOrUpdateFailRecord = true)
        {
            if (platform == null)
            {
                var platFromList = GetPlatForms();
                platform = platFromList.FirstOrDefault(p => p.PlatformName == platformInfo.PlatformName);
                if (platform == null)
                {
                    var lostRes = new CommonExecuteResult<Tuple<string, IUpLoadToPlatform>>();
                    lostRes.InnerException = new Exception(FormatHelper.GetWord("Upload_platform_platformInfo_lost_format", platformInfo.PlatformName));
                    return lostRes;
                }
                if (dataCollection.Task.IsUseUpLoadFilter)
                {
                    platform.SetFilter(new UpLoadDataFilter());
                }
                platform.SetUpLoadSetting(platformInfo);
            }
            var upLoadCollection = dataCollection.Clone<UpLoadDataCollection>();
            // For team-based upload, TeamMembers receives the point ids of the PlatformInfo's
            // team. If that query fails, TeamMembers is left as cloned.
            if (platformInfo.IsUpLoadAccordingToTeam)
            {
                var teambll = new PointMemberBLL(dataCollection.TMOSProject.DBName);
                var teamId = platformInfo.TeamId;
                if (teambll.Select(t => t.PointId, t => t.TeamId == teamId, out List<long> pns))
                {
                    upLoadCollection.TeamMembers = pns;
                }
            }
            var upLoadRes = await upLoadData(platform, platformInfo, upLoadCollection, addOrUpdateFailRecord);
            return new CommonExecuteResult<Tuple<string, IUpLoadToPlatform>>(new Tuple<string, IUpLoadToPlatform>(upLoadRes.Content, platform))
            {
                IsSuccess = upLoadRes.IsSuccess,
                InnerException = upLoadRes.InnerException
            };
        }

        /// <summary>
        /// The failure record is keyed by cycle, task and PlatformInfo ID. A failed upload adds the
        /// record when none exists and otherwise raises its ReTryTime by one. A successful upload
        /// deletes the record. With addOrUpdateFailRecord off, the table is not touched.
        /// </summary>
        [Description("上传数据，上传失败后会增加周期失败记录")]
        private static async Task<CommonExecuteResult<string>> upLoadData(IUpLoadToPlatform platForm, PlatformInfo taskPlatFormInfo, UpLoadDataCollection dataCollection, bool addOrUpdateFailRecord = true)
        {
            var ress = new CommonExecuteResult<string>();
            var platformInfoId = taskPlatFormInfo.ID;
            var re = await platForm.UpLoadToPlatform(dataCollection);
            var taskId = dataCollection.Task.ID;
            int cyc = dataCollection.DataCyc;
            var sendDataFailRecordBLL = new SendDataFailRecordBLL(dataCollection.TMOSProject.DBName);
            Expression<Func<SendDataFailRecord, bool>> where = p => p.CYC == cyc && p.TaskId == taskId && p.PlatFormInfoId == platformInfoId;
            if (!re.IsSuccess)
            {
                if (addOrUpdateFailRecord)
                {
                    if (sendDataFailRecordBLL.Exists(where, out bool isExist) && !isExist)
                    {
                        sendDataFailRecordBLL.Add(new SendDataFailRecord() { CYC = dataCollection.DataCyc, TaskId = dataCollection.Task.ID, PlatFormInfoId = platformInfoId });
                    }
                    else
                    {
                        sendDataFailRecordBLL.Update(t => t.ReTryTime, t => t.ReTryTime + 1, where);
                    }
                }
                ress.InnerException = re.InnerException;
            }
            else
            {
                if (addOrUpdateFailRecord)
                {
                    sendDataFailRecordBLL.Delete(where);
                }
                ress.IsSuccess = true;
            }
            // The platform's logs are joined with CRLF into the result and then cleared. The next
            // upload on the same instance therefore reports only its own log lines.
            ress.Content = string.Join("\r\n", platForm.Logs);
            platForm.Logs.Clear();
            return ress;
        }

        /// <summary>
        /// Resends the task's failed cycles for this platform whose ReTryTime is still below
        /// maxFailCycCount, oldest cycle first. Each failed resend raises ReTryTime through
        /// upLoadData. With a limit of 5, a record at 4 gets one more try and, if that fails,
        /// reaches 5 and is left out from then on.
        /// </summary>
        [Description("发送上次发送失败的周期数据")]
        private static async Task ReUpLoad(TMOSProject project, TMOSTask task, PlatformInfo platformInfo, IUpLoadToPlatform platform, int maxFailCycCount = 5, bool addOrUpdateFailRecord = true, Action<string> msgBroadCastHandler = null)
        {
            var sendDataFailRecordBLL = new SendDataFailRecordBLL(project.DBName);
            var infoId = platformInfo.ID;
            if (!sendDataFailRecordBLL.List(p => p.TaskId == task.ID && p.ReTryTime < maxFailCycCount && p.PlatFormInfoId == infoId, out List<SendDataFailRecord> records))
            {
                return;
            }
            if (records.Count < 1)
            {
                return;
            }
            // Team point ids are read once and used for every retried cycle. Without team-based
            // upload, each retried collection gets an empty TeamMembers list.
            var pns = new List<long>();
            if (platformInfo.IsUpLoadAccordingToTeam)
            {
                var teambll = new PointMemberBLL(project.DBName);
                var teamId = platformInfo.TeamId;
                teambll.Select(t => t.PointId, t => t.TeamId == teamId, out pns);
            }
            msgBroadCastHandler?.Invoke(FormatHelper.GetFormatString("AutoReUpLoadFailPeriodFormat", maxFailCycCount));
            foreach (var failRecord in records.OrderBy(t => t.CYC))
            {
                msgBroadCastHandler?.Invoke(FormatHelper.GetFormatString("AutoReUpLoadThePeriodDataFormat", failRecord.CYC));
                // Each failed cycle is rebuilt from the database through GetDataCollection, so it
                // carries what is stored now, not what was first sent.
                var dataCollection = GetDataCollection(project, task, failRecord.CYC).Clone<UpLoadDataCollection>();
                dataCollection.TeamMembers = pns;
                var res = await upLoadData(platform, platformInfo, dataCollection, addOrUpdateFailRecord);
                msgBroadCastHandler?.Invoke(res.Content);
                if (!res.IsSuccess)
                {
                    msgBroadCastHandler?.Invoke(FormatHelper.GetFormatString("UpLoadFailFormat", res.ErrorMessage));
                }
                else
                {
                    msgBroadCastHandler?.Invoke(string.Join(",", platform.Logs));
                }
            }
        }
    }
}

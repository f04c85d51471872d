/*
 * Drives an upload. UpLoadToPlatform cuts the collection down to a team's points when the setting
 * asks for it, applies an optional filter that may cancel sending, runs an optional auditor, and
 * then sends observation data and period-result data in turn through the subclass's SendOrglD and
 * SendResultD. Subclasses call SaveOrglTempFile and SaveResultTempFile to export data to a temp
 * file, using a plug-in exporter chosen by format name from lists loaded once by the static
 * constructor. SetUpLoadSetting must come first, because it supplies the setting that filtering
 * and getTeam read and it decides which kinds of data are sent. Each step appends a line to Logs.
 */
using AlveTix.OtherModel;
using QuariLor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;

namespace TMOS_BLL.UpLoadToPlatFrom
{
    /// <summary>
    /// Base for platform uploaders: filters a collection, then sends observation and period-result
    /// data through the abstract SendOrglD and SendResultD, adding a line to Logs for each step.
    /// </summary>
    public abstract class BaseUpLoadPlatFormOperator : BasePlatFormOperator
    {
        /// <summary>
        /// Export plug-ins are loaded once per process by the static constructor and shared by
        /// every instance, so SelectTask, SelectProject and FileDir set on one plug-in are visible
        /// to all uploaders.
        /// </summary>
        private static List<IPlatFormOrglDSaveAs> platFormOrglDSaveAss;
        /// <summary>
        /// Exporters for period-result data, looked up by exact Name in SaveResultTempFile.
        /// </summary>
        private static List<IPlatFromResultDSaveAs> platFromResultDSaveAss;

        /// <summary>
        /// 默认上传平台
        /// </summary>
        public const string DEFAULT_UPLOAD_PLATFORM = "南方监测生产管理平台";
        /// <summary>
        /// 初始化
        /// </summary>
        static BaseUpLoadPlatFormOperator()
        {
            // Both exporter lists are assigned only here, so the set of formats is fixed for the
            // life of the process.
            GetDataSaveAsBLL();
        }
        /// <summary>
        /// 临时文件路径
        /// </summary>
        static string TempFilePath = AppDomain.CurrentDomain.BaseDirectory + @"temp\";
        /// <summary>
        /// 当前项目
        /// </summary>
        public TMOSProject SelectProject { get; set; }
        /// <summary>
        /// 当前任务
        /// </summary>
        public TMOSTask SelectTask { get; set; }
        /// <summary>
        /// 是否可以上传原始数据
        /// </summary>
        [Description("是否可以上传原始数据")]
        public bool IsEnableUpLoadOrglD
        {
            get { return isEnableUpLoadOrglD; }
            // Turning off observation upload also turns off the user's choice, so SetUpLoadSetting
            // then takes the fixed capability flags instead of the setting's own choices.
            protected set
            {
                isEnableUpLoadOrglD = value;
                if (!value)
                    IsEnableChooseUpLoadData = false;
            }
        }
        /// <summary>
        /// Starts true, so both kinds of data are allowed until a subclass turns one off through
        /// the protected setter.
        /// </summary>
        bool isEnableUpLoadOrglD = true;

        /// <summary>
        /// 是否可以使用上传限制
        /// </summary>
        [Description("是否可以使用上传限制")]
        public bool IsEnableUseUpLoadFilter { get; protected set; } = true;
        /// <summary>
        /// 是否可以上传结果数据
        /// </summary>
        [Description("是否可以上传结果数据")]
        public bool IsEnableUpLoadResultD
        {
            get { return isEnableUpLoadResultD; }
            // Turning off result upload also turns off the filter, because the filter works on the
            // per-period results.
            protected set
            {
                isEnableUpLoadResultD = value;
                if (!value)
                {
                    IsEnableChooseUpLoadData = false;
                    IsEnableUseUpLoadFilter = false;
                }

            }
        }
        /// <summary>
        /// Starts true, like the observation flag, and is cleared only through the protected
        /// setter.
        /// </summary>
        bool isEnableUpLoadResultD = true;

        /// <summary>
        /// 是否可以选择上传或不上传数据
        /// </summary>
        [Description("是否可以选择上传或不上传数据")]
        public bool IsEnableChooseUpLoadData { get; private set; } = true;

        /// <summary>
        /// 获取上传平台的描述信息
        /// </summary>
        /// <param name="PlatformInfo"></param>
        /// <returns></returns>
        public string GetDescription(IPlatformSetting PlatformInfo)
        {
            // Always returns an empty string; the argument is not used.
            return string.Empty;
        }

        /// <summary>
        /// Holds the setting given to SetUpLoadSetting, which supplies the team switch and team id.
        /// </summary>
        private IUpLoadPlatformSetting upLoadPlatformSetting { get; set; }


        /// <summary>
        /// Decided by SetUpLoadSetting and read by upLoadToPlatFrom to skip a kind of data
        /// entirely.
        /// </summary>
        bool upLoadOrglData = true;
        bool upLoadResultData = true;

        /// <summary>
        /// Call this before UpLoadToPlatform: filtData and getTeam read upLoadPlatformSetting and
        /// would throw on null without it.
        /// </summary>
        public void SetUpLoadSetting(IUpLoadPlatformSetting setting)
        {
            upLoadPlatformSetting = setting;

            SetPlatformSetting(setting);

            // When choosing is turned off, the setting's flags are ignored and the capability
            // flags decide what is sent.
            upLoadOrglData = IsEnableChooseUpLoadData ? setting.IsUpLoadOriginalData : IsEnableUpLoadOrglD;
            // Example: if a subclass has turned off result upload, IsEnableChooseUpLoadData is
            // false, so upLoadResultData becomes false even when the setting asks for results.
            upLoadResultData = IsEnableChooseUpLoadData ? setting.IsUpLoadResltData : IsEnableUpLoadResultD;
        }

        private IUpLoadDataFilter Filter { get; set; }


        public void SetFilter(IUpLoadDataFilter filter)
        {
            // A null filter, or none set at all, means filtData passes the data through unchanged
            // and logs nothing.
            Filter = filter;
        }

        /// <summary>
        /// 上传数据
        /// </summary>
        /// <param name="dataCollection">数据集合</param>
        /// <returns></returns>
        public virtual async Task<CommonExecuteResult<string>> UpLoadToPlatform(UpLoadDataCollection dataCollection)
        {
            bool isStillUpLoad = true;
            // A failed filter ends the upload before the auditor runs, and nothing is sent.
            CommonExecuteResult<UpLoadDataCollection> res = filtData(dataCollection, ref isStillUpLoad);
            if (!res.IsSuccess)
            {
                return new CommonExecuteResult<string>(res);
            }
            // The auditor is optional, and its exceptions are swallowed so that a review failure
            // never blocks the upload.
            var auditor = DIC.GetInstanceOrNull<IDataAuditor>();
            if (auditor != null)
            {
                try
                {
                    // The auditor reviews the filtered, team-limited data, and it runs even when
                    // the filter has cancelled sending.
                    auditor.ReviewData(res.Content);
                }
                catch {}
            }

            if(isStillUpLoad)
                return await upLoadToPlatFrom(res.Content);
            // A cancellation by the filter still reports success with no content, so callers learn
            // of it only from Logs.
            return new CommonExecuteResult<string> { IsSuccess = true };
        }

        /// <summary>
        /// 过滤数据
        /// </summary>
        /// <param name="dataCollection_"></param>
        /// <returns></returns>
        private CommonExecuteResult<UpLoadDataCollection> filtData(UpLoadDataCollection dataCollection_, ref bool isStillUpLoad)
        {
            UpLoadDataCollection dataCollection = dataCollection_;

            // Team limiting works on a clone so the caller's collection stays unchanged. An empty
            // member list means no limit, not "send nothing".
            if (upLoadPlatformSetting.IsUpLoadAccordingToTeam && dataCollection.TeamMembers.Count > 0)
            {
                //区分小组上传
                dataCollection = dataCollection_.Clone<UpLoadDataCollection>();
                // Membership is read from the original collection, which is not changed while the
                // clone's lists are filtered.
                dataCollection.OriginalDatas.RemoveAll(t => !dataCollection_.TeamMembers.Contains(t.PointId));
                // Cycs and Chs are cut by the same point-id test as the observations, so all three
                // lists cover the same team.
                dataCollection.Cycs.RemoveAll(t => !dataCollection_.TeamMembers.Contains(t.PointId));
                dataCollection.Chs.RemoveAll(t => !dataCollection_.TeamMembers.Contains(t.PointId));
            }

            // When filtering is not allowed, the team-limited data is sent as it is and nothing is
            // logged.
            if (!IsEnableUseUpLoadFilter)
            {
                isStillUpLoad = true;
                return new CommonExecuteResult<UpLoadDataCollection>(dataCollection);
            }

            CommonExecuteResult<UpLoadDataCollection> re = new CommonExecuteResult<UpLoadDataCollection>
            {
                Content = dataCollection,
                IsSuccess = true
            };
            // Without a filter, the data is returned without the log line, and isStillUpLoad keeps
            // the true value it came in with.
            if (Filter == null)
                return re;
            Logs.Add("启用上传限制");

            // The filter sets isStillUpLoad and lists the points over the limit. On failure only
            // its exception is passed on, and isStillUpLoad keeps whatever value the filter gave
            // it.
            CommonExecuteResult<UpLoadDataCollection> res = Filter.FiltDatas(dataCollection, out isStillUpLoad, out var overFlowPoints);
            if (!res.IsSuccess)
            {
                re.IsSuccess = false;
                re.InnerException = res.InnerException;
                return re;
            }
            re.IsSuccess = true;
            re.Content = res.Content;

            // Counts dropped period records, not distinct points. For example, 12 records in and 9
            // out logs "3个点不上传".
            int ignoreCount = dataCollection.Cycs.Count - re.Content.Cycs.Count;

            // The log is written only when a filter ran successfully, so an empty Logs entry here
            // means no limit was applied.
            Logs.Add(GetLog(ignoreCount, isStillUpLoad, overFlowPoints));

            return re;
        }
        /// <summary>
        /// 获取当前日志
        /// </summary>
        /// <param name="ignoreCount"></param>
        /// <param name="isStillUpLoad"></param>
        /// <param name="overFlowPoints"></param>
        /// <returns></returns>
        public static string GetLog(int ignoreCount, bool isStillUpLoad, List<string> overFlowPoints)
        {
            // Builds two parts joined by commas: a limit report and a decision. Example: points A
            // and B over the limit, upload kept, 3 records dropped gives "A,B点超限,3个点不上传".
            // overFlowPoints must not be null, and an empty list means no point is over the limit.
            List<string> logs = new List<string>(5);
            if (overFlowPoints.Count == 0)
                logs.Add("没有点超限");
            else
            {
                // At most ten names are listed. Exactly ten also takes the else branch, so ten
                // points give all ten names followed by "..等超限", and 12 points give the first ten
                // names.
                if (overFlowPoints.Count < 10)
                    logs.Add(string.Join(",", overFlowPoints) + "点超限");
                else
                    logs.Add(string.Join(",", overFlowPoints.GetRange(0, 10)) + "..等超限");
            }
            // When the upload is cancelled, the decision part replaces the ignore count, so
            // ignoreCount is not reported.
            if (!isStillUpLoad)
                logs.Add("超限点数过多，取消上传");
            else
            {
                if (ignoreCount == 0)
                    logs.Add("选择全部上传");
                else
                    logs.Add(string.Format("{0}个点不上传", ignoreCount));
            }
            return string.Join(",", logs);
        }

        #region  为数据上传服务

        /// <summary>
        /// 数据上传
        /// </summary>
        /// <param name="dataCollection">数据集合</param>
        /// <returns></returns>
        private async Task<CommonExecuteResult<string>> upLoadToPlatFrom(DataCollection dataCollection)
        {
            // Observation data goes first, but a failure there does not stop the result upload,
            // and both outcomes are logged with format strings.
            CommonExecuteResult<string> orgldRe;
            if (upLoadOrglData)
            {
                orgldRe = await SendOrglD(dataCollection);
                if (!orgldRe.IsSuccess)
                    Logs.Add(FormatHelper.GetFormatString("UpLoadObservationDataFailFormat", orgldRe.ErrorMessage));
                else
                    Logs.Add(FormatHelper.GetFormatString("UpLoadObservationSuccessFormat", orgldRe.Content));
            }
            else
                orgldRe = CommonExecuteResult<string>.Success;
            CommonExecuteResult<string> resultRe;
            if (upLoadResultData)
            {
                resultRe = await SendResultD(dataCollection);
                if (!resultRe.IsSuccess)
                    Logs.Add(FormatHelper.GetFormatString("UpLoadPeriodCalculationDataFailFormat", resultRe.ErrorMessage));
                else
                    Logs.Add(FormatHelper.GetFormatString("UpLoadPeriodCalculationDataSuccessFormat", resultRe.Content));
            }
            else
                resultRe = CommonExecuteResult<string>.Success;
            // Succeeds only if both parts did. When both fail, the observation error is the one
            // reported, and the content joins both parts' contents with a line break between them.
            return new CommonExecuteResult<string>
            {
                IsSuccess = orgldRe.IsSuccess && resultRe.IsSuccess,
                InnerException = !orgldRe.IsSuccess ? orgldRe.InnerException : (!resultRe.IsSuccess ? resultRe.InnerException : null),
                Content = orgldRe.Content + "\r\n" + resultRe.Content
            };
        }

        /// <summary>
        /// Subclasses implement the actual transport for each kind of data, usually by exporting
        /// with the Save methods below and then sending the file.
        /// </summary>
        protected abstract Task<CommonExecuteResult<string>> SendResultD(DataCollection dataCollection);
        protected abstract Task<CommonExecuteResult<string>> SendOrglD(DataCollection dataCollection);

        /// <summary>
        /// Every step of every upload on this instance appends here, and this class never clears
        /// the list, so lines build up across calls.
        /// </summary>
        public List<string> Logs { get; } = new List<string>();

        /// <summary>
        /// 获取临时文件路径
        /// </summary>
        /// <param name="orgldFormat"></param>
        /// <param name="dataCollection"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        protected static string GetTempFileName(ISaveAs orgldFormat, DataCollection dataCollection, string format)
        {
            // The name is project_task_, then DataCyc, the kind suffix and the exporter's
            // extension. For example, project P, task T, DataCyc 3 and kind orgld give
            // temp\P_T_3orgld plus the extension under the base directory. The same project, task
            // and cycle always map to the same path.
            var tempFileName = TempFilePath + dataCollection.TMOSProject.ProjectName + @"_" +
                                dataCollection.Task.TaskName + @"_" + dataCollection.DataCyc + format + "." +
                                orgldFormat.FileType;
            return tempFileName;
        }

        protected async Task<CommonExecuteResult<string>> SaveOrglTempFile(DataCollection dataCollection)
        {
            CommonExecuteResult<string> re = new CommonExecuteResult<string>();
            #region 创建文件

            // The check for a configured format runs before the plug-in lookup so the two failures
            // give different messages.
            if (string.IsNullOrEmpty(OrglDFormat))
            {
                re.InnerException = new Exception("没有设置数据格式");
                return re;
            }
            // Format names are compared exactly, case included, with each exporter's Name.
            if (!platFormOrglDSaveAss.Exists(s => s.Name == OrglDFormat))
            {
                re.InnerException = new Exception("没有找到数据格式：" + OrglDFormat + ",dll文件丢失");
                return re;
            }
            var orgldFormat = platFormOrglDSaveAss.Find(s => s.Name == OrglDFormat);
            // The plug-in instance is shared, so its task, project and directory are set again on
            // every call before SaveAs.
            orgldFormat.SelectTask = dataCollection.Task;
            orgldFormat.SelectProject = dataCollection.TMOSProject;
            // A virtual hook: the base points the exporter's FileDir at the temp folder, and
            // subclasses may set more properties.
            SetUserData(orgldFormat);
            var tempFileName = GetTempFileName(orgldFormat, dataCollection, "orgld");

            // The exporter is awaited, and on success the requested file name is returned as is,
            // without checking the paths the exporter reports.
            var res = await orgldFormat.SaveAs(tempFileName, dataCollection);
            if (!res.IsSuccess)
            {
                re.InnerException = new Exception("导出文件失败：" + res.ErrorMessage);
                return re;
            }

            re.Content = tempFileName;
            re.IsSuccess = true;
            #endregion
            return re;
        }

        protected async Task<CommonExecuteResult<string>> SaveResultTempFile(DataCollection dataCollection)
        {
            CommonExecuteResult<string> re = new CommonExecuteResult<string>();
            #region 创建文件

            // On failure this method also sets Content to an empty string, which SaveOrglTempFile
            // does not do.
            if (string.IsNullOrEmpty(ResultDFormat))
            {
                re.Content = "";
                re.InnerException = new Exception(" 没有设置数据格式");
                return re;
            }
            if (!platFromResultDSaveAss.Exists(s => s.Name == ResultDFormat))
            {
                re.Content = "";
                re.InnerException = new Exception("没有找到数据格式：" + ResultDFormat + ",dll文件丢失");
                return re;
            }
            var orgldFormat = platFromResultDSaveAss.Find(s => s.Name == ResultDFormat);
            orgldFormat.SelectTask = dataCollection.Task;
            orgldFormat.SelectProject = dataCollection.TMOSProject;
            SetUserData(orgldFormat);
            // The computed name is only a request. The path returned is the first one the plug-in
            // reports, so the plug-in may write to a different file.
            re.Content = GetTempFileName(orgldFormat, dataCollection, "result");

            // The same shared exporter instance is used, so the task, project and folder set just
            // above are the ones it saves with.
            var res = await orgldFormat.SaveAs(re.Content, dataCollection);
            // If no output path comes back, the export counts as failed even when the plug-in
            // reported success.
            if (!res.IsSuccess || res.Content == null || res.Content.Count < 1)
            {
                re.InnerException = new Exception("导出文件失败：" + res.ErrorMessage);
                return re;
            }
            re.Content = res.Content[0];

            re.IsSuccess = true;
            #endregion
            return re;

        }
        #endregion
        /// <summary>
        /// 设置数据格式用户可操作的属性
        /// </summary>
        /// <param name="platFromResultDSaveAs"></param>
        protected virtual void SetUserData(IPlatFromResultDSaveAs platFromResultDSaveAs)
        {
            // Both overloads send the exporter to the temp folder under the application base
            // directory, the same folder that TempFilePath names.
            platFromResultDSaveAs.FileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");
        }

        /// <summary>
        /// 设置数据格式用户可操作的属性
        /// </summary>
        /// <param name="platFromResultDSaveAs"></param>
        protected virtual void SetUserData(IPlatFormOrglDSaveAs platFromResultDSaveAs)
        {
            platFromResultDSaveAs.FileDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");
        }

        /// <summary>
        /// 判断当前UserDataString是否合适
        /// <para> true代表合适</para>
        /// <para> false代表不合适</para>
        /// </summary>
        /// <param name="UserData"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        public virtual CommonExecuteResult IsUserDataStringCorrect(string UserData, IUpLoadPlatformSetting setting)
        {
            // Overload hook: the base ignores the setting and checks only the string.
            return IsUserDataStringCorrect(UserData);
        }

        /// <summary>
        /// 获取小组单元
        /// </summary>
        /// <returns></returns>
        protected Team getTeam()
        {
            // Returns null when team upload is off or the team record is not found. A found team
            // gets its point members appended, and a failed member query leaves that list as
            // loaded. SelectProject must be set, since its DBName selects the database.
            Team team = null;
            if (upLoadPlatformSetting.IsUpLoadAccordingToTeam)
            {
                var teamId = upLoadPlatformSetting.TeamId;
                TeamBLL teamBLL = new TeamBLL(SelectProject.DBName);
                if (teamBLL.GetModel(t => t.ID == teamId, out team))
                {
                    PointMemberBLL pointMemberBLL = new PointMemberBLL(SelectProject.DBName);
                    if (pointMemberBLL.List(t => t.TeamId == teamId, out var pointMember))
                    {
                        team.PointMembers.AddRange(pointMember);
                    }
                }
            }
            return team;
        }
        #region  初始化

        /// <summary>
        /// 获取数据导入导出BLL
        /// </summary>
        private static void GetDataSaveAsBLL()
        {
            //数据导入导出格式
            platFormOrglDSaveAss = PlugInTool.GetInstances<IPlatFormOrglDSaveAs>(AppDomain.CurrentDomain.BaseDirectory, Config.CoreDllPatterns);
            // Both lists come from the application base directory using the same assembly name
            // patterns, so one assembly may supply exporters of both kinds.
            platFromResultDSaveAss = PlugInTool.GetInstances<IPlatFromResultDSaveAs>(AppDomain.CurrentDomain.BaseDirectory, Config.CoreDllPatterns);

        } 

        #endregion

    }
}

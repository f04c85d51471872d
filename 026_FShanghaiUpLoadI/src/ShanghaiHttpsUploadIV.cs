/*
 * Uploads a project's monitoring data to an HTTP platform, using settings parsed from the user
 * data string into Args. SetValueByArgs copies the project code, app id, app key and public key
 * from Args into working fields before each upload. Initial data starts from the latest cycle's
 * bindings and follows each point back to its base-period record. Points are grouped by station
 * and sent as point descriptions first, then base values. Result data goes through SendResultD,
 * which re-reads the user data and fetches a fresh token each time, while the initial-data path
 * reuses a token that is not empty.
 */
using FHttpUpLoad;
using FShanghaiUpLoad;
using QuariLor;
using AlveTix.OtherModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FShanghaiUpLoadI
{
    public class ShanghaiHttpsUploadIV : ShanghaiHttpsUploadIII, INotifyPropertyChanged
    {
        /// <summary>
        /// Folder named temp under the application's base directory, shared by all instances.
        /// </summary>
        private static string PointInfoDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp");

        /// <summary>
        /// Basic Info of upload to Platform
        /// </summary>
        public ShangHaiUpLoadArgs Args
        {
            get => args;
            // Raises PropertyChanged on every assignment, even when the value is unchanged. It
            // does not refresh the working fields; SetValueByArgs does that.
            set
            {
                args = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Args"));
            }
        }

        private ShangHaiUpLoadArgs args = new ShangHaiUpLoadArgs();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// IsNeedUrl is assigned twice; the later true is the value that holds.
        /// </summary>
        public ShanghaiHttpsUploadIV()
        {
            PlatformName = "上海平台(202311)";
            IsEnableUseUpLoadFilter = true;
            IsNeedUrl = false;
            IsNeedInputHost = false;
            IsNeedUserData = true;
            IsNeedUserNameAndPsw = false;
            IsEnableSelectFormat = false;
            IsEnableUpLoadOrglD = false;
            IsEnableUpLoadResultD = true;

            IsNeedUrl = true;
            Url = "http://upload-platform.example:8380/std_monitor/dataSwap";
            DefaultOrglDFormat = "上海平台(旧接口)";
            DefaultResultDFormat = "上海平台(新接口)";
            Introduce = "用户数据必填：[项目编号],[APP_ID],[APP_KEY],[密钥]" +
                " 例如：P_DEMO,DEMO,YOUR_APP_KEY,YOUR_PUBLIC_KEY " +
                " 中间用英文逗号";
        }

        public override ISetArgsView GetSetArgsView(string userData)
        {
            // Replaces Args with the parsed user data before the view is built, so the view is
            // given this instance with the newly parsed settings.
            Args = PlatFormTool.GetUserArgs<ShangHaiUpLoadArgs>(userData);
            return new SetArgsView(this, false);
        }


        public override string GetBase64UserData()
        {
            return PlatFormTool.GetBase64String<ShangHaiUpLoadArgs>(Args);
        }

        /// <summary>
        /// Checks project code, AppId, AppKey and key in that order and reports only the first one
        /// that is empty. Example: if AppId and AppKey are both blank, only the AppId error comes
        /// back.
        /// </summary>
        public override CommonExecuteResult IsUserDataStringCorrect(string userData)
        {
            var arg = PlatFormTool.GetUserArgs<ShangHaiUpLoadArgs>(userData);
            if (string.IsNullOrEmpty(arg.PjName))
            {
                return new CommonExecuteResult(new Exception("必须填写项目编号"));
            }
            if (string.IsNullOrEmpty(arg.AppId))
            {
                return new CommonExecuteResult(new Exception("必须填写AppId"));
            }
            if (string.IsNullOrEmpty(arg.AppKey))
            {
                return new CommonExecuteResult(new Exception("必须填写AppKey"));
            }
            if (string.IsNullOrEmpty(arg.TockenPublicKey))
            {
                return new CommonExecuteResult(new Exception("必须填写秘钥"));
            }
            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Re-parses UserData, so any Args set through the view are overwritten by the stored
        /// string.
        /// </summary>
        protected override void initial()
        {
            Args = PlatFormTool.GetUserArgs<ShangHaiUpLoadArgs>(UserData);
            SetValueByArgs();
        }

        /// <summary>
        /// Must run after Args changes, because the upload steps read these copies rather than
        /// Args.
        /// </summary>
        private void SetValueByArgs()
        {
            appkey = Args.AppKey;
            pjName = Args.PjName;
            tockenPublicKey = Args.TockenPublicKey;
            appId = Args.AppId;

            mainCatagory = Args.mainCatagory;
            subCatagory = Args.subCatagory;
            railwayType = Args.railwayType;
        }

        /// <summary>
        /// 上传静态数据
        /// </summary>
        /// <returns></returns>
        public async Task<CommonExecuteResult> UpLoadInitialDataAsync()
        {
            var dbName = SelectProject.DBName;
            var taskId = SelectTask.ID;
            CycInfoBLL cycInfoBLL = new CycInfoBLL(dbName);
            // Takes the highest CYC of the selected task as the cycle to upload; for example,
            // cycles 1 to 7 give 7. If the query fails, its LastException is returned and nothing
            // is sent.
            if (!cycInfoBLL.Max(t => t.CYC, t => t.TaskId == taskId, out int willUpLoadCyc))
            {
                return new CommonExecuteResult(cycInfoBLL.LastException);
            }
            return await UpLoadInitialDataAsync(dbName, SelectTask, willUpLoadCyc);
        }

        public async Task<CommonExecuteResult> UpLoadInitialDataAsync(string db,
            TMOSTask task,
            int willUpLoadCyc)
        {
            // Uses the current Args rather than re-parsing UserData. A token that is already set
            // is reused.
            SetValueByArgs();
            if (string.IsNullOrEmpty(Tocken))
            {
                var tockenRes = await Task.Run(GetTocken);
                if (!tockenRes.IsSuccess)
                {
                    return tockenRes;
                }
            }
            var taskId = task.ID;

            CycBindingBaseKeyBLL cycBindingBaseKeyBLL = new CycBindingBaseKeyBLL(db);

            CycBLL cycBLL = new CycBLL(TMOS_BLL.TaskExtend.GetAdjustorName(task), db);

            StudyPointBLL studyPointBLL = new StudyPointBLL(db);
            studyPointBLL.ListAll(out var points);

            if (!cycBindingBaseKeyBLL.ListALL(willUpLoadCyc, taskId, points.Select(t => new PointId(t))
                , out var cbs))
            {
                return new CommonExecuteResult(cycBindingBaseKeyBLL.LastException);
            }
            var stPoints = new List<Tuple<StudyPoint, List<StudyPoint>>>();
            var datas = new List<Cyc>(points.Count);
            //寻找最大可能的基期
            var MostLikelyCyc = cycBindingBaseKeyBLL.GetMostLikelyBaseCyc(willUpLoadCyc, taskId);
            // Holds only records of the upload cycle, so the cache below matches only when a base
            // cycle equals that cycle.
            cycBLL.List(t => t.TaskId == taskId && t.CYC == willUpLoadCyc, out var cycs);
            foreach (var cb in cbs)
            {
                // A BaseCyc below 1 means no base period is bound, so the point is skipped.
                if (cb.BaseCyc < 1)
                    continue;
                // Only the first usable binding per point counts; later duplicates are ignored.
                if (datas.FirstOrDefault(t => t.PointId == cb.PointId) != null)
                    continue;
                var oldCyc = cb.BaseCyc;
                var pid = cb.PointId;
                var data = cycs.FirstOrDefault(t => t.CYC == oldCyc && t.PointId == pid);
                if (data == null)
                {
                    // Lookup order for the base record is the cached upload-cycle records, then
                    // the bound base cycle from the database, then the point's earliest cycle.
                    // Example: upload cycle 7 bound to base 3 queries cycle 3; if cycle 3 is
                    // missing, the lowest cycle, say 1, is used. If every step fails, the point is
                    // skipped.
                    cycBLL.GetModel(t => t.TaskId == taskId && t.CYC == oldCyc && t.PointId == pid, out data);
                    if (data == null)
                    {
                        if (!cycBLL.Min(t => t.CYC, t => t.TaskId == taskId && t.PointId == pid, out var minCyc))
                            continue;
                        if (!cycBLL.GetModel(t => t.TaskId == taskId && t.CYC == minCyc && t.PointId == pid, out data))
                            continue;
                    }
                }
                var stPoint = points.FirstOrDefault(t => t.ID == data.PointId);
                if (stPoint == null)
                    continue;
                datas.Add(data!);
                // Groups points under their station, using the record's StationId, which must
                // itself be one of the listed points. Each new group's list is created with room
                // for 200 points.
                var toSave = stPoints.FirstOrDefault(t => t.Item1.ID == data!.StationId);
                if (toSave == null)
                {
                    var gStPoint = points.FirstOrDefault(t => t.ID == data!.StationId);

                    if (gStPoint == null)
                        continue;

                    toSave = new Tuple<StudyPoint, List<StudyPoint>>(gStPoint, new List<StudyPoint>(200));
                    stPoints.Add(toSave);
                }
                toSave.Item2.Add(stPoint);
            }
            // Point descriptions go first; if they fail, the base values are not sent.
            var res = await upLoadPointInfo(stPoints);
            if (!res.IsSuccess)
            {
                return res;
            }
            return await upLoadBaseCycData(datas, db, taskId);
        }
        private async Task<CommonExecuteResult> upLoadBaseCycData(List<Cyc> cycs, string dbName, long taskId)
        {
            // Every collected record is added to one InitData tagged with the project code, and
            // the blocking UpLoadInitialData runs on the thread pool.
            InitData initData = new InitData() { projectCode = pjName };
            foreach (var data in cycs)
            {
                initData.AddPointInitInfo(data);
            }
            return await Task.Run(() => UpLoadInitialData(initData));
        }

        private async Task<CommonExecuteResult> upLoadPointInfo(List<Tuple<StudyPoint, List<StudyPoint>>> stPoints)
        {
            PointBasicInfo pinfo = new PointBasicInfo() { projectCode = pjName };
            foreach (var stPoint in stPoints)
            {
                // Adds one device entry per station with its member points and the category and
                // railway type taken from Args.
                pinfo.AddDeviceInfo(stPoint.Item1, stPoint.Item2, mainCatagory, subCatagory, railwayType);
            }
            return await Task.Run(() => UpLoadPointInfo(pinfo));
        }



        #region 上传最终数据

        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            // Reloads settings from UserData and always requests a new token before sending the
            // cycle data. A token failure is returned without uploading.
            initial();
            var getTockenRes = await GetTocken();
            if (!getTockenRes.IsSuccess)
            {
                return getTockenRes;
            }
            return await UpLoadCycData(DataCollection);
        }




        #endregion

        #region 测试

        public static async Task Test()
        {
            var sh = new ShanghaiHttpsUploadIV();
            // Runs a full upload with a new instance and an empty collection, discarding the
            // result.
            _ = await sh.UpLoadToPlatform(new UpLoadDataCollection());
        }


        #endregion
    }





}

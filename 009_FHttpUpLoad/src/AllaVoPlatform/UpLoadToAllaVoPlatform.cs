/*
 * Uploads result data for a monitoring project to the platform, choosing the project by the code
 * held in Args. Each upload first fetches the user's project list with UserName and PassWord. It
 * then checks that Args.ProjectCode appears in that list and takes the token returned with it.
 * Finally it posts the collection, serialized as JSON, to the project's upload_cycle endpoint.
 * SendResultD reloads Args from UserData and fetches a new token on every call, while SendCycAsync
 * keeps the first token it gets in a field and reuses it.
 */
using AlveTix;
using AlveTix.OtherModel;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FHttpUpLoad.AllaVoPlatform
{
    public class UpLoadToAllaVoPlatform : BaseUpLoadPlatFormOperator, IUpLoadToPlatform, IUpLoadToPlatformBatch
    {
        public AllaVoPlatformArgs Args { get; set; } = new AllaVoPlatformArgs();

        /// <summary>
        /// Filled only by SendCycAsync; SendResultD passes its own freshly fetched token instead of
        /// this field.
        /// </summary>
        string token = null;

        public UpLoadToAllaVoPlatform()
        {
            PlatformName = "星瑞达监测平台"; 
            IsNeedInputHost = false;
            IsNeedUserNameAndPsw = false;
            IsEnableSelectFormat = false;
            IsEnableUpLoadOrglD = false;
            IsEnableUpLoadResultD = true;
            IsNeedUrl = false;
            IsNeedUserData = false;

            PlatFormBuildDate = new DateTime(2026, 4, 15);
        }
        /// <summary>
        /// Checks Args rather than the UserData parameter, so Args must already hold the settings
        /// being validated; a null or empty ProjectCode fails.
        /// </summary>
        public override QuariLor.CommonExecuteResult IsUserDataStringCorrect(string UserData)
        {
            if (string.IsNullOrEmpty(Args.ProjectCode))
            {
                return new QuariLor.CommonExecuteResult(new Exception($"必须填写项目码"));
            }
            
            return QuariLor.CommonExecuteResult.Success;
        }

        public override ISetArgsView GetSetArgsView(string userData)
        {
            Args = PlatFormTool.GetUserArgs<AllaVoPlatformArgs>(userData);
            return new AllavoPlatformSetting(this);
        }

        public override string GetBase64UserData()
        {
            return PlatFormTool.GetBase64String(Args);
        }

        /// <summary>
        /// Raw data upload is switched off for this platform, so this reports success without
        /// sending anything.
        /// </summary>
        protected override Task<QuariLor.CommonExecuteResult<string>> SendOrglD(DataCollection dataCollection)
        {
            return QuariLor.CommonExecuteResultEx.ToResult<QuariLor.CommonExecuteResult<string>>(QuariLor.CommonExecuteResult<string>.Success);
        }

        protected async override Task<QuariLor.CommonExecuteResult<string>> SendResultD(DataCollection dataCollection)
        {
            Args = PlatFormTool.GetUserArgs<AllaVoPlatformArgs>(UserData);
            var res = await getToken();
            if (!res.IsSuccess)
            {
                return res;
            }
            return await sendResultData(dataCollection, res.Content);
        }

        /// <summary>
        /// Succeeds only when the project list request succeeds and contains a project whose code
        /// equals Args.ProjectCode exactly; the token comes from the list response, not from the
        /// matched project.
        /// </summary>
        async Task<QuariLor.CommonExecuteResult<string>> getToken()
        {
            var projectsRes = await TMOS_BLL.AllaVoPlatform.GetProjects(UserName, PassWord, CancellationToken.None);
            if (!projectsRes.IsSuccess)
            {
                return new QuariLor.CommonExecuteResult<string>(projectsRes);
            }
            var project = projectsRes.Content.Data.Projects.FirstOrDefault(t => t.ProjectCode == Args.ProjectCode);
            if (project == null)
            {
                return new QuariLor.CommonExecuteResult<string>(new Exception($"平台不存在项目码为{Args.ProjectCode}的项目"));
            }
            return new QuariLor.CommonExecuteResult<string>(projectsRes.Content.Data.Token);
        }

        async Task<QuariLor.CommonExecuteResult<string>> sendResultData(DataCollection dataCollection, string token)
        {
            // The host comes from AppConfig and the path carries the project code, so with code P1
            // the request goes to /api/projects/P1/cycles/upload_cycle on that host.
            var url = $"http://{AppConfig.AllavoPlatFormHost}/api/projects/{Args.ProjectCode}/cycles/upload_cycle";
            var js = new JavaScriptSerializer();
            var model = new DataModel(dataCollection);
            var json = js.Serialize(model);
            var res = await TMOS_BLL.AllaVoPlatform.UploadJsonAsync(url, json, token, CancellationToken.None);
            if (!res.IsSuccess)
            {
                return new QuariLor.CommonExecuteResult<string>(res);
            }
            // The reply counts as accepted when it contains "completed" in any letter case, or the
            // exact text "status":"duplicate", so a cycle the platform already holds is not
            // reported as a failure; any other reply text becomes the error message.
            if (res.Content.ToLower().Contains("completed") || res.Content.Contains("\"status\":\"duplicate\""))
            {
                return QuariLor.CommonExecuteResult<string>.Success;
            }
            return new QuariLor.CommonExecuteResult<string>(new Exception(res.Content));
        }

        public async Task<QuariLor.CommonExecuteResult<string>> SendCycAsync(DataCollection collection)
        {
            if (string.IsNullOrEmpty(token))
            {
                var res = await getToken();
                if (!res.IsSuccess)
                {
                    return res;
                }
                token = res.Content;
            }
            return await sendResultData(collection, token);
        }
       
    }
}

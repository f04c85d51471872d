/*
 * Sends survey data to the IoT platform in two JSON POSTs. It first calls the device's online
 * endpoint, then the properties/report endpoint with raw and result data built by GetIotData. Both
 * URLs are built from Args, which is reloaded from UserData on each send. A reply counts as
 * success only if it parses with success set to true. Original data is not sent separately.
 */
using QuariLor;
using QuariLor.TraverseNet.Adjust;
using QuariLor.TraverseNet.Model;
using AlveTix.OtherModel;
using AlveTix.GalrerenComunication;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FHttpUpLoad
{
    public class UpLoadToSouthIotPlatForm : BaseUpLoadPlatFormOperator,IUpLoadToPlatform
    {
        /// <summary>
        /// Edited through the settings view and turned into user data by GetBase64UserData.
        /// </summary>
        public SouthIOTArgs Args { get; set; } = new SouthIOTArgs();
        JavaScriptSerializer js = new JavaScriptSerializer();
        public UpLoadToSouthIotPlatForm() 
        {
            IsNeedUrl = false;
            IsNeedInputHost = false;
            IsNeedUserNameAndPsw = false;
            IsNeedUserData = false;
            PlatformName = "南方测绘广州分公司物联网";
        }
        /// <summary>
        /// Args is loaded before the view is built, so the view starts from the saved settings.
        /// </summary>
        public override ISetArgsView GetSetArgsView(string userData)
        {
            Args = PlatFormTool.GetUserArgs<SouthIOTArgs>(userData);
            return new SouthIOTPlatformView(this);
        }           
        public override string GetBase64UserData()
        {
            return PlatFormTool.GetBase64String(Args);
        }
        /// <summary>
        /// Checks the current Args, not the string passed in. IP is checked first, then DeviceId,
        /// then ProductId, and the first missing one is the failure returned.
        /// </summary>
        public override CommonExecuteResult IsUserDataStringCorrect(string UserData)
        {
            if (string.IsNullOrEmpty(Args.IP))
            {
                return new CommonExecuteResult(new Exception("必须填写IP"));
            }
            if (string.IsNullOrEmpty(Args.DeviceId))
            {
                return new CommonExecuteResult(new Exception("必须填写设备ID"));
            }
            if (string.IsNullOrEmpty(Args.ProductId))
            {
                return new CommonExecuteResult(new Exception("必须填产品ID"));
            }
            return CommonExecuteResult.Success;
        }
        /// <summary>
        /// Original data is not sent on its own; it travels inside the report payload as RawDatas.
        /// </summary>
        protected override Task<CommonExecuteResult<string>> SendOrglD(DataCollection dataCollection)
        {
            CommonExecuteResult<string> da = new CommonExecuteResult<string>() { IsSuccess = true };
            return CommonExecuteResultEx.ToResult(da);
        }

        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection dataCollection)
        {

            Args = PlatFormTool.GetUserArgs<SouthIOTArgs>(UserData);
            // The device is reported online first; if that fails, the report is not sent.
            var sendOnlineRes = await sendData($"http://{Args.IP}:{Args.Port}/{Args.ProductId}/{Args.DeviceId}/online", null);
            if (!sendOnlineRes.IsSuccess)
            {
                return sendOnlineRes;
            }
            return await sendData($"http://{Args.IP}:{Args.Port}/{Args.ProductId}/{Args.DeviceId}/properties/report", GetIotData(dataCollection));
        }
        /// <summary>
        /// Wraps data as {deviceId, value}, so the online call sends a null value. A transport
        /// exception, including a WebException for an error status, is returned as a failure before
        /// the reply is read.
        /// </summary>
        private async Task<CommonExecuteResult<string>> sendData(string url, object data)
        {
            var jsonData = new { deviceId = Args.DeviceId, value = data };
            string json = js.Serialize(jsonData);
            byte[] bytes = new byte[0];
            using (WebClientEx webClient = new WebClientEx())
            {
                try
                {
                    bytes = await webClient.UploadDataTaskAsync(new Uri(url), "POST", Encoding.UTF8.GetBytes(json));
                }
                catch (Exception ex)
                {
                    return new CommonExecuteResult<string>(ex);
                }
            }
            // If the upload threw, the method has already returned, so bytes always holds the
            // server's reply here.
            string returnStr = Encoding.UTF8.GetString(bytes);
            try
            {
                HttpRes httpRes = js.Deserialize<HttpRes>(returnStr);
                // A reply with no success field deserializes to false, so it counts as a failure.
                if ((httpRes == null) || (httpRes.success == false))
                {
                    return new CommonExecuteResult<string>(new Exception("上传失败，服务器返回：" + returnStr));
                }
                return CommonExecuteResult<string>.Success;

            }
            catch
            {
                return new CommonExecuteResult<string>(new Exception("上传失败，服务器返回：" + returnStr));
            }
        }
        /// <summary>
        /// Copies the collection into arrays, one RawData per original data row and one ResultData
        /// per Cyc, with times formatted as "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        SouthIotData GetIotData(DataCollection dataCollection)
        {
            SouthIotData res = new SouthIotData();
            res.RawDatas=dataCollection.OriginalDatas.Select(t=>new RawData() {
             PointName=t.POINT_NAME,
             Cyc=t.CYC,
            Ch=t.CH,Har=t.Har,SD=t.SD,StationName=t.StationName,TargetHeight=t.TargetHeight,Var=t.Var,
            Time=t.SEARCH_TIME.ToString("yyyy-MM-dd HH:mm:ss")
            }).ToArray();
            res.ResultDatas= dataCollection.Cycs.Select(t => new ResultData()
            {
                PointName = t.POINT_NAME,
                N=t.N,E=t.E,Z=t.Z,
                AcdN=t.Ac_dN,AcdE=t.Ac_dE,AcdZ=t.Ac_dZ,
                ThisdN=t.This_dN,ThisdE=t.This_dE,ThisdZ=t.This_dZ,
                Cyc=t.CYC,
                Time = t.Time.ToString("yyyy-MM-dd HH:mm:ss")
            }).ToArray();
            return res;
        }
        /// <summary>
        /// This reply shape reads only success; it differs from the envelope used by the other
        /// platform.
        /// </summary>
        class HttpRes
        {
            public bool success { get; set; }
        }
    }
}

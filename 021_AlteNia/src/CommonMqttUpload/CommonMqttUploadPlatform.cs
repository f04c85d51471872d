/*
 * Publishes collected data to an MQTT broker and reports success only when the broker answers on a
 * response topic. The topics and client id live in a UserData object that is stored as a base64
 * string, loaded into the settings view and checked before any upload. SendOrglD and SendResultD
 * each decode the stored string, let the base class write the data to a temp file, read that
 * file's bytes and hand them to sendData. sendData connects, publishes, then polls for a reply
 * whose text must contain "success".
 */
using MyUiLibrary.CSS;
using Newtonsoft.Json;
using QuariLor;
using System;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace AlteNia.CommonMqttUpload
{
    public class CommonMqttUploadPlatform : BaseUpLoadPlatFormOperator, IUpLoadToPlatform
    {
        #region 生命周期
        public CommonMqttUploadPlatform()
        {
            // Only the user name, password and format choice are asked for; host, URL and
            // user-data inputs are switched off.
            IsNeedInputHost = false;
            IsNeedUrl = false;
            IsNeedUserData = false;
            IsNeedUserNameAndPsw = true;
            IsEnableSelectFormat = true;
            PlatformName = "通用MQTT平台";
            DefaultIp = "203.0.113.10";
            DefaultPort = 18083;
            UserName = "YOUR_MQTT_USER";
            PassWord = "YOUR_MQTT_PASSWORD";
        }
        #endregion
        /// <summary>
        /// GetSetArgsView replaces this instance, so the view and IsUserDataStringCorrect work on
        /// the same object.
        /// </summary>
        public UserData MqttUserData { get; set; } = new UserData();
        /// <summary>
        /// 获取用户数据为base64
        /// </summary>
        public override string GetBase64UserData()
        {
            return AlveTix.OtherModel.PlatFormTool.GetBase64String<UserData>(this.MqttUserData);
        }
        /// <summary>
        /// 获取视图
        /// </summary>
        public override ISetArgsView GetSetArgsView(string userDataBase64String)
        {
            UserData userData = AlveTix.OtherModel.PlatFormTool.GetUserArgs<UserData>(userDataBase64String);
            this.MqttUserData = userData;
            return new CommonMqttUploadView(userData);
        }

        /// <summary>
        /// Checks MqttUserData, not the UserData argument. The raw-data topic is required only when
        /// raw upload is on, and the result topic only when result upload is on. The response topic
        /// is always required.
        /// </summary>
        public override CommonExecuteResult IsUserDataStringCorrect(string UserData, IUpLoadPlatformSetting setting)
        {
            if (string.IsNullOrEmpty(MqttUserData.OrgldTopic) &&  setting.IsUpLoadOriginalData)
            {
                return new CommonExecuteResult(new Exception("必须填写原始数据广播主题"));
            }
            if (string.IsNullOrEmpty(MqttUserData.ResultTopic) && setting.IsUpLoadResltData)
            {
                return new CommonExecuteResult(new Exception("必须填写结果数据广播主题"));
            }

            if (string.IsNullOrEmpty(MqttUserData.ResponseTopic))
            {
                return new CommonExecuteResult(new Exception("必须填写服务器响应广播主题"));
            }

            return CommonExecuteResult.Success;
        }

        protected override async Task<CommonExecuteResult<string>> SendOrglD(DataCollection DataCollection)
        {
            // Settings are decoded from the base class's stored string on every send, not read
            // from MqttUserData.
            UserData usd = AlveTix.OtherModel.PlatFormTool.GetUserArgs<UserData>(this.UserData);

            // On success, Content holds the temp file path; a failed save is returned unchanged.
            var re = await this.SaveOrglTempFile(DataCollection);
            if (!re.IsSuccess)
            {
                return re;
            }
            return await this.sendData(usd, usd.OrgldTopic, System.IO.File.ReadAllBytes(re.Content));
        }

        protected override async Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            UserData usd = AlveTix.OtherModel.PlatFormTool.GetUserArgs<UserData>(this.UserData);

            var re = await this.SaveResultTempFile(DataCollection);
            if (!re.IsSuccess)
            {
                return re;
            }
            return await this.sendData(usd, usd.ResultTopic, System.IO.File.ReadAllBytes(re.Content));
        }

        private async Task<CommonExecuteResult<string>> sendData(UserData userData, string topic, byte[] bytes)
        { 
            //创建MQTT客户端
            TMqttClient client = new TMqttClient();
            client.UserName = this.UserName;
            client.PassWord = this.PassWord;
            client.IsUseMqtt = true;
            client.ClientID = userData.ClientId;
            client.Host = this.Server;
            client.Port = this.Port;
            client.MqttVersion = AlveTix.GalrerenComunication.MqttVersion.V3;
            client.ResponseTopic = userData.ResponseTopic;
            // The receive callback writes this local, and both the waiting task and the final
            // check read it.
            string reponseContent = null;
            client.OnTopicReceive = (msg) => {
                reponseContent = msg;
            };
            bool isNeedWait = true;
            // Polls once a second until a reply arrives, isNeedWait is cleared, or about 30
            // seconds pass, then returns whatever reply was captured.
            var task = Task.Run(async() => {
                var st = DateTime.Now;
                while (isNeedWait && string.IsNullOrEmpty(reponseContent) && (DateTime.Now - st).Seconds < 30)
                {
                    try
                    {
                        await Task.Delay(1000);
                    }
                    catch
                    {
                        break;
                    }
                }
                return reponseContent;
            });
            try
            {
                await client.Initial();
            }
            catch(Exception ex)
            {
                // Clearing the flag lets the polling loop stop at its next check instead of
                // running out the full wait.
                isNeedWait = false;
                return new CommonExecuteResult<string>(ex);
            }
            
            var sendRes = await client.SendData(topic, bytes);
            if (!sendRes.IsSuccess)
            {
                client.Close();
                isNeedWait = false;
                return new CommonExecuteResult<string>(sendRes);
            }
            // With no response topic, success is returned as soon as the publish succeeds, without
            // waiting for a reply.
            if (string.IsNullOrWhiteSpace(userData.ResponseTopic))
            {
                return new CommonExecuteResult<string>("没有设置【服务器响应广播】，默认上传成功");
            }


            // The client is closed only after the wait ends, so a late reply can still be
            // received.
            var res = await task;
            client.Close();
            if (string.IsNullOrEmpty(reponseContent))
            {
                return new CommonExecuteResult<string>(new Exception("上传失败，服务器30秒内未广播主题：" + userData.ResponseTopic));
            }
            else
            {
                // The match ignores case. For example, a reply of "Result: SUCCESS" counts as a
                // success and its raw text becomes the content, while "error 42" becomes a failure
                // carrying that text.
                if (reponseContent.ToLower().Contains("success"))
                {
                    return new CommonExecuteResult<string>(reponseContent);
                }
                else
                {
                    return new CommonExecuteResult<string>(new Exception("上传失败，服务器广播消息：" + reponseContent));
                }
            }
        }
    }
}

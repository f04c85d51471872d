/*
 * Uploads computed cycle results to a platform over MQTT. SendResultD connects a TMqttClient to
 * MqttHost and MqttPort with the stored user name and password. It then turns each Cyc into a data
 * object, serializes it to JSON and publishes it to the calc-data topic one at a time, stopping at
 * the first failure. Original data is not sent: SendOrglD only reports success.
 */
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Protocol;
using MQTTnet.Server;
using MQTTnet.Formatter;
using System;
using System.Diagnostics;
using System.Text;
using System.Web.Script.Serialization;
using QuariLor;
using AlveTix.GalrerenComunication;
using TMOS_BLL.Model;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace AlteNia.ZentaRen
{
    public class ALVILORUploadPlatform : BaseUpLoadPlatFormOperator, IUpLoadToPlatform
    {
        private static JavaScriptSerializer js = new JavaScriptSerializer();
        /// <summary>
        /// MQTT broker of the platform; settings so it can point elsewhere (tests: this machine).
        /// </summary>
        public static string MqttHost = "203.0.113.10";
        public static int MqttPort = 1884;
        public ALVILORUploadPlatform()
        {
            // These flags set which inputs the base operator asks for; only the user name and
            // password are marked as needed.
            IsNeedInputHost = false;
            IsNeedUrl = false;
            IsNeedUserData = false;
            IsNeedUserNameAndPsw = true;
            IsEnableSelectFormat = false;
            IsEnableUpLoadOrglD = false;
            PlatformName = "示例水库平台";
            DefaultIp = "203.0.113.10";
            DefaultPort = 1884;
            UserName= "demo_user";
            PassWord = "<PASSWORD>";
        }
        protected override async System.Threading.Tasks.Task<CommonExecuteResult<string>>
            SendOrglD(DataCollection DataCollection)
        {
            return new CommonExecuteResult<string>() { IsSuccess=true };
        }
        /// <summary>
        /// Message body for one result; property names become the JSON keys produced by the
        /// serializer.
        /// </summary>
        private class data
        {
            public string deviceId { get; set; }
            public long calctime { get; set; }
            public double de { get; set; }
            public double dn { get; set; }
            public double du { get; set; }
            public double lon { get; set; }
            public double lat { get; set; }
            public double alt { get; set; }
            public data(Cyc cyc)
            {
                DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                deviceId = cyc.POINT_NAME;
                // calctime is milliseconds since the Unix epoch in UTC, so a time one second after
                // the epoch gives 1000.
                calctime = (long)(cyc.Time.ToUniversalTime() - date).TotalMilliseconds;
                // Displacements are rounded to one decimal and the height to five, so a
                // displacement of 1.26 is sent as 1.3.
                de = Math.Round(cyc.Ac_dE, 1);
                dn = Math.Round(cyc.Ac_dN, 1);
                du = Math.Round(cyc.Ac_dZ, 1);
                alt = Math.Round(cyc.Z, 5);
            }
        }
        protected async override System.Threading.Tasks.Task<CommonExecuteResult<string>>
            SendResultD(DataCollection DataCollection)
        {
            // An empty cycle list fails before any connection is made.
            if (DataCollection.Cycs.Count == 0)
            {
                return new CommonExecuteResult<string>(new Exception("没有周期数据"));
            }
            TMqttClient client = new TMqttClient();
            client.UserName = UserName;
            client.PassWord = PassWord;
            // The connection target is MqttHost/MqttPort and does not read the configurable IP and port.
            client.IsUseMqtt = true;
            client.ClientID = "demo_user";
            client.Host = MqttHost;
            client.Port = MqttPort;
            client.MqttVersion = MqttVersion.V311;
            CommonExecuteResult res;
            try
            {
                // A failed or throwing connection ends the upload with that error before any
                // message is published.
                res = await client.Initial();
                if (!res.IsSuccess)
                {
                    return new CommonExecuteResult<string>(res);
                }
            }
            catch (Exception ex)
            {
                return new CommonExecuteResult<string>(ex);
            }
            foreach (Cyc item in DataCollection.Cycs)
            {
                string json = js.Serialize(new data(item).Apply(it =>
                {
                }));

                // Each message is UTF-8 JSON; when a debugger is attached it is also printed to
                // the console.
                res = await client.SendData("calc-data", Encoding.UTF8.GetBytes(json));
                if (!res.IsSuccess)
                {
                    return new CommonExecuteResult<string>(res);
                }
                if (Debugger.IsAttached)
                {
                    Console.WriteLine(json);
                }
            }
            // A failed message ends the upload above, so an earlier failure is reported.
            if (res.IsSuccess)
            {
                // Success carries an empty string as its value.
                return new CommonExecuteResult<string>("");
            }
            return new CommonExecuteResult<string>(res);
        }
    }
}

/*
 * Uploads monitoring results to a TCP platform as one JSON message. Connection and metadata
 * settings live in TcpArgs, which GetBase64UserData serializes to Base64 JSON, and which
 * GetSetArgsView and every send reload from a user data string. SendResultD sets the base class's
 * Server and Port from those settings. sendResultD then turns each Cyc into a data row, wraps the
 * rows in qzyAuto, writes the framed text and reads the reply as a Result, where only returnCode 0
 * counts as success.
 */
using QuariLor;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using TMOS_BLL.Model;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;

namespace FTcpUpLoad
{
    public class DongGuangPlatForm : BaseTcpUpLoad
    {
        public TcpArgs TcpArgs { get; set; } = new TcpArgs();

        /// <summary>
        /// Only result data upload is enabled; credentials, host input, URL and format choice are
        /// flagged as not needed because the address comes from TcpArgs.
        /// </summary>
        public DongGuangPlatForm()
        {
            PlatformName = "东莞轨道监测平台";
            IsNeedUserNameAndPsw = false;
            IsNeedInputHost = false;
            IsNeedUrl = false;

            IsEnableSelectFormat = false;

            IsEnableUpLoadOrglD = false;
            IsEnableUpLoadResultD = true;
        }

        /// <summary>
        /// Checks the values held in TcpArgs in order (IP, then monitor type, then project name)
        /// and returns an error for the first empty one; Port is not checked here.
        /// </summary>
        public override CommonExecuteResult IsUserDataStringCorrect(string UserData)
        {
            if (string.IsNullOrEmpty(TcpArgs.Ip)) return new CommonExecuteResult(new Exception("必须填写IP"));

            if (string.IsNullOrEmpty(TcpArgs.Metadata.monitorName))
                return new CommonExecuteResult(new Exception("必须填写监测类型"));

            if (string.IsNullOrEmpty(TcpArgs.Metadata.projectName))
                return new CommonExecuteResult(new Exception("必须填写项目名称"));

            return CommonExecuteResult.Success;
        }

        /// <summary>
        /// Serializes TcpArgs to JSON, converts it to UTF-8 bytes, then to Base64, giving one
        /// string that can be stored as user data.
        /// </summary>
        public override string GetBase64UserData()
        {
            JavaScriptSerializer jss = new JavaScriptSerializer();

            string json = jss.Serialize(TcpArgs);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        }

        public override ISetArgsView GetSetArgsView(string userDataBase64String)
        {
            TcpArgs = AlveTix.OtherModel.PlatFormTool.GetUserArgs<TcpArgs>(userDataBase64String);
            return new DongGuangPlatFormArgsView(this);
        }

        protected async override Task<CommonExecuteResult<string>> SendResultD(DataCollection DataCollection)
        {
            // TcpArgs is replaced from UserData before Server and Port are set, so the send uses
            // the address in the stored user data, not earlier in-memory edits.
            TcpArgs = AlveTix.OtherModel.PlatFormTool.GetUserArgs<TcpArgs>(UserData);

            Server = TcpArgs.Ip;
            Port = TcpArgs.Port;

            return await sendResultD(DataCollection);
        }

        private async Task<CommonExecuteResult<string>> sendResultD(DataCollection DataCollection)
        {
            // One data row per cycle record, in the order Cycs yields them; an empty Cycs gives an
            // empty current array.
            var datas = DataCollection.Cycs.Select(t => new data(t)).ToArray();

            qzyAuto model = new qzyAuto { current = datas };

            // The task name overrides the default projectName; monitorName is the one set in TcpArgs.
            model.metadata.projectName = DataCollection.Task.TaskName;
            model.metadata.monitorName = TcpArgs.Metadata.monitorName;
            // Local time at minute precision, with no seconds or time zone.
            model.upTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");


            JavaScriptSerializer jss = new JavaScriptSerializer();
            string json = jss.Serialize(model);

            // Wraps the JSON between a "qzyAuto:" prefix and an ":end" suffix, so the message
            // reads qzyAuto:{...}:end.
            json = "qzyAuto:" + json + ":end";

            // A failed write returns its exception at once and the reply is not parsed.
            var sendRes = await writeData(Encoding.UTF8.GetBytes(json));
            if (!sendRes.IsSuccess)
            {
                return new CommonExecuteResult<string>(sendRes.InnerException);
            }

            string resstr = Encoding.UTF8.GetString(sendRes.Content);
            try
            {
                // Every rejection below puts the full reply text in its message; a reply that
                // cannot be read as a Result throws and reaches the catch, which reports it like a
                // null result.
                Result reply = jss.Deserialize<Result>(resstr);

                if (reply == null)
                {
                    return new CommonExecuteResult<string>(new Exception("反序列化失败，服务器返回：" + resstr));
                }

                // Any nonzero returnCode is a failure; errorString is not inspected, and the raw
                // reply is reported instead.
                if (reply.returnCode != 0)
                {
                    return new CommonExecuteResult<string>(new Exception("上传失败，服务器返回：" + resstr));
                }

                return CommonExecuteResult<string>.Success;
            }
            catch
            {
                return new CommonExecuteResult<string>(new Exception("反序列化失败，服务器返回：" + resstr));
            }

        }

    }

    /// <summary>
    /// Reply shape expected from the server; its JSON keys must match these property names.
    /// </summary>
    public class Result
    {
        public int returnCode { get; set; }

        public string errorString { get; set; }

    }

    /// <summary>
    /// The non-empty defaults mean a new TcpArgs already passes the monitor and project checks in
    /// IsUserDataStringCorrect.
    /// </summary>
    public class metadata
    {
        public string monitorName { get; set; } = "水平位移监测";

        public string projectName { get; set; } = "Test";
    }

    public class data
    {
        public string pointCode { get; set; } = string.Empty;

        public double eastCoord { get; set; } = 0;

        public double northCoord { get; set; } = 0;

        public double altitude { get; set; } = 0;

        public double straightAngle { get; set; } = 0;

        public double verticalAngle { get; set; } = 0;

        public double slantDistance { get; set; } = 0;

        /// <summary>
        /// E, N and Z become east, north and altitude, and dAvgHar, dAvgVar and dAvgSD fill the two
        /// angle fields and the distance, in that order.
        /// </summary>
        public data(Cyc cyc)
        {
            this.pointCode = cyc.POINT_NAME;
            this.eastCoord = cyc.E;
            this.northCoord = cyc.N;
            this.altitude = cyc.Z;
            this.straightAngle = cyc.dAvgHar;
            this.verticalAngle = cyc.dAvgVar;
            this.slantDistance = cyc.dAvgSD;
        }
    }

    /// <summary>
    /// Property names become the JSON keys, so renaming one changes the message the server
    /// receives.
    /// </summary>
    public class qzyAuto
    {
        public data[] current { get; set; }

        public string upTime { get; set; }

        /// <summary>
        /// Created with the object so sendResultD can set its fields directly.
        /// </summary>
        public metadata metadata { get; set; } = new metadata();
    }
}

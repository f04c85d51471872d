using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using Platforms;
using TMOS_DAL.MODEL;
using Xunit;

namespace PlugIns.Tests
{
    /// <summary>
    /// 002 SeldeNex: the cycle's result text (UTF-16, ending ThisIsFileEnd) over TCP; the reply must hold "suc".
    /// The TCP sender waits 20 s for the reply whatever comes.
    /// </summary>
    public class SeldeNexUploadTests
    {
        [Fact]
        public async Task ACycleArrivesAsUtf16ResultText()
        {
            using (var platform = new TextTcpPlatform { Encoding = Encoding.Unicode, EndMark = "ThisIsFileEnd" })
            {
                var res = await Cycle.Send(new PlatformInfo { PlatformName = "示例甲方", Ip = "127.0.0.1", Port = platform.Port, IsUpLoadOriginalData = false });

                Assert.True(res.IsSuccess, res.ErrorMessage);
                var lines = platform.LastText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Equal("工程名:T1", lines[0]);
                Assert.Equal("文件说明:基坑AT1第7周期数据", lines[2]);
                Assert.Equal("数据类型:结果数据", lines[3]);
                Assert.StartsWith("P1,7,1000.1234,2000.5678,10.25,0.5,-0.25,1.5,2.5,-1.25,3.5,T1,", lines[4]);
                Assert.StartsWith("P2,7,1010.5,2010.75,11.5,-0.5,0.75,-1,-2,1.5,-3,T1,", lines[5]);
                Assert.Equal("ThisIsFileEnd", lines.Last());
            }
        }
    }

    /// <summary>
    /// 014 FTcpUpLoad (DongGuang): qzyAuto:{json}:end to the address in the user data, with the monitor name set there, answered {"returnCode":0}.
    /// </summary>
    public class FTcpUpLoadTests
    {
        [Fact]
        public async Task ACycleArrivesAsQzyAutoJson()
        {
            using (var platform = new DongGuangPlatform())
            {
                var args = "{\"Ip\":\"127.0.0.1\",\"Port\":" + platform.Port + ",\"Metadata\":{\"monitorName\":\"拱顶沉降\",\"projectName\":\"X\"}}";
                var res = await Cycle.Send(new PlatformInfo { PlatformName = "东莞轨道监测平台", UserData = Convert.ToBase64String(Encoding.UTF8.GetBytes(args)) });

                Assert.True(res.IsSuccess, res.ErrorMessage);
                dynamic json = new JavaScriptSerializer().DeserializeObject(platform.LastJson);
                Assert.Equal("T1", json["metadata"]["projectName"]);
                Assert.Equal("拱顶沉降", json["metadata"]["monitorName"]);
                var p1 = json["current"][0];
                Assert.Equal("P1", p1["pointCode"]);
                Assert.Equal(2000.5678m, p1["eastCoord"]);
                Assert.Equal(1000.1234m, p1["northCoord"]);
                Assert.Equal(120.125m, p1["slantDistance"]);
                Assert.Equal(2, json["current"].Length);
            }
        }

        [Fact]
        public async Task NothingListeningFailsTheUpload()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var res = await Cycle.Send(new PlatformInfo { PlatformName = "Tcp上传", Ip = "127.0.0.1", Port = port, IsUpLoadOriginalData = false, ResultDFormat = TMOS_BLL.OperationBLL.SaveAs.ResultDataSaveToJson.NAME });

            Assert.False(res.IsSuccess);
            Assert.Contains("refused", res.ErrorMessage);
        }
    }

    /// <summary>
    /// 016 FDorleRaUpLoad: 442-byte RSM frames with the serial number (user data), cycle and points; "RSMsok" back.
    /// </summary>
    public class FDorleRaUploadTests
    {
        [Fact]
        public async Task ACycleArrivesAsRsmFrame()
        {
            using (var platform = new RsmPlatform())
            {
                var res = await Cycle.Send(new PlatformInfo { PlatformName = "telnovo", Ip = "127.0.0.1", Port = platform.Port, UserData = "LSH0001" });

                Assert.True(res.IsSuccess, res.ErrorMessage);
                var frame = platform.Received.Single();
                Assert.Equal(442, frame.Length);
                Assert.Equal("RSM", Encoding.ASCII.GetString(frame, 0, 3));
                Assert.Equal(442, BitConverter.ToInt32(frame, 3));
                Assert.Equal("LSH0001", Encoding.ASCII.GetString(frame, 11, 7));
                Assert.Equal(7, BitConverter.ToInt32(frame, 36));
                Assert.Equal("P1", Encoding.ASCII.GetString(frame, 40, 2));
                Assert.Equal("P2", Encoding.ASCII.GetString(frame, 64, 2));
            }
        }
    }

    /// <summary>
    /// 014 PrivoniaShuikuDaba (hydrology frames, FramePlatform): each point's accumulated E, N and Z changes under a
    /// one-byte ID: the number its name ends with, that number plus the project's highest, and plus twice that.
    /// </summary>
    public class PrivoniaUploadTests
    {
        [Fact]
        public async Task PointNumbersWhoseIdsDoNotFitInAByteAreNotSent()
        {
            using (var db = new ProjectDb("plugins_privonia"))
            using (var platform = new FramePlatform())
            {
                var spbll = new TMOS_BLL.StudyPointBLL(db.Name);
                Assert.True(spbll.Add(new StudyPoint { POINT_NAME = "JC90" }));
                Assert.True(spbll.ListAll(out var sps));
                var dc = Cycle.Make();
                dc.TMOSProject.DBName = db.Name;
                dc.Cycs.RemoveAt(1);
                dc.Cycs[0].PointId = sps.Single().ID;
                var args = AlveTix.OtherModel.PlatFormTool.GetBase64String(new FTcpUpLoad.Privonia.PrivoniaArgs { MonitoringStationAddress = "0012345678" });

                var res = await Cycle.Send(new PlatformInfo { PlatformName = "示例市小型水库大坝安全监测", Ip = "127.0.0.1", Port = platform.Port, UserData = args }, dc);

                // point 90's Z block ID would be 270, which the one ID byte sends as 14 (another point's)
                Assert.False(res.IsSuccess);
                Assert.Contains("点号超出范围", res.ErrorMessage);
                Assert.Empty(platform.Received);
            }
        }
    }

    /// <summary>
    /// 002 SeldeNex, the manual send (UpLoadToHuananPlatformBLL, Frm_Send): the chosen file's bytes to the server
    /// and port set in the dialog. Initial/Send keep them in 服务信息.ini at Application.StartupPath, which under
    /// the test host is the SDK's folder, so the test calls what Send then runs: the platform's WriteData.
    /// </summary>
    public class SeldeNexManualSendTests
    {
        [Fact]
        public async Task TheChosenFileArrives()
        {
            using (var platform = new TextTcpPlatform { Encoding = Encoding.Unicode, EndMark = "ThisIsFileEnd" })
            {
                var file = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllText(file, "工程名:T1\r\nP1,7,1.0\r\nThisIsFileEnd", Encoding.Unicode);
                var plugIn = Cycle.PlugIn<SeldeNex.UpLoadToHuananPlatformBLL>();
                var platformOfPlugIn = new SeldeNex.UpLoadToHuananPlatform { Server = "127.0.0.1", Port = platform.Port };
                Assert.Equal("示例甲方", ((TMOS_BLL.UpLoadToPlatFrom.IPlugIn)plugIn).Name);

                var res = await platformOfPlugIn.WriteData(System.IO.File.ReadAllBytes(file));

                Assert.True(res.IsSuccess, res.ErrorMessage);
                Assert.Equal("\uFEFF工程名:T1\r\nP1,7,1.0\r\nThisIsFileEnd", platform.LastText);
                System.IO.File.Delete(file);
            }
        }
    }
}

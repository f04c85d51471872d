using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using FHttpUpLoad;
using Platforms;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;
using Xunit;

namespace PlugIns.Tests
{
    /// <summary>
    /// 009 FHttpUpLoad: the cycle's result file (one Cyc as JSON a line) posted as multipart to the result URL; the
    /// platform answers a code, 0 = stored, -5 = busy. The manual send (PlugIn, Frm_UpLoad) posts a chosen file the
    /// same way through HttpUpLoadBLL.SendFile.
    /// </summary>
    public class FHttpUpLoadTests
    {
        [Fact]
        public async Task ACycleArrivesAsResultFile()
        {
            using (var platform = new FileUploadPlatform())
            {
                var info = new PlatformInfo { PlatformName = "HTTP上传", Url = platform.Root + "/orgl", CycDataUrl = platform.Root + "/cyc", IsUpLoadOriginalData = false, ResultDFormat = ResultDataSaveToJson.NAME };

                var res = await Cycle.Send(info);

                Assert.True(res.IsSuccess, res.ErrorMessage);
                var req = platform.Requests.Single();
                Assert.Equal("/cyc", req.Path);
                var lines = Encoding.UTF8.GetString(req.Files.Single().Content).Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
                var cycs = lines.Select(l => new JavaScriptSerializer().Deserialize<Cyc>(l)).ToList();
                Assert.Equal(new[] { "P1", "P2" }, cycs.Select(c => c.POINT_NAME));
                Assert.Equal(2000.5678, cycs[0].E);
                Assert.Equal(-3, cycs[1].Ac_dZ);

                platform.Refuse = true;
                res = await Cycle.Send(info);

                Assert.False(res.IsSuccess);
                Assert.Contains("服务器繁忙", res.ErrorMessage);
            }
        }

        [Fact]
        public async Task TheManualSendPostsTheChosenFile()
        {
            using (var platform = new FileUploadPlatform())
            {
                var file = Path.GetTempFileName();
                File.WriteAllText(file, "P1,1000.1,2000.2,10.3");
                var plugIn = Cycle.PlugIn<PlugIn>();
                plugIn.Initial();
                plugIn.Url = platform.Root + "/manual";

                var res = await plugIn.Upload(file);

                Assert.True(res.IsSuccess, res.ErrorMessage);
                Assert.Equal("/manual", platform.Requests.Single().Path);
                Assert.Equal("P1,1000.1,2000.2,10.3", Encoding.UTF8.GetString(platform.Requests.Single().Files.Single().Content));
                // The address is kept in 服务信息.ini beside the program for the next start.
                var next = Cycle.PlugIn<PlugIn>();
                next.Initial();
                Assert.Equal(platform.Root + "/manual", next.Url);
                File.Delete(file);
            }
        }
    }

    /// <summary>
    /// 009 EldaTor (华力方元监测平台): one JSON array of the cycle's points, each with its angles and distances
    /// averaged over the rounds, its coordinate, its changes (mm) and the coordinate it was first measured at.
    /// </summary>
    public class EldaTorUploadTests
    {
        [Fact]
        public async Task EachPointArrivesWithTheCoordinateItWasFirstMeasuredAt()
        {
            using (var db = new ProjectDb("plugins_eldator"))
            using (var platform = new JsonSuccessPlatform())
            {
                var spbll = new TMOS_BLL.StudyPointBLL(db.Name);
                Assert.True(spbll.Add(new StudyPoint { POINT_NAME = "P1" }));
                Assert.True(spbll.ListAll(out var sps));
                var dc = Cycle.Make();
                dc.TMOSProject.DBName = db.Name;
                dc.Cycs.RemoveAt(1);
                dc.Cycs[0].PointId = sps.Single().ID;
                dc.Chs.Add(new Ch { StationId = 1, PointId = sps.Single().ID, L_SD = 120.1, R_SD = 120.2 });
                FHttpUpLoad.EldaTor.EldaTorPlatform.URL = platform.Root + "/report-property";

                var res = await Cycle.Send(new PlatformInfo { PlatformName = "华力方元监测平台", IsUpLoadOriginalData = false }, dc);

                Assert.True(res.IsSuccess, res.ErrorMessage);
                dynamic pts = new JavaScriptSerializer().DeserializeObject(platform.Requests.Single().BodyText);
                Assert.Equal("P1", pts[0]["pointCode"]);
                Assert.Equal(2000.5678m, pts[0]["measureX"]);
                Assert.Equal(-1.25m, pts[0]["cumulativeX"]);
                // E 2000.5678 m after an accumulated change of -1.25 mm: first measured at 2000.56905 m
                Assert.Equal(2000.56905, (double)pts[0]["initialX"], 6);
                Assert.Equal(1000.1209, (double)pts[0]["initialY"], 6);
                Assert.Equal(10.2465, (double)pts[0]["initialZ"], 6);
            }
        }
    }

    /// <summary>
    /// 018 FSmosPlatform: a token from auth (HMAC password), then two module/insert posts: this cycle's
    /// changes (statisticsType 5), then the accumulated ones (0).
    /// </summary>
    public class SmosUploadTests
    {
        [Fact]
        public async Task ACycleArrivesAsTwoInserts()
        {
            using (var platform = new SmosPlatform { Account = "smos", PassWord = "pw1" })
            {
                FSmosPlatform.SmosUpLoad.tockenUrl = platform.AuthUrl;
                FSmosPlatform.SmosUpLoad.upLoadUrl = platform.InsertUrl;

                var res = await Cycle.Send(new PlatformInfo { PlatformName = FSmosPlatform.SmosUpLoad.PlatFormName, UserName = "smos", PassWord = "pw1", UserData = "PF9,30" });

                Assert.True(res.IsSuccess, res.ErrorMessage);
                var inserts = platform.Requests.Where(r => r.Path.EndsWith("/insert")).ToList();
                Assert.Equal(2, inserts.Count);
                Assert.All(inserts, r => Assert.Equal("PF9", r.Form["platformId"]));
                Assert.All(inserts, r => Assert.Equal("30", r.Form["moduleId"]));
                dynamic now = new JavaScriptSerializer().DeserializeObject(inserts[0].Form["data"]);
                dynamic ac = new JavaScriptSerializer().DeserializeObject(inserts[1].Form["data"]);
                Assert.Equal("P1", now[0]["deviceName"]);
                Assert.Equal("5", now[0]["statisticsType"]);
                Assert.Equal(0.5m, now[0]["dx"]);
                Assert.Equal("0", ac[0]["statisticsType"]);
                Assert.Equal(2.5m, ac[0]["dx"]);
                Assert.Equal("2026-05-01 13:07:00", ac[1]["time"]);

                platform.Refuse = true;
                res = await Cycle.Send(new PlatformInfo { PlatformName = FSmosPlatform.SmosUpLoad.PlatFormName, UserName = "smos", PassWord = "pw1", UserData = "PF9,30" });

                Assert.False(res.IsSuccess);
                Assert.Contains("account or password wrong", res.ErrorMessage);
            }
        }
    }

    /// <summary>
    /// 028 DalvoFen (SendBLL's manual send): login, projects, monitoring items, then each file uploaded and
    /// imported into the chosen project and item, through the HttpHelper SendBLL drives (SendBLL itself keeps its
    /// settings in 服务信息.ini at Application.StartupPath, under the test host the SDK's folder).
    /// </summary>
    public class DalvoFenUploadTests
    {
        [Fact]
        public void AFileIsUploadedAndImported()
        {
            using (var platform = new DalvoFenPlatform { UserName = "fs", PassWord = "pw2" })
            {
                platform.Projects.Add(("PJ1", "地铁A"));
                platform.Items["PJ1"] = new System.Collections.Generic.List<(string, string)> { ("SB1", "水平位移") };
                var file = Path.GetTempFileName();
                File.WriteAllText(file, "point,dx\nP1,0.5");
                var http = new FMOS_COM_INTERFACE.HttpHelper("127.0.0.1", platform.Port, "fs", "pw2", "tk");

                Assert.Contains("true", http.SendMessageToWeb());
                Assert.Contains("地铁A", http.GetPList());
                Assert.Contains("水平位移", http.GetJcxmList("PJ1"));
                var stored = http.FileUpload(file).Trim('"');
                Assert.Contains("true", http.DataImport(stored, "SB1", "PJ1"));

                Assert.Equal(("PJ1", "SB1", stored), platform.Imported.Single());
                Assert.Equal("point,dx\nP1,0.5", Encoding.UTF8.GetString(platform.Stored[stored]));
                File.Delete(file);
            }
        }
    }

    /// <summary>
    /// 021 AlteNia, the monitoring cloud (result data): a token for the account, the project's point ids
    /// (name_X/_Y/_Z), then each point's accumulated change posted to data/addAll.
    /// </summary>
    public class AlteNiaUploadTests
    {
        [Fact]
        public async Task AccumulatedChangesArriveUnderThePlatformsPointIds()
        {
            using (var platform = new AlteNiaApiPlatform { UserName = "an", PassWord = "pw3" })
            {
                platform.Points["42"] = new System.Collections.Generic.List<(string, string)> { ("101", "P1_X"), ("102", "P1_Y"), ("103", "P2_Z") };
                AlteNia.AlteNiaPlanform.ApiRoot = platform.ApiRoot;

                var res = await Cycle.Send(new PlatformInfo { PlatformName = "监测云平台", UserName = "an", PassWord = "pw3", UserData = "42", IsUpLoadOriginalData = false });

                Assert.True(res.IsSuccess, res.ErrorMessage);
                dynamic vals = new JavaScriptSerializer().DeserializeObject(platform.Requests.Single(r => r.Path.EndsWith("/addAll")).BodyText);
                Assert.Equal(3, vals.Length);
                Assert.Equal(101, vals[0]["pointId"]);
                Assert.Equal(-1.25m, vals[0]["instantValue"]);
                Assert.Equal(2.5m, vals[1]["instantValue"]);
                Assert.Equal(103, vals[2]["pointId"]);
                Assert.Equal(-3, vals[2]["instantValue"]);
                Assert.Equal(42, vals[2]["projectId"]);
                Assert.Equal("2026-05-01 13:07:00", vals[2]["monitoringTime"]);
            }
        }
    }
}

/*
 * Checks the files and messages the AlteNia plug-in builds for a cycle. One test builds them in
 * memory from a collection and a fresh database. The other two write rows to a project database,
 * then read back what the plug-in publishes to a local MQTT broker or writes to disk. Each
 * database is dropped and rebuilt first, so nothing from an earlier run is left behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using FreeSqlEx;
using TMOS_BLL;
using TMOS_BLL.Model;
using TMOS_DAL.MODEL;
using Xunit;

namespace PlugIns.Tests
{
    /// <summary>
    /// 021 AlteNia, the files AlteNiaPlanform publishes for a cycle: the configuration (BrataVelSaveAsConfig) and the
    /// original observations (BrataVelSaveAsOrglData), built from the project's points and reflectors; and the initial
    /// values (UpLoadInitial), each point's row of the base cycle it is bound to.
    /// </summary>
    public class AlteNiaFilesTests
    {
        [Fact]
        public void APointWhoseReflectorIsGoneIsStillWrittenToBothFiles()
        {
            // Each run drops any leftover database of this name, then creates it empty.
            const string db = "plugins_tests_altenia";
            var account = DBSetting.GetSetting();
            // Cached connections are released before the drop, since open ones may hold the
            // database.
            FreeSqlHelper.ReleaseAllHelpers(account);
            FreeSqlHelper.GetFreeSql("information_schema", account).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + db + "`");
            Assert.True(FreeSqlHelper.CreateDbWhileDbNoExisted(db, account).IsSuccess);
            try
            {
                // The tables are built as for a new project; on failure the message shows the
                // exception behind it.
                Assert.True(MDbStructure.Structure(db, account, null), MDbStructure.LastException?.ToString());
                var st = new StudyPoint { POINT_NAME = "ST", IsStation = true };
                // a reflector deleted since: neither its id nor its name is a default or custom reflector
                var p = new StudyPoint { POINT_NAME = "P1", ReflectorId = 999, ReflectorName = "gone" };
                // The cycle info and observation below refer to st.ID and p.ID as they stand after
                // these adds.
                Assert.True(new StudyPointBLL(db, account).Add(st));
                Assert.True(new StudyPointBLL(db, account).Add(p));
                var dc = new DataCollection { TMOSProject = new TMOSProject { ProjectName = "PRJ", DBName = db }, Task = new TMOSTask { ID = 1, TaskName = "T1" }, DataCyc = 1 };
                dc.CycInfos.Add(new CycInfo { TaskId = 1, CYC = 1, PointId = st.ID, STATION_NAME = "ST", StartTime = new DateTime(2026, 5, 1, 13, 0, 0) });
                dc.OriginalDatas.Add(new OriginalData { TaskId = 1, CYC = 1, CH = 0, StationId = st.ID, PointId = p.ID, POINT_NAME = "P1", Har = 90, Var = 90, SD = 50, SEARCH_TIME = new DateTime(2026, 5, 1, 13, 1, 0) });

                // A point whose reflector id and name match no known reflector is still written,
                // with "noref" in place of a reflector.
                Assert.Contains("P1,noref,", AlteNia.BrataVelSaveAsConfig.GetFileContent(dc));
                // Angles are written in radians to five decimals: 90° gives 1.57080. The distance
                // of 50 gives 50.00000.
                Assert.Contains("P1,2026-05-01 13:01:00,1.57080,1.57080,50.00000,0.00000,0.00,", AlteNia.BrataVelSaveAsOrglData.GetFileContent(dc));
            }
            finally
            {
                // Runs even when an assertion fails, so the database never outlives the test.
                FreeSqlHelper.ReleaseAllHelpers(account);
                FreeSqlHelper.GetFreeSql("information_schema", account).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + db + "`");
            }
        }

        [Fact]
        public async Task EachPointsInitialValueComesFromItsOwnBaseCycle()
        {
            using (var db = new ProjectDb("plugins_altenia_initial"))
            using (var platform = new Platforms.AlteNiaMqttPlatform())
            {
                // The adjustor name picks, through GetAdjustorName, where CycBLL stores the cycle
                // rows below.
                var task = new TMOSTask { ID = 3, TaskName = "T1", AdjustorName = "AutoSplitStAdjustor" };
                var spbll = new StudyPointBLL(db.Name);
                foreach (var name in new[] { "P1", "P2", "P3" }) Assert.True(spbll.Add(new StudyPoint { POINT_NAME = name }));
                // Lists the points back, so the bindings and cycles use their database IDs.
                Assert.True(spbll.ListAll(out var sps));
                // from cycle 2 on, P2 is measured against cycle 2; P1 and P3 against cycle 1, the most common base
                Assert.True(new CycBindingBaseKeyBLL(db.Name).AddRange(sps.Select(sp => new CycBindingBaseKey { TaskId = 3, CYC = 2, PointId = sp.ID, POINT_NAME = sp.POINT_NAME, BaseKey = sp.POINT_NAME == "P2" ? "2" : "1" }).ToList()));
                // Writes two cycles for three points, six rows in all, each with N = 1000 + cycle:
                // 1001 in cycle 1 and 1002 in cycle 2.
                Assert.True(new CycBLL(task.GetAdjustorName(), db.Name).AddRange(new[] { 1, 2 }.SelectMany(c => sps.Select(sp => new Cyc { TaskId = 3, CYC = c, PointId = sp.ID, StationId = 1, POINT_NAME = sp.POINT_NAME, N = 1000 + c, E = 2000, Z = 10, Time = new DateTime(2026, 5, c, 13, 0, 0) }))));
                // The broker address and port are static, so they are set before the platform is
                // built.
                AlteNia.AlteNiaPlanform.MqttHost = "127.0.0.1";
                AlteNia.AlteNiaPlanform.MqttPort = platform.Port;
                var plat = new AlteNia.AlteNiaPlanform { SelectProject = new TMOSProject { ProjectName = "PRJ", DBName = db.Name }, SelectTask = task, UserData = "42" };

                // Asks for the initial values at cycle 2, the cycle the base bindings are stored
                // under.
                var res = await plat.UpLoadInitial(2);

                Assert.True(res.IsSuccess, res.ErrorMessage);
                // The topic ends with the user data, and lines may end with CRLF or LF.
                var lines = platform.Messages.Single(m => m.Topic == "dalribex/cjpt/init/42").Payload.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                // P2 is bound to cycle 2, so it takes N 1002 and that cycle's time; P1 and P3 take
                // cycle 1's 1001. The lines are sorted because their order is not fixed.
                Assert.Equal(new[] { "P1,2026-05-01 13:00:00,1001,2000,10", "P2,2026-05-02 13:00:00,1002,2000,10", "P3,2026-05-01 13:00:00,1001,2000,10" }, lines.OrderBy(l => l));
            }
        }

        [Fact]
        public async Task TheResultExportKeepsItsFileBesideTheRawDataExport()
        {
            using (var db = new ProjectDb("plugins_altenia_saveas"))
            {
                var task = new TMOSTask { ID = 3, TaskName = "T1", AdjustorName = "AutoSplitStAdjustor" };
                Assert.True(new CycBLL(task.GetAdjustorName(), db.Name).AddRange(new[] { new Cyc { TaskId = 3, CYC = 1, PointId = 1, StationId = 1, POINT_NAME = "P1", N = 1001, E = 2000, Z = 10, Time = new DateTime(2026, 5, 1, 13, 0, 0) } }));
                var dir = Path.Combine(Path.GetTempPath(), "plugins_altenia_saveas");
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
                Directory.CreateDirectory(dir);
                var project = new TMOSProject { ProjectName = "PRJ", DBName = db.Name };

                // Both exports are given the same file name in the same folder.
                var result = await new AlteNia.BrataVelSaveAsInitialData { SelectProject = project, SelectTask = task, SelectStartCyc = 1, SelectEndCyc = 1, FileName = Path.Combine(dir, "a.txt") }.OutPut();
                var orgl = await new AlteNia.BrataVelSaveAsOrglData { SelectProject = project, SelectTask = task, SelectStartCyc = 1, SelectEndCyc = 1, FileName = Path.Combine(dir, "a.txt") }.OutPut();

                Assert.True(orgl.IsSuccess, orgl.ErrorMessage);
                // The initial-data file still holds its single line after the raw-data export has
                // run.
                Assert.Equal("P1,2026-05-01 13:00:00,1001,2000,10", File.ReadAllText(result.Content.Single()).Trim());
            }
        }
    }
}

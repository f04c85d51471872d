/*
 * Builds a fresh database, stores a station and a point whose reflector no longer exists, and
 * checks the text from the AlteNia config and original-data writers for one cycle. The database is
 * dropped before and after the test, so each run starts from an empty structure.
 */
using System;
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
    /// original observations (BrataVelSaveAsOrglData), built from the project's points and reflectors.
    /// </summary>
    public class AlteNiaFilesTests
    {
        [Fact]
        public void APointWhoseReflectorIsGoneIsStillWrittenToBothFiles()
        {
            const string db = "plugins_tests_altenia";
            var account = DBSetting.GetSetting();
            // Helpers for the account are released before the drop, and again in finally; the drop
            // uses information_schema, so no connection depends on the test database.
            FreeSqlHelper.ReleaseAllHelpers(account);
            FreeSqlHelper.GetFreeSql("information_schema", account).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + db + "`");
            Assert.True(FreeSqlHelper.CreateDbWhileDbNoExisted(db, account).IsSuccess);
            try
            {
                // If the structure cannot be built, the failure message shows
                // MDbStructure.LastException.
                Assert.True(MDbStructure.Structure(db, account, null), MDbStructure.LastException?.ToString());
                var st = new StudyPoint { POINT_NAME = "ST", IsStation = true };
                // a reflector deleted since: neither its id nor its name is a default or custom reflector
                var p = new StudyPoint { POINT_NAME = "P1", ReflectorId = 999, ReflectorName = "gone" };
                // The IDs assigned by these Add calls are used below as the station's and the
                // point's IDs.
                Assert.True(new StudyPointBLL(db, account).Add(st));
                Assert.True(new StudyPointBLL(db, account).Add(p));
                // The collection is cycle 1 of task 1 in project PRJ, with one station cycle and
                // one reading of P1.
                var dc = new DataCollection { TMOSProject = new TMOSProject { ProjectName = "PRJ", DBName = db }, Task = new TMOSTask { ID = 1, TaskName = "T1" }, DataCyc = 1 };
                dc.CycInfos.Add(new CycInfo { TaskId = 1, CYC = 1, PointId = st.ID, STATION_NAME = "ST", StartTime = new DateTime(2026, 5, 1, 13, 0, 0) });
                dc.OriginalDatas.Add(new OriginalData { TaskId = 1, CYC = 1, CH = 0, StationId = st.ID, PointId = p.ID, POINT_NAME = "P1", Har = 90, Var = 90, SD = 50, SEARCH_TIME = new DateTime(2026, 5, 1, 13, 1, 0) });

                // The point with the missing reflector is still written to the config, with
                // "noref" after its name.
                Assert.Contains("P1,noref,", AlteNia.BrataVelSaveAsConfig.GetFileContent(dc));
                // Har 90 and Var 90 are written as 1.57080, which is 90° in radians to 5 places.
                // SD 50 is written as 50.00000, followed by 0.00000 and 0.00.
                Assert.Contains("P1,2026-05-01 13:01:00,1.57080,1.57080,50.00000,0.00000,0.00,", AlteNia.BrataVelSaveAsOrglData.GetFileContent(dc));
            }
            finally
            {
                // The test database is dropped even when an assertion fails.
                FreeSqlHelper.ReleaseAllHelpers(account);
                FreeSqlHelper.GetFreeSql("information_schema", account).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + db + "`");
            }
        }
    }
}

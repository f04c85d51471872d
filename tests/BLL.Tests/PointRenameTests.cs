/*
 * Seeds a project database with a station, a point and one row each in Ch, OriginalData and Cyc0
 * that name them, then renames through UpdateTriggers.UpdatePointNameII. One test renames both and
 * reads every row back. The other drops a table the rename also updates, so the rename fails
 * partway, and checks that no earlier table kept the new name.
 */
using AlveTix;
using TMOS_BLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// UpdateTriggers.UpdatePointNameII: a point's new name goes into every table that names it, in one transaction.
    /// </summary>
    public class PointRenameTests
    {
        readonly DBSetting account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);

        /// <summary>A station and a point with rows naming them in three tables; returns (station, point).</summary>
        (StudyPoint, StudyPoint) Seed(string db)
        {
            var st = new StudyPoint { POINT_NAME = "ST1", IsStation = true };
            var p = new StudyPoint { POINT_NAME = "P1" };
            var sps = new StudyPointBLL(db, account);
            Assert.True(sps.Add(st));
            // The point takes the station's ID only after the station was added, because Add fills
            // in the key.
            p.StationId = st.ID;
            p.StationName = "ST1";
            Assert.True(sps.Add(p));
            Assert.True(new TMOSDbManager<Ch>(db, account).Add(new Ch { POINT_NAME = "P1", PointId = p.ID, StationName = "ST1", StationId = st.ID, CYC = 1 }));
            Assert.True(new TMOSDbManager<OriginalData>(db, account).Add(new OriginalData { POINT_NAME = "P1", PointId = p.ID, StationName = "ST1", StationId = st.ID }));
            Assert.True(new TMOSDbManager<Cyc0>(db, account).Add(new Cyc0 { POINT_NAME = "P1", PointId = p.ID, CYC = 1 }));
            return (st, p);
        }

        [Fact]
        public void Renaming_a_point_and_a_station_reaches_every_table()
        {
            var db = ProjectDb.CreateProject("blltest_rename", account);
            try
            {
                var (st, p) = Seed(db);

                // The point is renamed first, then the station. The Ch and OriginalData rows must
                // therefore show both new names, while Cyc0, which holds no station name, shows
                // only the point's.
                Assert.True(UpdateTriggers.UpdatePointNameII(db, account, p.ID, "P1-new"));
                Assert.True(UpdateTriggers.UpdatePointNameII(db, account, st.ID, "ST1-new"));

                Assert.True(new TMOSDbManager<Ch>(db, account).GetModel(t => t.PointId == p.ID, out var ch));
                Assert.Equal("P1-new", ch.POINT_NAME);
                Assert.Equal("ST1-new", ch.StationName);
                Assert.True(new TMOSDbManager<OriginalData>(db, account).GetModel(t => t.PointId == p.ID, out var od));
                Assert.Equal("P1-new", od.POINT_NAME);
                Assert.Equal("ST1-new", od.StationName);
                Assert.True(new TMOSDbManager<Cyc0>(db, account).GetModel(t => t.PointId == p.ID, out var cyc));
                Assert.Equal("P1-new", cyc.POINT_NAME);
                // the study point table carries only the station's name
                Assert.True(new StudyPointBLL(db, account).ByKey(p.ID, out var point));
                Assert.Equal("ST1-new", point.StationName);
            }
            finally
            {
                // Dropped in finally, so a failed assertion still leaves no test database behind.
                ProjectDb.Drop(db, account);
            }
        }

        [Fact]
        public void A_failing_table_rolls_the_whole_rename_back()
        {
            var db = ProjectDb.CreateProject("blltest_rename_fail", account);
            try
            {
                var (_, p) = Seed(db);
                // a table late in the list is missing, so its update fails after Ch and OriginalData were updated
                ProjectDb.Query(db, account, "DROP TABLE " + ProjectDb.Table(db, account, "fmos_warmdata"));

                // The false result and the stored LastException are the failure signals; the reads
                // below show the earlier updates were undone.
                Assert.False(UpdateTriggers.UpdatePointNameII(db, account, p.ID, "P1-new"));
                Assert.NotNull(UpdateTriggers.LastException);

                Assert.True(new TMOSDbManager<Ch>(db, account).GetModel(t => t.PointId == p.ID, out var ch));
                Assert.Equal("P1", ch.POINT_NAME);
                Assert.True(new TMOSDbManager<OriginalData>(db, account).GetModel(t => t.PointId == p.ID, out var od));
                Assert.Equal("P1", od.POINT_NAME);
            }
            finally
            {
                ProjectDb.Drop(db, account);
            }
        }
    }
}

/*
 * Each fact builds its own MariaDB project database, works rows through one table class, and drops
 * the database in finally. Besides plain add, list, update, delete and count, the facts cover
 * rules some classes add on top. A parent task is loaded only by ID, and adjustor arguments are
 * kept once per task and adjustor. Coordinates are chosen by the cycle at which a point moved, and
 * cycle rows are routed to a table by adjustor name.
 */
using System.Linq;
using AlveTix;
using TMOS_BLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// Rows through the table classes (XxxBLL : TMOSDbManager&lt;Xxx&gt;) in a project database on MariaDB.
    /// </summary>
    public class TableClassTests
    {
        readonly DBSetting account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);

        [Fact]
        public void StudyPointBLL_adds_lists_updates_and_deletes_points()
        {
            var db = ProjectDb.CreateProject("blltest_points", account);
            try
            {
                var bll = new StudyPointBLL(db, account);
                var p1 = new StudyPoint { POINT_NAME = "P1", N = 100.5, E = 200.25, Z = 3 };
                var st = new StudyPoint { POINT_NAME = "ST1", IsStation = true };
                Assert.True(bll.Add(p1));
                Assert.True(bll.Add(st));
                // Add fills in ID, and keys grow in insertion order, so the station added second
                // has the larger key.
                Assert.True(p1.ID > 0 && st.ID > p1.ID);

                Assert.True(bll.List(t => t.IsStation, out var stations));
                Assert.Equal("ST1", Assert.Single(stations).POINT_NAME);

                p1.N = 101;
                // Only N was changed on the object, and E reads back with its earlier value.
                Assert.True(bll.Update(p1));
                Assert.True(bll.ByKey(p1.ID, out var read));
                Assert.Equal(101, read.N);
                Assert.Equal(200.25, read.E);

                // Deleting by predicate removes the station, leaving P1 as the only row counted.
                Assert.True(bll.Delete(t => t.POINT_NAME == "ST1"));
                Assert.True(bll.Count(t => t.ID > 0, out long count));
                Assert.Equal(1, count);
            }
            finally
            {
                ProjectDb.Drop(db, account);
            }
        }

        [Fact]
        public void TMOSTaskBLL_loads_the_parent_task_only_when_ParentId_is_set()
        {
            var db = ProjectDb.CreateProject("blltest_tasks", account);
            try
            {
                var parent = new TMOSTask { TaskName = "Main" };
                Assert.True(new TMOSTaskBLL(db, account).Add(parent));

                var bll = new TMOSTaskBLL(db);
                // With ParentId not set, LoadParentTask gives false and a null task even though a
                // task exists.
                Assert.False(bll.LoadParentTask(out var none));
                Assert.Null(none);

                bll.ParentId = parent.ID;
                Assert.True(bll.LoadParentTask(out var loaded));
                Assert.Equal("Main", loaded.TaskName);
            }
            finally
            {
                ProjectDb.Drop(db, account);
            }
        }

        [Fact]
        public void AdjustorArgsBLL_Update_replaces_the_arguments_of_one_adjustor()
        {
            var db = ProjectDb.CreateProject("blltest_args", account);
            try
            {
                var bll = new AdjustorArgsBLL(db, account);
                // Trace: two updates for task 7's TraverseAdjustor leave one row holding the
                // second data, and AutoSplitStAdjustor adds a second row. Task 8's row is not
                // counted, so task 7 has 2.
                Assert.True(bll.Update(7, "TraverseAdjustor", "{\"a\":1}"));
                Assert.True(bll.Update(7, "TraverseAdjustor", "{\"a\":2}"));
                Assert.True(bll.Update(7, "AutoSplitStAdjustor", "x"));
                Assert.True(bll.Update(8, "TraverseAdjustor", "other task"));

                var args = new AdjustorArgsBLL(db).GetArgs(7);
                Assert.Equal(2, args.Count);
                Assert.Equal("{\"a\":2}", args.Single(t => t.AdjustorName == "TraverseAdjustor").UserData);
            }
            finally
            {
                ProjectDb.Drop(db, account);
            }
        }

        [Fact]
        public void StudyPointUpDateRecordBLL_gives_each_cycle_the_coordinates_of_the_last_update_before_it()
        {
            var db = ProjectDb.CreateProject("blltest_spupdate", account);
            try
            {
                var p = new StudyPoint { POINT_NAME = "P1", N = 10, E = 20, Z = 1 };
                Assert.True(new StudyPointBLL(db, account).Add(p));
                var bll = new StudyPointUpDateRecordBLL(db);

                // the point moves at cycle 3 (the cycle 0 baseline is seeded first)
                Assert.True(bll.Add(new StudyPointUpdateInfo { TaskId = 1, PointId = p.ID, UpdateAtCyc = 3, NewN = 11, NewE = 20, NewZ = 1 }));
                Assert.True(new StudyPointBLL(db, account).ByKey(p.ID, out var moved));
                Assert.Equal(11, moved.N);

                // ListALLSp takes the task and the cycle: cycle 2, before the move, gets N 10, and
                // cycle 5, after it, gets 11.
                Assert.True(bll.ListALLSp(1, 2, out var atCyc2));
                Assert.Equal(10, Assert.Single(atCyc2).N);
                Assert.True(bll.ListALLSp(1, 5, out var atCyc5));
                Assert.Equal(11, Assert.Single(atCyc5).N);
                // at its own cycle an ordinary point still uses the earlier coordinates
                Assert.True(bll.ListALLSp(1, 3, out var atCyc3));
                Assert.Equal(10, Assert.Single(atCyc3).N);
            }
            finally
            {
                ProjectDb.Drop(db, account);
            }
        }

        [Fact]
        public void CycBLL_keeps_each_adjustor_s_cycles_in_its_own_table()
        {
            var db = ProjectDb.CreateProject("blltest_cyc", account);
            try
            {
                var quasi = new CycBLL("TMOSQuasiSteadyAdjustor", db, account);
                // The cycles are added out of order as 2, 1, 3. ListRange(1, 2, 5) must return
                // cycles 1 and 2 of task 5 in ascending order and leave out cycle 3.
                Assert.True(quasi.AddRange(new[]
                {
                    new Cyc { POINT_NAME = "P1", PointId = 1, TaskId = 5, CYC = 2, N = 1.5 },
                    new Cyc { POINT_NAME = "P1", PointId = 1, TaskId = 5, CYC = 1, N = 1.0 },
                    new Cyc { POINT_NAME = "P1", PointId = 1, TaskId = 5, CYC = 3, N = 2.0 },
                }));

                Assert.True(quasi.ListRange(1, 2, 5, out var dt));
                Assert.Equal(new[] { "1", "2" }, dt.Rows.Cast<System.Data.DataRow>().Select(r => r["CYC"].ToString()));
                // the rows went to TMOS_cycquasisteady (Cyc1), not to another adjustor's table
                Assert.True(new TMOS_DAL.TMOSDbManager<Cyc1>(db, account).Count(t => t.TaskId == 5, out long inQuasi));
                Assert.Equal(3, inQuasi);
                // The same task counts zero in another adjustor's table, so the rows did not
                // spread beyond one table.
                Assert.True(new CycBLL("AutoSplitStAdjustor", db, account).Count(t => t.TaskId == 5, out long inDirNet));
                Assert.Equal(0, inDirNet);
                // an unknown adjustor name falls back to the foundation-section table
                Assert.Equal(CycBLL.tb6, quasi.GetTableName("NoSuchAdjustor"));
            }
            finally
            {
                ProjectDb.Drop(db, account);
            }
        }
    }
}

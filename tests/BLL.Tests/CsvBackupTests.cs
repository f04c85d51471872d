/*
 * Builds two fresh project databases on MariaDB and seeds the first with two points, a task and
 * one adjustor's arguments. BackUpToCsv writes it to a single CSV file, and ReductFromCsv loads
 * that file into the second database. The reads afterwards go only to the target, so every
 * assertion shows what survived the round trip through text.
 */
using System.IO;
using System.Linq;
using AlveTix;
using TMOS_BLL;
using TMOS_DAL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// MDbStructure.BackUpToCsv / ReductFromCsv (TMOSDbTool): a project written to one CSV file and read back into a
    /// new, empty project database.
    /// </summary>
    public class CsvBackupTests
    {
        readonly DBSetting account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);

        [Fact]
        public void A_project_backed_up_to_csv_is_restored_into_a_new_database()
        {
            var source = ProjectDb.CreateProject("blltest_csv_src", account);
            var target = ProjectDb.CreateProject("blltest_csv_dst", account);
            var file = Path.Combine(Path.GetTempPath(), "bll_tests_csv", "backup.csv");
            try
            {
                // Non-integral and negative coordinates are used so the exact equality checks
                // below catch any loss in the text form of a double.
                var p = new StudyPoint { POINT_NAME = "P1", N = 1234.5678, E = -12.25, Z = 0.001, REMARK = "remark 1" };
                Assert.True(new StudyPointBLL(source, account).Add(p));
                Assert.True(new StudyPointBLL(source, account).Add(new StudyPoint { POINT_NAME = "P2", IsControlPoint = true }));
                Assert.True(new TMOSTaskBLL(source, account).Add(new TMOSTask { TaskName = "T1" }));
                Assert.True(new AdjustorArgsBLL(source, account).Update(1, "TraverseAdjustor", "args"));

                MDbStructure.BackUpToCsv(source, account, file, null);
                Assert.True(File.Exists(file));
                MDbStructure.ReductFromCsv(target, account, file, null);

                Assert.True(new StudyPointBLL(target, account).ListAll(out var points));
                // Ordering by ID, together with P1's matching ID, shows that restored rows keep
                // their original keys and are not given new ones.
                Assert.Equal(new[] { "P1", "P2" }, points.OrderBy(t => t.ID).Select(t => t.POINT_NAME));
                var p1 = points.Single(t => t.POINT_NAME == "P1");
                Assert.Equal(p.ID, p1.ID);
                Assert.Equal(1234.5678, p1.N);
                Assert.Equal(-12.25, p1.E);
                Assert.Equal("remark 1", p1.REMARK);
                Assert.True(points.Single(t => t.POINT_NAME == "P2").IsControlPoint);
                Assert.True(new TMOSTaskBLL(target, account).ListAll(out var tasks));
                Assert.Equal("T1", Assert.Single(tasks).TaskName);
                Assert.Equal("args", Assert.Single(new AdjustorArgsBLL(target).GetArgs(1)).UserData);
            }
            finally
            {
                // Both databases and the CSV file are removed even when an assertion fails, so the
                // next run starts clean.
                ProjectDb.Drop(source, account);
                ProjectDb.Drop(target, account);
                if (File.Exists(file)) File.Delete(file);
            }
        }
    }
}

/*
 * Creates a project through OpenProjectAsync, then checks its database name, its tables and the
 * shared BLL state before it deletes the project and checks that the project row is gone. Table
 * names are read straight from information_schema, so the check does not depend on the project's
 * own data access.
 */
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using FreeSqlEx;
using TMOS_BLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>A project through ProjBLL: created (CreateDbWhileDbNoExisted → MDbStructure.Structure), opened, deleted.</summary>
    public class ProjectTests : Site
    {
        [Fact]
        public async Task A_new_project_gets_its_database_and_tables_opens_and_is_deleted()
        {
            var pj = await OpenProjectAsync("mtest_project");

            var setting = DBSetting.GetSetting();
            // The database name is "f", then exactly 14 digits, then one lowercase letter, with
            // nothing before or after.
            Assert.Matches("^f\\d{14}[a-z]$", pj.DBName);
            Assert.Contains(pj.DBName, FreeSqlHelper.GetExistedDbNames(setting));
            // Names are lowercased so that the comparison with "fmos_studypoint" does not depend
            // on the case the server reports.
            var tables = FreeSqlHelper.GetFreeSql("information_schema", setting).Ado
                .ExecuteDataTable("SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = '" + pj.DBName + "'")
                .Rows.Cast<DataRow>().Select(r => r[0].ToString().ToLower()).ToList();
            // The structure must create exactly 76 tables; adding or removing a table in the
            // structure breaks this count.
            Assert.Equal(76, tables.Count);
            Assert.Contains("fmos_studypoint", tables);
            // For a freshly built database, CheckTable is expected to report nothing (null).
            Assert.Null(MDbStructure.CheckTable(pj.DBName, setting, null));

            // opened: the project is the current one of the BLLs and the one the settings reopen next time
            Assert.Equal(pj.DBName, setting.OpeningDB);
            Assert.Same(pj, Main.SpBLL.CurrentProject);
            Assert.Same(pj, Main.ConnectionBLL.CurrentProject);
            Assert.True(new TMOSProjectBLL().List(t => t.DBName == pj.DBName, out var rows));
            Assert.Single(rows);

            Main.ProjBLL.DeleteProject(pj);
            // ProjectList is only checked after Refresh has reloaded it following the delete.
            Main.ProjBLL.Refresh();
            Assert.DoesNotContain(pj, Main.ProjBLL.ProjectList);
            // List must still succeed and return no rows: the row is deleted, and the query does
            // not fail.
            Assert.True(new TMOSProjectBLL().List(t => t.DBName == pj.DBName, out rows));
            Assert.Empty(rows);
        }
    }
}

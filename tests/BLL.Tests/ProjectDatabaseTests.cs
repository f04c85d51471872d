/*
 * Runs the same project-database tests against MariaDB and SQLite. The abstract base holds the
 * facts, and each subclass only returns the database type, so xUnit runs every fact once per
 * subclass. One fact builds a system database and a project database, checks the table count, the
 * progress reports and CheckTable, then deletes the project row. The other builds a single table,
 * drops a column from it, and checks that Repair restores the column and the missing tables
 * without losing the row.
 */
using System.Linq;
using AlveTix;
using FreeSqlEx;
using TMOS_BLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// A project's database: made by MDbStructure.Structure (the path ProjBLL takes for a new project), listed in the
    /// system database, checked and repaired, deleted.
    /// </summary>
    public abstract class ProjectDatabaseTests
    {
        /// <summary>
        /// Chosen by the subclass; each test turns it into an account with ProjectDb.Account.
        /// </summary>
        protected abstract int DbType { get; }

        [Fact]
        public void Structure_builds_every_table_of_a_new_project_database()
        {
            var account = ProjectDb.Account(DbType);
            var db = ProjectDb.Create("blltest_create", account);
            var sys = ProjectDb.Create("blltest_sys", account);
            try
            {
                // the project row in the system database, as ProjBLL.AddProject adds it
                Assert.True(TMOS_DAL.TMOSDbManager<TMOSProject>.Structure(sys, account), "sys " + SyncStructureTool.LastException?.Message);
                var projects = new TMOSProjectBLL(sys, account);
                Assert.True(projects.Add(new TMOSProject { ProjectName = "Tunnel A", DBName = db }), projects.LastException?.ToString());

                int reports = 0;
                // The callback only counts its calls; the assert below requires at least as many
                // reports as there are tables.
                Assert.True(MDbStructure.Structure(db, account, (step, max) => reports++), SyncStructureTool.LastException?.Message);

                Assert.Contains(db, FreeSqlHelper.GetExistedDbNames(account));
                var tables = ProjectDb.Tables(db, account);
                Assert.Equal(76, tables.Count);
                Assert.Contains("fmos_studypoint", tables);
                Assert.Contains("fmos_accvarappendconst", tables);
                Assert.Contains("fmos_adjustorargs", tables);
                Assert.Contains("tmos_foundationsection", tables);
                Assert.True(reports >= 76, reports.ToString());
                // A fully built database gives null from CheckTable.
                Assert.Null(MDbStructure.CheckTable(db, account, null));

                Assert.True(projects.List(t => t.ProjectName == "Tunnel A", out var found), projects.LastException?.ToString());
                Assert.Equal(db, Assert.Single(found).DBName);

                // deleting the project (ProjBLL.DeleteProject) removes its row and leaves its database
                Assert.True(projects.Delete(found[0]));
                Assert.True(projects.ListAll(out var left));
                Assert.Empty(left);
                // The database still exists after its row is gone, which is why the finally block
                // has to drop it.
                Assert.Contains(db, FreeSqlHelper.GetExistedDbNames(account));
            }
            finally
            {
                ProjectDb.Drop(db, account);
                ProjectDb.Drop(sys, account);
            }
        }

        [Fact]
        public void Repair_gives_back_a_column_a_table_lost_and_keeps_the_rows()
        {
            var account = ProjectDb.Account(DbType);
            // the database as an older program left it: one table, which has since lost a column
            var db = ProjectDb.Create("blltest_repair", account);
            try
            {
                FreeSqlHelper.GetSpecificDbFreeSql(db, account).CodeFirst.SyncStructure(typeof(StudyPoint));
                Assert.True(new StudyPointBLL(db, account).Add(new StudyPoint { POINT_NAME = "P1", N = 10 }));
                // The column is dropped after the row was added, so Repair must bring the column
                // back without recreating the table and losing P1.
                ProjectDb.Query(db, account, "ALTER TABLE " + ProjectDb.Table(db, account, "fmos_studypoint") + " DROP COLUMN Mileage");
                Assert.DoesNotContain("Mileage", ProjectDb.Columns(db, account, "fmos_studypoint"));

                MDbStructure.Repair(db, account, null);

                Assert.Contains("Mileage", ProjectDb.Columns(db, account, "fmos_studypoint"));
                // Repair also creates the other 75 tables this database never had.
                Assert.Equal(76, ProjectDb.Tables(db, account).Count);
                Assert.True(new StudyPointBLL(db, account).ListAll(out var points));
                Assert.Equal(10, Assert.Single(points).N);
            }
            finally
            {
                ProjectDb.Drop(db, account);
            }
        }
    }

    public class ProjectDatabaseMariaDbTests : ProjectDatabaseTests
    {
        protected override int DbType => DBSetting.DBTYPE_MYSQL;
    }

    public class ProjectDatabaseSqliteTests : ProjectDatabaseTests
    {
        protected override int DbType => DBSetting.DBTYPE_SQLITE;
    }
}

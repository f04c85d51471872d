using System;
using System.IO;
using AlveTix;
using FreeSqlEx;
using TMOS_BLL;
using TMOS_BLL.Patch;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// What TMOS_PATCH runs: FileReplacePatch (the updater taken from the update folder) and DBPatch (every project's
    /// database brought up to the current structure).
    /// </summary>
    public class PatchTests
    {
        [Fact]
        public void DBPatch_brings_an_older_project_database_up_to_the_current_structure()
        {
            // DBPatch works on the configured account and its system database "fmos": here SQLite under the test's DB root
            var account = ProjectDb.Account(DBSetting.DBTYPE_SQLITE);
            var setting = DBSetting.GetSetting();
            int oldType = setting.DBType;
            setting.DBType = DBSetting.DBTYPE_SQLITE;
            var old = ProjectDb.Create("blltest_patch_old", account);
            ProjectDb.Drop("blltest_patch_gone", account);
            try
            {
                ProjectDb.Create("fmos", account);
                // (straight through FreeSql: SyncStructureTool syncs a table once per process, and another test may have made "fmos" before)
                FreeSqlHelper.GetSpecificDbFreeSql("fmos", account).CodeFirst.SyncStructure(typeof(TMOSProject));
                Assert.True(new TMOSProjectBLL().Add(new TMOSProject { ProjectName = "Old", DBName = old }));
                Assert.True(new TMOSProjectBLL().Add(new TMOSProject { ProjectName = "Gone", DBName = "blltest_patch_gone" }));
                // the older program's database: one table, without a column the model has now
                FreeSqlHelper.GetSpecificDbFreeSql(old, account).CodeFirst.SyncStructure(typeof(StudyPoint));
                Assert.True(new StudyPointBLL(old, account).Add(new StudyPoint { POINT_NAME = "P1", N = 5 }));
                ProjectDb.Query(old, account, "ALTER TABLE fmos_studypoint DROP COLUMN Mileage");

                DBPatch.Patch();

                Assert.Equal(76, ProjectDb.Tables(old, account).Count);
                Assert.Contains("Mileage", ProjectDb.Columns(old, account, "fmos_studypoint"));
                Assert.True(new StudyPointBLL(old, account).ListAll(out var points));
                Assert.Equal(5, Assert.Single(points).N);
                // a project whose database is gone is not given a new, empty one
                Assert.DoesNotContain("blltest_patch_gone", FreeSqlHelper.GetExistedDbNames(account));
            }
            finally
            {
                ProjectDb.Drop(old, account);
                ProjectDb.Drop("fmos", account);
                setting.DBType = oldType;
            }
        }

        [Fact]
        public void FileReplacePatch_puts_the_new_updater_in_place_and_removes_the_update_folder()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            var versionFile = Path.Combine(dir, "版本信息.txt");
            var updateDir = Path.Combine(dir, "TMOSUpdateFiles", "9.9.9");
            var updater = Path.Combine(dir, "UPDATE.exe");
            try
            {
                File.WriteAllText(versionFile, "9.9.9\r\n修复若干问题\r\n");
                Directory.CreateDirectory(updateDir);
                File.WriteAllText(Path.Combine(updateDir, "UPDATE.exe"), "new updater");
                File.WriteAllText(Path.Combine(updateDir, "other.dll"), "x");
                File.WriteAllText(updater, "old updater");

                FileReplacePatch.Patch();

                Assert.Equal("new updater", File.ReadAllText(updater));
                Assert.False(Directory.Exists(updateDir));
            }
            finally
            {
                File.Delete(versionFile);
                File.Delete(updater);
                if (Directory.Exists(Path.Combine(dir, "TMOSUpdateFiles"))) Directory.Delete(Path.Combine(dir, "TMOSUpdateFiles"), true);
            }
        }

        [Fact]
        public void FileReplacePatch_leaves_everything_when_the_version_file_has_one_line()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            var versionFile = Path.Combine(dir, "版本信息.txt");
            var updateDir = Path.Combine(dir, "TMOSUpdateFiles", "9.9.8");
            try
            {
                File.WriteAllText(versionFile, "9.9.8");
                Directory.CreateDirectory(updateDir);

                FileReplacePatch.Patch();

                Assert.True(Directory.Exists(updateDir));
            }
            finally
            {
                File.Delete(versionFile);
                if (Directory.Exists(Path.Combine(dir, "TMOSUpdateFiles"))) Directory.Delete(Path.Combine(dir, "TMOSUpdateFiles"), true);
            }
        }
    }
}

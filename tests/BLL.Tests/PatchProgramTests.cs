/*
 * Builds a throwaway program folder from the test's own binaries. It stages an update folder
 * holding a new UPDATE.exe, a Setting.dat naming an open database, and SQLite databases in the
 * folder's DB directory: a system database listing one project, and that project's database
 * missing a column. TMOS_PATCH.exe is then run under Mono in that folder. The test checks that the
 * updater was swapped, the update folder removed and OpeningDB emptied, and that the project
 * database has all 76 tables and the lost column back.
 */
using System;
using System.Diagnostics;
using System.IO;
using AlveTix;
using FreeSqlEx;
using TMOS_BLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// TMOS_PATCH.exe run under Mono in a folder laid out as an installed program (SQLite databases in its DB folder).
    /// </summary>
    public class PatchProgramTests
    {
        [Fact]
        public void TMOS_PATCH_replaces_the_updater_repairs_the_project_database_and_clears_OpeningDB()
        {
            var account = ProjectDb.Account(DBSetting.DBTYPE_SQLITE);
            var app = Path.Combine(Path.GetTempPath(), "bll_tests_patch_app");
            if (Directory.Exists(app)) Directory.Delete(app, true);
            Directory.CreateDirectory(app);
            // Only assemblies and the patch program's config are copied from the test output
            // folder into the program folder.
            foreach (var f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            {
                var ext = Path.GetExtension(f).ToLower();
                if (ext == ".dll" || ext == ".exe" || f.EndsWith("TMOS_PATCH.exe.config"))
                    File.Copy(f, Path.Combine(app, Path.GetFileName(f)));
            }
            File.WriteAllText(Path.Combine(app, "版本信息.txt"), "2.0.0\r\n更新说明\r\n");
            Directory.CreateDirectory(Path.Combine(app, "TMOSUpdateFiles", "2.0.0"));
            File.WriteAllText(Path.Combine(app, "TMOSUpdateFiles", "2.0.0", "UPDATE.exe"), "new updater");
            File.WriteAllText(Path.Combine(app, "UPDATE.exe"), "old updater");
            var setting = new DBSetting { DBType = DBSetting.DBTYPE_SQLITE, OpeningDB = "blltest_app" };
            DBSetting.SaveToFile(setting, Path.Combine(app, "Setting.dat"));

            // the SQLite databases in the program's DB folder: the system database and an older project database
            var dbRoot = Path.Combine(app, "DB");
            // From here on, SQLite databases are created under the program's DB folder; the
            // finally block points the root back at the shared test root.
            DBSetting.SetDbRootDir(dbRoot);
            try
            {
                ProjectDb.Create("fmos", account);
                // (straight through FreeSql: SyncStructureTool syncs a table once per process, and another test may have made "fmos" before)
                FreeSqlHelper.GetSpecificDbFreeSql("fmos", account).CodeFirst.SyncStructure(typeof(TMOSProject));
                Assert.True(new TMOSProjectBLL("fmos", account).Add(new TMOSProject { ProjectName = "App", DBName = "blltest_app" }));
                ProjectDb.Create("blltest_app", account);
                FreeSqlHelper.GetSpecificDbFreeSql("blltest_app", account).CodeFirst.SyncStructure(typeof(StudyPoint));
                ProjectDb.Query("blltest_app", account, "ALTER TABLE fmos_studypoint DROP COLUMN Mileage");
                // Cached FreeSql helpers are released before another process works on the same
                // database files.
                FreeSqlHelper.ReleaseAllHelpers(account);

                var psi = new ProcessStartInfo("mono", "TMOS_PATCH.exe")
                {
                    WorkingDirectory = app,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                // MONO_IOMAP=all makes Mono match file paths without regard to case or separator
                // style.
                psi.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (var p = Process.Start(psi))
                {
                    // One empty line is written to standard input. ReadToEnd then returns only
                    // when the process closes its output, and the exit wait allows up to 120
                    // seconds.
                    p.StandardInput.WriteLine();
                    var output = p.StandardOutput.ReadToEnd();
                    Assert.True(p.WaitForExit(120000));
                    Assert.Contains("App(blltest_app)", output);
                }

                Assert.Equal("new updater", File.ReadAllText(Path.Combine(app, "UPDATE.exe")));
                Assert.False(Directory.Exists(Path.Combine(app, "TMOSUpdateFiles", "2.0.0")));
                Assert.Equal(string.Empty, DBSetting.ReadFromFile(Path.Combine(app, "Setting.dat")).OpeningDB);
                Assert.Equal(76, ProjectDb.Tables("blltest_app", account).Count);
                Assert.Contains("Mileage", ProjectDb.Columns("blltest_app", account, "fmos_studypoint"));
                FreeSqlHelper.ReleaseAllHelpers(account);
            }
            finally
            {
                DBSetting.SetDbRootDir(ProjectDb.SqliteRoot);
                // Deleting the folder may fail with an IOException; that error is ignored so it
                // cannot replace the test's own result.
                try { Directory.Delete(app, true); } catch (IOException) { }
            }
        }
    }
}

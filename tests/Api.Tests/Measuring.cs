using System;
using System.Linq;
using AlveTix;
using FreeSqlEx;
using TMOS_BLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Api.Tests
{
    /// <summary>
    /// The measuring side as MainBLL has it once the licence check has passed: its controllers wired
    /// (InitialBLL) and the project list read from the system database "fmos" (SimpleInitialization),
    /// with one project of the test's own (database "apitest_proj" on MariaDB, built the way a new
    /// project's is, one task "T1") opened as the current project. Removed again at the end.
    /// </summary>
    public sealed class Measuring : IDisposable
    {
        public const string Db = "apitest_proj";

        public MainBLL Main { get; }
        public TMOSProject Proj { get; }
        public TMOSTask Task { get; }

        public Measuring()
        {
            var account = DBSetting.GetSetting();
            Drop(Db);
            Assert.True(FreeSqlHelper.CreateDbWhileDbNoExisted(Db, account).IsSuccess);
            Assert.True(MDbStructure.Structure(Db, account, null), MDbStructure.LastException?.ToString());
            Task = new TMOSTask { TaskName = "T1", AdjustorName = "AutoSplitStAdjustor" };
            Assert.True(new TMOSTaskBLL(Db).Add(Task));

            Assert.True(FreeSqlHelper.CreateDbWhileDbNoExisted("fmos", account).IsSuccess);
            Assert.True(SyncStructureTool.CheckTable<TMOSProject>("fmos", account));
            var projects = new TMOSProjectBLL("fmos");
            projects.Delete(p => p.DBName == Db);
            Assert.True(projects.Add(new TMOSProject { ProjectName = "ApiTest", DBName = Db }));

            Main = new MainBLL();
            Main.SimpleInitialization().Wait();
            Proj = Main.ProjBLL.ProvideAllProjects().Single(p => p.DBName == Db);
            Main.ProjBLL.SetProjectAsCurrentProject(Proj).Wait();
        }

        static void Drop(string name)
        {
            FreeSqlHelper.ReleaseAllHelpers(DBSetting.GetSetting());
            FreeSqlHelper.GetFreeSql("information_schema", DBSetting.GetSetting()).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + name + "`");
        }

        public void Dispose()
        {
            new TMOSProjectBLL("fmos").Delete(p => p.DBName == Db);
            Drop(Db);
        }
    }

    [CollectionDefinition("measuring")]
    public class MeasuringCollection : ICollectionFixture<Measuring> { }
}

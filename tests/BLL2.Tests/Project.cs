using AlveTix;
using FreeSqlEx;
using TMOS_BLL;
using TMOS_DAL.MODEL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BLL2.Tests
{
    /// <summary>
    /// A project database on MariaDB (localhost root/123456), built the way a new project's is
    /// (MDbStructure.Structure), with one task; dropped again by the test that made it.
    /// </summary>
    public sealed class Project : System.IDisposable
    {
        public static readonly DBSetting Account = new DBSetting { DBType = DBSetting.DBTYPE_MYSQL };

        public TMOSProject Proj { get; }
        public TMOSTask Task { get; }

        public Project(string name, string adjustorName = "AutoSplitStAdjustor")
        {
            Drop(name);
            Assert.True(FreeSqlHelper.CreateDbWhileDbNoExisted(name, Account).IsSuccess);
            Assert.True(MDbStructure.Structure(name, Account, null), MDbStructure.LastException?.ToString());
            Proj = new TMOSProject { DBName = name };
            Task = new TMOSTask { TaskName = "T1", AdjustorName = adjustorName };
            Assert.True(new TMOSTaskBLL(name).Add(Task));
        }

        static void Drop(string name)
        {
            FreeSqlHelper.ReleaseAllHelpers(Account);
            FreeSqlHelper.GetFreeSql("information_schema", Account).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + name + "`");
        }

        public void Dispose()
        {
            Drop(Proj.DBName);
        }
    }
}

using System;
using System.Linq;
using System.Threading.Tasks;
using QuariLor;
using TMOS_BLL.Model;
using TMOS_BLL.MsBLL;
using TMOS_BLL.UpLoadToPlatFrom;
using TMOS_DAL.MODEL;
using Xunit;

// Mono 6.8 here crashed (native, in type loading) when families loaded plug-in types on several threads at once;
// PlugInTool also hands a second thread the part of its cache the first is still filling.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlugIns.Tests
{
    /// <summary>
    /// A measured cycle made by the test, handed to a platform the way the measuring side hands it on
    /// after each cycle: AfterMsOneCycHandler.UpLoadOneCycData picks the plug-in (found by PlugInTool
    /// beside the program) whose PlatformName matches PlatformInfo.
    /// </summary>
    static class Cycle
    {
        public static readonly DateTime Time = new DateTime(2026, 5, 1, 13, 7, 0);

        public static DataCollection Make()
        {
            var dc = new DataCollection
            {
                TMOSProject = new TMOSProject { ProjectName = "基坑A", DBName = "plugins_tests" },
                Task = new TMOSTask { ID = 3, TaskName = "T1", AdjustorName = "AutoSplitStAdjustor" },
                DataCyc = 7,
            };
            dc.CycInfos.Add(new CycInfo { InstrumentId = "TS60-001", PointId = 1 });
            dc.Cycs.Add(new Cyc { ID = 11, PointId = 11, StationId = 1, TaskId = 3, CYC = 7, POINT_NAME = "P1", N = 1000.1234, E = 2000.5678, Z = 10.25, This_dN = 0.5, This_dE = -0.25, This_dZ = 1.5, Ac_dN = 2.5, Ac_dE = -1.25, Ac_dZ = 3.5, dAvgHar = 45.5, dAvgVar = 90.25, dAvgSD = 120.125, Time = Time });
            dc.Cycs.Add(new Cyc { ID = 12, PointId = 12, StationId = 1, TaskId = 3, CYC = 7, POINT_NAME = "P2", N = 1010.5, E = 2010.75, Z = 11.5, This_dN = -0.5, This_dE = 0.75, This_dZ = -1, Ac_dN = -2, Ac_dE = 1.5, Ac_dZ = -3, dAvgHar = 60.5, dAvgVar = 89.75, dAvgSD = 130.5, Time = Time });
            return dc;
        }

        /// <summary>
        /// What the host finds for interface I beside the program (as AfterMsOneCycHandler.GetPlatForms does).
        /// </summary>
        public static System.Collections.Generic.List<I> Found<I>()
        {
            return AlveTix.OtherModel.PlugInTool.GetInstances<I>(TMOS_BLL.Config.PlugInDllDir, TMOS_BLL.Config.CoreDllPatterns);
        }

        /// <summary>
        /// The manual-send plug-in of type T, as the data program lists its IPlugIns.
        /// </summary>
        public static T PlugIn<T>() where T : IPlugIn
        {
            return Found<IPlugIn>().OfType<T>().First(p => p.GetType() == typeof(T));
        }

        public static async Task<CommonExecuteResult> Send(PlatformInfo info, DataCollection dc = null)
        {
            var res = await AfterMsOneCycHandler.UpLoadOneCycData(info, dc ?? Make(), null, false);
            Assert.True(res.Content != null, "no plug-in found for " + info.PlatformName + ": " + res.ErrorMessage);
            return res;
        }
    }

    /// <summary>
    /// A project database on MariaDB (localhost root/123456), built as a new project's is (MDbStructure.Structure),
    /// for the platforms that read the project's points; dropped again on Dispose.
    /// </summary>
    sealed class ProjectDb : IDisposable
    {
        static readonly AlveTix.DBSetting Account = new AlveTix.DBSetting { DBType = AlveTix.DBSetting.DBTYPE_MYSQL };

        public string Name { get; }

        public ProjectDb(string name)
        {
            Name = name;
            Dispose();
            Assert.True(FreeSqlEx.FreeSqlHelper.CreateDbWhileDbNoExisted(name, Account).IsSuccess);
            Assert.True(TMOS_BLL.MDbStructure.Structure(name, Account, null));
        }

        public void Dispose()
        {
            FreeSqlEx.FreeSqlHelper.ReleaseAllHelpers(Account);
            FreeSqlEx.FreeSqlHelper.GetFreeSql("information_schema", Account).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + Name + "`");
        }
    }
}

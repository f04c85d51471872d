using System;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using FreeSqlEx;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>
    /// Behind the licence: the measuring side's classes as MainBLL creates and joins them after the check
    /// (MainBLL.SimpleInitialization: InitialBLL and the project list), one MainBLL per test process, on
    /// MariaDB (localhost root/123456, system database "fmos"). Each test makes its own project through
    /// ProjBLL, whose database gets a new name, and drops it again.
    /// </summary>
    public abstract partial class Site : IDisposable
    {
        static MainBLL main;
        static readonly object locker = new object();

        protected static MainBLL Main
        {
            get
            {
                lock (locker)
                {
                    if (main == null)
                    {
                        System.Threading.ThreadPool.SetMinThreads(64, 64);
                        // what a licence grants once the check has passed (the check itself refuses on this machine)
                        TMOS_BLL.Model.GetAuthorityBLL.Authority = new WupiConmuniation.Authority
                        {
                            MaxTaskCount = 2,
                            TimeOutTime = DateTime.Now.AddDays(1),
                            AllowTaskTypes = new System.Collections.Generic.List<TaskType> { TaskType.SingleStFxdMs },
                        };
                        // the system database, as a server the program was installed on holds it
                        FreeSqlHelper.CreateDbWhileDbNoExisted("fmos", DBSetting.GetSetting());
                        main = new MainBLL();
                        main.SimpleInitialization().Wait();
                        main.ConnectionBLL.MsgBroadCastEvent += (m, o) => { lock (Messages) Messages.Add(DateTime.Now.ToString("HH:mm:ss.fff ") + m); };
                        main.ConnectionBLL.OnTipNoticEvent += m => { lock (Messages) Messages.Add(m); };
                    }
                    return main;
                }
            }
        }

        protected static System.Collections.Generic.List<string> Messages { get; } = new System.Collections.Generic.List<string>();

        protected TMOSProject Project { get; private set; }

        /// <summary>A new project (ProjBLL.AddProject) opened as the current project of every BLL.</summary>
        protected async Task<TMOSProject> OpenProjectAsync(string name)
        {
            var res = await Main.ProjBLL.AddProject(name + DateTime.Now.Ticks);
            Assert.True(res.IsSuccess, res.ErrorMessage);
            Project = res.Content;
            Main.ProjBLL.Refresh();
            await Main.ProjBLL.SetProjectAsCurrentProject(Project, true);
            Assert.Same(Project, Main.ProjBLL.SelectProject);
            // the lists of the opened project loaded, as MainBLL does once a project is selected
            Main.PrepareDataInAdvance();
            return Project;
        }

        public virtual void Dispose()
        {
            if (Project == null)
                return;
            foreach (var ts in Main.ConnectionBLL.ProviderTs(Project))
                Main.ConnectionBLL.RemoveTs(ts).Wait();
            station?.Dispose();
            if (Main.ProjBLL.ProjectList.Contains(Project))
            {
                Main.ProjBLL.DeleteProject(Project);
                Main.ProjBLL.Refresh();
            }
            FreeSqlHelper.GetFreeSql("information_schema", DBSetting.GetSetting()).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + Project.DBName + "`");
        }
    }
}

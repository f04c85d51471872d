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
    public abstract class Site : IDisposable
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
                        main = new MainBLL();
                        main.SimpleInitialization().Wait();
                    }
                    return main;
                }
            }
        }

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
            return Project;
        }

        public virtual void Dispose()
        {
            if (Project == null)
                return;
            if (Main.ProjBLL.ProjectList.Contains(Project))
            {
                Main.ProjBLL.DeleteProject(Project);
                Main.ProjBLL.Refresh();
            }
            FreeSqlHelper.GetFreeSql("information_schema", DBSetting.GetSetting()).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + Project.DBName + "`");
        }
    }
}

/*
 * Checks the API's /Task/ListAll after the current project has been switched to another database
 * and back, so lists loaded for the other project must not leak into the answer. Also checks that
 * two services name an unknown project in their error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using FreeSqlEx;
using TMOS_BLL;
using TMOS_BLL.API;
using TMOS_DAL.MODEL;
using Xunit;

namespace Api.Tests
{
    /// <summary>The API's task list after a project switch, and its answer for an unknown project.</summary>
    [Collection("measuring")]
    public class ApiTaskListTests
    {
        readonly Measuring m;
        public ApiTaskListTests(Measuring m) { this.m = m; }

        /// <summary>
        /// Single throws unless exactly one registered service has this URL.
        /// </summary>
        static IService Service(string url) => TMOSService.GetService().Single(s => s.URL == url);

        [Fact]
        public async Task After_a_project_switch_ListAll_gives_the_projects_own_tasks()
        {
            // another project (task TJ) opened and its lists loaded, then the API's project opened again
            const string db = "apitest_other";
            var account = DBSetting.GetSetting();
            // The second database is created if missing and given the program's table structure,
            // then dropped in finally.
            Assert.True(FreeSqlHelper.CreateDbWhileDbNoExisted(db, account).IsSuccess);
            Assert.True(MDbStructure.Structure(db, account, null));
            try
            {
                new TMOSTaskBLL(db).Add(new TMOSTask { TaskName = "TJ", AdjustorName = "AutoSplitStAdjustor" });
                await m.Main.ProjBLL.SetProjectAsCurrentProject(new TMOSProject { ProjectName = db, DBName = db });
                m.Main.PrepareDataInAdvance();
                await m.Main.ProjBLL.SetProjectAsCurrentProject(m.Proj);

                var list = await Service("/Task/ListAll").Action("{\"ProjectName\":\"ApiTest\"}");
                Assert.True(list.IsSuccess, list.ErrorMsg);
                new TMOSTaskBLL(Measuring.Db).ListAll(out var stored);
                // Names and order must equal the tasks stored in the test database; task TJ would
                // show up if the other project's list were served.
                Assert.Equal(stored.Select(t => t.TaskName), ((IEnumerable<AddTaskService.TaskArgs>)list.Content).Select(t => t.TaskName));
            }
            finally
            {
                // The test project is made current again even on failure, so later tests in the
                // collection see it.
                await m.Main.ProjBLL.SetProjectAsCurrentProject(m.Proj);
                FreeSqlHelper.GetFreeSql("information_schema", account).Ado.ExecuteNonQuery("DROP DATABASE IF EXISTS `" + db + "`");
            }
        }

        [Fact]
        public async Task An_unknown_project_is_named_in_the_answer()
        {
            var texts = TsControlor.TSCSTR.Initial; // the program registers its texts at start
            var list = await Service("/Task/ListAll").Action("{\"ProjectName\":\"NoSuchProject\"}");
            var delete = await Service("/Station/DeleteTemp").Action("{\"ProjectName\":\"NoSuchProject\",\"StationName\":\"S1\"}");
            Assert.Equal("项目NoSuchProject不存在", list.ErrorMsg);
            Assert.Equal("项目NoSuchProject不存在", delete.ErrorMsg);
        }
    }
}

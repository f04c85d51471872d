using System.Collections.Generic;
using System.Threading.Tasks;
using AlveTix;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>
    /// Jobs of T-MOS-DATA windows run through the calls the windows make: the project page's repair button.
    /// </summary>
    public class WindowJobsTests22
    {
        [Fact]
        public async Task Project_page_repair_brings_back_a_lost_column_of_a_project_opened_in_this_process()
        {
            var account = DBSetting.GetSetting();
            var db = ProjectDb.CreateProject("blltest_i22_repair", account);
            try
            {
                var pj = new TMOSProject { ProjectName = "R", DBName = db };
                var bll = new ProjBLL();
                await bll.SetProjectAsCurrentProject(pj, true);
                ProjectDb.Query(db, account, "ALTER TABLE " + ProjectDb.Table(db, account, "fmos_studypoint") + " DROP COLUMN Mileage");

                await bll.RepairSelectedProjects(new List<TMOSProject> { pj });

                Assert.Contains("Mileage", ProjectDb.Columns(db, account, "fmos_studypoint"));
            }
            finally
            {
                ProjectDb.Drop(db, account);
            }
        }
    }
}

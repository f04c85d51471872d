/*
 * Seeds a project database with a station, a point, one centring-correction row, one team and one
 * cycle record. It then calls Refresh twice on both CentralCorrectionBLL and OutPutReportBLL.
 * Equal counts after the second call show that each Refresh replaces its lists instead of adding
 * to them.
 */
using System.Linq;
using System.Threading.Tasks;
using AlveTix;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.DataBrowseBLL.CenterCorrection;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL.Tests
{
    /// <summary>A window's Refresh run twice shows each entry once.</summary>
    public class RefreshTwiceTests
    {
        [Fact]
        public async Task Centring_correction_and_report_export_windows_list_each_entry_once_after_a_second_refresh()
        {
            var account = ProjectDb.Account(DBSetting.DBTYPE_MYSQL);
            var db = ProjectDb.CreateProject("blltest_refresh", account);
            try
            {
                // Called before the BLL objects are built, as in the Guangzhou save-as test.
                ReportFamilyTests.ProgramStart();
                var project = new TMOSProject { DBName = db, ProjectName = "PRJ" };
                var task = new TMOSTask { ID = 1, TaskName = "T1" };
                Assert.True(new StudyPointBLL(db, account).Add(new StudyPoint { POINT_NAME = "ST", IsStation = true }));
                Assert.True(new StudyPointBLL(db, account).Add(new StudyPoint { POINT_NAME = "P" }));
                Assert.True(new TMOSCenteringCorrBLL(db, account).Add(new TMOSCenteringCorr { TaskId = 1 }));
                Assert.True(new TeamBLL(db, account).Add(new Team { TEAM_NAME = "G1" }));
                Assert.True(new CycInfoBLL(db, account).Add(new CycInfo { TaskId = 1, CYC = 1, STATION_NAME = "ST" }));

                var corr = new CentralCorrectionBLL(project, task);
                corr.Refresh();
                corr.Refresh();
                // There are two points in all, one of them the station; doubled lists would give
                // 4, 2 and 2.
                Assert.Equal(2, corr.StudyPoints.Count);
                Assert.Single(corr.Stations);
                Assert.Single(corr.CenteringCorrections);

                var export = new OutPutReportBLL { SelectProj = project, Task = task };
                Assert.True(await export.Refresh());
                // The count after the first refresh is the reference: the second refresh must
                // match it, and Distinct shows that no entry appears twice.
                var auto = export.AutoOutExcels.Count;
                Assert.True(auto > 0);
                Assert.True(await export.Refresh());
                Assert.Equal(auto, export.AutoOutExcels.Count);
                Assert.Equal(auto, export.AutoOutExcels.Distinct().Count());
                Assert.Single(export.Teams);
            }
            finally
            {
                ProjectDb.Drop(db, account);
            }
        }
    }
}

/*
 * Stores readings of points A and B in cycle 1, loads that cycle range into MsDataBLL's table,
 * then searches twice by point id. Each search must leave only that point's row, so the second
 * search is not limited to the rows the first one kept.
 */
using System.Linq;
using TMOS_BLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// Browsing a task's observations (MsDataBLL): a cycle range is loaded, then searched by point.
    /// </summary>
    public class ObservationSearchTests
    {
        [Fact]
        public void A_second_search_by_point_in_the_loaded_cycles_finds_that_points_reading()
        {
            using (var p = new Project("bll2test_orglsearch"))
            {
                var orgl = new OriginalDataBLL(p.Proj.DBName);
                foreach (var (id, name) in new[] { (11L, "A"), (12L, "B") })
                {
                    Assert.True(orgl.Add(new OriginalData { TaskId = p.Task.ID, CYC = 1, StationId = 1, PointId = id, POINT_NAME = name, SD = 100 }));
                }
                // MsDataBLL is built with null and gets its project, task and cycle range through
                // properties. GetDt must run and succeed before Search, which works within the
                // loaded cycles.
                var bll = new MsDataBLL(null) { CurrentProject = p.Proj, Task = p.Task, SelectMinCyc = 1, SelectMaxCyc = 1 };
                Assert.True(bll.GetDt().Result.IsSuccess);
                Assert.Equal(2, bll.Dt.Rows.Count);

                bll.Search(new SearchCondition { SelectMinCyc = 1, SelectMaxCyc = 1, PointId = 11 });
                Assert.Equal("A", Assert.Single(bll.Dt.Rows.Cast<System.Data.DataRow>())["POINT_NAME"]);
                bll.Search(new SearchCondition { SelectMinCyc = 1, SelectMaxCyc = 1, PointId = 12 });
                Assert.Equal("B", Assert.Single(bll.Dt.Rows.Cast<System.Data.DataRow>())["POINT_NAME"]);
            }
        }
    }
}

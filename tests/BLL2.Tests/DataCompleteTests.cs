using System.Linq;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// Data completion: a target the station read in cycle 1 but missed in cycle 2 is found missing
    /// and completed with cycle 1's readings.
    /// </summary>
    public class DataCompleteTests
    {
        static OriginalData Reading(Project p, int cyc, StudyPoint st, StudyPoint sp, double har, double v, double sd)
        {
            return new OriginalData { TaskId = p.Task.ID, CYC = cyc, CH = 1, StationId = st.ID, PointId = sp.ID, POINT_NAME = sp.POINT_NAME, Har = har, Var = v, SD = sd };
        }

        [Fact]
        public void A_point_missing_from_a_cycle_is_completed_from_the_cycle_before()
        {
            using (var p = new Project("bll2test_complete"))
            {
                var spbll = new StudyPointBLL(p.Proj.DBName);
                var st = new StudyPoint { POINT_NAME = "ST", IsStation = true };
                var a = new StudyPoint { POINT_NAME = "A" };
                var b = new StudyPoint { POINT_NAME = "B" };
                foreach (var sp in new[] { st, a, b })
                {
                    Assert.True(spbll.Add(sp));
                }
                // face left and face right readings; B is not read in cycle 2
                var orgl = new OriginalDataBLL(p.Proj.DBName);
                Assert.True(orgl.Add(Reading(p, 1, st, a, 10, 88, 50.001)));
                Assert.True(orgl.Add(Reading(p, 1, st, a, 190, 272, 50.001)));
                Assert.True(orgl.Add(Reading(p, 1, st, b, 100, 89, 80.002)));
                Assert.True(orgl.Add(Reading(p, 1, st, b, 280, 271, 80.002)));
                Assert.True(orgl.Add(Reading(p, 2, st, a, 10, 88, 50.001)));
                Assert.True(orgl.Add(Reading(p, 2, st, a, 190, 272, 50.001)));

                var bll = new DataCompleteBLL(p.Proj, p.Task);
                Assert.Equal(2, bll.SelectedCyc);
                var missing = Assert.Single(bll.ErrorPoints);
                Assert.Equal("B", missing.POINT_NAME);
                Assert.Equal("ST", missing.StationName);

                // the window's setting: search 5 cycles either side, saved with the task
                bll.SuppleDataCycSearchRange = 5;
                bll.SetTask();
                var found = DataCompleteBLL.FindRecentCycDatas(bll.Task, p.Proj, bll.ErrorPoints.ToList(), FindDataMode.BothFromPreviousAndNext);
                Assert.True(found.IsSuccess);
                Assert.True(Assert.Single(found.Content).IsSuccess);
                Assert.True(DataCompleteBLL.SupplementData(bll.Task, p.Proj, found.Content).IsSuccess);

                // cycle 2 now holds B's two cycle-1 readings, marked as supplied, and B shows where they came from
                Assert.True(orgl.List(t => t.TaskId == p.Task.ID && t.CYC == 2 && t.PointId == b.ID, out var supplied));
                Assert.Equal(new[] { 100.0, 280.0 }, supplied.Select(t => t.Har).OrderBy(h => h));
                Assert.All(supplied, t => Assert.NotEqual(-1, t.SuppleFromId));
                Assert.All(supplied, t => Assert.Equal(80.002, t.SD, 6));
                bll.SelectedCyc = 2;
                Assert.Equal(1, Assert.Single(bll.ErrorPoints).SourceCyc);
            }
        }
    }
}

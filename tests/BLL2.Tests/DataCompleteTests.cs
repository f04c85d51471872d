using System;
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
                // a cycle with no readings yet has nothing to compare, so nothing is missing
                bll.SelectedCyc = 3;
                Assert.Empty(bll.ErrorPoints);
            }
        }

        /// <summary>Automatic data completion (Frm_AutoDataComplete) from the start date the user picks.</summary>
        [Fact]
        public void Automatic_completion_fills_only_the_days_from_the_chosen_start_date()
        {
            using (var p = new Project("bll2test_autocomplete"))
            {
                var spbll = new StudyPointBLL(p.Proj.DBName);
                var st = new StudyPoint { POINT_NAME = "ST", IsStation = true };
                var a = new StudyPoint { POINT_NAME = "A" };
                Assert.True(spbll.Add(st));
                Assert.True(spbll.Add(a));
                // one cycle a day on days 1, 3 and 5; days 2 and 4 have none
                var day1 = new DateTime(2026, 3, 1);
                var orgl = new OriginalDataBLL(p.Proj.DBName);
                foreach (var (cyc, day) in new[] { (1, 0), (2, 2), (3, 4) })
                    Assert.True(orgl.Add(new OriginalData { TaskId = p.Task.ID, CYC = cyc, CH = 1, StationId = st.ID, PointId = a.ID, POINT_NAME = "A", Har = 10, Var = 88, SD = 50, SEARCH_TIME = day1.AddDays(day).AddHours(10) }));

                // the window's OK with day 3 picked as the start date
                DataCompleteBLL.SimpleComplete(p.Proj.DBName, p.Task.ID, startDate: day1.AddDays(2));

                Assert.True(orgl.List(t => t.TaskId == p.Task.ID, out var all));
                Assert.Equal(new[] { day1, day1.AddDays(2), day1.AddDays(3), day1.AddDays(4) }, all.OrderBy(t => t.CYC).Select(t => t.SEARCH_TIME.Date));
                Assert.Equal(new[] { 1, 2, 3, 4 }, all.OrderBy(t => t.CYC).Select(t => t.CYC));
            }
        }
    }
}

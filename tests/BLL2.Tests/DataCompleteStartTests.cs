using System;
using System.Linq;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>Automatic data completion (Frm_AutoDataComplete) from the start date the user picks.</summary>
    public class DataCompleteStartTests
    {
        [Fact]
        public void Automatic_completion_fills_only_the_days_from_the_chosen_start_date()
        {
            using (var p = new Project("bll2test_i25_complete"))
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

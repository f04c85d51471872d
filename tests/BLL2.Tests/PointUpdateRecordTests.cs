/*
 * Adds a control point at N = 100, records an update at cycle 3 that moves it to N = 105, and
 * checks that recovering the task to cycle 2 restores N = 100. The read right after Add shows that
 * adding the record already moves the point.
 */
using TMOS_BLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The coordinate update records of a task's points (StudyPointUpDateRecordBLL): restoring the
    /// coordinates a cycle was computed with.
    /// </summary>
    public class PointUpdateRecordTests
    {
        [Fact]
        public void Restoring_cycle_2_undoes_an_update_made_at_cycle_3()
        {
            using (var p = new Project("bll2test_sprecover"))
            {
                var spbll = new StudyPointBLL(p.Proj.DBName);
                var sp = new StudyPoint { POINT_NAME = "A", N = 100, E = 200, Z = 10, IsControlPoint = true };
                Assert.True(spbll.Add(sp));
                var records = new StudyPointUpDateRecordBLL(p.Proj.DBName);
                Assert.True(records.Add(new StudyPointUpdateInfo { TaskId = p.Task.ID, PointId = sp.ID, UpdateAtCyc = 3, NewN = 105, NewE = 200, NewZ = 10 }));
                Assert.True(spbll.GetModel(t => t.ID == sp.ID, out var moved));
                Assert.Equal(105, moved.N);

                // Cycle 2 lies before the update's cycle 3, so that update is undone.
                Assert.True(records.ReCover(p.Task.ID, 2));

                Assert.True(spbll.GetModel(t => t.ID == sp.ID, out var restored));
                Assert.Equal(100, restored.N);
            }
        }
    }
}

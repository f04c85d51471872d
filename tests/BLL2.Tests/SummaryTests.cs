/*
 * Stores one reading per cycle in cycles 1 and 2 for the same station and point, then merges
 * cycles 1 and 2 through DataSummyBLL. It expects both readings in cycle 2 with CH 1 and 2, and
 * neither duplicated. The project and then the task must be set and awaited before CombineCycData.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The summary view's merge of cycles: the readings of the chosen cycles end up in the highest one.
    /// </summary>
    public class SummaryTests
    {
        [Fact]
        public async Task Merging_two_cycles_moves_the_readings_into_the_later_cycle_once()
        {
            using (var p = new Project("bll2test_summary"))
            {
                // AddPoints comes from AdjustCycleTests; its first point serves as station and its
                // second as target.
                var sps = AdjustCycleTests.AddPoints(p);
                var orgl = new OriginalDataBLL(p.Proj.DBName);
                foreach (var cyc in new[] { 1, 2 })
                {
                    Assert.True(orgl.Add(new OriginalData { TaskId = p.Task.ID, CYC = cyc, CH = 1, StationId = sps[0].ID, PointId = sps[1].ID, POINT_NAME = sps[1].POINT_NAME, SD = 100 }));
                }

                var bll = new DataSummyBLL();
                await bll.SetSelectProj(p.Proj);
                await bll.SetTask(p.Task);
                await bll.CombineCycData(new List<int> { 1, 2 });

                Assert.True(orgl.List(t => t.TaskId == p.Task.ID, out var all));
                Assert.Equal(new[] { (2, 1), (2, 2) }, all.Select(t => (t.CYC, t.CH)).OrderBy(t => t));
            }
        }
    }
}

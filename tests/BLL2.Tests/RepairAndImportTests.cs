/*
 * Exercises three data paths of a project: rebuilding station records from the stored readings,
 * writing points from a traverse into the project, and importing cycle results. Each test builds
 * its own database through Project, seeds it directly through the BLL classes, runs the operation
 * and then reads the tables back to check what was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuariLor.TraverseNet.Adjust;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using TsControlor.Model;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The station records repair of the data window (CycInfoController) and the import of
    /// traverse results into a project (MainBLL.AddSpToProject) and of cycle results
    /// (CYCViewBLL.ImportData).
    /// </summary>
    public class RepairAndImportTests
    {
        [Fact]
        public async Task Repair_adds_the_missing_station_record_of_every_cycle_up_to_the_last()
        {
            using (var p = new Project("bll2test_cycrepair"))
            {
                var st = new StudyPoint { POINT_NAME = "ST", IsStation = true };
                var a = new StudyPoint { POINT_NAME = "A" };
                var spbll = new StudyPointBLL(p.Proj.DBName);
                Assert.True(spbll.Add(st));
                Assert.True(spbll.Add(a));
                var orgl = new OriginalDataBLL(p.Proj.DBName);
                // Two cycles a day apart, each with one reading of A from ST but no station
                // record; the repair must create one record per cycle.
                foreach (var cyc in new[] { 1, 2 })
                {
                    Assert.True(orgl.Add(new OriginalData { TaskId = p.Task.ID, CYC = cyc, CH = 1, StationId = st.ID, PointId = a.ID, POINT_NAME = "A", SD = 50, SEARCH_TIME = new DateTime(2024, 1, cyc, 8, 0, 0) }));
                }

                var ctl = new CycInfoController { CurrentProject = p.Proj, Task = p.Task };
                await ctl.RepairAsync(1);

                Assert.True(new CycInfoBLL(p.Proj.DBName).List(t => t.TaskId == p.Task.ID, out var infos));
                // Exactly cycles 1 and 2, with no duplicate or extra cycle, and each record names
                // ST's id as its point.
                Assert.Equal(new[] { 1, 2 }, infos.Select(t => t.CYC).OrderBy(c => c));
                Assert.All(infos, t => Assert.Equal(st.ID, t.PointId));
            }
        }

        [Fact]
        public void Imported_points_keep_the_id_of_their_own_reflector()
        {
            using (var p = new Project("bll2test_import"))
            {
                var main = new MainBLL();
                // The handler marks the import to continue and names this test's project as its
                // target.
                main.FinishInferTraverseEvent += e => { e.IsContinue = true; e.SelectedProject = p.Proj; };
                var st = new InferApproCoord { POINT_NAME = "ST", IsStation = true };
                var p1 = new InferApproCoord { POINT_NAME = "P1", StationName = "ST", N = 10, E = 20, Z = 1, Reflector = new ReflectorDefine { NAME = "R1", Prism_Constant = -30 } };
                // P1 is recorded as sighted from ST, the station it names.
                p1.MeasureBySts.Add("ST");
                // No corrections or renames are passed, so the points go in as given.
                main.AddSpToProject(new[] { st, p1 }, new BaseHdVdHarCorrection[0], new BaseCenteringCorr[0], new BasePointNameResetSetting[0]);

                Assert.True(new TMOSReflectorDefineBLL(p.Proj.DBName).GetModel("R1", out var r1));
                Assert.True(new StudyPointBLL(p.Proj.DBName).GetModel(s => s.POINT_NAME == "P1", out var saved));
                Assert.Equal("R1", saved.ReflectorName);
                // The stored point must carry the id the reflector table gave R1, not just its
                // name.
                Assert.Equal(r1.ID, saved.ReflectorId);
            }
        }

        [Fact]
        public async Task A_failed_import_of_cycle_results_keeps_the_stored_results()
        {
            using (var p = new Project("bll2test_cycimport"))
            {
                var view = new CYCViewBLL();
                await view.SetSelectProj(p.Proj);
                await view.SetTask(p.Task);
                var cycbll = new CycBLL(p.Task.AdjustorName, p.Proj.DBName);
                // One stored result with N = 10; the import below tries to replace it with N = 11.
                Assert.True(cycbll.AddRange(new[] { new Cyc { TaskId = p.Task.ID, CYC = 1, StationName = "ST", POINT_NAME = "A", N = 10 } }));

                // a row whose accumulated change was not a number: the insert refuses it
                var result = view.ImportData(new List<Cyc> { new Cyc { CYC = 1, StationName = "ST", POINT_NAME = "A", N = 11, Ac_dN = double.NaN } });

                Assert.False(result.IsSuccess);
                Assert.True(cycbll.List(t => t.TaskId == p.Task.ID, out var stored));
                // Still the single original row: the failed import neither replaced nor removed
                // it.
                Assert.Equal(10, Assert.Single(stored).N);
            }
        }
    }
}

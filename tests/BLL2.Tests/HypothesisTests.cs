/*
 * Feeds one point's slope distances into the t-test and u-test objects and checks what they
 * derive. A shared helper stores five base readings and a check reading, builds the test object
 * through an optional factory, checks its default cycle selection and loads the point's data. The
 * tests then read back the mean, the degrees of freedom, the mean error and the verdict.
 */
using System;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL.HypothesisTest;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The t-test on a point's slope distances: base cycles 1-5 against the check cycle 6.
    /// </summary>
    public class HypothesisTests
    {
        /// <summary>
        /// Mean 100.000; the deviations 0, +2, -2, +1 and -1 mm square to a sum of 10 mm². Over 4
        /// degrees of freedom that gives 2.5 mm² and a scatter of 1.5811 mm, the values the first
        /// test expects.
        /// </summary>
        static readonly double[] BaseSds = { 100.000, 100.002, 99.998, 100.001, 99.999 };

        static StudentTBLL Measure(Project p, double checkSd, Func<TMOSProject, TMOSTask, StudentTBLL> make = null)
        {
            var sp = new StudyPoint { POINT_NAME = "P" };
            Assert.True(new StudyPointBLL(p.Proj.DBName).Add(sp));
            var orgl = new OriginalDataBLL(p.Proj.DBName);
            for (int i = 0; i < BaseSds.Length; i++)
            {
                Assert.True(orgl.Add(new OriginalData { TaskId = p.Task.ID, CYC = i + 1, PointId = sp.ID, POINT_NAME = "P", SD = BaseSds[i] }));
            }
            // The check reading goes in as cycle 6, one above the base range, which is the cycle
            // the object is expected to select by default.
            Assert.True(orgl.Add(new OriginalData { TaskId = p.Task.ID, CYC = 6, PointId = sp.ID, POINT_NAME = "P", SD = checkSd }));

            // Without a factory the t-test object is built; the u-test case passes one that builds
            // StudentUBLL on the same data.
            var t = make?.Invoke(p.Proj, p.Task) ?? new StudentTBLL(p.Proj, p.Task);
            t.a = 5;
            Assert.Equal(6, t.SelectedCyc);
            Assert.Equal(1, t.SelectedMinCyc);
            Assert.Equal(5, t.SelectedMaxCyc);
            t.SelectedPoint = Assert.Single(t.Points);
            // Called only after the point is chosen, so the values read back belong to P.
            t.GetDataAndSetProperties();
            return t;
        }

        [Fact]
        public void A_2_cm_jump_in_the_check_cycle_differs_significantly()
        {
            using (var p = new Project("bll2test_tjump"))
            {
                // 100.020 lies 20 mm from the base mean, more than twelve times the 1.58 mm
                // scatter.
                var t = Measure(p, 100.020);
                Assert.Equal(100.0, t.AvgValue, 6);
                Assert.Equal(4, t.Freedom);
                Assert.Equal(0.0015811, t.MeanError, 6);
                Assert.Equal(100.020, t.HypValue, 6);
                Assert.True(t.IsDiffObv());
            }
        }

        [Fact]
        public void A_check_cycle_within_the_scatter_does_not_differ()
        {
            using (var p = new Project("bll2test_tsame"))
            {
                Assert.False(Measure(p, 100.001).IsDiffObv());
            }
        }

        [Fact]
        public void A_point_with_one_base_record_keeps_the_earlier_values_and_the_test_still_runs()
        {
            using (var p = new Project("bll2test_t50one"))
            {
                // the point was measured only in base cycle 5 of the range 1-5, and in check cycle 6
                var sp = new StudyPoint { POINT_NAME = "P" };
                Assert.True(new StudyPointBLL(p.Proj.DBName).Add(sp));
                var orgl = new OriginalDataBLL(p.Proj.DBName);
                Assert.True(orgl.Add(new OriginalData { TaskId = p.Task.ID, CYC = 5, PointId = sp.ID, POINT_NAME = "P", SD = 100.000 }));
                Assert.True(orgl.Add(new OriginalData { TaskId = p.Task.ID, CYC = 6, PointId = sp.ID, POINT_NAME = "P", SD = 100.020 }));
                // No level, cycle range or check cycle is set here, so the object's own defaults
                // apply.
                var t = new StudentTBLL(p.Proj, p.Task);
                t.SelectedPoint = Assert.Single(t.Points);
                t.GetDataAndSetProperties();
                Assert.Equal(2, t.Freedom);
                Assert.Equal(1, t.MeanError);
                Assert.False(t.IsDiffObv());
            }
        }

        [Fact]
        public void The_u_test_takes_the_instruments_1_mm_plus_1_ppm_of_the_mean_distance_as_its_error()
        {
            using (var p = new Project("bll2test_usame"))
            {
                // 1 mm + 1 ppm of 100 m = 1.1 mm
                Assert.Equal(0.0011, Measure(p, 100.001, (pr, tk) => new StudentUBLL(pr, tk)).MeanError, 9);
            }
        }
    }
}

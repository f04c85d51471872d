/*
 * Builds projects that hold a task but no measurements and checks two outcomes. The browsing
 * objects come back with empty collections and a highest cycle of 0. A cycle adjustment returns a
 * failed result whose message is the NoRoundData word.
 */
using System.Collections.Generic;
using QuariLor;
using TMOS_BLL.DataBrowseBLL.CheckControlPoint;
using TMOS_BLL.Model;
using TMOS_BLL.Model.MathMethod.Adjust;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// A project with a task and nothing measured: browsing gives empty lists, a calculation the
    /// code's own failure message.
    /// </summary>
    public class EmptyProjectTests
    {
        [Fact]
        public void Browsing_an_empty_project_gives_empty_lists()
        {
            using (var p = new Project("bll2test_empty"))
            {
                // No load call is made before CycData and TheMaxCYC are read, so the test relies
                // on construction alone to fill them.
                var cp = new CalControlPointBLL(p.Proj, p.Task);
                Assert.Empty(cp.CycData);
                Assert.Equal(0, cp.TheMaxCYC);

                var recal = new ReCalCpBLL(p.Proj, p.Task);
                Assert.Empty(recal.SelectablePoints);
                Assert.Empty(recal.Results);
            }
        }

        [Fact]
        public void Adjusting_a_cycle_without_rounds_fails_with_NoRoundData()
        {
            using (var p = new Project("bll2test_norounds"))
            {
                var adjust = new AdjustCycDataBLL(p.Proj, p.Task);
                // .Result blocks on the returned task; all three inputs are empty lists, so there
                // are no rounds to adjust.
                var res = adjust.AdjustOneCycData(new List<Ch>(), new List<IAdjIniPoint>(), new List<StInfo>()).Result;
                Assert.False(res.IsSuccess);
                // The expected text comes from the same FormatHelper.GetWord lookup, so the check
                // does not depend on the wording that lookup returns.
                Assert.Equal(FormatHelper.GetWord("NoRoundData"), res.ErrorMessage);
            }
        }
    }
}

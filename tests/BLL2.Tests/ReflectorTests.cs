/*
 * Adds a prism definition that no point refers to, deletes it through ReflectorBLL, and checks
 * that the call succeeds and the definition is gone from the project's table.
 */
using TMOS_BLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The project's own prism definitions (ReflectorBLL).
    /// </summary>
    public class ReflectorTests
    {
        [Fact]
        public void Deleting_a_prism_no_point_uses_succeeds()
        {
            using (var p = new Project("bll2test_reflector"))
            {
                var prism = new TMOSReflectorDefine { NAME = "MyPrism", Prism_Constant = 17.5 };
                Assert.True(new TMOSReflectorDefineBLL(p.Proj.DBName).Add(prism));

                var res = new ReflectorBLL().DeleteSelectReflector(p.Proj, prism);

                // The error message is passed along so that a failure shows its cause.
                Assert.True(res.IsSuccess, res.ErrorMessage);
                Assert.False(new TMOSReflectorDefineBLL(p.Proj.DBName).GetModel(t => t.NAME == "MyPrism", out _));
            }
        }
    }
}

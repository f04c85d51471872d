using System;
using System.Linq;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The error ellipse of a planned network: the task's station and team give the sights, readings are
    /// simulated and adjusted.
    /// </summary>
    public class ErrorEllipseTests
    {
        [Fact]
        public void The_error_ellipse_of_a_point_sighted_from_one_station()
        {
            using (var p = new Project("bll2test_ellipse"))
            {
                var sps = AdjustCycleTests.AddPoints(p);
                var memberBll = new PointMemberBLL(p.Proj.DBName);
                foreach (var sp in sps.Skip(1))
                {
                    Assert.True(memberBll.Add(new PointMember { TEAM_NAME = "G1", PointId = sp.ID, POINT_NAME = sp.POINT_NAME }));
                }
                p.Task.StationId = sps[0].ID;
                p.Task.DefaultTeam = "G1";
                Assert.True(new TMOSTaskBLL(p.Proj.DBName).Update(p.Task));

                var bll = new ErrorEllipseBLL(p.Proj, p.Task);
                Assert.Equal(4, bll.StPoints.Single().Value.Count);
                var res = bll.CulErrorEllipse();
                Assert.True(res.IsSuccess, res.InnerException?.ToString());
                // at 78 m the distance error outweighs the direction error: the long axis lies along the sight ST-P
                var pt = res.AdjResults.Single(t => t.POINT_NAME == "P");
                Assert.True(pt.EllipseE > pt.EllipseF && pt.EllipseF > 0);
                // the simulated readings carry random errors, which move the azimuth by ten-thousandths of a degree
                Assert.Equal(Math.Atan2(60, 50) * 180 / Math.PI, pt.EllipseAzimuth % 180, 0.05);
                // the control points are held: no ellipse
                Assert.All(res.AdjResults.Where(t => t.IsControlPoint), t => Assert.Equal(0, t.EllipseE));
            }
        }
    }
}

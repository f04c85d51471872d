/*
 * Covers two operation paths. The first places six points on one ring and expects automatic tunnel
 * sectioning to give a single section, named for the start mileage, that holds all six points. The
 * second saves a point into project B while A is current. It expects the point's team memberships
 * to be written in B with B's own team ids, and nothing to be written in A.
 */
using System;
using System.Linq;
using TMOS_BLL;
using TMOS_BLL.DataBrowseBLL;
using TMOS_BLL.OperationBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace BLL2.Tests
{
    /// <summary>
    /// The tunnel's automatic sections over a single ring of points, and a point saved into a
    /// project other than the current one joining that project's teams.
    /// </summary>
    public class OperationTests
    {
        [Fact]
        public void A_tunnel_with_a_single_ring_of_points_gets_one_section_at_the_start_mileage()
        {
            using (var p = new Project("bll2test_onering"))
            {
                // six points on a ring of radius 2 m across a tunnel running north: one cluster
                var spbll = new StudyPointBLL(p.Proj.DBName);
                for (int i = 0; i < 6; i++)
                {
                    // Angles step by π/3 from 0 to 5π/3, so E and Z trace a 2 m circle around E =
                    // 200, Z = 50 while N stays 500, which puts every point at one position along
                    // the tunnel.
                    double a = i * Math.PI / 3;
                    Assert.True(spbll.Add(new StudyPoint { POINT_NAME = "R" + i, N = 500, E = 200 + 2 * Math.Cos(a), Z = 50 + 2 * Math.Sin(a) }));
                }

                new SetSectionBLL(p.Proj, p.Task).AutoSetTunnelSection();

                var section = Assert.Single(new SetSectionBLL(p.Proj, p.Task).SectionList);
                Assert.Equal("K0+0000", section.NAME);
                Assert.Equal(6, section.StudyPoints.Count);
            }
        }

        [Fact]
        public void A_point_saved_into_another_project_joins_that_projects_teams()
        {
            using (var a = new Project("bll2test_teams_a"))
            using (var b = new Project("bll2test_teams_b"))
            {
                a.Proj.ProjectName = "A";
                b.Proj.ProjectName = "B";
                foreach (var name in new[] { "X", "All", "ST1" })
                {
                    // A holds X before All and ST1, so A's team ids need not match B's; the id
                    // comparison below therefore shows whose ids a membership carries.
                    Assert.True(new TeamBLL(a.Proj.DBName).Add(new Team { TEAM_NAME = name }));
                }
                var all = new Team { TEAM_NAME = "All" };
                var st1 = new Team { TEAM_NAME = "ST1" };
                Assert.True(new TeamBLL(b.Proj.DBName).Add(all));
                Assert.True(new TeamBLL(b.Proj.DBName).Add(st1));

                // as MainBLL joins them, with A the current project
                var teams = new TeamController { CurrentProject = a.Proj };
                var spBLL = new SpBLL { TeamProvider = teams, CurrentProject = a.Proj };
                var sp = new StudyPoint { POINT_NAME = "P1", StationName = "ST1" };
                // The point's StationName of ST1 and the All team give the two memberships
                // expected in B.
                Assert.True(spBLL.SaveNewSpToDB(b.Proj, sp).IsSuccess);

                Assert.True(new PointMemberBLL(b.Proj.DBName).List(t => t.PointId == sp.ID, out var members));
                Assert.Equal(new[] { ("All", all.ID), ("ST1", st1.ID) },
                    members.Select(t => (t.TEAM_NAME, t.TeamId)).OrderBy(t => t.Item1).ToArray());
                Assert.True(new PointMemberBLL(a.Proj.DBName).List(t => t.POINT_NAME == "P1", out var inA));
                Assert.Empty(inA);
            }
        }
    }
}

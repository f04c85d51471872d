using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>The station window refuses to rename the selected station to a name another point has.</summary>
    public class StationRenameTests : Site
    {
        [Fact(Timeout = 300000)]
        public async Task A_station_renamed_to_another_points_name_is_not_saved()
        {
            await OpenProjectAsync("mtest_rename");
            var st = Main.SpBLL.AddOrUpdateStation(Project.DBName, "ST1", 1000, 2000, 50, 1.5, "TS1");
            Assert.True(st.IsSuccess, st.ErrorMessage);
            Assert.True(new StudyPointBLL(Project.DBName).Add(new StudyPoint { POINT_NAME = "P1", N = 1010, E = 2010, Z = 50 }));
            Main.SpBLL.Refresh(true);
            Assert.True(Main.StationBLL.Refresh().IsSuccess);
            Assert.Equal("ST1", Main.StationBLL.SelectStation.POINT_NAME);

            // the user types the point's name over the station's and presses update
            Main.StationBLL.StName = "P1";
            Main.StationBLL.BsAngle = "0.0000";
            Assert.False(Main.StationBLL.UpdataSt().IsSuccess);

            Assert.True(new StudyPointBLL(Project.DBName).GetModel(p => p.ID == st.Content.ID, out var stored));
            Assert.Equal("ST1", stored.POINT_NAME);
        }
    }
}

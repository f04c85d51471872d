using System;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.OperationBLL;
using TsControlor.Manager;
using TMOS_DAL.MODEL;
using TsControlor.CMD;
using TsControlor.Model;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>
    /// A station and its study points through SpBLL: the station set up on known coordinates with its instrument,
    /// a point learnt the way AutoStudyBLL learns each position it finds (SpBLL.AddNew with the angles, the
    /// single-face distance measured, SpBLL.Update computing the point's coordinates from the station).
    /// </summary>
    public class StationTests : Site
    {
        [Fact(Timeout = 300000)]
        public async Task A_station_is_set_up_and_a_point_is_learnt_from_it()
        {
            await OpenProjectAsync("mtest_station");
            var ts = await ConnectAsync("TS1");

            var st = Main.SpBLL.AddOrUpdateStation(Project.DBName, "ST1", 1000, 2000, 50, 1.5, "TS1");
            Assert.True(st.IsSuccess, st.ErrorMessage);
            Main.SpBLL.Refresh(true);
            var station = Assert.Single(Main.SpBLL.Stations);
            Assert.Equal("ST1", station.POINT_NAME);
            Assert.Equal("TS1", station.Instrument_Name);

            // the position found: the telescope on the prism
            Station.Azimuth = TargetAzimuth * Rad;
            Station.Zenith = TargetZenith * Rad;
            var angle = await ts.GetAngleAsync().Start();
            Assert.True(angle.IsSuccess, angle.ErrorMessage);
            var sp = Main.SpBLL.AddNew(Project, station, angle.Content);
            Assert.NotNull(sp);
            Assert.True(sp.OnlyAngleUseful);

            var measured = new TaskCompletionSource<AvgSdData>();
            var res = ts.GetSingleFaceSdDatas(ReflectorDefine.LEICA_360_PRISM, new GetSdParmeter<SigleFaceSdResult>(true)
            {
                GetSdDataCallBack = (c, r) => measured.TrySetResult(r.AvgSdData),
                NotIgnorableErrorCallBack = (c, er) => measured.TrySetException(new Exception(er.GetErrorMsg())),
            });
            Assert.True(res.IsSuccess, res.ErrorMessage);
            var avg = await measured.Task;
            Assert.Equal(TargetSd, avg.SD, 3);
            sp.OnlyAngleUseful = false;
            Assert.True(Main.SpBLL.Update(Project, sp, avg));

            // stored with coordinates from the station: 30 m north and east, 2 m above the telescope
            Assert.True(new StudyPointBLL(Project.DBName).GetModel(p => p.POINT_NAME == sp.POINT_NAME, out var stored));
            Assert.Equal(station.ID, stored.StationId);
            Assert.Equal(1030, stored.N, 3);
            Assert.Equal(2030, stored.E, 3);
            Assert.Equal(53.5, stored.Z, 3);
            Assert.False(stored.OnlyAngleUseful);
        }
    }
}

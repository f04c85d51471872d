/*
 * Checks that instrument TS1, connected through the Site helpers, reads back the Station object's
 * target angles and distance, and that the project's ConnectionBLL keeps that connection and hands
 * it out again by name. A second test stops the Station from answering and expects a timeout; the
 * connection must stay open and answer again once power is back. Each test opens its own named
 * project before it connects.
 */
using System;
using System.Threading.Tasks;
using TMOS_DAL.MODEL;
using TotalStation;
using TsControlor.CMD;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>An instrument of the project connected through ConnectionBLL (TCP client to the stand-in) and read.</summary>
    public class ConnectTests : Site
    {
        [Fact(Timeout = 300000)]
        public async Task An_instrument_connects_and_reads_angles_and_a_distance()
        {
            await OpenProjectAsync("mtest_connect");
            var ts = await ConnectAsync("TS1");

            // The Station is pointed at TargetAzimuth and TargetZenith scaled by Rad, and the
            // reading must give back those same values to 4 decimal places.
            Station.Azimuth = TargetAzimuth * Rad;
            Station.Zenith = TargetZenith * Rad;
            var angle = await ts.GetAngleAsync().Start();
            Assert.True(angle.IsSuccess, angle.ErrorMessage);
            Assert.Equal(TargetAzimuth, angle.Content.Har, 4);
            Assert.Equal(TargetZenith, angle.Content.Var, 4);
            // The call must succeed and its ER must also be OK; the slope distance must match
            // TargetSd to 4 decimals.
            var sd = await ts.GetRichSdAsync(true).Start();
            Assert.True(sd.IsSuccess, sd.ErrorMessage);
            Assert.Equal(ExecuteResult.OK, sd.Content.ER);
            Assert.Equal(TargetSd, sd.Content.SD, 4);

            // the connection belongs to the project, and is handed out again by name
            Assert.Contains(ts, Main.ConnectionBLL.ProviderTs(Project));
            // Assert.Same requires the very connection object created above, not a second
            // connection to the same instrument.
            var again = await Main.ConnectionBLL.ProviderTs(Project, "TS1", false);
            Assert.Same(ts, again.Content);
        }

        [Fact(Timeout = 300000)]
        public async Task A_silent_instrument_times_out_and_answers_again_when_it_is_back()
        {
            await OpenProjectAsync("mtest_silent");
            var ts = await ConnectAsync("TS1");

            // the stand-in stops answering (as when it has switched itself off)
            Station.PoweredOn = false;
            // The clock starts before the request, so the elapsed time covers the whole wait and
            // must reach at least 4 s before the timeout result comes back.
            var start = DateTime.Now;
            var angle = await ts.GetAngleAsync().Start();
            Assert.False(angle.IsSuccess);
            Assert.True(angle.IsTimeOutCancel, angle.ErrorMessage);
            Assert.True(DateTime.Now - start >= TimeSpan.FromSeconds(4));
            // A timeout must not drop the connection, so the same ts is reused below once
            // PoweredOn is true again, without reconnecting.
            Assert.True(ts.IsConnected);

            Station.PoweredOn = true;
            angle = await ts.GetAngleAsync().Start();
            Assert.True(angle.IsSuccess, angle.ErrorMessage);
        }
    }
}

/*
 * Runs the after-cycle handler on tasks set to upload to a TCP platform, with a TcpListener on
 * loopback playing the platform. One test accepts the connection, collects the JSON lines and
 * replies so the upload succeeds. Two others point the task at a port nobody listens on. They
 * check that the cycle still succeeds while the failed send is recorded or reported through a
 * callback.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using TMOS_BLL;
using TMOS_BLL.MsBLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// The after-cycle handler hands the cycle to the task's upload platform: FreeTcpUpLoad (014, "Tcp上传"),
    /// found by PlugInTool beside the program, sends the cycle's results as JSON lines (one Cyc a line) over TCP
    /// and waits 20 s for a reply holding "suc".
    /// </summary>
    public partial class AfterCycleTests
    {
        /// <summary>A task that uploads its results to a TCP platform at 127.0.0.1:port.</summary>
        static (TMOSTask task, PlatformInfo info) UploadingTask(string name, int port)
        {
            var task = new TMOSTask { TaskName = name, AdjustorName = "AutoSplitStAdjustor", AutoUpLoadToPlatform = true };
            Assert.True(new TMOSTaskBLL(Measuring.Db).Add(task));
            // The platform name picks the upload plug-in. IsUpLoadOriginalData is off, so the test
            // expects only Cyc lines.
            var info = new PlatformInfo { TaskId = task.ID, PlatformName = "Tcp上传", Ip = "127.0.0.1", Port = port, IsUpLoadOriginalData = false };
            Assert.True(new PlatformInfoBLL(Measuring.Db).Add(info));
            return (task, info);
        }

        /// <summary>The platform: takes what one connection sends until the sender pauses, then answers "success".</summary>
        static async Task<string> Receive(TcpListener listener)
        {
            using (var client = await listener.AcceptTcpClientAsync())
            using (var stream = client.GetStream())
            {
                var data = new MemoryStream();
                var buffer = new byte[4096];
                var last = DateTime.Now;
                // Waits with no time limit for the first bytes, then keeps reading until 1 s
                // passes with nothing new. Available is polled every 50 ms, so a pause is noticed
                // without a blocking Read.
                while (data.Length == 0 || DateTime.Now - last < TimeSpan.FromSeconds(1))
                {
                    if (client.Available > 0)
                    {
                        data.Write(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                        last = DateTime.Now;
                    }
                    else await Task.Delay(50);
                }
                // The reply goes out only once the sender has paused. The connection then closes
                // when the using blocks end.
                var reply = Encoding.UTF8.GetBytes("success");
                stream.Write(reply, 0, reply.Length);
                return Encoding.UTF8.GetString(data.ToArray());
            }
        }

        [Fact]
        public async Task A_cycle_is_uploaded_to_the_tasks_platform()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var (task, info) = UploadingTask("Upload", ((IPEndPoint)listener.LocalEndpoint).Port);
                Measure(task, StudyPoints(), 1, 0);
                // Started before the handler runs so the accept is already pending when the upload
                // connects.
                var arrived = Receive(listener);

                var res = await new AfterMsOneCycHandler(task, m.Proj).HandleWholeNewCycDatasAsync(1, new TMOSSetting(), CancellationToken.None);

                Assert.True(res.IsSuccess, res.ErrorMessage);
                // The handler has already awaited the platform's reply, which Receive writes just
                // before returning, so its task is expected to be finished here.
                Assert.True(arrived.IsCompleted, "nothing arrived");
                // Each non-empty line, split on CRLF or LF, is one serialized Cyc.
                var cycs = (await arrived).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => new JavaScriptSerializer().Deserialize<Cyc>(l)).ToList();
                var p = cycs.Single(c => c.POINT_NAME == "P");
                Assert.Equal(1, p.CYC);
                Assert.Equal(task.ID, p.TaskId);
                // Cycle 1 has no shift, so P comes back at its nominal 1050, 1060, 101.2.
                Assert.Equal(1050, p.N, 3);
                Assert.Equal(1060, p.E, 3);
                Assert.Equal(101.2, p.Z, 3);
                Assert.True(new SendDataFailRecordBLL(Measuring.Db).Exists(t => t.TaskId == task.ID, out bool failed));
                // A successful upload leaves no failure record for the task.
                Assert.False(failed);
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public async Task A_cycle_nobody_receives_is_recorded_as_a_failed_upload()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            // Taking a free port and releasing it leaves nothing listening, so the handler's
            // connection is refused.
            probe.Stop();
            var (task, info) = UploadingTask("UploadRefused", port);
            Measure(task, StudyPoints(), 1, 0);

            var res = await new AfterMsOneCycHandler(task, m.Proj).HandleWholeNewCycDatasAsync(1, new TMOSSetting(), CancellationToken.None);

            // A refused upload does not fail the cycle; it is recorded instead.
            Assert.True(res.IsSuccess, res.ErrorMessage);
            // recorded on the first try, then retried once (the record's cycle is resent) and counted
            Assert.True(new SendDataFailRecordBLL(Measuring.Db).List(t => t.TaskId == task.ID, out var records));
            var record = Assert.Single(records);
            Assert.Equal(1, record.CYC);
            Assert.Equal(info.ID, record.PlatFormInfoId);
            Assert.Equal(1, record.ReTryTime);
        }

        [Fact]
        public async Task A_refused_upload_of_the_newest_cycle_is_notified()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var (task, info) = UploadingTask("UploadNotified", port);
            Measure(task, StudyPoints(), 1, 0);
            var handler = new AfterMsOneCycHandler(task, m.Proj);
            QuariLor.CommonExecuteResult notified = null;
            // The callback keeps the send result. It is expected to fire only because the setting
            // passed below turns notification on.
            handler.OnNewestCycSendFail = (pj, t, cyc, r) => notified = r;

            var res = await handler.HandleWholeNewCycDatasAsync(1, new TMOSSetting { IsNotifyNewestCycSendFail = true }, CancellationToken.None);

            Assert.True(res.IsSuccess, res.ErrorMessage);
            Assert.NotNull(notified);
            Assert.False(notified.IsSuccess);
        }
    }
}

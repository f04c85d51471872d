/*
 * Exercises a data-receive task that listens on TCP while a calculation task tied to it is opened,
 * stopped or joined later, all through RunningBLL on the project Site opens. AddReceiveTask stores
 * both tasks, the receive task's network setting and the relation between them. SendBatch then
 * plays the sending station and returns whatever the receiver writes back. Each test opens the
 * receive task before the calculation task and ends the tasks it still has open in a finally
 * block, so the next test can use the same RunningBLL. The last test skips the network and hands
 * batches straight to the receive task's saver to check that overlapping readings are refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_BLL.OperationBLL;
using TMOS_BLL.OperationBLL.SaveAs;
using TMOS_DAL.MODEL;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>A data-receive task (TCP server) with a calculation task attached, both opened through RunningBLL.</summary>
    public class ReceiveTaskTests : Site
    {
        /// <summary>One batch written as a sending station does; what the receiver writes back within 15 s.</summary>
        static async Task<string> SendBatch(int port, string text)
        {
            // Each batch uses a new connection, so every SendBatch call is a separate exchange
            // with the server.
            using (var client = new TcpClient())
            {
                await client.ConnectAsync(IPAddress.Loopback, port);
                var stream = client.GetStream();
                var batch = Encoding.UTF8.GetBytes(text);
                await stream.WriteAsync(batch, 0, batch.Length);
                // Only the first read is taken, up to 64 bytes, which is enough for a short reply
                // such as "success".
                var buffer = new byte[64];
                var read = stream.ReadAsync(buffer, 0, buffer.Length);
                // If nothing arrives within 15 s the result is "", so the calling assert fails on
                // a mismatch instead of waiting for the test timeout.
                return await Task.WhenAny(read, Task.Delay(15000)) == read ? Encoding.UTF8.GetString(buffer, 0, read.Result) : "";
            }
        }

        /// <summary>A receive task (TCP server on a free local port, Shenzhen format) and a calculation task related to it.</summary>
        static (TMOSTask receive, TMOSTask cal, int port) AddReceiveTask(string db)
        {
            // The calculation task names AutoSplitStAdjustor as the adjustor it uses.
            var receive = new TMOSTask { TaskName = "Receive", TaskType = TaskType.UniteSingleStDataReceiveTask };
            var cal = new TMOSTask { TaskName = "Cal", TaskType = TaskType.CalculationTask, AdjustorName = "AutoSplitStAdjustor" };
            Assert.True(new TMOSTaskBLL(db).Add(receive));
            Assert.True(new TMOSTaskBLL(db).Add(cal));
            // Binding port 0 makes the system choose a free port. The listener is stopped at once
            // so the receive task can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // the receive task's network setting and the calculation task's relation, as their setting windows store them
            Assert.True(new DownLoadPlatformInfoBLL(db).Add(new DownLoadPlatformInfo { TaskId = receive.ID, PlatformName = TMOSTcpServerDownLoader.NAME, OrglDFormat = OrglDSaveToShenZhen.NAME, LocalIp = "127.0.0.1", LocalPort = port }));
            // The relation is stored on the calculation task, pointing at the receive task through
            // RelayTaskId.
            Assert.True(new UniteCalTaskRelateBLL(db).Add(new UniteCalTaskRelate { TaskId = cal.ID, RelayTaskId = receive.ID }));
            return (receive, cal, port);
        }

        [Fact(Timeout = 300000)]
        public async Task A_receive_task_acknowledges_batches_after_its_calculation_task_is_stopped()
        {
            await OpenProjectAsync("mtest_receive");
            var db = Project.DBName;
            // The station and the point exist as study points before any batch names them.
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "ST", N = 1000, E = 1000, Z = 100, IsStation = true }));
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "P", N = 1050, E = 1060, Z = 100 }));
            var (receive, cal, port) = AddReceiveTask(db);

            var running = Main.RunningBLL;
            var opened = await running.OpenOneTaskAsync(Project, receive.ID);
            Assert.True(opened.IsSuccess, opened.ErrorMessage);
            try
            {
                opened = await running.OpenOneTaskAsync(Project, cal.ID);
                // The calculation task can only be opened once the receive task it is related to
                // is running.
                Assert.True(opened.IsSuccess, opened.ErrorMessage);
                // the calculation task, selected once opened, is stopped; the receive task runs on
                Assert.Same(opened.Content, running.SelectOperator);
                await running.EndSelectedTask();

                // Fields after the point name are E, N and Z, then horizontal angle, zenith angle
                // and slope distance. For P, dn = 50 and de = 60 from the station give 50.19443°
                // and √6100 = 78.1025. Even with its calculation task stopped, the receive task
                // must still answer "success".
                Assert.Equal("success", await SendBatch(port, "Station,ST,1000.0000,1000.0000,100.0000,1.5000\r\n"
                    + "Measure,P,1060.0000,1050.0000,100.0000,50.19443,90.00000,78.1025,0.0000,0," + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n"));
            }
            finally
            {
                // Only the receive task is still open here; the calculation task was ended above.
                await running.EndATask(db, receive.ID);
            }
        }

        /// <summary>With the calculation task running, a second batch shorter than the first is stored as cycle 2.</summary>
        [Fact(Timeout = 300000)]
        public async Task A_second_shorter_batch_is_stored_as_cycle_2()
        {
            await OpenProjectAsync("mtest_receive_short");
            var db = Project.DBName;
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "ST", N = 1000, E = 1000, Z = 100, IsStation = true }));
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "A", N = 1050, E = 1000, Z = 100 }));
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "B", N = 1000, E = 1050, Z = 100 }));
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "P", N = 1050, E = 1060, Z = 100 }));
            var (receive, cal, port) = AddReceiveTask(db);
            var running = Main.RunningBLL;
            var opened = await running.OpenOneTaskAsync(Project, receive.ID);
            Assert.True(opened.IsSuccess, opened.ErrorMessage);
            try
            {
                opened = await running.OpenOneTaskAsync(Project, cal.ID);
                // Here the calculation task stays running while both batches arrive.
                Assert.True(opened.IsSuccess, opened.ErrorMessage);
                const string station = "Station,ST,1000.0000,1000.0000,100.0000,1.5000\r\n";
                Assert.Equal("success", await SendBatch(port, station
                    + "Measure,A,1000.0000,1050.0000,100.0000,0.00000,90.00000,50.0000,0.0000,0,2024-01-01 10:00:00\r\n"
                    + "Measure,B,1050.0000,1000.0000,100.0000,90.00000,90.00000,50.0000,0.0000,0,2024-01-01 10:00:10\r\n"
                    + "Measure,P,1060.0000,1050.0000,100.0000,50.19443,90.00000,78.1025,0.0000,0,2024-01-01 10:00:20\r\n"));
                // A and P moved 20 mm north, three hours on; B not read
                Assert.Equal("success", await SendBatch(port, station
                    + "Measure,A,1000.0000,1050.0200,100.0000,0.00000,90.00000,50.0200,0.0000,0,2024-01-01 13:00:00\r\n"
                    + "Measure,P,1060.0000,1050.0200,100.0000,50.18316,90.00000,78.1153,0.0000,0,2024-01-01 13:00:10\r\n"));

                // Readings are looked up by the receive task's id, and only cycle 2 is taken.
                Assert.True(new OriginalDataBLL(db).List(t => t.TaskId == receive.ID && t.CYC == 2, out List<OriginalData> cyc2));
                Assert.Equal(new[] { "A", "P" }, cyc2.Select(t => t.POINT_NAME).OrderBy(t => t));
                // Both rows must carry the moved N, showing that the second of the two coordinates
                // is stored as N.
                Assert.All(cyc2, t => Assert.Equal(1050.020, t.N, 3));
            }
            finally
            {
                // The calculation task is ended before the receive task it depends on.
                await running.EndATask(db, cal.ID);
                await running.EndATask(db, receive.ID);
            }
        }

        /// <summary>A calculation task opened after its receive task has stored two cycles numbers its own cycles from 1; the receive task's own numbering goes on.</summary>
        [Fact(Timeout = 300000)]
        public async Task A_receive_task_stores_later_batches_in_its_next_cycles_after_a_calculation_task_joins()
        {
            await OpenProjectAsync("mtest_receive_join");
            var db = Project.DBName;
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "ST", N = 1000, E = 1000, Z = 100, IsStation = true }));
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "P", N = 1050, E = 1060, Z = 100 }));
            var (receive, cal, port) = AddReceiveTask(db);
            // The same single reading of P each time; only the time changes between batches.
            Func<string, string> batch = time => "Station,ST,1000.0000,1000.0000,100.0000,1.5000\r\n"
                + "Measure,P,1060.0000,1050.0000,100.0000,50.19443,90.00000,78.1025,0.0000,0," + time + "\r\n";
            var running = Main.RunningBLL;
            var opened = await running.OpenOneTaskAsync(Project, receive.ID);
            Assert.True(opened.IsSuccess, opened.ErrorMessage);
            try
            {
                // three hours apart, so each batch is a cycle of its own
                Assert.Equal("success", await SendBatch(port, batch("2024-01-01 10:00:00")));
                Assert.Equal("success", await SendBatch(port, batch("2024-01-01 13:00:00")));
                // The calculation task joins only after two cycles are already stored.
                opened = await running.OpenOneTaskAsync(Project, cal.ID);
                Assert.True(opened.IsSuccess, opened.ErrorMessage);
                Assert.Equal("success", await SendBatch(port, batch("2024-01-01 16:00:00")));
                Assert.Equal("success", await SendBatch(port, batch("2024-01-01 19:00:00")));

                Assert.True(new OriginalDataBLL(db).List(t => t.TaskId == receive.ID, out List<OriginalData> stored));
                // All four batches are stored under the receive task. Its numbering runs 1 to 4
                // straight through, whether or not the calculation task was open.
                Assert.Equal(new[] { 1, 2, 3, 4 }, stored.Select(t => t.CYC).OrderBy(c => c));
            }
            finally
            {
                await running.EndATask(db, cal.ID);
                await running.EndATask(db, receive.ID);
            }
        }

        /// <summary>The receive task's saver refuses a batch whose readings overlap its station's readings in that cycle, and says so.</summary>
        [Fact(Timeout = 300000)]
        public async Task A_batch_overlapping_its_stations_readings_in_the_cycle_is_reported_as_not_saved()
        {
            await OpenProjectAsync("mtest_saver");
            var task = new TMOSTask { TaskName = "Receive", TaskType = TaskType.UniteSingleStDataReceiveTask };
            Assert.True(new TMOSTaskBLL(Project.DBName).Add(task));
            // The saver is built directly on the project and task, so batches reach it without
            // going through TCP.
            var saver = new TMOS_BLL.MsBLL.DefaultOrglDCollectionSaver(Project, task);
            // Each batch holds two readings of P from station st, at from and to minutes after
            // 10:00, plus a cycle-info row spanning the same minutes.
            Func<long, int, int, TMOS_BLL.Model.BaseDataCollection> batch = (st, from, to) =>
            {
                var t0 = new DateTime(2024, 1, 1, 10, 0, 0);
                var dc = new TMOS_BLL.Model.BaseDataCollection();
                dc.OriginalDatas.Add(new OriginalData { StationId = st, StationName = "S" + st, PointId = 9, POINT_NAME = "P", SEARCH_TIME = t0.AddMinutes(from) });
                dc.OriginalDatas.Add(new OriginalData { StationId = st, StationName = "S" + st, PointId = 9, POINT_NAME = "P", SEARCH_TIME = t0.AddMinutes(to) });
                dc.CycInfos.Add(new CycInfo { PointId = st, STATION_NAME = "S" + st, StartTime = t0.AddMinutes(from), EndTime = t0.AddMinutes(to) });
                return dc;
            };
            // cycle 1: station 1 from 10:00 to 10:10, station 2 from 10:20 to 10:30
            Assert.True(saver.SaveData(batch(1, 0, 10)).IsSuccess);
            Assert.True(saver.SaveData(batch(2, 20, 30)).IsSuccess);
            // station 1 again at 10:15, inside cycle 1 where it already has readings
            Assert.False(saver.SaveData(batch(1, 15, 16)).IsSuccess);
            Assert.True(new OriginalDataBLL(Project.DBName).Count(t => t.TaskId == task.ID, out long count));
            // Two accepted batches of two readings each make 4. The refused batch adds no rows.
            Assert.Equal(4, count);
        }
    }
}

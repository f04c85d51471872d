using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TMOS_BLL;
using TMOS_DAL.MODEL;
using Xunit;

namespace Measuring.Tests
{
    /// <summary>Batches reaching a receive task (TCP server, Shenzhen format) with its calculation task running.</summary>
    public class ReceiveBatchTests29 : Site
    {
        [Fact(Timeout = 300000)]
        public async Task A_second_shorter_batch_is_stored_as_cycle_2()
        {
            await OpenProjectAsync("i29e_receive");
            var db = Project.DBName;
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "ST", N = 1000, E = 1000, Z = 100, IsStation = true }));
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "A", N = 1050, E = 1000, Z = 100 }));
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "B", N = 1000, E = 1050, Z = 100 }));
            Assert.True(new StudyPointBLL(db).Add(new StudyPoint { POINT_NAME = "P", N = 1050, E = 1060, Z = 100 }));
            var (receive, cal, port) = ReceiveTaskTests.AddReceiveTask(db);
            var running = Main.RunningBLL;
            var opened = await running.OpenOneTaskAsync(Project, receive.ID);
            Assert.True(opened.IsSuccess, opened.ErrorMessage);
            try
            {
                opened = await running.OpenOneTaskAsync(Project, cal.ID);
                Assert.True(opened.IsSuccess, opened.ErrorMessage);
                const string station = "Station,ST,1000.0000,1000.0000,100.0000,1.5000\r\n";
                Assert.Equal("success", await ReceiveTaskTests.SendBatch(port, station
                    + "Measure,A,1000.0000,1050.0000,100.0000,0.00000,90.00000,50.0000,0.0000,0,2024-01-01 10:00:00\r\n"
                    + "Measure,B,1050.0000,1000.0000,100.0000,90.00000,90.00000,50.0000,0.0000,0,2024-01-01 10:00:10\r\n"
                    + "Measure,P,1060.0000,1050.0000,100.0000,50.19443,90.00000,78.1025,0.0000,0,2024-01-01 10:00:20\r\n"));
                // A and P moved 20 mm north, three hours on; B not read
                Assert.Equal("success", await ReceiveTaskTests.SendBatch(port, station
                    + "Measure,A,1000.0000,1050.0200,100.0000,0.00000,90.00000,50.0200,0.0000,0,2024-01-01 13:00:00\r\n"
                    + "Measure,P,1060.0000,1050.0200,100.0000,50.18316,90.00000,78.1153,0.0000,0,2024-01-01 13:00:10\r\n"));

                Assert.True(new OriginalDataBLL(db).List(t => t.TaskId == receive.ID && t.CYC == 2, out List<OriginalData> cyc2));
                Assert.Equal(new[] { "A", "P" }, cyc2.Select(t => t.POINT_NAME).OrderBy(t => t));
                Assert.All(cyc2, t => Assert.Equal(1050.020, t.N, 3));
            }
            finally
            {
                await running.EndATask(db, cal.ID);
                await running.EndATask(db, receive.ID);
            }
        }
    }
}
